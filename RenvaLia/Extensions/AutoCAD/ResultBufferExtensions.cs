/*
 * Turns a ResultBuffer of ObjectId values, such as one read from an Xrecord, into an
 * ObjectIdCollection, optionally dropping unusable ids; a null buffer gives an empty collection.
 */
using Autodesk.AutoCAD.DatabaseServices;
using RenvaLia.Extensions.AutoCAD;

namespace RenvaLia.Extensions.AutoCAD
{
    public static class ResultBufferExtensions
    {
        public static ObjectIdCollection ToObjectIds(this ResultBuffer resultBuffer, bool returnDeleted)
        {
            ObjectIdCollection objectIds = new ObjectIdCollection();
            if ((ResultBuffer)null != resultBuffer)
            {
                ResultBufferEnumerator iter = resultBuffer.GetEnumerator();
                while (iter.MoveNext())
                {
                    TypedValue typedValue = iter.Current;
                    // Every value must be an ObjectId; any other type throws an
                    // InvalidCastException here.
                    ObjectId objectId = (ObjectId)typedValue.Value;
                    // With returnDeleted true every id is kept, null and erased ones included.
                    if (returnDeleted || ((ObjectId.Null != objectId) && objectId.IsValid && !objectId.IsErased))
                    {
                        objectIds.Add(objectId);
                    }
                }
            }
            return objectIds;
        }
    }
}
