/*
 * Backs the dialog that picks alignments and pipe networks and sets the offsets and location rules
 * used to find parts along them. Its scalar properties read and write a shared
 * SettingsAlignmentSelectionPrompts object, so dialog edits land in the caller's instance. The
 * alignment and network lists are bindable collections for the dialog. When the user applies,
 * CommandSelect reads the selected rows from the hosted control's list boxes and resolves each one
 * by its displayed name to an ObjectId. It then stores those ids in the settings and closes the
 * window with a true result.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Autodesk.AutoCAD.DatabaseServices;
using PipeNetworkTools.Graphics;
using PipeNetworkTools.UI.Views;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.Localization;
using MELMEVEX_AppCoreResources.UI;
using RaldaTia.Localization;
using RaldaTia.Modules;
using Settings;
using Window = System.Windows.Window;

namespace PipeNetworkTools.UI.ViewModels
{
    public class VmSelectPartsAlongAlignments : VmPNPTContainerBase
    {
        #region Fields

        private SettingsAlignmentSelectionPrompts _settings;

        private ObservableCollection<ListItem> _alignments;

        private ObservableCollection<ListItem> _pipeNetworks;

        private ICommand _select;

        #endregion

        #region Properties

        /// <summary>
        /// Wrapper properties read through this object with fallbacks when it is null, but their
        /// setters need it assigned first.
        /// </summary>
        public SettingsAlignmentSelectionPrompts Settings
        {
            get => _settings;
            set
            {
                _settings = value;
                OnPropertyChanged(nameof(Settings));
            }
        }

        public double LeftOffset
        {
            get => _settings?.OffsetLeft ?? 0.0;
            set
            {
                _settings.OffsetLeft = value;
                OnPropertyChanged(nameof(LeftOffset));
            }
        }

        public double RightOffset
        {
            get => _settings?.OffsetRight ?? 0.0;
            set
            {
                this.Settings.OffsetRight = value;
                OnPropertyChanged(nameof(RightOffset));
            }
        }

        public double StartOffset
        {
            get => _settings?.OffsetStart ?? 0.0;
            set
            {
                _settings.OffsetStart = value;
                OnPropertyChanged(nameof(StartOffset));
            }
        }

        public double EndOffset
        {
            get => _settings?.OffsetEnd ?? 0.0;
            set
            {
                _settings.OffsetEnd = value;
                OnPropertyChanged(nameof(EndOffset));
            }
        }

        public bool LocatePipesByStartEndCoords
        {
            get => _settings != null && _settings.PipeLocateCoords;
            set
            {
                _settings.PipeLocateCoords = value;
                OnPropertyChanged(nameof(LocatePipesByStartEndCoords));
            }
        }

        public bool LocateBothEndsWithinOffsets
        {
            get => _settings != null && _settings.PipeLocateCoordsInsideConstraints;
            set
            {
                _settings.PipeLocateCoordsInsideConstraints = value;
                OnPropertyChanged(nameof(LocateBothEndsWithinOffsets));
            }
        }

        public bool LocatePipesCrossingAlignments
        {
            get => _settings != null && _settings.PipeLocateCross;
            set
            {
                _settings.PipeLocateCross = value;
                OnPropertyChanged(nameof(LocatePipesCrossingAlignments));
            }
        }

        public bool LocateStructuresByInsertionPoint
        {
            get => _settings != null && _settings.LocateStructures;
            set
            {
                _settings.LocateStructures = value;
                OnPropertyChanged(nameof(LocateStructuresByInsertionPoint));
            }
        }


        /// <summary>
        /// Created on first read, so bindings never see null. CommandSelect reads the list box
        /// selection, not this collection.
        /// </summary>
        public ObservableCollection<ListItem> Alignments
        {
            get
            {
                if (_alignments == null)
                    _alignments = new ObservableCollection<ListItem>();

                return _alignments;
            }
        }

        public ObservableCollection<ListItem> PipeNetworks
        {
            get
            {
                if (_pipeNetworks == null)
                    _pipeNetworks = new ObservableCollection<ListItem>();

                return _pipeNetworks;
            }
        }

        /// <summary>
        /// Set to Extended only in the settings constructor; the parameterless constructor leaves
        /// the default value.
        /// </summary>
        public System.Windows.Controls.SelectionMode AlignmentSelectionMode { get; set; }

        public System.Windows.Controls.SelectionMode PipeNetworkSelectionMode { get; set; }

        /// <summary>
        /// CommandSelect fills this with the chosen list rows, appending them to whatever the
        /// collection already holds. The auto-property raises no change notification.
        /// </summary>
        public ObservableCollection<ListItem> SelectedAlignments { get; set; }

        public ObservableCollection<ListItem> SelectedPipeNetworks { get; set; }     

        /// <summary>
        /// Kept in the settings rather than in the view model, so the ids reach the caller through
        /// the settings object. The getter yields null without settings or when no ids were stored.
        /// </summary>
        public ObjectIdCollection SelectedAlignmentIds
        {
            get => _settings?.SelectedAlignmentIds ?? null;
            set
            {
                _settings.SelectedAlignmentIds = value;
                OnPropertyChanged(nameof(SelectedAlignmentIds));
            }
        }

        public ObjectIdCollection SelectedPipeNetworkIds
        {
            get => _settings?.SelectedNetworkIds ?? null;
            set
            {
                _settings.SelectedNetworkIds = value;
                OnPropertyChanged(nameof(SelectedPipeNetworkIds));
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Only window sizing runs here and settings stay null. Any setter, including the id
        /// setters CommandSelect may call, would therefore throw.
        /// </summary>
        public VmSelectPartsAlongAlignments()
        {
            SetDefaults();
        }

        public VmSelectPartsAlongAlignments(ref SettingsAlignmentSelectionPrompts settings)
        {
            // Settings must be assigned before the title lines read its CommandName.
            // SetValuesFromSettings has an empty body, so SetDefaults is the step that sizes the
            // window.
            this.Settings = settings;

            SetValuesFromSettings();
            SetDefaults();

            WindowTitle = Globals.AppData.AppName + " | " + this.Settings.CommandName;
            CommandName = this.Settings.CommandName;
            AlignmentSelectionMode = System.Windows.Controls.SelectionMode.Extended;
            PipeNetworkSelectionMode = System.Windows.Controls.SelectionMode.Extended;
        }

        #endregion

        #region Methods

        private void SetValuesFromSettings()
        {

        }

        /// <summary>
        /// Minimum size equals the starting size, so the window can grow but not shrink below 640
        /// by 725. The apply button is also relabeled with the select keyword.
        /// </summary>
        private void SetDefaults()
        {
            this.WindowWidth = 640;
            this.WindowHeight = 725;
            this.WindowMinWidth = 640;
            this.WindowMinHeight = 725;
            this.HelpVisibility = true;
            ButtonApplyText = Keywords.KeywordSelect;
        }

        #endregion

        #region CommandMethods

        public ICommand CommandSelect
        {
            get
            {
                // Casts the parameter to Window, so any other non-null argument throws. A
                // selection is read only from a Dlg_Container whose ContentGrid hosts
                // UcSelectPartsAlongAlignments as its first child. Any other window still closes
                // with a true result and collects nothing.
                return _select ?? (_select = new RelayCommand(x =>
                {
                    if (x != null)
                    {
                        var window = (Window)x;

                        if (window.GetType() == typeof(Dlg_Container))
                        {
                            var contentGrid = window.FindName("ContentGrid") as System.Windows.Controls.Grid;

                            if (contentGrid.Children[0].GetType() == typeof(UcSelectPartsAlongAlignments))
                            {
                                UcSelectPartsAlongAlignments content =
                                    (UcSelectPartsAlongAlignments)contentGrid.Children[0];

                                // Check the alignment Collection from the userControl.
                                if (content.FindName("AlignmentList") is System.Windows.Controls.ListBox)
                                {
                                    // The type test above already rules out a missing control, so
                                    // the null check below only repeats it.
                                    System.Windows.Controls.ListBox alignmentList =
                                        (System.Windows.Controls.ListBox) content.FindName("AlignmentList");

                                    if (alignmentList != null)
                                    {
                                        if (SelectedAlignments == null)
                                            SelectedAlignments = new ObservableCollection<ListItem>();

                                        // Creating the collection through the property stores it
                                        // in the settings, which requires settings to be set.
                                        if (SelectedAlignmentIds == null)
                                            SelectedAlignmentIds = new ObjectIdCollection();

                                        foreach (ListItem selectedItem in alignmentList.SelectedItems)
                                        {
                                            SelectedAlignments.Add(selectedItem);
                                            // The flag filled in by the lookup is discarded. The
                                            // id is looked up from the row's displayed text.
                                            bool dummy = false;
                                            SelectedAlignmentIds.Add(
                                                GenAlignmentFunctions.GetAlignIdByName(selectedItem.Text, ref dummy));
                                        }
                                    }
                                }

                                // Check the pipe Network Collection from the userControl.
                                if (content.FindName("PipeNetworkList") is System.Windows.Controls.ListBox)
                                {
                                    System.Windows.Controls.ListBox pipeNetworkList =
                                        (System.Windows.Controls.ListBox) content.FindName("PipeNetworkList");

                                    if (pipeNetworkList != null)
                                    {
                                        if (SelectedPipeNetworks == null)
                                            SelectedPipeNetworks = new ObservableCollection<ListItem>();

                                        if (SelectedPipeNetworkIds == null)
                                            SelectedPipeNetworkIds = new ObjectIdCollection();

                                        // Same pattern as the alignments: rows are appended, and
                                        // each network id is looked up by the row's text with
                                        // GetPipeNetworkIdByName.
                                        foreach (ListItem selectedItem in pipeNetworkList.SelectedItems)
                                        {
                                            SelectedPipeNetworks.Add(selectedItem);
                                            SelectedPipeNetworkIds.Add(
                                                GenPipeNetworkFunctions.GetPipeNetworkIdByName(selectedItem.Text));
                                        }
                                    }
                                }
                            }
                        }

                        ((Window)x).DialogResult = true;
                        ((Window)x).Close();

                    }
                }));
            }
        }

        #endregion
    }
}
