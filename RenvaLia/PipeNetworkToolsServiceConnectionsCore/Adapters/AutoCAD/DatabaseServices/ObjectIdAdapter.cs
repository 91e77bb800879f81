/*
 * Wraps an AutoCAD ObjectId behind the IAcadObjectId interface and forwards each status property
 * to the wrapped id. IsValid goes through the ObjectIdExtensions helper, and Handle is turned into
 * its string form.
 */
using Autodesk.AutoCAD.DatabaseServices;
using RenvaLia.Extensions.AutoCAD;

namespace PipeNetworkToolsServiceConnectionsCore.Adapters.AutoCAD.DatabaseServices;

/// <summary>
/// Adapter for AutoCAD's ObjectId class
/// </summary>
public class ObjectIdAdapter : ObroTia.Abstractions.AutoCAD.DatabaseServices.IAcadObjectId
{
    private readonly ObjectId _objId;

    public ObjectIdAdapter(ObjectId objId) => _objId = objId;

    public bool IsResident => _objId.IsResident;
    public bool IsEffectivelyErased => _objId.IsEffectivelyErased;
    public bool IsErased => _objId.IsErased;
    public bool IsWellBehaved => _objId.IsWellBehaved;
    public bool IsValid => ObjectIdExtensions.IsValid(_objId);
    public bool IsNull => _objId.IsNull;

    public string Handle => _objId.Handle.ToString();

    /// <summary>
    /// IAcadObjectIdExtensions.ToObjectId uses this cast to get the stored id back unchanged;
    /// casting a null adapter throws on the field access.
    /// </summary>
    public static explicit operator ObjectId(ObjectIdAdapter adapter) => adapter._objId;
}
