using System.Collections.Generic;

namespace LorroRen.Interfaces
{
    /// <summary>
    /// The DBDictionary interface
    /// </summary>
    public interface IDBDictionary
    {
        /// <summary>
        /// Gets the dictionary name
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Count of the items in the dictionary
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Gets the XRecord at the specified name
        /// </summary>
        /// <param name="name">The name of the XRecord</param>
        /// <returns>The XRecory at the name, or null</returns>
        IXRecord GetXRecordAt(string name);

        /// <summary>
        /// Gets the XRecord at the specified index
        /// </summary>
        /// <param name="index">The index of the XRecord</param>
        /// <returns>The XRecory at the index, or null</returns>
        IXRecord GetXRecordAt(int index);

        /// <summary>
        /// Gets the contents of the dictionary
        /// </summary>
        /// <returns>The list of IDBDictionaries in this dictionary</returns>
        List<IDBDictionary> Contents { get; }

        /// <summary>
        /// Gets the list of XRecords
        /// </summary>
        List<IXRecord> XRecords { get; }
    }
}
