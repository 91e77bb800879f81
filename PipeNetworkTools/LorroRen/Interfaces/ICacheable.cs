namespace LorroRen.Interfaces
{
    /// <summary>
    /// The cacheable interface that should be implemented by the Pipe Crossings
    /// </summary>
    public interface ICacheable
    {
        /// <summary>
        /// Invalidates the crossing cache.
        /// </summary>
        void InvalidateCrossingCache();

        /// <summary>
        /// Ensures the crossing cache is updated.
        /// </summary>
        void EnsureCrossingCache();

        /// <summary>
        /// Gets a value indicating whether the cache is returning the current data.
        /// </summary>
        bool CacheIsValid { get; }
    }
}
