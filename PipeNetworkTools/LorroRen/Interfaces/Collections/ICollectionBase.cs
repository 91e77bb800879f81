using System.Linq;

namespace LorroRen.Interfaces.Collections
{
    /// <summary>
    /// The interface for a collection of Collectible objects stored within a Drawing
    /// </summary>
    public interface ICollectionBase
    {
        /// <summary>
        /// Gets the number of ICollectible objects in the collection
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Adds a new ICollectible object to the collection
        /// </summary>
        /// <param name="newCollectible">The object to add to the collection</param>
        void Add(ICollectible newCollectible);

        /// <summary>
        /// Removes all ICollectible objects from the collection
        /// </summary>
        void Clear();

        /// <summary>
        /// Returns whether the collection contains an ICollectible object with the given keyName
        /// </summary>
        /// <param name="keyName">The keyName of the ICollectible object to find in the collection</param>
        bool Contains(string keyName);

        /// <summary>
        /// Returns whether the collection contains an ICollectible object with the given id
        /// </summary>
        /// <param name="id">The id of the ICollectible object to find in the collection</param>
        bool Contains(long id);

        /// <summary>
        /// Removes the ICollectible object at the given index from the collection
        /// </summary>
        /// <param name="index">The index of the ICollectible object to remove from the collection</param>
        void Remove(int index);

        /// <summary>
        /// Removes the ICollectible object with the given keyName from the collection
        /// </summary>
        /// <param name="keyName">The keyName of the ICollectible object to remove from the collection</param>
        void Remove(string keyName);

        /// <summary>
        /// Saves any changes made to a specific instance of ICollectible in the collection
        /// </summary>
        /// <param name="collectible">The object to update</param>
        void Update(ICollectible collectible);

        /// <summary>
        /// Returns a new ICollectible object of the type stored within the collection
        /// </summary>
        /// <param name="collectibleName">The string name of the ICollectible instance</param>
        ICollectible NewCollectible(string collectibleName = "");
    }
}
