namespace ObroTia.Abstractions.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Wraps a drawing object identifier so code can check its state without a live database.
    /// </summary>
    public interface IAcadObjectId
    {
        /// <summary>
        /// Returns true if this ObjectId points to an object in memory.
        /// </summary>
        bool IsResident { get; }

        /// <summary>
        /// Returns true if this ObjectId points to an object that is marked for Erase
        /// but this erasure has not been commited yet
        /// </summary>
        bool IsEffectivelyErased { get; }

        /// <summary>
        /// Returns true if this ObjectId points to an object that has been erased
        /// </summary>
        bool IsErased { get; }

        /// <summary>
        /// Returns true if this ObjectId points to an object that has been associated
        /// with an open database. This means that it will NOT be null, erased, effectively erased,
        /// purged, or in an unknown state.
        /// </summary>
        bool IsWellBehaved { get; }

        /// <summary>
        /// Returns true if this ObjectId is valid.
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// Returns true if this ObjectId is NULL, or not associated with an open database
        /// </summary>
        bool IsNull { get; }

        /// <summary>
        /// Returns the handle of this ObjectId
        /// </summary>
        string Handle { get; }
    }
}
