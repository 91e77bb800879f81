using Autodesk.AutoCAD.DatabaseServices;

namespace RenvaLia.Extensions
{
    public static class stringExtensions
    {
        /// <summary>
        /// Extension method to convert handle string into Object id for
        /// current Database
        /// </summary>
        /// <param name="value">Handle value as string</param>
        /// <returns>Object id matching the handle's value</returns>
        public static ObjectId ToObjectId(this string value)
        {
            try
            {
                // Handle "0" is treated as no object without looking in any database.
                if (value == "0")
                    return ObjectId.Null;

                //Get Current database
                var db = HostApplicationServices.WorkingDatabase;

                //Get objectId for value on current database
                var objectId = ToObjectId(value, db);

                //if Nonempty objectid is validated
                if (!objectId.IsNull)
                    return objectId;

                //searching host database of all host drawing first
                using (var xrefGraph = db.GetHostDwgXrefGraph(true))
                {
                    for (var i = 0; i < xrefGraph.NumNodes; i++)
                    {
                        using (var xrefNode = xrefGraph.GetXrefNode(i))
                        {
                            // Nodes without a block record, such as the host node, are skipped.
                            if (xrefNode.BlockTableRecordId.IsNull)
                                continue;
                            // Opening the block record requires an active transaction; any
                            // exception ends in a null id.
                            var _ = xrefNode.BlockTableRecordId.GetObject(OpenMode.ForRead) as BlockTableRecord;

                            objectId = ToObjectId(value, xrefNode.Database);
                            if (!objectId.IsNull)
                            {
                                return objectId;
                            }
                        }
                    }
                }

                return ObjectId.Null;
            }
            catch (System.Exception)
            {
                // Any failure, including a missing transaction, gives a null id rather than an
                // error.
                return ObjectId.Null;
            }
        }

        /// <summary>
        /// Extension method to convert handle string into Object id for
        /// given Database
        /// </summary>
        /// <param name="value">Handle value as string</param>
        /// <param name="db">Database object to convert object id</param>
        /// <returns>Object id matching the handle's value</returns>
        public static ObjectId ToObjectId(this string value, Database db)
        {
            try
            {
                // The handle text is read as hexadecimal; text that does not parse gives a null
                // id.
                var intValue = System.Convert.ToInt64(value, 16);

                var handle = new Handle(intValue);
                // Passing false asks only for an existing id, so an unknown handle yields a null
                // id through the catch.
                return db.GetObjectId(false, handle, 0);
            }
            catch (System.Exception)
            {
                return ObjectId.Null;
            }
        }
    }
}
