namespace LorroRen.Interfaces.Collections
{
    /// <summary>
    /// The interface for the event arguments of a Collectible object stored within a Drawing
    /// </summary>
    public interface ICollectibleEventArgs
    {
        /// <summary>
        /// Gets the keyname of the collectible.
        /// </summary>
        string KeyName { get; }
    }
}
