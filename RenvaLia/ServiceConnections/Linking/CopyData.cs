using Autodesk.AutoCAD.DatabaseServices;
using System.Collections.Generic;

namespace RenvaLia.ServiceConnections.Linking
{
    /// <summary>
    /// Represents data to copy from one object to another.
    /// </summary>
    public class CopyData
    {
        /// <summary>
        /// Gets or sets the type of the service connection.
        /// </summary>
        public SCSettings.Enums.ServiceConnectionType ServConnType { get; set; }

        /// <summary>
        /// Gets or sets the list of copied object IDs.
        /// </summary>
        public List<ObjectId> CopiedObjIds { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CopyData"/> class.
        /// </summary>
        /// <param name="servConnType">The type of the service connection.</param>
        public CopyData(SCSettings.Enums.ServiceConnectionType servConnType)
        {
            // The list starts empty rather than null, so callers can add copied ids straight away
            // without a null check.
            CopiedObjIds = new List<ObjectId>();
            // The connection type is fixed when the instance is created and tells which kind of
            // connection the copied objects belong to.
            ServConnType = servConnType;
        }
    }
}
