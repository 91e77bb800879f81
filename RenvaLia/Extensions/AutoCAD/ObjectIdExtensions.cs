/*
 * Checks ObjectIds before use and wraps opening or erasing them, so an unusable id gives null or
 * no action instead of a call on a bad id.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace RenvaLia.Extensions.AutoCAD
{
    public static class ObjectIdExtensions
    {
        #region Public Methods

        public static bool IsValid(this ObjectId objId)
        {
            // Here IsValid is the ObjectId property; the parenthesised calls below resolve to this
            // method, which also rejects null, erased and effectively erased ids.
            return objId.IsValid
                   && !objId.IsNull
                   && !objId.IsErased
                   && !objId.IsEffectivelyErased;
        }

        public static void Delete(this ObjectId objId)
        {
            if (!objId.IsValid())
            {
                return;
            }

            // GetObject goes through the top transaction, so one must be active; ids of objects
            // that are not entities are left alone.
            if (!(objId.GetObject(OpenMode.ForWrite) is Entity ent))
            {
                return;
            }

            ent.Erase();
        }

        public static DBObject TryGet(this ObjectId objId, OpenMode openMode)
        {
            // Don't let an exception to happen with !IsValid
            if (!objId.IsValid())
            {
                return null;
            }

            var dbObj = objId.GetObject(openMode);
            if (dbObj != null)
            {
                return dbObj;
            }

            return null;
        }

        public static DBObject TryGetForRead(this ObjectId objId)
        {
            return TryGet(objId, OpenMode.ForRead);
        }

        public static DBObject TryGetForWrite(this ObjectId objId)
        {
            return TryGet(objId, OpenMode.ForWrite);
        }

        #endregion
    }
}
