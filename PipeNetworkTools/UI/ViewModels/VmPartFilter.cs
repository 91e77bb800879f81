/*
 * Splits a picked set of pipe-network part ids into pipes and structures and builds, for each
 * kind, a list of distinct part names that the dialog shows for choosing. Structure names can
 * first be narrowed by structure depth or by the inner or outer height or width of connected
 * pipes, using a chosen operator and value. Every filter setter stores its value and then reruns
 * FilterStructureList, which rebuilds FilteredStructurePartNames and raises change notices.
 * FilteredStructureCollection and FilteredPipeCollection are recomputed on every read, keeping
 * only parts whose name text appears in SelectedStructurePartNames or SelectedPipePartNames. The
 * selection collections must be filled before SetDefaultValues runs, because it builds both name
 * lists from them.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.Settings;
using MELMEVEX_AppCoreResources.Core;
using RaldaTia.Localization;
using Settings.Enums;
using Settings;
using RaldaTia.Modules;

namespace PipeNetworkTools.UI.ViewModels
{
    /// <summary>
    /// Dialog view model; the window size, title, command name and icon it sets in SetDefaultValues
    /// are members inherited from VmPNPTContainerBase.
    /// </summary>
    public class VmPartFilter : VmPNPTContainerBase
    {
        /// <summary>
        /// Set only by the second constructor. It picks the text that identifies a part everywhere
        /// in this class: DescriptionOnly uses GetPartSizeName and DescriptionAndSize uses
        /// GetPartDescription, so name lists and id filters always compare like with like.
        /// </summary>
        private Settings.Enums.PartDescriptionMode _partDescriptionMode;
        private ObjectIdCollection _selectedStructureCollection;
        /// <summary>
        /// Structure header text. Example: 12 selected, 2 null structures and 5 filtered gives the
        /// structures header, then " - &lt;count label&gt;: 12 | &lt;null label&gt;: 2 |
        /// &lt;filtered label&gt;: 5".
        /// </summary>
        public string StructuresHeader
        {
            get
            {
                var header = UIStrings.HeaderStructures;
                // The getter of SelectedStructureCollection creates the collection on demand and
                // NullStructuresCollection builds a new one on each read, so both counts are
                // appended even when they are 0.
                if (SelectedStructureCollection != null)
                {
                    header += " - " + UIStrings.LabelCurrentSelectionCount + ": " + SelectedStructureCollection.Count;
                }
                if (NullStructuresCollection != null)
                {
                    header += " | " + UIStrings.LabelNullStructureCount + ": " + NullStructuresCollection.Count;
                }
                // Reading FilteredStructureCollection reruns the whole two-stage filter and
                // queries every selected part, so each header refresh costs one full filter pass.
                if (FilteredStructureCollection.Count > 0)
                {
                    header += " | " + UIStrings.LabelFilteredSelectionCount + ": " + FilteredStructureCollection.Count;
                }
                return header;
            }
        }
        public string PipesHeader
        {
            get
            {
                var header = UIStrings.HeaderPipes;
                // The pipe count is always shown, and the filtered count only when at least one
                // pipe matches a chosen name.
                header += " - Current Selection Count: " + SelectedPipeCollection.Count; ;
                if (FilteredPipeCollection.Count > 0)
                {
                    header += " | " + UIStrings.LabelFilteredSelectionCount + ": " + FilteredPipeCollection.Count;
                }
                return header;
            }
        }
        /// <summary>
        /// Never returns null, because the getter creates an empty collection on first read.
        /// Assigning a new collection raises a notice but does not rerun FilterStructureList, so
        /// the name list keeps its old entries until some filter setter runs.
        /// </summary>
        public ObjectIdCollection SelectedStructureCollection
        {
            get
            {
                if (_selectedStructureCollection == null)
                {
                    _selectedStructureCollection = new ObjectIdCollection();
                }
                return _selectedStructureCollection;
            }
            set
            {
                _selectedStructureCollection = value;
                OnPropertyChanged("SelectedStructureCollection");
            }
        }
        private ObservableCollection<ListItem> _selectedStructurePartNames;
        /// <summary>
        /// Read-only and created on demand. Its entries decide which structure ids
        /// FilteredStructureCollection returns. Nothing in this class adds to it.
        /// </summary>
        public ObservableCollection<ListItem> SelectedStructurePartNames
        {
            get
            {
                if (_selectedStructurePartNames == null)
                {
                    _selectedStructurePartNames = new ObservableCollection<ListItem>();
                }
                return _selectedStructurePartNames;
            }
        }
        /// <summary>
        /// Two stages, recomputed on every read. The first stage narrows the selection by depth or
        /// connected pipe size, or passes it through when no filter option is chosen. The second
        /// stage keeps ids whose name text is in SelectedStructurePartNames. Example: 10
        /// structures, depth &gt; 3.0 keeps 4, and the chosen names match 3 of those, so 3 ids are
        /// returned.
        /// </summary>
        public ObjectIdCollection FilteredStructureCollection
        {
            get
            {
                // Every branch below replaces this empty collection.
                var filtered = new ObjectIdCollection();
                if (FilteringOptionsEnabled)
                {
                    if (FilterDepthEnabled)
                    {
                        filtered = FilterStructureListByDepth();
                    }
                    else
                    {
                        filtered = FilterStructureListByConnectedPipeSize();
                    }
                }
                else
                {
                    // With no filter option, stage one passes along the selection collection
                    // itself rather than a copy. Stage two only reads from it.
                    filtered = SelectedStructureCollection;
                }
                var filteredById = new ObjectIdCollection();
                if (SelectedStructureCollection != null || filtered != null)
                {
                    // The pipe-size filter adds a structure once for each connected pipe that
                    // passes, so the same id can appear several times in filtered. The Contains
                    // check below keeps each id only once.
                    foreach (ObjectId partId in filtered)
                    {
                        // A mode value other than the two cases below adds nothing, so the result
                        // would be empty.
                        switch (_partDescriptionMode)
                        {
                            case global::Settings.Enums.PartDescriptionMode.DescriptionOnly:
                                string descriptionOnly = GenPipeNetworkFunctions.GetPartSizeName(partId);
                                // When no names are chosen, the result is empty rather than
                                // everything that passed stage one.
                                if (SelectedStructurePartNames != null && SelectedStructurePartNames.Count > 0 && SelectedStructurePartNames.Where(p => p.Text == descriptionOnly).Any())
                                {
                                    if (!filteredById.Contains(partId))
                                    {
                                        filteredById.Add(partId);
                                    }
                                }
                                break;
                            case global::Settings.Enums.PartDescriptionMode.DescriptionAndSize:
                                string description = GenPipeNetworkFunctions.GetPartDescription(partId);
                                if (SelectedStructurePartNames != null && SelectedStructurePartNames.Count > 0 && SelectedStructurePartNames.Where(p => p.Text == description).Any())
                                {
                                    if (!filteredById.Contains(partId))
                                    {
                                        filteredById.Add(partId);
                                    }
                                }
                                break;
                        }

                    }
                }
                return filteredById;
            }
        }
        private ObservableCollection<ListItem> _filteredStructureNameList;
        /// <summary>
        /// Distinct structure names produced by the first filter stage. FilterStructureList clears
        /// and refills it in place. The setter is used only when the getter would return null.
        /// </summary>
        public ObservableCollection<ListItem> FilteredStructurePartNames
        {
            get
            {
                if (_filteredStructureNameList == null)
                {
                    _filteredStructureNameList = new ObservableCollection<ListItem>();
                }
                return _filteredStructureNameList;
            }
            set
            {
                _filteredStructureNameList = value;
                OnPropertyChanged("FilteredStructurePartNames");
            }
        }
        private ObjectIdCollection _selectedPipeCollection;
        /// <summary>
        /// Works like SelectedStructureCollection: it is created on demand, so callers can add to
        /// it without a null check.
        /// </summary>
        public ObjectIdCollection SelectedPipeCollection
        {
            get
            {
                if (_selectedPipeCollection == null)
                {
                    _selectedPipeCollection = new ObjectIdCollection();
                }
                return _selectedPipeCollection;
            }
            set
            {
                _selectedPipeCollection = value;
                OnPropertyChanged("SelectedPipeCollection");
            }
        }

        private ObservableCollection<ListItem> _selectedPipePartNames;

        /// <summary>
        /// Read-only and created on demand. It holds the pipe names whose pipes
        /// FilteredPipeCollection keeps.
        /// </summary>
        public ObservableCollection<ListItem> SelectedPipePartNames
        {
            get
            {
                if (_selectedPipePartNames == null)
                {
                    _selectedPipePartNames = new ObservableCollection<ListItem>();
                }
                return _selectedPipePartNames;
            }
        }

        /// <summary>
        /// Pipes have no depth or size stage. The result is only the selected pipes whose name text
        /// is among SelectedPipePartNames. Example: 6 pipes, of which 4 share the single chosen
        /// name, gives 4 ids. An empty name list gives an empty result.
        /// </summary>
        public ObjectIdCollection FilteredPipeCollection
        {
            get
            {
                var filteredById = new ObjectIdCollection();
                if (SelectedPipeCollection != null)
                {
                    foreach (ObjectId partId in SelectedPipeCollection)
                    {
                        switch (_partDescriptionMode)
                        {
                            case global::Settings.Enums.PartDescriptionMode.DescriptionOnly:
                                string descriptionOnly = GenPipeNetworkFunctions.GetPartSizeName(partId);
                                if (SelectedPipePartNames != null && SelectedPipePartNames.Count > 0 && SelectedPipePartNames.Where(p => p.Text == descriptionOnly).Any())
                                {
                                    // The selection can hold the same id twice, because the
                                    // constructor adds ids as given. This check keeps each id only
                                    // once.
                                    if (!filteredById.Contains(partId))
                                    {
                                        filteredById.Add(partId);
                                    }
                                }
                                break;
                            case global::Settings.Enums.PartDescriptionMode.DescriptionAndSize:
                                string description = GenPipeNetworkFunctions.GetPartDescription(partId);
                                if (SelectedPipePartNames != null && SelectedPipePartNames.Count > 0 && SelectedPipePartNames.Where(p => p.Text == description).Any())
                                {
                                    if (!filteredById.Contains(partId))
                                    {
                                        filteredById.Add(partId);
                                    }
                                }
                                break;
                        }


                    }
                }

                return filteredById;
            }
        }

        /// <summary>
        /// Distinct names of all selected pipes, filled once by PopulatePipePartList. The filter
        /// setters never rebuild it.
        /// </summary>
        public ObservableCollection<ListItem> FilteredPipePartNames
        {
            get
            {
                if (_filteredPipeNameList == null)
                {
                    _filteredPipeNameList = new ObservableCollection<ListItem>();
                }
                return _filteredPipeNameList;
            }
            set
            {
                _filteredPipeNameList = value;
                OnPropertyChanged("FilteredPipePartNames");
            }
        }

        /// <summary>
        /// Built anew on each read. A structure counts when its part family name equals
        /// StringResources.NullStructure.
        /// </summary>
        public ObjectIdCollection NullStructuresCollection
        {
            get
            {
                var structures = new ObjectIdCollection();
                if (SelectedStructureCollection != null)
                {
                    foreach (ObjectId partId in SelectedStructureCollection)
                    {
                        if (GenPipeNetworkFunctions.GetPartFamilyName(partId) == StringResources.NullStructure)
                        {
                            structures.Add(partId);
                        }
                    }
                }
                return structures;
            }
        }
        private ObservableCollection<ListItem> _filteredPipeNameList;
        private string _selectedFilterOptions;
        private string _selectedFilterConnectedPipeDimension;
        private string _selectedFilterConnectedPipeOperator;
        private double _selectedFilterConnectedPipeSizes;
        private double _selectedFilterStructureDepth;
        private string _selectedStructureMeasureLocation;
        /// <summary>
        /// Plain auto-properties that raise no notice themselves. SelectedFilterOptions raises
        /// their notices by hand after it changes them.
        /// </summary>
        public bool FilteringOptionsEnabled { get; set; }
        public bool FilterDepthEnabled { get; set; }
        /// <summary>
        /// Chooses the filter mode by comparing against the FilterOptions strings: index 0 turns
        /// filtering off, the structure depth item turns on the depth filter, and the other items
        /// turn on the connected pipe size filter.
        /// </summary>
        public string SelectedFilterOptions
        {
            get
            {
                return _selectedFilterOptions;
            }
            set
            {
                // Stored first because FilterConnectedPipeSizes, read just below, looks at
                // SelectedFilterOptions to decide whether to add wall thickness.
                _selectedFilterOptions = value;
                if (value == FilterOptions[0])
                {
                    FilteringOptionsEnabled = false;
                    FilterDepthEnabled = false;
                }
                else
                {
                    FilteringOptionsEnabled = true;
                    if (value != UIStrings.FilterListItemNone)
                    {
                        FilterDepthEnabled = false;
                    }
                }
                // For every mode except depth, the chosen size is reset to the first value of the
                // freshly computed list. Choosing outer size, for example, yields sizes that
                // include twice the wall thickness.
                if (value != UIStrings.FilterListItemStructureDepth)
                {
                    if (FilterConnectedPipeSizes.Count > 0)
                    {
                        // Assigning through the property already reruns FilterStructureList once
                        // with the new option. The call at the end of this setter runs it again
                        // with the final flags.
                        SelectedFilterConnectedPipeSizes = FilterConnectedPipeSizes[0];
                        TriggerChanged("SelectedFilterConnectedPipeSizes");
                    }
                    FilterDepthEnabled = false;
                    TriggerChanged("FilterConnectedPipeSizes");
                }
                else
                {
                    FilterDepthEnabled = true;
                }

                // Units text depends on FilterDepthEnabled, so its notice follows the flag
                // changes.
                TriggerChanged("Units");
                TriggerChanged("FilterDepthEnabled");
                TriggerChanged("FilteringOptionsEnabled");
                FilterStructureList();
                OnPropertyChanged("SelectedFilterOptions");
            }
        }
        public string SelectedFilterConnectedPipeDimension
        {
            get
            {
                return _selectedFilterConnectedPipeDimension;
            }
            set
            {
                // Stored before notices because FilterConnectedPipeSizes reads it to choose height
                // or width. If the current size is no longer in the new list,
                // FilterStructureListByConnectedPipeSizePartNames switches it to the first one.
                _selectedFilterConnectedPipeDimension = value;
                TriggerChanged("FilterConnectedPipeSizes");
                FilterStructureList();
                OnPropertyChanged("SelectedFilterConnectedPipeDimension");
            }
        }
        public string SelectedFilterConnectedPipeOperator
        {
            get
            {
                return _selectedFilterConnectedPipeOperator;
            }
            set
            {
                // Comparisons read SelectedFilterOperatorIndex, so only that property decides
                // which operator a filter pass applies.
                _selectedFilterConnectedPipeOperator = value;
                FilterStructureList();
                OnPropertyChanged("SelectedFilterConnectedPipeOperator");
            }
        }
        public double SelectedFilterConnectedPipeSizes
        {
            get
            {
                return _selectedFilterConnectedPipeSizes;
            }
            set
            {
                // Compared with the pipe size after unit conversion, so in a feet drawing this
                // value is in inches, matching the entries of FilterConnectedPipeSizes.
                _selectedFilterConnectedPipeSizes = value;
                FilterStructureList();
                OnPropertyChanged("SelectedFilterConnectedPipeSizes");
            }
        }
        public string SelectedStructureMeasureLocation
        {
            get
            {
                return _selectedStructureMeasureLocation;
            }
            set
            {
                // Passed as is to GetStructureHeight, so it controls where each structure's height
                // is measured.
                _selectedStructureMeasureLocation = value;
                FilterStructureList();
                OnPropertyChanged("SelectedStructureMeasureLocation");
            }
        }
        public double SelectedFilterStructureDepth
        {
            get
            {
                return _selectedFilterStructureDepth;
            }
            set
            {
                // Compared directly with GetStructureHeight results, with no unit conversion,
                // unlike the pipe sizes.
                _selectedFilterStructureDepth = value;
                FilterStructureList();
                OnPropertyChanged("SelectedFilterStructureDepth");
            }
        }
        /// <summary>
        /// The operator used by every depth and pipe-size comparison. As an auto-property, setting
        /// it does not rerun FilterStructureList, so the name list refreshes only when another
        /// filter setter runs.
        /// </summary>
        public PipeSizeOperator SelectedFilterOperatorIndex { get; set; }
        /// <summary>
        /// Leaves both selections empty, so the name lists start empty.
        /// </summary>
        public VmPartFilter()
        {
            SetDefaultValues();
        }
        /// <summary>
        /// Any id for which IsPipe is false goes to the structure collection, so everything that is
        /// not a pipe is treated as a structure. The split must finish before SetDefaultValues
        /// builds the name lists.
        /// </summary>
        public VmPartFilter(ObjectIdCollection selectedPartCollection, Settings.Enums.PartDescriptionMode partDescriptionMode)
        {
            _partDescriptionMode = partDescriptionMode;
            foreach (ObjectId partId in selectedPartCollection)
            {
                if (GenPipeNetworkFunctions.IsPipe(partId))
                {
                    SelectedPipeCollection.Add(partId);
                }
                else
                {
                    SelectedStructureCollection.Add(partId);
                }
            }
            TriggerChanged("SelectedStructurePartNames");
            TriggerChanged("SelectedPipePartNames");
            TriggerChanged("FilteredPipePartNames");
            SetDefaultValues();
        }
        /// <summary>
        /// Icon paths stored in each ListItem so the pipe and structure lists show different icons.
        /// </summary>
        private string structureIconPath = Graphics.Icons.Structure_PartList;
        private string pipeIconPath = Graphics.Icons.Pipe_PartList;

        /// <summary>
        /// Order matters. SelectedFilterOptions goes first and sets filtering off. Each later
        /// setter reruns FilterStructureList, which at this point only lists every structure name.
        /// The operator is set without a refilter.
        /// </summary>
        private void SetDefaultValues()
        {
            WindowWidth = 750;
            WindowHeight = 600;
            WindowMinHeight = 600;
            WindowMinWidth = 750;
            CommandName = UIStrings.FilterPartSelection;
            WindowTitle = Globals.AppData.AppName + " | " + UIStrings.FilterPartSelection;
            CommandIconPath = Graphics.Icons.FilterParts;

            SelectedFilterOptions = FilterOptions[0];
            SelectedFilterConnectedPipeDimension = FilterConnectedPipeDimensions[0];
            SelectedFilterConnectedPipeOperator = FilterConnectedPipeOperators[0];
            SelectedFilterOperatorIndex = PipeSizeOperator.GreaterThan;
            // The size list is empty when no selected structure has connected pipes, and this
            // guard avoids reading index 0 of an empty list.
            if (FilterConnectedPipeSizes.Count > 0)
            {
                SelectedFilterConnectedPipeSizes = FilterConnectedPipeSizes[0];
            }
            // The pipe list is built only here. It is the last step because it does not depend on
            // any filter value.
            PopulatePipePartList();
            FilterStructureList();
        }
        private void PopulatePipePartList()
        {
            // The getter never returns null, so in practice the list is cleared and refilled in
            // place, which keeps bound views attached.
            if (FilteredPipePartNames == null)
            {
                FilteredPipePartNames = new ObservableCollection<ListItem>();
            }
            else
            {
                FilteredPipePartNames.Clear();
            }

            if (SelectedPipeCollection != null)
            {
                foreach (ObjectId partId in SelectedPipeCollection)
                {
                    AddPipesToFilter(partId);
                }
            }
            TriggerChanged("SelectedPipePartNames");
            TriggerChanged("FilteredPipePartNames");
        }

        /// <summary>
        /// Only Meters yields false. Feet and every other drawing unit count as imperial. For
        /// example, any unit that is neither Meters nor Feet is treated like Feet.
        /// </summary>
        private bool IsDwgUnitsImperial()
        {
            var isImperial = true;
            var doc = CivilApplication.ActiveDocument;
            if (doc.Settings.DrawingSettings.UnitZoneSettings.DrawingUnits == DrawingUnitType.Meters)
            {
                isImperial = false;
            }
            if (doc.Settings.DrawingSettings.UnitZoneSettings.DrawingUnits == DrawingUnitType.Feet)
            {
                isImperial = true;
            }

            return isImperial;
        }

        /// <summary>
        /// Converts imperial sizes from feet to inches. Example: 1.5 ft becomes 18. Metric sizes
        /// are returned unchanged.
        /// </summary>
        private double GetPipeSizeByUnits(double size)
        {
            if (IsDwgUnitsImperial())
            {
                return size * 12;
            }
            else
            {
                return size;
            }
        }

        /// <summary>
        /// Label next to the input box: [m] or [ft] for the depth filter, and [mm] or [in] for pipe
        /// sizes. It returns null for drawing units other than meters and feet.
        /// </summary>
        public string Units
        {
            get
            {
                var doc = CivilApplication.ActiveDocument;
                string unitText = null;
                if (doc.Settings.DrawingSettings.UnitZoneSettings.DrawingUnits == DrawingUnitType.Meters)
                {
                    unitText = "[mm]";
                    if (FilterDepthEnabled == true)
                    {
                        unitText = "[m]";
                    }
                }
                else if (doc.Settings.DrawingSettings.UnitZoneSettings.DrawingUnits == DrawingUnitType.Feet)
                {
                    unitText = "[in]";
                    if (FilterDepthEnabled == true)
                    {
                        unitText = "[ft]";
                    }
                }
                return unitText;
            }
        }
        /// <summary>
        /// A new collection on every read. Other code compares against index 0 (no filter) and
        /// index 3 (outer size), so the order of items must stay as it is.
        /// </summary>
        public ObservableCollection<string> FilterOptions
        {
            get
            {
                return new ObservableCollection<string>()
                {
                    UIStrings.FilterListItemNone,
                    UIStrings.FilterListItemStructureDepth,
                    UIStrings.FilterListItemConnectedPipeInnerSize,
                    UIStrings.FilterListItemConnectedPipeOuterSize
                };
            }
        }
        /// <summary>
        /// Index 0 is height and is compared against in both pipe-size filters. Anything else
        /// selects width.
        /// </summary>
        public ObservableCollection<string> FilterConnectedPipeDimensions
        {
            get
            {
                return new ObservableCollection<string>()
                {
                    UIStrings.FilterListItemHeight,
                    UIStrings.FilterListItemWidth
                };
            }
        }
        /// <summary>
        /// Display strings for the operator list. Filter passes compare using
        /// SelectedFilterOperatorIndex.
        /// </summary>
        public ObservableCollection<string> FilterConnectedPipeOperators
        {
            get
            {
                return new ObservableCollection<string>()
                {
                    UIStrings.FilterListItemGreaterThan,
                    UIStrings.FilterListItemGreaterThanOrEqualTo,
                    UIStrings.FilterListItemLessThan,
                    UIStrings.FilterListItemLessThanOrEqualTo,
                    UIStrings.FilterListItemEqualTo
                };
            }
        }
        /// <summary>
        /// Distinct sizes of every pipe connected to any selected structure, in the order found,
        /// recomputed on each read. Example for outer height in a feet drawing: height 1.0 plus
        /// wall 0.1 on each side gives (1.0 + 0.2) * 12 = 14.4. A pipe shared by two structures
        /// contributes one entry.
        /// </summary>
        public ObservableCollection<double> FilterConnectedPipeSizes
        {
            get
            {
                ObservableCollection<double> sizes = new ObservableCollection<double>();
                if (SelectedStructureCollection != null)
                {
                    foreach (object strObj in SelectedStructureCollection)
                    {
                        ObjectIdCollection connectedPipes = GenPipeNetworkFunctions.GetConnectedPipes((ObjectId)strObj);
                        foreach (ObjectId pipeId in connectedPipes)
                        {
                            double wallThickness = 0;
                            // Inner size uses the bare height or width. Only the outer size option
                            // adds wall thickness on both sides.
                            if (SelectedFilterOptions == UIStrings.FilterListItemConnectedPipeOuterSize)
                            {
                                wallThickness = GenPipeNetworkFunctions.GetPipeWallThickness(pipeId);
                            }
                            if (SelectedFilterConnectedPipeDimension == UIStrings.FilterListItemHeight)
                            {
                                double height = GetPipeSizeByUnits(GenPipeNetworkFunctions.GetPipeHeight(pipeId) + (wallThickness * 2));
                                // Contains uses exact double equality, so sizes that differ by
                                // rounding appear as separate entries.
                                if (!sizes.Contains(height))
                                {
                                    sizes.Add(height);
                                }
                            }
                            else
                            {
                                double width = GetPipeSizeByUnits(GenPipeNetworkFunctions.GetPipeWidth(pipeId) + (wallThickness * 2));
                                if (!sizes.Contains(width))
                                {
                                    sizes.Add(width);
                                }
                            }
                        }
                    }
                }
                return sizes;
            }
        }

        /// <summary>
        /// Rebuilds FilteredStructurePartNames for the current mode and then raises notices so the
        /// collection, the header and the list refresh together.
        /// </summary>
        private void FilterStructureList()
        {
            // With filtering off, every selected structure contributes its name, so the list holds
            // all distinct structure names.
            if (!FilteringOptionsEnabled)
            {
                if (FilteredStructurePartNames == null)
                {
                    FilteredStructurePartNames = new ObservableCollection<ListItem>();
                }
                else
                {
                    FilteredStructurePartNames.Clear();
                }

                if (SelectedStructureCollection != null)
                {
                    foreach (ObjectId partId in SelectedStructureCollection)
                    {
                        AddStructuresToFilter(partId);
                    }
                }
                TriggerChanged("SelectedStructurePartNames");
                TriggerChanged("FilteredStructurePartNames");
            }
            else
            {
                if (FilterDepthEnabled)
                {
                    FilterStructureListByDepthPartNames();
                }
                else
                {
                    FilterStructureListByConnectedPipeSizePartNames();
                }
            }

            TriggerChanged("FilteredStructurePartNames");
            TriggerChanged("FilteredStructureCollection");
            TriggerChanged("StructuresHeader");
            OnPropertyChanged("FilteredStructurePartNames");
        }
        /// <summary>
        /// Keeps the names of structures whose height, measured at
        /// SelectedStructureMeasureLocation, passes the operator against the depth. Example:
        /// heights 2.5, 3.0 and 4.2 with GreaterThanOrEqual 3.0 keep the last two.
        /// </summary>
        private void FilterStructureListByDepthPartNames()
        {
            if (FilteredStructurePartNames == null)
            {
                FilteredStructurePartNames = new ObservableCollection<ListItem>();
            }
            else
            {
                FilteredStructurePartNames.Clear();
            }

            foreach (ObjectId strObj in SelectedStructureCollection)
            {
                double strHeight = GenPipeNetworkFunctions.GetStructureHeight(strObj, SelectedStructureMeasureLocation);
                // An operator value outside these five cases matches no structure.
                switch (SelectedFilterOperatorIndex)
                {
                    case PipeSizeOperator.GreaterThan:
                        if (strHeight > SelectedFilterStructureDepth)
                        {
                            AddStructuresToFilter(strObj);
                        }
                        break;

                    case PipeSizeOperator.GreaterThanOrEqual:
                        if (strHeight >= SelectedFilterStructureDepth)
                        {
                            AddStructuresToFilter(strObj);
                        }
                        break;

                    case PipeSizeOperator.EqualTo:
                        // Exact double comparison, so a structure matches only when its height
                        // equals the entered depth exactly.
                        if (strHeight == SelectedFilterStructureDepth)
                        {
                            AddStructuresToFilter(strObj);
                        }
                        break;

                    case PipeSizeOperator.LessThanOrEqual:
                        if (strHeight <= SelectedFilterStructureDepth)
                        {
                            AddStructuresToFilter(strObj);
                        }
                        break;

                    case PipeSizeOperator.LessThan:
                        if (strHeight < SelectedFilterStructureDepth)
                        {
                            AddStructuresToFilter(strObj);
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Keeps the names of structures that have at least one connected pipe passing the size
        /// comparison.
        /// </summary>
        private void FilterStructureListByConnectedPipeSizePartNames()
        {
            // Assigning through the setter calls FilterStructureList, which comes back here. By
            // then the size is in the list, so the nesting stops after one level. This outer call
            // then clears and rebuilds the list again.
            if (FilterConnectedPipeSizes.Count > 0 && !FilterConnectedPipeSizes.Contains(SelectedFilterConnectedPipeSizes))
            {
                SelectedFilterConnectedPipeSizes = FilterConnectedPipeSizes[0];
            }
            if (FilteredStructurePartNames == null)
            {
                FilteredStructurePartNames = new ObservableCollection<ListItem>();
            }
            else
            {
                FilteredStructurePartNames.Clear();
            }

            foreach (ObjectId strObj in SelectedStructureCollection)
            {
                ObjectIdCollection connectedPipes = GenPipeNetworkFunctions.GetConnectedPipes(strObj);
                foreach (ObjectId pipeId in connectedPipes)
                {
                    // Read for every pipe but used only for the outer size option.
                    double wallThickness = GenPipeNetworkFunctions.GetPipeWallThickness(pipeId);
                    double pipeSize;
                    if (SelectedFilterConnectedPipeDimension == FilterConnectedPipeDimensions[0])
                    {
                        pipeSize = GenPipeNetworkFunctions.GetPipeHeight(pipeId);
                    }
                    else
                    {
                        pipeSize = GenPipeNetworkFunctions.GetPipeWidth(pipeId);
                    }
                    if (SelectedFilterOptions == FilterOptions[3])
                    {
                        pipeSize = pipeSize + (wallThickness * 2);
                    }
                    // Converted after adding the wall thickness, in the same order as
                    // FilterConnectedPipeSizes. This makes the EqualTo comparison hit the listed
                    // sizes exactly.
                    pipeSize = GetPipeSizeByUnits(pipeSize);
                    // A structure with several passing pipes reaches AddStructuresToFilter several
                    // times, and that method adds its name only once.
                    switch (SelectedFilterOperatorIndex)
                    {
                        case PipeSizeOperator.GreaterThan:
                            if (pipeSize > SelectedFilterConnectedPipeSizes)
                            {
                                AddStructuresToFilter(strObj);
                            }
                            break;

                        case PipeSizeOperator.GreaterThanOrEqual:
                            if (pipeSize >= SelectedFilterConnectedPipeSizes)
                            {
                                AddStructuresToFilter(strObj);
                            }
                            break;

                        case PipeSizeOperator.EqualTo:
                            if (pipeSize == SelectedFilterConnectedPipeSizes)
                            {
                                AddStructuresToFilter(strObj);
                            }
                            break;

                        case PipeSizeOperator.LessThanOrEqual:
                            if (pipeSize <= SelectedFilterConnectedPipeSizes)
                            {
                                AddStructuresToFilter(strObj);
                            }
                            break;

                        case PipeSizeOperator.LessThan:
                            if (pipeSize < SelectedFilterConnectedPipeSizes)
                            {
                                AddStructuresToFilter(strObj);
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Same depth test as FilterStructureListByDepthPartNames, but it returns structure ids for
        /// FilteredStructureCollection instead of filling the name list. Each structure is added at
        /// most once.
        /// </summary>
        private ObjectIdCollection FilterStructureListByDepth()
        {
            var structures = new ObjectIdCollection();

            foreach (ObjectId strObj in SelectedStructureCollection)
            {
                double strHeight = GenPipeNetworkFunctions.GetStructureHeight(strObj, SelectedStructureMeasureLocation);
                switch (SelectedFilterOperatorIndex)
                {
                    case PipeSizeOperator.GreaterThan:
                        if (strHeight > SelectedFilterStructureDepth)
                        {
                            structures.Add(strObj);
                        }
                        break;

                    case PipeSizeOperator.GreaterThanOrEqual:
                        if (strHeight >= SelectedFilterStructureDepth)
                        {
                            structures.Add(strObj);
                        }
                        break;

                    case PipeSizeOperator.EqualTo:
                        if (strHeight == SelectedFilterStructureDepth)
                        {
                            structures.Add(strObj);
                        }
                        break;

                    case PipeSizeOperator.LessThanOrEqual:
                        if (strHeight <= SelectedFilterStructureDepth)
                        {
                            structures.Add(strObj);
                        }
                        break;

                    case PipeSizeOperator.LessThan:
                        if (strHeight < SelectedFilterStructureDepth)
                        {
                            structures.Add(strObj);
                        }
                        break;
                }
            }
            return structures;
        }

        /// <summary>
        /// Same size test as FilterStructureListByConnectedPipeSizePartNames, but it returns ids. A
        /// structure is added once for each passing pipe; for example, 2 of 3 pipes passing adds it
        /// twice. FilteredStructureCollection removes the repeats.
        /// </summary>
        private ObjectIdCollection FilterStructureListByConnectedPipeSize()
        {
            var structures = new ObjectIdCollection();
            foreach (ObjectId strObj in SelectedStructureCollection)
            {
                ObjectIdCollection connectedPipes = GenPipeNetworkFunctions.GetConnectedPipes(strObj);
                foreach (ObjectId pipeId in connectedPipes)
                {
                    double wallThickness = GenPipeNetworkFunctions.GetPipeWallThickness(pipeId);
                    double pipeSize;
                    if (SelectedFilterConnectedPipeDimension == FilterConnectedPipeDimensions[0])
                    {
                        pipeSize = GenPipeNetworkFunctions.GetPipeHeight(pipeId);
                    }
                    else
                    {
                        pipeSize = GenPipeNetworkFunctions.GetPipeWidth(pipeId);
                    }
                    if (SelectedFilterOptions == FilterOptions[3])
                    {
                        pipeSize = pipeSize + (wallThickness * 2);
                    }
                    pipeSize = GetPipeSizeByUnits(pipeSize);
                    switch (SelectedFilterOperatorIndex)
                    {
                        case PipeSizeOperator.GreaterThan:
                            if (pipeSize > SelectedFilterConnectedPipeSizes)
                            {
                                structures.Add(strObj);
                            }
                            break;

                        case PipeSizeOperator.GreaterThanOrEqual:
                            if (pipeSize >= SelectedFilterConnectedPipeSizes)
                            {
                                structures.Add(strObj);
                            }
                            break;

                        case PipeSizeOperator.EqualTo:
                            if (pipeSize == SelectedFilterConnectedPipeSizes)
                            {
                                structures.Add(strObj);
                            }
                            break;

                        case PipeSizeOperator.LessThanOrEqual:
                            if (pipeSize <= SelectedFilterConnectedPipeSizes)
                            {
                                structures.Add(strObj);
                            }
                            break;

                        case PipeSizeOperator.LessThan:
                            if (pipeSize < SelectedFilterConnectedPipeSizes)
                            {
                                structures.Add(strObj);
                            }
                            break;
                    }
                }
            }
            return structures;
        }

        /// <summary>
        /// Adds the structure's name text, with the structure icon and an empty third value, only
        /// when no entry with the same text exists. A mode outside the two cases adds nothing.
        /// </summary>
        private void AddStructuresToFilter(ObjectId partId)
        {
            string partNameDescription;
            switch (_partDescriptionMode)
            {
                case global::Settings.Enums.PartDescriptionMode.DescriptionOnly:
                    partNameDescription = GenPipeNetworkFunctions.GetPartSizeName(partId);
                    if (!FilteredStructurePartNames.Where(p => p.Text == partNameDescription).Any())
                    {
                        FilteredStructurePartNames.Add(new ListItem(partNameDescription, structureIconPath, ""));
                    }
                    break;
                case global::Settings.Enums.PartDescriptionMode.DescriptionAndSize:
                    string partDescription = GenPipeNetworkFunctions.GetPartDescription(partId);
                    if (!FilteredStructurePartNames.Where(p => p.Text == partDescription).Any())
                    {
                        FilteredStructurePartNames.Add(new ListItem(partDescription, structureIconPath, ""));
                    }
                    break;
            }

        }

        /// <summary>
        /// Pipe counterpart of AddStructuresToFilter, adding to FilteredPipePartNames with the pipe
        /// icon and the same duplicate check on text.
        /// </summary>
        private void AddPipesToFilter(ObjectId partId)
        {
            string partNameDescription;
            switch (_partDescriptionMode)
            {
                case global::Settings.Enums.PartDescriptionMode.DescriptionOnly:
                    partNameDescription = GenPipeNetworkFunctions.GetPartSizeName(partId);
                    if (!FilteredPipePartNames.Where(p => p.Text == partNameDescription).Any())
                    {
                        FilteredPipePartNames.Add(new ListItem(partNameDescription, pipeIconPath, ""));
                    }
                    break;
                case global::Settings.Enums.PartDescriptionMode.DescriptionAndSize:
                    string partDescription = GenPipeNetworkFunctions.GetPartDescription(partId);
                    if (!FilteredPipePartNames.Where(p => p.Text == partDescription).Any())
                    {
                        FilteredPipePartNames.Add(new ListItem(partDescription, pipeIconPath, ""));
                    }
                    break;
            }


        }



        /// <summary>
        /// Created on first read of CommandSelect and reused after that.
        /// </summary>
        private System.Windows.Input.ICommand _select;
        /// <summary>
        /// Apply of the dialog: the parameter is the window, closed with a true result so the
        /// caller goes on with the parts picked in the lists.
        /// </summary>
        public System.Windows.Input.ICommand CommandSelect => _select ?? (_select = new RelayCommand(x =>
        {
            // A null parameter does nothing. Any parameter that is not a Window throws
            // InvalidCastException at the cast.
            if (x != null)
            {
                ((System.Windows.Window)x).DialogResult = true;
                ((System.Windows.Window)x).Close();
            }
        }));
    }
}
