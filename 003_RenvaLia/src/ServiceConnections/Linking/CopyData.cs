/*
 * Holds a service connection type with the AutoCAD object ids gathered for it, starting from an
 * empty id list.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System.Collections.Generic;

namespace RenvaLia.ServiceConnections.Linking;

public class CopyData
{
    public SCSettings.Enums.ServiceConnectionType ServConnType { get; set; }

    public List<ObjectId> CopiedObjIds { get; set; }

    public CopyData(SCSettings.Enums.ServiceConnectionType servConnType)
    {
        // Starting empty lets callers add ids right away without creating the list first.
        CopiedObjIds = new List<ObjectId>();
        ServConnType = servConnType;
    }
}
