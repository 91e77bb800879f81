/*
 * Builds view-model wrappers for every part family of one domain in a Civil 3D parts list, each
 * wrapper filled with its sizes.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using PipeNetworkToolsServiceConnectionsCore.Adapters.AutoCAD.DatabaseServices;
using ZalteVia.ViewModels.Settings;
using System.Collections.Generic;
using System.Linq;

namespace RenvaLia.Extensions.Civil3D
{
    public static class PartsListExtensions
    {
        public static List<VmPartsListPartFamilyWrapper> GetPartFamiliesByDomain(this PartsList partsList, DomainType domainType)
        {
            return partsList.GetPartFamilyIdsByDomain(domainType).OfType<ObjectId>().Select(x => x.GetObject(OpenMode.ForRead))
                .OfType<PartFamily>()
                .Select(partFamily =>
                {
                    // isPipe is true only for DomainType.Pipe, and GetPartSizes passes the same
                    // flag to every size wrapper it adds to this family wrapper.
                    var partsListFamily = new VmPartsListPartFamilyWrapper(partFamily.Name, new ObjectIdAdapter(partFamily.ObjectId), domainType == DomainType.Pipe);
                    partFamily.GetPartSizes(partsListFamily, domainType == DomainType.Pipe);
                    return partsListFamily;
                }).ToList();
        }
    }
}
