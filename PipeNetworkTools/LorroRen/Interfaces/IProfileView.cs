/*
 * Declares no members, so any type can implement it.
 */
namespace LorroRen.Interfaces
{
    public interface IProfileView
    {
    }
}
