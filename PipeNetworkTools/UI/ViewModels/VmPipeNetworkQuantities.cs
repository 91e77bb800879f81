using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;


using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.UI;

using RaldaTia.Localization;
using RaldaTia.Modules;

using Settings;
using Settings.Enums;

using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Forms;

using FlexLicense;
using PipeNetworkTools.NetworkQuantityLabel;
using PipeNetworkTools.UI.Views;

namespace PipeNetworkTools.UI.ViewModels {
    /// <summary>
    /// ViewModel for Network Quantities Label form
    /// </summary>
    public class VmPipeNetworkQuantities : VmPNPTContainerBase {
        #region Backing Variables
        /// <summary>
        /// List of quantified networks to manage and trigger output data in form.
        /// </summary>
        private List<QuantifiedNetwork> _networks;

        /// <summary>
        /// BackgroundWorker object do the work of quantifying the data per network, and their parts.
        /// </summary>
        private BackgroundWorker _worker;

        /// <summary>
        /// Set when a run was asked for while the worker was busy; it starts once that run ends.
        /// </summary>
        private bool _restartPending = false;

        /// <summary>
        /// Backing variable to enable the Cancel button
        /// </summary>
        private bool _cancelEnabled = false;

        /// <summary>
        /// Backing variable identifying the app data
        /// </summary>
        private FlexAppData _appData;

        /// <summary>
        /// Backing variable for the list of setting objects
        /// </summary>
        private SettingsCollection _settingsCollection;

        /// <summary>
        /// The backing variable to this for button status enabled for backgroundworker's functionality
        /// </summary>
        private bool _startEnabled = true;

        /// <summary>
        /// The backing variable to the progress bar visibility (held as int so the view model loads without WPF)
        /// </summary>
        private int _progressBarVisibility = (int)Visibility.Hidden;

        /// <summary>
        /// Backing variable for the settings object
        /// </summary>
        private SettingsNetworkQuantityLbl _settings;

        /// <summary>
        /// Backing variable for the total count of parts to process
        /// </summary>
        private int _progressBarMaxValue;

        /// <summary>
        /// Backing variable for the current progress in backgroundworker
        /// </summary>
        private int _progressBarCurrentValue;

        /// <summary>
        /// Backing variable for the output label content
        /// </summary>
        private string _outputText;

        /// <summary>
        /// Backing variable for the text of the progress bar label
        /// </summary>
        private string _progressText;

        /// <summary>
        /// Auto update label after settings changes
        /// </summary>
        private bool _autoUpdate;

        /// <summary>
        /// Out of date flag
        /// </summary>
        private bool _outOfDate;

        /// <summary>
        /// Backing variable for the Update command
        /// </summary>
        private ICommand _update;

        /// <summary>
        /// Backing variable for the Cancel command
        /// </summary>
        private ICommand _cancel;

        /// <summary>
        /// Backing variable for the Select command
        /// </summary>
        private ICommand _select;

        /// <summary>
        /// Backing variable for the Export CSV command
        /// </summary>
        private ICommand _exportCSV;

        /// <summary>
        /// Backing variable for the Depth Range Settings command
        /// </summary>
        private ICommand _depthRangeSettings;

        #endregion

        /// <summary>
        /// Property if label is out of date (because auto update changes have been made, but label hasn't yet been generated
        /// </summary>
        public bool OutOfDate {
            get { return _outOfDate; }
            set {
                // Insert stays disabled while the shown output lags behind the settings.
                ButtonApplyIsEnabled = !value;
                _outOfDate = value;
                // Only OutOfDateText is raised; no change is raised for OutOfDate itself.
                OnPropertyChanged("OutOfDateText");
            }
        }

        /// <summary>
        /// String saying to update
        /// </summary>
        public string OutOfDateText {
            get {
                if (_outOfDate) {
                    return UIStrings.LabelContentOutOfDate;
                }
                return " ";
            }
        }

        /// <summary>
        /// List of quantifiednetworks
        /// </summary>
        public List<QuantifiedNetwork> QuantifiedNetworks {
            get {
                // Created on first read so callers never get null.
                if (_networks == null) { _networks = new List<QuantifiedNetwork>(); }
                return _networks;
            }
            set {
                _networks = value;
                OnPropertyChanged("QuantifiedNetworks");
            }
        }

        /// <summary>
        /// Indicates if output should automatically update if settings are modified
        /// </summary>
        public bool AutoUpdate {
            get { return _autoUpdate; }
            set {
                _autoUpdate = value;
                // Turning auto update on, or setting it again while out of date, restarts the run
                // at once so the output catches up.
                if (_outOfDate) {
                    CancelProcess();
                    StartProcess();
                    // Going through the property turns Insert back on, even though the run has
                    // only just started.
                    OutOfDate = false;
                }
                OnPropertyChanged("AutoUpdate");
            }
        }

        /// <summary>
        /// Indicates if output should be inserted as MText
        /// </summary>
        public bool InsertAsMText {
            get {
                if (_settings != null && _settings.LabelOutputObject == "mtext") { return true; }

                return false;
            }
            set {
                // Only true is stored; a false from the unchecked radio button is ignored, since
                // the other option's setter sets the value.
                if (value) {
                    _settings.LabelOutputObject = "mtext";
                }

                OnPropertyChanged("InsertAsMText");
                // Both options read the same setting, so both are raised to keep the paired radio
                // buttons in step.
                OnPropertyChanged("InsertAsTable");
            }
        }

        /// <summary>
        /// Indicates if result should be inserted as an AutoCAD Table.
        /// </summary>
        public bool InsertAsTable {
            get {
                if (_settings != null && _settings.LabelOutputObject == "table") { return true; }

                return false;
            }
            set {
                if (value) {
                    _settings.LabelOutputObject = "table";
                }
                OnPropertyChanged("InsertAsTable");
                OnPropertyChanged("InsertAsMText");

            }
        }

        /// <summary>
        /// Indicates if the structures in a network should be assigned a single bin, sorted by structure type, and ignore depth
        /// </summary>
        public bool CountStructure {
            get {
                if (_settings != null && _settings.QuantifyStructuresByDepth == false) { return true; }

                return false;
            }
            set {
                // CountStructure and CountStructureByDepth are the two sides of the same flag.
                _settings.QuantifyStructuresByDepth = !value;
                OnPropertyChanged("CountStructure");

                if (_autoUpdate) {
                    StartProcess();
                } else {
                    OutOfDate = true;
                }

            }
        }

        /// <summary>
        /// Indicates if the structures in a network should be aggregated by both type and depth
        /// </summary>
        public bool CountStructureByDepth {
            get {
                if (_settings != null && _settings.QuantifyStructuresByDepth == true) { return true; }

                return false;
            }
            set {
                _settings.QuantifyStructuresByDepth = value;
                OnPropertyChanged("CountStructureByDepth");

                if (_autoUpdate) {
                    StartProcess();
                } else {
                    OutOfDate = true;
                }

            }
        }

        /// <summary>
        /// The text height of the resulting attribute label
        /// </summary>
        public double LabelHeight {
            get {
                if (_settings != null) { return _settings.LabelTextHeight; }

                return 0.1;
            }
            set {
                _settings.LabelTextHeight = value;

                OnPropertyChanged("LabelHeight");
            }
        }

        /// <summary>
        /// Forces the text to be all uppercase
        /// </summary>
        public bool AllCaps {
            get {
                if (_settings != null && _settings.ReportInAllCaps == true) { return true; }

                return false;
            }
            set {
                _settings.ReportInAllCaps = value;

                OnPropertyChanged("AllCaps");
                // AllCaps changes only how the result is shown, so it raises Output instead of
                // starting a new quantify run.
                TriggerChanged("Output");
            }
        }

        /// <summary>
        /// Indicates if pipe lengths should be itemized below and above a particular surface.
        /// 
        /// For excavation purposes, only the length of pipe below the surface should
        /// be listed.
        /// </summary>
        public bool ItemizePipeLengthsBySurface {
            get {
                if (_settings != null && _settings.ItemizeLengthBelowSurface == true) { return true; }

                return false;
            }
            set {
                _settings.ItemizeLengthBelowSurface = value;

                OnPropertyChanged("ItemizePipeLengthsBySurface");
                OnPropertyChanged("SelectedSurfaceValue");
                if (_autoUpdate) {
                    StartProcess();
                } else {
                    OutOfDate = true;
                }
            }
        }

        /// <summary>
        /// Selected surface of the drawing used for pipe measuring.
        /// </summary>
        public string SelectedSurfaceValue {
            get {
                if (_settings != null) {
                    // When itemizing is on and the saved surface is no longer in the drawing, the
                    // first surface is shown instead. That indexing throws if there are no
                    // surfaces at all.
                    if (ItemizePipeLengthsBySurface == true) {
                        if (VmItemSources.Surfaces.Where(p => p.Text == _settings.Surface).ToList().Count > 0) {
                            return _settings.Surface;
                        }
                        return VmItemSources.Surfaces[0].Text;
                    } else {
                        // When itemizing is off, the first surface is shown as a placeholder, and
                        // "" is returned if the drawing has none.
                        if (VmItemSources.Surfaces.Count > 0) {
                            return VmItemSources.Surfaces[0].Text;
                        }
                    }


                }

                return "";
            }
            set {
                _settings.Surface = value;

                OnPropertyChanged("SelectedSurfaceValue");
                if (_autoUpdate) {
                    StartProcess();
                } else {
                    OutOfDate = true;
                }
            }
        }

        /// <summary>
        /// Indicates if the Part SubType Name property should be used to identify the mains by size.
        /// </summary>
        public bool UsePartSizeName {
            get {
                // With no settings object this returns true, unlike most flags here, which default
                // to false.
                if (_settings == null || _settings.UsePartSizeName == true) { return true; }

                return false;
            }
            set {
                _settings.UsePartSizeName = value;
                OnPropertyChanged("UsePartSizeName");
                if (_autoUpdate) {
                    StartProcess();
                } else {
                    OutOfDate = true;
                }
            }
        }

        /// <summary>
        /// Indicates if the Part SubType Description property should be used to identify the mains by size.
        /// </summary>
        public bool UseDescription {
            get {
                if (_settings != null && _settings.UsePartSizeName == false) { return true; }

                return false;
            }
            set {
                _settings.UsePartSizeName = !value;
                OnPropertyChanged("UseDescription");
                if (_autoUpdate) {
                    StartProcess();
                } else {
                    OutOfDate = true;
                }
            }
        }

        /// <summary>
        /// Indicates if the measurements to the other structures, should be measured using 2D center points as the basis for the length of the pipe
        /// </summary>
        public bool Use2DCenters {
            get {
                if (_settings != null && _settings.PipeLengthType == PipeLengthType.Center2D) { return true; }

                return false;
            }
            set {
                // The four length-type setters only act on true, as with the output radio buttons.
                if (value == true) {
                    _settings.PipeLengthType = PipeLengthType.Center2D;
                }
                OnPropertyChanged("Use2DCenters");
                if (_autoUpdate) {
                    StartProcess();
                } else {
                    OutOfDate = true;
                }
            }
        }

        /// <summary>
        /// Indicates if the measurements to the other structures, should be measured using 3D center points as the basis for the length of the pipe
        /// </summary>
        public bool Use3DCenters {
            get {
                if (_settings != null && _settings.PipeLengthType == PipeLengthType.Center3D) { return true; }

                return false;
            }
            set {
                if (value == true) {
                    _settings.PipeLengthType = PipeLengthType.Center3D;
                }
                OnPropertyChanged("Use3DCenters");
                if (_autoUpdate) {
                    StartProcess();
                } else {
                    OutOfDate = true;
                }
            }
        }

        /// <summary>
        /// Indicates if the measurements to the other structures, should be measured using 2D edges as the basis for the length of the pipe
        /// </summary>
        public bool Use2DEdges {
            get {
                if (_settings != null && _settings.PipeLengthType == PipeLengthType.Edge2D) { return true; }

                return false;
            }
            set {
                if (value == true) {
                    _settings.PipeLengthType = PipeLengthType.Edge2D;
                }
                OnPropertyChanged("Use2DEdges");
                if (_autoUpdate) {
                    StartProcess();
                } else {
                    OutOfDate = true;
                }
            }
        }

        /// <summary>
        /// Indicates if the measurement to the other structures, should be measured using 3D structures as the basis for the length of the pipe
        /// </summary>
        public bool Use3DEdges {
            get {
                if (_settings != null && _settings.PipeLengthType == PipeLengthType.Edge3D) { return true; }

                return false;
            }
            set {
                if (value == true) {
                    _settings.PipeLengthType = PipeLengthType.Edge3D;
                }
                OnPropertyChanged("Use3DEdges");
                if (_autoUpdate) {
                    StartProcess();
                } else {
                    OutOfDate = true;
                }
            }
        }

        /// <summary>
        /// Layer in the dwg to assign to the MText or Table label.
        /// </summary>
        public string LabelLayer {
            get {
                if (_settings != null) { return _settings.LabelLayer; }

                return "0";
            }
            set {
                _settings.LabelLayer = value;

                OnPropertyChanged("LabelLayer");
            }
        }

        /// <summary>
        /// Text Style in the dwg to assign to the MText label
        /// </summary>
        public string LabelStyle {
            get {
                // A saved style that is missing from the drawing falls back to the first style in
                // the list. This throws if the list is empty.
                if (_settings != null && VmItemSources.TextStyles.Any(x => x.Text == _settings.LabelStyle)) { return _settings.LabelStyle; }

                return VmItemSources.TextStyles[0].Text;
            }
            set {
                if (_settings != null) {
                    _settings.LabelStyle = value;
                    OnPropertyChanged("LabelStyle");
                }
            }
        }

        /// <summary>
        /// Layer in the dwg to assign to the Table label
        /// 
        /// Default layer to Standard
        /// </summary>
        public string TableLayer {
            get {
                if (_settings != null) { return _settings.TableLayer; }

                return "Standard";
            }
            set {
                _settings.TableLayer = value;

                OnPropertyChanged("TableLayer");
            }
        }

        /// <summary>
        /// Table Style in the dwg to assign to the Table label
        /// </summary>
        public string TableStyle {
            get {
                if (_settings != null && VmItemSources.TableStyles.Any(x => x.Text == _settings.TableStyle)) { return _settings.TableStyle; }

                return VmItemSources.TableStyles[0].Text;
            }
            set {
                if (_settings != null) {
                    _settings.TableStyle = value;

                    OnPropertyChanged("TableStyle");
                }
            }
        }

        /// <summary>
        /// Identifies if surface options should be enabled.
        /// If no surfaces are in the drawing, then the surface based measurements should not be enabled.
        /// </summary>
        public bool EnableSurfaceChecks {
            get {
                return (GenSurfaceFunctions.HasSurfacesInDwg());
            }
        }

        /// <summary>
        /// Measurement Precision (number of digits after decimal point)
        /// </summary>
        public int PrecisionIndex {
            get {
                if (_settings != null) {
                    // The index is zero-based and Precision starts at 1. Example: Precision 3
                    // gives index 2.
                    return _settings.Precision - 1;
                }

                return 0;
            }
            set {
                _settings.Precision = value + 1;

                OnPropertyChanged("PrecisionIndex");
                // Precision only affects formatting, so the label text is rebuilt directly instead
                // of running the worker again.
                TriggerOutputUpdate();
            }
        }

        /// <summary>
        /// Sets Progress Bar Visibility
        /// </summary>
        public Visibility ProgressBarVisibility {
            get { return (Visibility)_progressBarVisibility; }
            set {
                _progressBarVisibility = (int)value;
                OnPropertyChanged("ProgressBarVisibility");
            }
        }

        /// <summary>
        /// Returns Progress Bar total count of parts to process
        /// </summary>
        public int ProgressBarMaxValue {
            get { return _progressBarMaxValue; }
            set {
                _progressBarMaxValue = value;
                OnPropertyChanged("ProgressBarMaxValue");
            }
        }

        /// <summary>
        /// Returns Progress Bar currently processed count of parts to process
        /// </summary>
        public int ProgressBarCurrentValue {
            get { return _progressBarCurrentValue; }
            set {
                _progressBarCurrentValue = value;
                OnPropertyChanged("ProgressBarCurrentValue");
            }
        }

        /// <summary>
        /// Sets the reference from which the depth of pipe is measured
        /// </summary>
        public AlignMode SelectedPipeMeasureLocation {
            get {
                if (_settings != null) {
                    return _settings.MeasurePipeDepth;
                }

                return AlignMode.Surface;
            }
            set {
                _settings.MeasurePipeDepth = value;

                OnPropertyChanged("SelectedPipeMeasureLocation");

                if (_autoUpdate) {
                    StartProcess();
                } else {
                    OutOfDate = true;
                }
            }
        }

        /// <summary>
        /// Identifies if pipe should be measured to their outside, or the outside of crown
        /// </summary>
        public bool MeasurePipeToOutside {
            get {
                if (_settings != null && _settings.MeasurePipeDepthToOutside == true) { return true; }

                return false;
            }
            set {
                _settings.MeasurePipeDepthToOutside = value;

                OnPropertyChanged("MeasurePipeToOutside");
                if (_autoUpdate) {
                    StartProcess();
                } else {
                    OutOfDate = true;
                }
            }
        }

        /// <summary>
        /// Sets which direction to measure the depth of structures, either with reference to Rim or Sump elevation
        /// </summary>
        public string SelectedStructureMeasureLocation {
            get {
                if (_settings != null) {
                    return _settings.MeasureStructureDepth;
                }

                return "";
            }
            set {

                _settings.MeasureStructureDepth = value;
                OnPropertyChanged("SelectedStructureMeasureLocation");

                if (_autoUpdate) {
                    StartProcess();
                } else {
                    OutOfDate = true;
                }
            }
        }

        /// <summary>
        /// Returns the text of the progress bar label.
        /// </summary>
        public string ProgressText {
            get { return _progressText; }
            set {
                _progressText = value;
                OnPropertyChanged("ProgressText");
            }
        }

        /// <summary>
        /// Returns  the text of the label to be output via multiline or table
        /// </summary>
        public string Output {
            get {
                // Null or empty text gives "", so bindings never get null.
                if (!string.IsNullOrEmpty(_outputText)) {
                    if (AllCaps) {
                        return _outputText.ToUpper();
                    }

                    return _outputText;
                }

                return "";
            }
            set {
                _outputText = value;
                OnPropertyChanged("Output");
            }
        }


        /// <summary>
        /// Default constructor.
        /// </summary>
        public VmPipeNetworkQuantities() {
        }

        public VmPipeNetworkQuantities(FlexAppData appData, SettingsCollection settingsCollection) {
            SetWindowDefaults();
            _appData = appData;
            _settingsCollection = settingsCollection;
            // This constructor never calls SetupWorker, so StartProcess and CancelProcess would
            // dereference a null _worker.
            _settings = (_settingsCollection.GetSettingsByType(typeof(SettingsNetworkQuantityLbl))) as SettingsNetworkQuantityLbl;

        }
        /// <summary>
        /// Constructor. Initializes VM with backing variables. Builds backgroundworker and defaults process.
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="appDataObject"></param>
        public VmPipeNetworkQuantities(SettingsNetworkQuantityLbl settings, FlexAppData appDataObject) {
            _settings = settings;
            _appData = appDataObject;
            // _appData has to be set before SetWindowDefaults, because the window title is only
            // built when app data is present.
            SetWindowDefaults();
            // The worker has to exist before any auto-update setter or command calls StartProcess
            // or CancelProcess.
            SetupWorker();
            _progressBarCurrentValue = 0;
        }

        /// <summary>
        /// Constructor. Initializes VM with backing variables. Builds backgroundworker and defaults process.
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="appDataObject"></param>
        /// <param name="quantifiedNetworks"></param>
        public VmPipeNetworkQuantities(SettingsNetworkQuantityLbl settings, FlexAppData appDataObject, List<QuantifiedNetwork> quantifiedNetworks) {
            _networks = quantifiedNetworks;
            _settings = settings;
            _appData = appDataObject;
            SetWindowDefaults();
            SetupWorker();
            _progressBarCurrentValue = 0;
        }

        /// <summary>
        /// Loads default window properties.
        /// </summary>
        public void SetWindowDefaults() {
            WindowWidth = 700;
            WindowHeight = 710;
            WindowMinHeight = 710;
            WindowMinWidth = 700;

            CommandName = Commands.Btn_Quantities_Text;
            // Without app data the window title is left as it was.
            if (_appData != null) { WindowTitle = _appData.AppName + " | " + Commands.Btn_Quantities_Text; }

            HideButtonCancel = false;
            ButtonApplyText = UIStrings.ButtonLabelInsert;

            CommandIconPath = Graphics.Commands.NetworkQuantitiesLabel;
            WindowIconPath = Graphics.Ui.AppLogo;
        }

        /// <summary>
        /// Run system function to create quantified strings of information that will be applied to the labels.
        /// 
        /// Only selected networks will be added.
        /// </summary>
        private void TriggerOutputUpdate() {
            Output = NetworkQuantityLabel.NetworkQuantityLabel.FormatDataForOutput(_networks, _settings, _appData);
        }

        /// <summary>
        /// Formats data to be inserted into an AutoCAD table in a string array
        /// </summary>
        public List<string[,]> TabulateData() {
            List<string[,]> output = new List<string[,]>();
            string[,] input;
            foreach (QuantifiedNetwork network in _networks) {
                int x, y;
                // Row budget: row 0 holds the network name, row 1 the structure header, one row
                // per structure, one pipe header row, then one row per pipe. Example: 4 structures
                // and 6 pipes give 4 + 6 + 3 = 13 rows, of which 13 are filled when both lists are
                // non-empty.
                int rows = network.Pipes.Count + network.Structures.Count + 3;
                // Two leading columns hold part type and part data, and one trailing column holds
                // the total; the depth range columns are added below.
                int columns = 2 + 2; //part count;
                // The column count takes the larger range count of the first structure and first
                // pipe, so every row of either kind fits. Example: 3 structure ranges and 5 pipe
                // ranges give 4 + 5 = 9 columns. Only element [0] is read, so all parts of a kind
                // are expected to share the same range list.
                if (network.Pipes.Count > 0 & network.Structures.Count > 0) {
                    if (network.Pipes[0].DepthRanges.Count > network.Structures[0].DepthRanges.Count) {
                        columns += network.Pipes[0].DepthRanges.Count;
                    } else {
                        columns += network.Structures[0].DepthRanges.Count;
                    }
                } else if (network.Pipes.Count == 0 & network.Structures.Count > 0) {
                    columns += network.Structures[0].DepthRanges.Count;
                } else if (network.Structures.Count == 0 & network.Pipes.Count > 0) {
                    columns += network.Pipes[0].DepthRanges.Count;
                }

                input = new string[rows, columns];
                // AllCaps is applied here cell by cell, because the Output getter's upper-casing
                // only covers the label text and not table rows.
                if (AllCaps) {
                    input[0, 0] = network.NetworkName.ToUpper();
                } else {
                    input[0, 0] = network.NetworkName;
                }

                if (AllCaps) {
                    input[1, 0] = RaldaTia.Localization.NetworkQuantityLabel.TableColumnHeaderPartType.ToUpper();
                    input[1, 1] = RaldaTia.Localization.NetworkQuantityLabel.TableColumnHeaderPartData.ToUpper();
                } else {
                    input[1, 0] = RaldaTia.Localization.NetworkQuantityLabel.TableColumnHeaderPartType;
                    input[1, 1] = RaldaTia.Localization.NetworkQuantityLabel.TableColumnHeaderPartData;
                }


                y = 2;

                // z tracks the next free column; after the header loop it points at the Total
                // column for structures.
                int z = 2;

                // Structures
                if (network.Structures.Count > 0) {
                    // Range headers start at column 2, after the part type and part data columns.
                    for (x = 0; x < network.Structures[0].DepthRanges.Count; x++) {
                        if (AllCaps) {
                            input[1, x + 2] = network.Structures[0].DepthRanges[x].ToString().ToUpper();
                        } else {
                            input[1, x + 2] = network.Structures[0].DepthRanges[x].ToString();
                        }

                        z += 1;
                    }

                    if (AllCaps) {
                        input[1, z] = RaldaTia.Localization.NetworkQuantityLabel.TableColumnHeaderTotal.ToUpper();
                    } else {
                        input[1, z] = RaldaTia.Localization.NetworkQuantityLabel.TableColumnHeaderTotal;
                    }

                    foreach (QuantifiedPart structure in network.Structures) {
                        // Each structure row restarts at column 2 so its depth values line up
                        // under the range headers written above.
                        z = 2;
                        if (AllCaps) {
                            input[y, 0] = structure.PartType.ToString().ToUpper();
                        } else {
                            input[y, 0] = structure.PartType.ToString();
                        }


                        if (_settings.UsePartSizeName) {
                            if (AllCaps) {
                                input[y, 1] = structure.PartSizeName.ToUpper();
                            } else {
                                input[y, 1] = structure.PartSizeName;
                            }

                        } else {
                            if (AllCaps) {
                                input[y, 1] = structure.Description.ToUpper();
                            } else {
                                input[y, 1] = structure.Description;
                            }
                        }

                        // Values are written in the dictionary's enumeration order, so that order
                        // has to match the order of DepthRanges[0] for values to sit under the
                        // right header.
                        foreach (KeyValuePair<DepthRange, double> data in structure.DepthData) {

                            input[y, z] = data.Value.ToString();

                            z += 1;
                        }

                        // The last column for a structure holds its rounded Height, written right
                        // after the depth values.
                        input[y, z] = Math.Round(structure.Height, _settings.Precision).ToString();


                        y += 1;
                    }
                }

                // Pipes
                if (network.Pipes.Count > 0) {
                    // Pipes get their own header row at the current y, since their range list can
                    // differ from the structures' ranges.
                    z = 2;
                    if (AllCaps) {
                        input[y, 0] = RaldaTia.Localization.NetworkQuantityLabel.TableColumnHeaderPartType.ToUpper();
                        input[y, 1] = RaldaTia.Localization.NetworkQuantityLabel.TableColumnHeaderPartData.ToUpper();
                    } else {
                        input[y, 0] = RaldaTia.Localization.NetworkQuantityLabel.TableColumnHeaderPartType;
                        input[y, 1] = RaldaTia.Localization.NetworkQuantityLabel.TableColumnHeaderPartData;
                    }


                    for (int i = 0; i < network.Pipes[0].DepthRanges.Count; i++) {
                        if (AllCaps) {
                            input[y, i + 2] = network.Pipes[0].DepthRanges[i].ToString().ToUpper();
                        } else {
                            input[y, i + 2] = network.Pipes[0].DepthRanges[i].ToString();
                        }

                        z += 1;
                    }

                    if (AllCaps) {
                        input[y, z] = RaldaTia.Localization.NetworkQuantityLabel.TableColumnHeaderTotal.ToUpper();
                    } else {
                        input[y, z] = RaldaTia.Localization.NetworkQuantityLabel.TableColumnHeaderTotal;
                    }

                    // Move past the pipe header row before writing pipe rows.
                    y += 1;
                    foreach (QuantifiedPart pipe in network.Pipes) {
                        z = 2;
                        if (AllCaps) {
                            input[y, 0] = pipe.PartType.ToString().ToUpper();
                        } else {
                            input[y, 0] = pipe.PartType.ToString();
                        }

                        if (_settings.UsePartSizeName) {
                            if (AllCaps) {
                                input[y, 1] = pipe.PartSizeName.ToUpper();
                            } else {
                                input[y, 1] = pipe.PartSizeName;
                            }

                        } else {
                            if (AllCaps) {
                                input[y, 1] = pipe.Description.ToUpper();
                            } else {
                                input[y, 1] = pipe.Description;
                            }

                        }
                        // DepthData.Count = 0 if alignments are not used.
                        if (pipe.DepthData.Count > 0) {
                            foreach (KeyValuePair<DepthRange, double> data in pipe.DepthData) {
                                input[y, z] = Math.Round(data.Value, _settings.Precision).ToString();
                                z += 1;
                            }

                        } else {
                            // With no depth data the range cells stay null, but z still jumps past
                            // them so the length lands in the Total column.
                            z += pipe.DepthRanges.Count;
                        }

                        // The pipe Total column holds the rounded Length, at the same column index
                        // as the pipe range header's Total.
                        input[y, z] = Math.Round(pipe.Length, _settings.Precision).ToString();

                        y += 1;
                    }
                }

                output.Add(input);
            }
            return output;
        }

        /// <summary>
        /// Triggers CSV file creation.
        /// </summary>
        private void ExportCsv() {
            // Initialize Save File Dialog to obtain the user's target file and path
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.AddExtension = true;
            saveFileDialog.Filter = RaldaTia.Localization.NetworkQuantityLabel.SaveFileDialogFilter;
            saveFileDialog.DefaultExt = "csv";
            saveFileDialog.Title = RaldaTia.Localization.NetworkQuantityLabel.SaveFileDialogTitle;
            saveFileDialog.InitialDirectory = Globals.ApplicationDataPath;
            saveFileDialog.RestoreDirectory = true;
            if (saveFileDialog.ShowDialog() == DialogResult.OK) {
                // File.CreateText overwrites any existing file at the chosen path.
                using (StreamWriter sw = File.CreateText(saveFileDialog.FileName)) {

                    List<string[,]> data = TabulateData();
                    string output = "";
                    int x = 0;
                    int y = 0;
                    foreach (string[,] tableArray in data) {
                        // y becomes the largest last-column index over all tables, and every table
                        // is written with that width so the CSV rows line up.
                        if (tableArray.GetUpperBound(1) > y) {
                            y = tableArray.GetUpperBound(1);
                        }

                        // x adds up the row upper bounds, but it is not read afterwards.
                        x += tableArray.GetUpperBound(0);
                    }

                    foreach (string[,] tableArray in data) {
                        for (int z = 0; z <= tableArray.GetUpperBound(0); z++) {
                            // The loop stops at c < y, so index y itself, the last column, is
                            // never written. Example: a table with 9 columns has upper bound 8, so
                            // columns 0 through 7 are exported.
                            for (int c = 0; c < y; c++) {
                                // Narrower tables throw IndexOutOfRangeException for columns past
                                // their own width; the empty catch skips those cells, including
                                // the comma that would follow them.
                                try {
                                    // Null cells, such as unused range columns or the blank right
                                    // side of the name row, become empty fields between commas.
                                    if (tableArray[z, c] != null) {
                                        output += tableArray[z, c].ToString();
                                    }

                                    // No comma is written after the last exported column, so each
                                    // line has at most y - 1 separators.
                                    if (c < y - 1) {
                                        output += ",";
                                    }

                                } catch (Exception) {

                                }

                            }
                            output += Environment.NewLine;
                        }
                    }
                    // The whole CSV is built up in memory and written once, while the file created
                    // by File.CreateText is still open.
                    sw.Write(output);
                }

            }
        }

        /// <summary>
        /// Setup BackgroundWorker properties and assign event handlers.
        /// </summary>
        public void SetupWorker() {
            _worker = new BackgroundWorker() { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            _worker.DoWork += worker_DoWork;
            _worker.ProgressChanged += worker_ProgressChanged;
            _worker.RunWorkerCompleted += worker_RunWorkerCompleted;

        }

        /// <summary>
        /// Start BackgroundWorker
        /// </summary>
        public void StartProcess() {
            // With no networks nothing starts, so the progress bar and text stay as they were.
            if (_networks != null && _networks.Count > 0) {
                ProgressText = RaldaTia.Localization.NetworkQuantityLabel.ProgressBarStartingProcess;
                ProgressBarCurrentValue = 0;
                ProgressBarVisibility = Visibility.Visible;

                // If a run is still busy, for example right after CancelAsync, the new run is
                // queued and started when the earlier run completes.
                if (_worker.IsBusy) {
                    _restartPending = true;
                } else {
                    Globals.Logger.Current.Add(
                        new FenviLia.LogData("Running worker async", "StartProcess", "C:\\Users\\user\\Documents\\GitHub\\PipeNetworkTools\\src\\TorraTra\\ViewModels\\VmPipeNetworkQuantities.cs", 910));
                    // The worker gets the same _networks list reference, so replacing
                    // QuantifiedNetworks during a run does not change what is being quantified.
                    _worker.RunWorkerAsync(_networks);
                }
            }
        }
        /// <summary>
        /// Halt BackgroundWorker progress, reset window progress.
        /// </summary>
        public void CancelProcess() {
            // CancelAsync only sets a flag, so the worker may still be running when this returns.
            _restartPending = false;
            _worker.CancelAsync();
            ProgressBarVisibility = Visibility.Hidden;
        }

        /// <summary>
        /// Event handler. If no error was encountered, insert the data.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            // Output is rebuilt only after a full, error-free run, so a canceled or failed run
            // leaves the previous label text in place.
            if (e.Error == null && !e.Cancelled && e.Result != null) {
                TriggerOutputUpdate();
                ProgressBarCurrentValue = 0;
            }

            ProgressBarVisibility = Visibility.Hidden; 
            // This sets the backing field directly, so neither ButtonApplyIsEnabled nor
            // OutOfDateText is updated here.
            _outOfDate = false;
            if (_restartPending) {
                _restartPending = false;
                StartProcess();
            }
        }

        /// <summary>
        /// Event handler. Triggers when progress is reported.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            ProgressBarCurrentValue = e.ProgressPercentage;

        }

        /// <summary>
        /// Event handler. This is the meat of the worker. It "gets to work" and loops through the networks
        /// quantifying the data.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void worker_DoWork(object sender, DoWorkEventArgs e) {
            Globals.Logger.Current.Add(
                new FenviLia.LogData("DoWork called", "worker_DoWork", "C:\\Users\\user\\Documents\\GitHub\\PipeNetworkTools\\src\\TorraTra\\ViewModels\\VmPipeNetworkQuantities.cs", 954));
            BackgroundWorker worker = (BackgroundWorker)sender;
            List<QuantifiedNetwork> networks = (List<QuantifiedNetwork>)e.Argument;
            int i = 0;
            Globals.Logger.Current.Add(
                new FenviLia.LogData("Counting parts to be processed", "worker_DoWork", "C:\\Users\\user\\Documents\\GitHub\\PipeNetworkTools\\src\\TorraTra\\ViewModels\\VmPipeNetworkQuantities.cs", 959));
            foreach (QuantifiedNetwork network in networks) {

                // The progress maximum is all parts plus one per network, because DoWork reports
                // progress once per network and once per part.
                i += network.Count();
                // This extra step for each network matches the i += 1 after each network's part
                // loop, so i ends equal to the maximum after a full run.
                i += 1;
            }

            Globals.Logger.Current.Add(
                new FenviLia.LogData($"Total Parts to Quantify: {i}. Setting ProgressBar max value to count", "worker_DoWork", "C:\\Users\\user\\Documents\\GitHub\\PipeNetworkTools\\src\\TorraTra\\ViewModels\\VmPipeNetworkQuantities.cs", 965));
            // This runs on the worker thread, so the PropertyChanged for the maximum is raised off
            // the UI thread.
            ProgressBarMaxValue = i;
            i = 0;
            string progress = "";
            Globals.Logger.Current.Add(
                new FenviLia.LogData("Reset counter. Looping through the Quantified Networks to process data", "worker_DoWork", "C:\\Users\\user\\Documents\\GitHub\\PipeNetworkTools\\src\\TorraTra\\ViewModels\\VmPipeNetworkQuantities.cs", 969));
            foreach (QuantifiedNetwork network in networks) {
                // Cancellation is checked before each network and before each part, so CancelAsync
                // stops the run at the next part rather than right away.
                if (worker.CancellationPending == true) {
                    Globals.Logger.Current.Add(
                        new FenviLia.LogData("Process canceled. Exiting network loop.", "worker_DoWork", "C:\\Users\\user\\Documents\\GitHub\\PipeNetworkTools\\src\\TorraTra\\ViewModels\\VmPipeNetworkQuantities.cs", 974));
                    // Setting e.Cancel makes RunWorkerCompleted see Cancelled, and then the output
                    // text is not regenerated.
                    e.Cancel = true;
                    break;
                }


                if (worker.WorkerReportsProgress) {
                    Globals.Logger.Current.Add(
                        new FenviLia.LogData($"Updating ProgressBar with item {i}", "worker_DoWork", "C:\\Users\\user\\Documents\\GitHub\\PipeNetworkTools\\src\\TorraTra\\ViewModels\\VmPipeNetworkQuantities.cs", 980));
                    progress = string.Format(RaldaTia.Localization.NetworkQuantityLabel.ProgressBarQuantifyingNetwork, $"{network.NetworkName}");
                    // ProgressText is set on the worker thread as well as being passed as the
                    // progress UserState; the ProgressChanged handler reads only the percentage.
                    ProgressText = progress;
                    // The value passed as the percentage is a part count, not a percentage, and it
                    // only makes sense against ProgressBarMaxValue.
                    worker.ReportProgress(i, progress);
                }

                Globals.Logger.Current.Add(
                    new FenviLia.LogData($"Looping through each part in Quantified Network {i}", "worker_DoWork", "C:\\Users\\user\\Documents\\GitHub\\PipeNetworkTools\\src\\TorraTra\\ViewModels\\VmPipeNetworkQuantities.cs", 985));
                foreach (QuantifiedPart part in network) {
                    if (worker.CancellationPending == true) {
                        Globals.Logger.Current.Add(
                            new FenviLia.LogData("Process Canceled. Exiting loop part loop.", "worker_DoWork", "C:\\Users\\user\\Documents\\GitHub\\PipeNetworkTools\\src\\TorraTra\\ViewModels\\VmPipeNetworkQuantities.cs", 990));
                        e.Cancel = true;
                        // This break only leaves the part loop. The outer loop then adds its step
                        // and hits the network-level check on the next pass, which breaks again.
                        break;
                    }

                    Globals.Logger.Current.Add(
                        new FenviLia.LogData($"Quantifying data on part {part.PartId.ToString()}", "worker_DoWork", "C:\\Users\\user\\Documents\\GitHub\\PipeNetworkTools\\src\\TorraTra\\ViewModels\\VmPipeNetworkQuantities.cs", 994));
                    // Quantify updates the shared QuantifiedPart objects in place, the same ones
                    // that TabulateData and FormatDataForOutput later read.
                    part.Quantify(_settings);
                    i += 1;

                    if (worker.WorkerReportsProgress) {
                        Globals.Logger.Current.Add(
                            new FenviLia.LogData($"Updating ProgressBar with item {i}", "worker_DoWork", "C:\\Users\\user\\Documents\\GitHub\\PipeNetworkTools\\src\\TorraTra\\ViewModels\\VmPipeNetworkQuantities.cs", 1000));
                        progress = string.Format(RaldaTia.Localization.NetworkQuantityLabel.ProgressBarQuantifyingNetworkParts, $"{network.NetworkName}", part.PartSizeName, i);
                        ProgressText = progress;
                        worker.ReportProgress(i, progress);
                    }
                }
                i += 1;
            }
            Globals.Logger.Current.Add(
                new FenviLia.LogData("Quantify complete. Returning results.", "worker_DoWork", "C:\\Users\\user\\Documents\\GitHub\\PipeNetworkTools\\src\\TorraTra\\ViewModels\\VmPipeNetworkQuantities.cs", 1008));
            // The result is the same list that was passed in, and the completed handler only
            // checks that it is not null.
            e.Result = networks;
            ProgressText = string.Format(RaldaTia.Localization.NetworkQuantityLabel.ProgressBarQuantifyTotal, i);

        }

        public ICommand OpenDepthRangeSettings {
            get {
                return (_depthRangeSettings ?? (_depthRangeSettings = new RelayCommand((x) => {
                    DepthRangeSettings setting = null;
                    setting = DepthRangeSettings.GetSettingsFromDrawing(_appData);
                    // An empty saved set, with no structure ranges and no pipe ranges, is treated
                    // like a missing one and replaced by the defaults.
                    if (setting == null || (setting.StructureRanges.Count == 0 & setting.PipeRanges.Count == 0)) {
                        setting = DepthRangeSettings.CreateDefaultSettings();
                    }

                    VmSettingsDepthRangeSettings vm = new VmSettingsDepthRangeSettings(setting);
                    vm.AppData = _appData;
                    Window window = new Dlg_Container(new UcSettingsNetworkQuantityDepth() {
                        DataContext = vm
                    },vm);
                    window.ShowDialog();
                    // The edited ranges are saved to the drawing only when the dialog is
                    // confirmed.
                    if (window.DialogResult == true) {
                        DepthRangeSettings.SaveDepthSettingsToDrawing(vm.DepthRangeSettings, AppData);
                    }
                }
            )));
            }
        }

        /// <summary>
        /// Related to property BtnExportCSVEnabled.
        /// Returns the backing variable or creates it if null. Sets the Action as output object.
        /// </summary>
        public ICommand CommandExportCSV {
            get {
                return (_exportCSV ?? (_exportCSV = new RelayCommand((x) => { ExportCsv(); })));
            }
        }

        /// <summary>
        /// Related to property BtnSelectEnabled.
        /// Returns the backing variable or creates it if null. Sets the Action as output object.
        /// </summary>
        public ICommand CommandSelect {
            get {
                return (_select ?? (_select = new RelayCommand((x) => {
                    // The if condition below checks if the current window is the parent (i.e. is a modal window)
                    // or just a control on the MainWindow
                    if (IsTopLevelWindow) {
                        // Parse the x ICommand reference as a Window and close it
                        (x as Window).DialogResult = true;
                        (x as Window).Close();
                    }
                })));
            }
        }

        /// <summary>
        /// Related to property BtnUpdateEnabled.
        /// Returns the backing variable or creates it if null. Sets the Action as output object.
        /// </summary>
        public ICommand CommandUpdate {
            get {
                return (_update ?? (_update = new RelayCommand((x) => {
                    Globals.Logger.Current.Add(new FenviLia.LogData("Update button was pressed.", "CommandUpdate", "C:\\Users\\user\\Documents\\GitHub\\PipeNetworkTools\\src\\TorraTra\\ViewModels\\VmPipeNetworkQuantities.cs", 1139));
                    Globals.Logger.Current.Add(new FenviLia.LogData("Canceling any existing running process", "CommandUpdate", "C:\\Users\\user\\Documents\\GitHub\\PipeNetworkTools\\src\\TorraTra\\ViewModels\\VmPipeNetworkQuantities.cs", 1140));
                    // Cancel is only requested; if the old run is still busy, the StartProcess
                    // that follows queues a new one for when it ends.
                    CancelProcess();
                    Globals.Logger.Current.Add(new FenviLia.LogData("Starting new process", "CommandUpdate", "C:\\Users\\user\\Documents\\GitHub\\PipeNetworkTools\\src\\TorraTra\\ViewModels\\VmPipeNetworkQuantities.cs", 1142));
                    StartProcess();
                    // Insert is enabled again right away, before the new run has finished and
                    // rebuilt Output.
                    OutOfDate = false;
                })));
            }
        }


        /// <summary>
        // Related to property BtnCancelEnabled.
        // Returns the backing variable or creates it if null. Sets the Action as output object.
        /// </summary>
        public ICommand CommandCancel {
            get {
                return (_cancel ?? (_cancel = new RelayCommand((x) => {
                    // If the Window is modal (i.e. the command was called from the InsertSettingsDlg form),
                    // the dialog result must be set to false to allow this to signal to the rest of the
                    // forms that this isn't the final dialog result.
                    if (x != null) {
                        Globals.Logger.Current.Add(new FenviLia.LogData("Canceling ongoing process", "CommandCancel", "C:\\Users\\user\\Documents\\GitHub\\PipeNetworkTools\\src\\TorraTra\\ViewModels\\VmPipeNetworkQuantities.cs", 1159));
                        CancelProcess();
                        Globals.Logger.Current.Add(new FenviLia.LogData("Attempting to close dialog negatively", "CommandCancel", "C:\\Users\\user\\Documents\\GitHub\\PipeNetworkTools\\src\\TorraTra\\ViewModels\\VmPipeNetworkQuantities.cs", 1161));
                        // Setting DialogResult throws when the window was not shown as a dialog,
                        // and the empty catch lets Close still run in that case.
                        try {
                            (x as Window).DialogResult = false;
                            Globals.Logger.Current.Add(new FenviLia.LogData("Dialog result set to false", "CommandCancel", "C:\\Users\\user\\Documents\\GitHub\\PipeNetworkTools\\src\\TorraTra\\ViewModels\\VmPipeNetworkQuantities.cs", 1165));
                        } catch(System.Exception) { }

                        (x as Window).Close();
                    }
                    return;
                })));
            }
        }
    }
}
