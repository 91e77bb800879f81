/*
 * An enum with a single member, OneSystem, whose value is zero.
 */
namespace PipeNetworkToolsCore.Enums
{
    public enum LowPartSystemMode
    {
        OneSystem
    }
}
