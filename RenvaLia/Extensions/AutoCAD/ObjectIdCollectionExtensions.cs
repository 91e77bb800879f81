/*
 * Filters an ObjectId collection either into a list of live ids of one DXF class or into a
 * ResultBuffer of soft pointers, dropping null and erased ids in both cases.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace RenvaLia.Extensions.AutoCAD
{
    public static class ObjectIdCollectionExtensions

    {
        #region Public Methods

        public static List<ObjectId> ToCleanObjectIdList(this ObjectIdCollection objIds, string dxfName)
        {
            var ids = new List<ObjectId>();
            foreach (ObjectId objId in objIds)
            {
                // The class name match ignores case, and the input order is kept.
                if (objId.IsErased || objId.IsNull ||
                    !objId.ObjectClass.DxfName.Equals(dxfName, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                ids.Add(objId);
            }

            return ids;
        }

        public static ResultBuffer ToResultBuffer(this ObjectIdCollection objIds)
        {
            // The caller owns the returned buffer, which is empty when no id passes.
            var resultBuffer = new ResultBuffer();
            foreach (ObjectId objId in objIds)
            {
                if (!objId.IsNull && objId.IsValid && !objId.IsErased)
                    resultBuffer.Add(new TypedValue((int)DxfCode.SoftPointerId, objId));
            }

            return resultBuffer;
        }

        #endregion
    }
}
