using System.Collections.Generic;

namespace LorroRen.Interfaces
{
    /// <summary>
    /// The XRecord object interface
    /// </summary>
    public interface IXRecord
    {
        /// <summary>
        /// Gets the parent dictionary of the XRecord.
        /// </summary>
        IDBDictionary ParentDictionary { get; }

        /// <summary>
        /// Determines if XRecord exists.
        /// </summary>
        bool Exists { get; }

        /// <summary>
        /// Gets the name of the xrecord.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets or sets the data of the xrecord.
        /// </summary>
        List<KeyValuePair<string, object>> ResultBufferData { get; set; }
    }
}
