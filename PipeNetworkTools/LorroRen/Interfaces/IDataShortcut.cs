namespace LorroRen.Interfaces
{
    /// <summary>
    /// The interface that defines a Data Shortcut object that determines if the object is a data shortcut
    /// </summary>
    public interface IDataShortcut
    {
        /// <summary>
        /// Gets a value indicating whether this instance is data reference.
        /// </summary>
        bool IsDataReference { get; }

        /// <summary>
        /// Gets the source drawing path of the data shortcut.
        /// </summary>
        string SourceDrawing { get; }
    }
}
