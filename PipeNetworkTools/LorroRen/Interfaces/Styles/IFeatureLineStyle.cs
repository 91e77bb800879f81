/*
 * Adds no members to IStyle; it only names this kind of style.
 */
namespace LorroRen.Interfaces.Styles
{
    public interface IFeatureLineStyle : IStyle
    {
    }
}
