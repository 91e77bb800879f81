/*
 * Small ObjectId helpers. One checks that an id is usable. The other four open the object for read
 * or write through TryGet, either typed as T or as a plain DBObject.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace PipeNetworkStructureReport.Extensions
{
  public static partial class ObjectIdExtensions
  {
    /// <summary>
    /// This counts as valid only when the id is valid in itself, is not null and does not point to
    /// an erased object.
    /// </summary>
    public static bool IsValid(this ObjectId objId)
    {
      return objId.IsValid && !objId.IsNull && !objId.IsErased;
    }

    public static T TryGetForRead<T>(this ObjectId objId) where T : DBObject => objId.TryGet<T>(OpenMode.ForRead);
    public static T TryGetForWrite<T>(this ObjectId objId) where T : DBObject => objId.TryGet<T>(OpenMode.ForWrite);
    public static DBObject TryGetForRead(this ObjectId objId) => objId.TryGet<DBObject>(OpenMode.ForRead);
    public static DBObject TryGetForWrite(this ObjectId objId) => objId.TryGet<DBObject>(OpenMode.ForWrite);
  }
}
