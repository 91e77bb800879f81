/*
 * Wraps one part family with its name, its object id and the sizes it offers, and takes the pipe
 * or structure icon according to isPipe.
 */
using ObroTia.Abstractions.AutoCAD.DatabaseServices;
using System.Collections.Generic;
using System.Linq;
using PipeNetworkTools.Graphics;

namespace ZalteVia.ViewModels.Settings
{
    public class VmPartsListPartFamilyWrapper : BaseViewModel
    {
        public IAcadObjectId PartFamilyId { get; set; }
        public string PartFamilyName { get; set; }
        public ICollection<VmPartsListPartSizeWrapper> PartSizes { get; set; }
        /// <summary>
        /// Computed on each read as the first size whose IsSelected is true, or null when no size
        /// is selected.
        /// </summary>
        public VmPartsListPartSizeWrapper SelectedItem => PartSizes.FirstOrDefault(i => i.IsSelected);
        public VmPartsListPartFamilyWrapper(string partFamilyName, IAcadObjectId partFamilyId, bool isPipe) : base(isPipe ? Icons.Pipe_Domain : Icons.Structure_Domain)
        {
            PartFamilyName = partFamilyName;
            // The name is stored both as PartFamilyName and as the base Name.
            Name = partFamilyName;
            PartFamilyId = partFamilyId;
        }

        public override SCSettings.SettingsSCBase ToModel()
        {
            throw new System.NotImplementedException();
        }
    }
}
