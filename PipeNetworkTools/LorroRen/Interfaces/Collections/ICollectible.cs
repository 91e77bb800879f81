using System;

namespace LorroRen.Interfaces.Collections
{
    /// <summary>
    /// The interface for a Collectible object stored within a Drawing
    /// </summary>
    public interface ICollectible
    {
        /// <summary>
        /// Gets or sets the name of the collectible.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets the description of the collectible.
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// Gets or sets the identifier of the collectible.
        /// </summary>
        long ID { get; set; }

        /// <summary>
        /// Gets a value indicating whether the collectible is modified.
        /// </summary>
        bool IsModified { get; }

        /// <summary>
        /// Converts the data to an xRecord.
        /// </summary>
        object ToXRecord();

        /// <summary>
        /// Event that is triggered when the collectible is modified
        /// </summary>
        event EventHandler<ICollectibleEventArgs> Modified;
    }
}
