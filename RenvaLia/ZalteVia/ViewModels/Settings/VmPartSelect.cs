/*
 * Lets a user pick one part by narrowing a parts list to a family and then to a size, for either
 * structures or pipes. Setting PartsList refills PartFamilies and selects its first family.
 * Setting PartFamily in turn selects that family's first size, so each higher choice sets defaults
 * for the levels below it. The parts lists and the message service are reached through
 * Parent.Parent.Parent. The second constructor restores a saved selection by name, writing a
 * message and falling back to the first entry at each level whose name is not found; ToModel
 * writes the three names back out.
 */
using PipeNetworkTools.Graphics;
using ObroTia.Alias;
using ZalteVia.ViewModels.Settings.Templates;
using System.Collections.ObjectModel;
using System.Linq;

namespace ZalteVia.ViewModels.Settings
{
    public class VmPartSelect : BaseViewModel
    {
		#region Fields
		private VmPartsList _partsList;
        private VmPartsListPartFamilyWrapper _partFamily;
        private VmPartsListPartSizeWrapper _partSize;
        #endregion
        #region Properties
        public VmTemplateBase Parent { get; set; }
        public VmPartsList PartsList
		{
			get { return _partsList; }
			set {
				SetProperty(ref _partsList, value);
                // Runs after the field is updated because the refill reads _partsList; it replaces
                // any earlier family and size choice with the first entries of the new list.
                UpdateFamiliesPartsAndSizes();
            }
		}

        /// <summary>
        /// Takes StructureFamilies or PipeFamilies according to IsStructureSelect, so
        /// IsStructureSelect must be set before this runs.
        /// </summary>
        private void UpdateFamiliesPartsAndSizes()
        {
            PartFamilies.Clear();
            // With no parts list the collection is left empty, but PartFamily and PartSize keep
            // their previous values.
            if (_partsList == null) return;
            if (IsStructureSelect)
            {
                foreach (var family in _partsList.StructureFamilies)
                {
                    PartFamilies.Add(family);
                }
            }
            else
            {
                foreach (var family in _partsList.PipeFamilies)
                {
                    PartFamilies.Add(family);
                }
            }
            // This is null when the chosen list has no families, and the PartFamily setter then
            // leaves PartSize unchanged.
            PartFamily = PartFamilies.FirstOrDefault();
        }

        public ObservableCollection<VmPartsListPartFamilyWrapper> PartFamilies { get; set; }
        public VmPartsListPartFamilyWrapper PartFamily
        {
            get { return _partFamily; }
            set { SetProperty(ref _partFamily, value);
                if (_partFamily == null) return;
                // Resets the size to the first one of the new family, or to null if the family has
                // no sizes.
                PartSize = _partFamily.PartSizes.FirstOrDefault();
            }
        }
        public VmPartsListPartSizeWrapper PartSize
        {
            get { return _partSize ; }
            set { SetProperty(ref _partSize, value); }
        }
        public bool IsStructureSelect { get; set; }
        #endregion
        public VmPartSelect(VmTemplateBase parent, bool isStructureSelect) : base(isStructureSelect ? Icons.Structure_PartList : Icons.Pipe_PartList)
        {
            Parent = parent;
            PartFamilies = new ObservableCollection<VmPartsListPartFamilyWrapper>();
            IsStructureSelect = isStructureSelect;
            // Fills the field directly so the refill below runs once, after IsStructureSelect is
            // known.
            _partsList = Parent.Parent.Parent.PartsLists.FirstOrDefault();
            UpdateFamiliesPartsAndSizes();
        }
        public VmPartSelect(VmTemplateBase parent, SCSettings.SettingsPartSelect mPartSelect) : base(mPartSelect.IsStructureSelect ? Icons.Structure_PartList : Icons.Pipe_PartList)
        {
            Parent = parent;
            PartFamilies = new ObservableCollection<VmPartsListPartFamilyWrapper>();
            IsStructureSelect = mPartSelect.IsStructureSelect;
            _partsList = Parent.Parent.Parent.PartsLists.FirstOrDefault();
            // Going through the setter refills PartFamilies and sets a default family and size,
            // which the lookups below overwrite when the names match.
            PartsList = Parent.Parent.Parent.PartsLists.FirstOrDefault(x=>x.Name==mPartSelect.PartsListName);
            if (PartsList == null)
            {
                Parent.Parent.Parent.ServiceConnectionService.WriteMessage(UIStringsAlias.VmPartSelectPartsListNotFound + ": " + mPartSelect.PartsListName);
                PartsList = Parent.Parent.Parent.PartsLists.FirstOrDefault();
            }
            // Searches the same lists that fill PartFamilies, so a match is one of its items.
            PartFamily = IsStructureSelect ?
                PartsList.StructureFamilies.FirstOrDefault(x => x.PartFamilyName == mPartSelect.PartFamilyName) :
                PartsList.PipeFamilies.FirstOrDefault(x => x.PartFamilyName == mPartSelect.PartFamilyName);
            if (PartFamily == null)
            {
                Parent.Parent.Parent.ServiceConnectionService.WriteMessage(UIStringsAlias.VmPartSelectPartsFamilyNotFound + ": " +mPartSelect.PartFamilyName);
                PartFamily = IsStructureSelect ? PartsList.StructureFamilies.FirstOrDefault() : PartsList.PipeFamilies.FirstOrDefault();
            }
            // Written to the field rather than through PartSize; the PartFamily setter has already
            // put the first size there, and a name match replaces it.
            _partSize = PartFamily?.PartSizes.FirstOrDefault(x => x.PartSizeName == mPartSelect.PartSizeName);
            if (_partSize == null)
            {
                Parent.Parent.Parent.ServiceConnectionService.WriteMessage(UIStringsAlias.VmPartSelectPartsPartSizeNotFound + ": " + mPartSelect.PartSizeName);
                PartSize = PartFamily?.PartSizes.FirstOrDefault();
            }
        }

        /// <summary>
        /// Joins the three names with no separator, and a missing level adds nothing: list A,
        /// family B and no size give AB.
        /// </summary>
        public string GetPartInfoString()
        {
            return PartsList?.Name + PartFamily?.PartFamilyName + PartSize?.PartSizeName;
        }

        public bool IsComplete()
        {
            return PartsList != null && PartFamily != null && PartSize != null;
        }

        /// <summary>
        /// A level that has no selection is saved as a null name.
        /// </summary>
        public override SCSettings.SettingsSCBase ToModel()
        {
            return new SCSettings.SettingsPartSelect
            {
                PartsListName = PartsList?.Name,
                PartFamilyName = PartFamily?.PartFamilyName,
                PartSizeName = PartSize?.PartSizeName,
                IsStructureSelect = IsStructureSelect
            };
        }
    }
}
