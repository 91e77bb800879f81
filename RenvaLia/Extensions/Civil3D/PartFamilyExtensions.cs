/*
 * Fills a parts-list family wrapper with one size wrapper for each part size of a Civil 3D part
 * family; PartsListExtensions calls it once for every family it lists.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using RenvaLia.Utilities;
using ZalteVia.ViewModels.Settings;
using PipeNetworkToolsServiceConnectionsCore.Adapters.AutoCAD.DatabaseServices;
using System;
using System.Collections.Generic;

namespace RenvaLia.Extensions.Civil3D
{
    public static class PartFamilyExtensions
    {
        public static void GetPartSizes(this PartFamily partFamily, VmPartsListPartFamilyWrapper partsListFamily, bool isPipe)
        {
            // Replaces any earlier list, so repeated calls do not pile up entries.
            partsListFamily.PartSizes = new List<VmPartsListPartSizeWrapper>();
            for (int i = 0; i < partFamily.PartSizeCount; i++)
            {
                try
                { 
                    var objectId = partFamily[i];
                    // Ids that do not open as a PartSize are skipped.
                    if (!(objectId.GetObject(OpenMode.ForRead) is PartSize partSize))
                        continue;

                    partsListFamily.PartSizes.Add(new VmPartsListPartSizeWrapper(isPipe)
                    {
                        Name = partSize.Name,
                        PartSizeId = new ObjectIdAdapter(partSize.ObjectId),
                        PartSizeName = partSize.Name,
                        PartFamilyId = new ObjectIdAdapter(partFamily.ObjectId)
                    });
                    
                }
                catch (Exception e)
                {
                    // An error on one size is logged and the loop moves on, so one bad size still
                    // leaves the others listed.
                    Utils.WriteDebugMessage(e);
                    continue;
                }
            }
        }
    }
}
