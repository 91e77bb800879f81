/*
 * Backs a dialog in which the user picks a structure part size from the parts list of a chosen
 * pipe. The dialog also collects optional surface, alignment and structure rule set names and a
 * flag to run the rule set. Setting SelectedPipeId looks up that pipe's parts list name and id,
 * which PartsListName and PartsList then read; PartsList opens the active drawing read-only to
 * build the structure part families and their sizes. The surface, alignment and rule set lists are
 * rebuilt from the drawing on each read, each led by a "none" entry, and wrapped in sorted,
 * grouped views for binding. Choosing a size enables the Apply button, and CommandSelect closes
 * the dialog with a true result only once a size is chosen.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using FlexLicense;
using PipeNetworkTools.Graphics;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.Localization;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace PipeNetworkTools.UI.ViewModels
{
    public class VmSelectStructurePart : VmPNPTContainerBase
    {
        private ObjectId _selectedPipeId;
        private string _selectedPipeNetworkPartsList;
        private ListItem _selectedSurface;
        private ListItem _selectedAlignment;
        private ListItem _selectedRuleSet;
        private bool _runRuleSet;
        private string _selectedPartName;
        /// <summary>
        /// Id of the pipe's parts list, filled by the SelectedPipeId setter; PartsList opens this
        /// id, so it keeps its default value until a pipe is set.
        /// </summary>
        private ObjectId _selectedPipeNetworkPartsListId;
        private VmPartsListPartSize _selectedPartSize;
        /// <summary>
        /// Supplies the app name for the window title; it stays null when the parameterless
        /// constructor is used.
        /// </summary>
        private FlexAppData _appData;

        public ICollectionView RuleSetsView
        {
            get
            {
                // RuleSets builds a new collection on each read, so this gets the default view of
                // that new collection and adds grouping and sorting by Text to it.
                var collectionView = CollectionViewSource.GetDefaultView(RuleSets);
                collectionView.GroupDescriptions.Add(new PropertyGroupDescription("Text"));
                collectionView.SortDescriptions.Add(new SortDescription("Text", ListSortDirection.Ascending));
                return collectionView;
            }
        }
        public ICollectionView AlignmentsView
        {
            get
            {
                var collectionView = CollectionViewSource.GetDefaultView(Alignments);
                collectionView.GroupDescriptions.Add(new PropertyGroupDescription("Text"));
                collectionView.SortDescriptions.Add(new SortDescription("Text", ListSortDirection.Ascending));
                return collectionView;
            }
        }
        public ICollectionView SurfacesView
        {
            get
            {
                var collectionView = CollectionViewSource.GetDefaultView(Surfaces);
                collectionView.GroupDescriptions.Add(new PropertyGroupDescription("Text"));
                collectionView.SortDescriptions.Add(new SortDescription("Text", ListSortDirection.Ascending));
                return collectionView;
            }
        }
        public ICollectionView PartsListView
        {
            get
            {
                var collectionView = CollectionViewSource.GetDefaultView(PartsList);
                // Families are grouped and sorted by PartFamilyName, and each family carries its
                // own PartSizes list for nested display.
                collectionView.GroupDescriptions.Add(new PropertyGroupDescription("PartFamilyName"));
                collectionView.SortDescriptions.Add(new SortDescription("PartFamilyName", ListSortDirection.Ascending));
                return collectionView;
            }
        }
        public ObjectId SelectedPipeId
        {
            get
            {
                return _selectedPipeId;
            }
            set
            {
                _selectedPipeId = value;
                // These two lookups feed PartsListName and PartsList. Only SelectedPipeId is
                // announced below, so those pick up the new pipe the next time a binding reads
                // them.
                _selectedPipeNetworkPartsList = GenPipeNetworkFunctions.GetPartsListName(_selectedPipeId);
                _selectedPipeNetworkPartsListId = GenPipeNetworkFunctions.GetPartsListId(_selectedPipeId);
                // Reflection resolves to the literal property name. The string must match a
                // property of this class, or GetProperty returns null and reading Name throws.
                OnPropertyChanged(MethodBase.GetCurrentMethod().DeclaringType.GetProperty("SelectedPipeId").Name);

            }
        }
        public ObservableCollection<ListItem> RuleSets
        {
            get
            {
                var oc = new ObservableCollection<ListItem>();
                // The "none" entry goes first with no icon, so index 0 is always that entry and
                // the SelectedRuleSetName getter can fall back to it even when the drawing holds
                // no rule sets.
                oc.Add(new ListItem(RaldaTia.Localization.UIStrings.FilterListItemNone, String.Empty, 20, 20, String.Empty));

                foreach (var item in GenC3DFunctions.GetStructureRuleSetNames(false))
                {
                    oc.Add(new ListItem(item, Icons.Structure_Rule, 20, 20, String.Empty));
                }
                return oc;
            }
        }
        public ObservableCollection<ListItem> Alignments
        {
            get
            {
                var oc = new ObservableCollection<ListItem>();
                oc.Add(new ListItem(RaldaTia.Localization.UIStrings.FilterListItemNone, String.Empty, 20, 20, String.Empty));

                foreach (var item in GenAlignmentFunctions.GetListOfAlignmentsInDwg(false))
                {
                    oc.Add(new ListItem(item, Icons.Alignment, 20, 20, String.Empty));
                }

                return oc;
            }
        }

        public ObservableCollection<ListItem> Surfaces
        {
            get
            {
                var oc = new ObservableCollection<ListItem>();
                oc.Add(new ListItem(RaldaTia.Localization.UIStrings.FilterListItemNone, String.Empty, 20, 20, String.Empty));

                foreach (var item in GenSurfaceFunctions.GetListOfSurfacesInDwg(false))
                {
                    oc.Add(new ListItem(item, Icons.Surface, 20, 20, String.Empty));
                }

                return oc;
            }
        }

        public string SelectedSurfaceName
        {
            get
            {
                // With nothing chosen yet, the getter reports the leading "none" entry of a
                // freshly rebuilt Surfaces list.
                if (_selectedSurface == null)
                {
                    return Surfaces[0].Text;
                }
                return _selectedSurface.Text;
            }
            set
            {
                // Matching is by display text against a freshly built list. A name that is not
                // found leaves the selection unchanged and raises no change, and duplicate names
                // resolve to the first match.
                var item = Surfaces.Where(x => x.Text == value);
                if (item.Any())
                {
                    _selectedSurface = item.First();
                    OnPropertyChanged(MethodBase.GetCurrentMethod().DeclaringType.GetProperty("SelectedSurfaceName").Name);
                }
            }
        }
        public string SelectedAlignmentName
        {
            get
            {
                if (_selectedAlignment == null)
                {
                    return Alignments[0].Text;
                }
                return _selectedAlignment.Text;
            }
            set
            {
                var item = Alignments.Where(x => x.Text == value);
                if (item.Any())
                {
                    _selectedAlignment = item.First();
                    OnPropertyChanged(MethodBase.GetCurrentMethod().DeclaringType.GetProperty("SelectedAlignmentName").Name);
                }
            }
        }
        public string SelectedRuleSetName
        {
            get
            {
                if (_selectedRuleSet == null)
                {
                    return RuleSets[0].Text;
                }
                return _selectedRuleSet.Text;
            }
            set
            {
                var item = RuleSets.Where(x => x.Text == value);
                if (item.Any())
                {
                    _selectedRuleSet = item.First();
                    OnPropertyChanged(MethodBase.GetCurrentMethod().DeclaringType.GetProperty("SelectedRuleSetName").Name);
                }
            }
        }
        public bool RunRuleSet
        {
            get
            {
                return _runRuleSet;
            }
            set
            {
                _runRuleSet = value;
                OnPropertyChanged(MethodBase.GetCurrentMethod().DeclaringType.GetProperty("RunRuleSet").Name);
            }
        }
        public string SelectedPart
        {
            get
            {
                return _selectedPartName;
            }
            set
            {
                _selectedPartName = value;
                OnPropertyChanged(MethodBase.GetCurrentMethod().DeclaringType.GetProperty("SelectedPart").Name);
            }
        }

        public string PartsListName
        {
            get
            {
                return _selectedPipeNetworkPartsList;
            }
        }

        public VmPartsListPartSize SelectedPartSize
        {
            get
            {
                return _selectedPartSize;
            }
            set
            {
                _selectedPartSize = value;

                // The Apply button is enabled exactly when a size is chosen, so clearing the
                // selection to null disables it again.
                if (value == null)
                {
                    ButtonApplyIsEnabled = false;
                }
                else
                {
                    ButtonApplyIsEnabled = true;
                }

                OnPropertyChanged(MethodBase.GetCurrentMethod().DeclaringType.GetProperty("SelectedPartSize").Name);
            }
        }

        public ObservableCollection<VmPartsListPartFamily> PartsList
        {
            get
            {
                var oc = new ObservableCollection<VmPartsListPartFamily>();

                // Reads run inside a transaction on the active drawing, which is aborted at the
                // end because nothing is changed.
                using (var t = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
                {
                    try
                    {
                        // The 'as' cast yields null if the object is not a PartsList, and the call
                        // below then throws into the outer catch.
                        var qty = t.GetObject(_selectedPipeNetworkPartsListId, OpenMode.ForRead) as PartsList;

                        // Only structure-based families are listed, so pipe families in the same
                        // parts list are left out.
                        var objectIdBasedPartFamilies = qty.GetPartFamilyIdsByDomain(DomainType.StructureBased);
                        foreach (var item in objectIdBasedPartFamilies)
                        {
                            var pf = t.GetObject(item, OpenMode.ForRead) as PartFamily;
                            var vmPartFamily = new VmPartsListPartFamily();
                            vmPartFamily.PartFamilyName = pf.Name;
                            vmPartFamily.PartFamilyId = pf.ObjectId;
                            vmPartFamily.PartSizes = new ObservableCollection<VmPartsListPartSize>();

                            // Sizes are opened by index from 0 to PartSizeCount - 1, so a family
                            // with three sizes reads indexes 0, 1 and 2.
                            for (int i = 0; i < pf.PartSizeCount; i++)
                            {
                                // A size that fails to open is skipped, and the family is still
                                // added with the sizes that did load.
                                try
                                {
                                    var ps = pf[i].GetObject(OpenMode.ForRead) as PartSize;

                                    var vmPartSize = new VmPartsListPartSize();
                                    vmPartSize.PartSizeId = ps.ObjectId;
                                    vmPartSize.PartSizeName = ps.Name;
                                    vmPartSize.PartFamilyId = pf.ObjectId;

                                    vmPartFamily.PartSizes.Add(vmPartSize);
                                }
                                catch (System.Exception) { }
                            }
                            oc.Add(vmPartFamily);
                        }
                    }
                    catch (System.Exception) { }
                    // Any failure above, such as a parts list id that does not open, leaves the
                    // families gathered so far. The transaction is still aborted and that partial
                    // list is returned.
                    t.Abort();
                }
                return oc;
            }
        }

        public VmSelectStructurePart()
        { }
        /// <summary>
        /// Settings is passed by ref but stored through the base Settings property. The Apply
        /// button starts disabled until a part size is chosen.
        /// </summary>
        public VmSelectStructurePart(ref Settings.SettingsSplitPipeWithStructure settings, FlexAppData appData)
        {
            Settings = settings;

            HelpVisibility = true;
            WindowHeight = 550;
            WindowWidth = 500;
            ButtonApplyIsEnabled = false;
            _appData = appData;
            // Must run after Settings and _appData are assigned, because it reads both.
            SetValuesFromSettings();
        }

        private void SetValuesFromSettings()
        {
            // The cast throws unless the stored settings are a SettingsSplitPipeWithStructure.
            var _settings = (Settings.SettingsSplitPipeWithStructure)Settings;
            WindowTitle = _appData.AppName + " | " + _settings.CommandName;
            CommandName = _settings.CommandName;
            CommandIconPath = Commands.SplitPipe;
            WindowIconPath = Ui.AppLogo;
        }
        #region Apply
        private ICommand _select;
        public ICommand CommandSelect
        {
            get
            {
                // The command is created on first read and cached in _select.
                return _select ?? (_select = new RelayCommand(x =>
                {
                    // The parameter is expected to be the dialog Window; with no window or no size
                    // chosen, the command does nothing.
                    if (x != null)
                    {
                        if (SelectedPartSize != null)
                        {
                            
                            ((Window)x).DialogResult = true;
                            ((Window)x).Close();
                        }
                    }
                }));
            }
        }
        #endregion
    }
}
