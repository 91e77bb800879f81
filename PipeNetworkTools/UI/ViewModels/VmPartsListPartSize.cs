/*
 * Holds one part size row: database id, name, owning family id, and selection and expansion flags
 * for binding.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace PipeNetworkTools.UI.ViewModels
{
    public class VmPartsListPartSize : VmPNPTContainerBase
    {
        public ObjectId PartSizeId { get; set; }
        public string PartSizeName { get; set; }
        public ObjectId PartFamilyId { get; set; }
        public bool IsSelected { get; set; }
        public bool IsExpanded { get; set; }
    }
}
