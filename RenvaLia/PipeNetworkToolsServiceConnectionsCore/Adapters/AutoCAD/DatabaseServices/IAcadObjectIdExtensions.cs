using Autodesk.AutoCAD.DatabaseServices;
using System;

namespace PipeNetworkToolsServiceConnectionsCore.Adapters.AutoCAD.DatabaseServices
{
    public static class IAcadObjectIdExtensions
    {
        /// <summary>
        /// Converts an IAcadObjectId to an ObjectId
        /// </summary>
        public static ObjectId ToObjectId(this ObroTia.Abstractions.AutoCAD.DatabaseServices.IAcadObjectId acadObjectId)
        {
            // A null argument throws ArgumentNullException instead of InvalidCastException.
            if (acadObjectId == null)
                throw new ArgumentNullException(nameof(acadObjectId));

            // If it's our adapter, extract the ObjectId directly
            if (acadObjectId is ObjectIdAdapter adapter)
                return (ObjectId)adapter;

            throw new InvalidCastException("Cannot convert IAcadObjectId to ObjectId");
        }

        /// <summary>
        /// Wraps an ObjectId in an IAcadObjectId
        /// </summary>
        public static ObroTia.Abstractions.AutoCAD.DatabaseServices.IAcadObjectId ToAcadObjectId(this ObjectId objectId) => new ObjectIdAdapter(objectId);
    }
}
