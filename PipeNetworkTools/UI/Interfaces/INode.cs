namespace PipeNetworkTools.UI.Interfaces
{
    /// <summary>
    /// A node of the dictionary/xrecord tree shown by the viewer.
    /// </summary>
    public interface INode
    {
    }
}
