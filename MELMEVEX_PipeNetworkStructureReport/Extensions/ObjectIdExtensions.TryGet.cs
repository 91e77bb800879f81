using Autodesk.AutoCAD.DatabaseServices;

namespace PipeNetworkStructureReport.Extensions
{
  public static partial class ObjectIdExtensions
  {
    /// <summary>
    /// Opens the object in the top transaction; null for an invalid or erased id, an object of
    /// another type, or an object that cannot be opened in that mode.
    /// </summary>
    public static T TryGet<T>(this ObjectId objId, OpenMode mode) where T : DBObject
    {
      if (!objId.IsValid()) return null;
      try
      {
        return objId.GetObject(mode) as T;
      }
      catch (Autodesk.AutoCAD.Runtime.Exception)
      {
        return null;
      }
    }
  }
}
