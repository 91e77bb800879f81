/*
 * Carries one part size's name and id along with the id of its family; the constructor only
 * chooses the pipe or structure icon, and callers fill in the rest.
 */
using ObroTia.Abstractions.AutoCAD.DatabaseServices;
using PipeNetworkTools.Graphics;

namespace ZalteVia.ViewModels.Settings
{
    public class VmPartsListPartSizeWrapper : BaseViewModel
    {
        public IAcadObjectId PartSizeId { get; set; }
        public string PartSizeName { get; set; }
        public IAcadObjectId PartFamilyId { get; set; }
        public VmPartsListPartSizeWrapper(bool isPipe) : base(isPipe?Icons.Pipe_Domain:Icons.Structure_Domain)
        {
        }

        public override SCSettings.SettingsSCBase ToModel()
        {
            throw new System.NotImplementedException();
        }
        public bool IsExpanded { get; set; }
    }
}
