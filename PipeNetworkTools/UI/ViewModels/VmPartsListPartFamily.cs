/*
 * Holds one part family from a parts list with its sizes; SelectedItem returns the first size
 * flagged IsSelected, or null when none is.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System.Collections.Generic;
using System.Linq;

namespace PipeNetworkTools.UI.ViewModels
{
    public class VmPartsListPartFamily : VmPNPTContainerBase
    {
        public ObjectId PartFamilyId { get; set; }
        public string PartFamilyName { get; set; }
        public ICollection<VmPartsListPartSize> PartSizes { get; set; }
        public VmPartsListPartSize SelectedItem => PartSizes.FirstOrDefault(i => i.IsSelected);
    }
}
