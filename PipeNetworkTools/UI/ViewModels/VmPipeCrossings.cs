using Autodesk.AutoCAD.ApplicationServices;

using Settings;
using PipeNetworkTools.UI.Views;

using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.Localization;

using RaldaTia.Localization;
using static RaldaTia.Modules.Globals;

using LorroRen.Interfaces;
using LorroRen.Interfaces.Collections;
using LorroRen.Interfaces.Labels;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace PipeNetworkTools.UI.ViewModels {
    public class VmPipeCrossings : VmPNPTContainerBase, INotifyPropertyChanged {
        private bool _isLoading = false;
        private ObservableCollection<VmPipeCrossingLabel> _crossingLabelVms = new ObservableCollection<VmPipeCrossingLabel>();
        ObservableCollection<IPipeCrossing> _crossings = new ObservableCollection<IPipeCrossing>();

        #region EVENTHANDLER
        
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region CONSTRUCTOR
        public VmPipeCrossings() {
            // _isLoading stays true across SetDefaults so property setters do not trigger
            // RefreshData before the data exists.
            _isLoading = true;
            SetDefaults();
            _isLoading = false;
        }

        public VmPipeCrossings(List<IPipeCrossing> crossingsList, SettingsBase[] settings) {
            _isLoading = true;
            SetDefaults();

            _crossings.Clear();
            foreach (IPipeCrossing pipeCrossing in crossingsList) {
                _crossings.Add(pipeCrossing);
            }

            // settings is read by position: index 0 must be SettingsGlobals and index 1
            // SettingsCrossingPipeLabel; a wrong type yields null through "as", a shorter array
            // throws.
            GlobalSettings = settings[0] as SettingsGlobals;
            CrossingPipeLabelSettings = settings[1] as SettingsCrossingPipeLabel;

            _crossingLabelVms.Clear();

            // Each crossing may carry several labels; one VM per label, so the grid shows labels,
            // not crossings.
            foreach (IPipeCrossing item in crossingsList) {
                foreach (IPipeCrossingLabel label in item.CrossingLabels) {
                    _crossingLabelVms.Add(new VmPipeCrossingLabel(label, GlobalSettings));
                }
            }
            _isLoading = false;
        }

        public VmPipeCrossings(ObservableCollection<VmPipeCrossingLabel> crossingsList, SettingsBase[] settings) {
            _isLoading = true;
            SetDefaults();
            // The caller's collection is adopted, not copied, and _crossings stays empty; a later
            // RefreshData from this instance would therefore clear the list without rebuilding it.
            _crossingLabelVms = crossingsList;
            GlobalSettings = settings[0] as SettingsGlobals;
            CrossingPipeLabelSettings = settings[1] as SettingsCrossingPipeLabel;
            _isLoading = false;
        }
        #endregion

        #region RAISEPROPERTYCHANGED
        private string _selectedSurfaceValue;
        private string _selectedAlignmentValue;
        private SettingsCrossingPipeLabel settingsCrossingPipeLabel;
        private SettingsGlobals settingsGlobals;

        public void TriggerChanged(string propertyName) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region SETTINGS ******************************************************
        private SettingsCrossingPipeLabel CrossingPipeLabelSettings {
            get => settingsCrossingPipeLabel;
            set {
                if (value != settingsCrossingPipeLabel) {
                    settingsCrossingPipeLabel = value;
                    OnPropertyChanged(/* no args needed - automatically passes name of property which invokes the event */);
                }
            }
        }

        /// <summary>
        /// GetSet-Method: Globals settings, like displayed units, displayed roundings, refreshes all VMs depending on settings.
        /// </summary>
        private SettingsGlobals GlobalSettings {
            get => settingsGlobals;
            set {
                if (value != settingsGlobals) {
                    settingsGlobals = value;
                    // Skipped while a constructor runs, since the crossing label VMs are built
                    // there directly; afterwards a new settings object rebuilds every label VM.
                    if (!_isLoading) RefreshData();
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Get: gets the list items for the Surfaces ComboBox in this control for user selection.
        /// </summary>
        public ObservableCollection<ListItem> Surfaces => VmItemSources.SurfacesWithNone;

        /// <summary>
        /// Get: gets the list items for the Alignments ComboBox in this control for user selection.
        /// </summary>
        public ObservableCollection<ListItem> Alignments => VmItemSources.AlignmentsWithNone;

        /// <summary>
        /// Collection of pipe crossing label view models.
        /// </summary>
        public ObservableCollection<VmPipeCrossingLabel> CrossingLabelVms {
            get => _crossingLabelVms;
            set {
                if (value != _crossingLabelVms) {
                    _crossingLabelVms = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The crossing label word is inserted twice, lower-cased, into the tooltip format.
        /// </summary>
        public string ToolTipRightClickToZoomOrSelect => string.Format(Tooltips.ToolTipRightClickToZoomOrSelect, MessageStrings.MessageCrossingDefaultLabel.ToLower(), MessageStrings.MessageCrossingDefaultLabel.ToLower());

        /// <summary>
        /// GetSet-Method selected surface. Will be set for all datagrid-selected crossing label VMs
        /// </summary>
        public string SelectedSurfaceValue {
            get {
                if (string.IsNullOrEmpty(_selectedSurfaceValue)) {
                    return VmItemSources.SurfacesWithNone[0].Text;
                } else {
                    return _selectedSurfaceValue;
                }
            }
            set {
                // The "none" list entry and empty input are both stored as "", so the getter falls
                // back to the first list entry; assumes SurfacesWithNone has at least one item.
                if (string.IsNullOrEmpty(value) || value == UIStrings.FilterListItemNone) {
                    value = "";
                }
                _selectedSurfaceValue = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// GetSet-Method selected alignment. Will be set for all datagrid-selected crossing label VMs
        /// </summary>
        public string SelectedAlignmentValue {
            get {
                if (string.IsNullOrEmpty(_selectedAlignmentValue)) {
                    return VmItemSources.AlignmentsWithNone[0].Text;
                } else {
                    return _selectedAlignmentValue;
                }
            }
            set {
                // Same rule as the surface: "none" or empty is stored as "", and the getter then
                // returns AlignmentsWithNone[0].
                if (string.IsNullOrEmpty(value) || value == UIStrings.FilterListItemNone) {
                    value = "";
                }
                _selectedAlignmentValue = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Internal: Generates view models from the labels of the pipe crossing models.
        /// </summary>
        internal void ConvertCrossings() {
            // Cleared in place rather than replaced, so the grid bound to CrossingLabelVms keeps
            // the same collection instance.
            _crossingLabelVms.Clear();
            SettingsGlobals settings = GlobalSettings;

            foreach (IPipeCrossing item in _crossings) {
                foreach (IPipeCrossingLabel label in item.CrossingLabels) {
                    _crossingLabelVms.Add(new VmPipeCrossingLabel(label,settings));
                }
            }
        }

        /// <summary>
        /// Internal: Refreshes the content of this control and actually refreshes the data based on modified settings (global settings). This method is usually called after a setting has changed, e.g. units, text styles
        /// </summary>
        public void RefreshData() {
            ConvertCrossings();
            // Item sources are re-announced because the surface and alignment lists may differ
            // after a settings or network change.
            TriggerChanged("Alignments");
            TriggerChanged("Surfaces");
        }
        #endregion

        #region UIINTERACTION
        public void SetDefaults() {
            ButtonApplyText = Translation.Label_Apply;
            ButtonCancelText = Translation.Label_Cancel;
            HelpVisibility = false;
            ButtonCancelIsEnabled = true;
            ButtonNextIsEnabled = false;
            ButtonPreviousIsEnabled = false;
            HideButtonPrevious = true;
            HideButtonNext = true;
            WindowWidth = 1200;
            WindowMinWidth = 600;
            WindowTitle = AppData.AppName + " | " + UIStrings.WindowTitleCrossingLabelsEditor;
            CommandName = UIStrings.WindowTitleCrossingLabelsEditor;
            WindowIconPath = PipeNetworkTools.Graphics.Ui.AppLogo;
            CommandIconPath = PipeNetworkTools.Graphics.Commands.PipeCrossingLabelManager;
        }

        private bool _isModifyingCollection;
        private ICommand _settingsCommand;
        private ICommand _updateCommand;
        private ICommand _cancel;
        private ICommand _select;

        /// <summary>
        /// CommandProperty for Settings-Button
        /// </summary>
        public ICommand CommandSettings {
            get {
                return _settingsCommand ?? (_settingsCommand = new RelayCommand(x => {
                    
                }));
            }
        }

        /// <summary>
        /// CommandProperty for CommandUpdate-Button
        /// </summary>
        public ICommand CommandUpdate {
            get {
                return _updateCommand ?? (_updateCommand = new RelayCommand(x => {
                    if (x != null) {
                        // x is expected to be the DataGrid passed as command parameter;
                        // SelectedItems holds VmPipeCrossingLabel objects.
                        var dataGrid = x as System.Windows.Controls.DataGrid;
                        //"freeze" event raising;
                        _isModifyingCollection = true;
                        // Document lock held while every selected label is changed, so the drawing
                        // edits run under one lock; released before the single refresh below.
                        using (DocumentLock doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument()) {
                            //the dataGrid has a selection of VmPipeCrossingLabels
                            foreach (var item in dataGrid.SelectedItems) {
                                ((VmPipeCrossingLabel)item).ChangeSurfaceAndAlignment(SelectedSurfaceValue, SelectedAlignmentValue);
                            }
                        }


                        //"unfreeze" event raising & refresh collectively
                        _isModifyingCollection = false;
                        //this is in summary only one single trigger event to update all datagrid text content
                        TriggerChanged("CrossingLabelVms");
                    }
                }));
            }
        }

        /// <summary>
        /// CommandProperty for Cancel-Button
        /// </summary>
        public ICommand CommandCancel {
            get {
                return _cancel ?? (_cancel = new RelayCommand(x => {
                    if (x != null) {
                        // Close dialog window with dialog result false (Cancel)
                        System.Windows.Window activeWindow = (System.Windows.Window)x;

                        // Setting DialogResult throws if the window was not shown as a dialog; the
                        // window is closed in either case.
                        try {
                            activeWindow.DialogResult = false;
                        } catch (Exception) {}
                        ((System.Windows.Window)x).Close();
                    }
                }));
            }
        }

        /// <summary>
        /// CommandProperty for Apply-Button
        /// </summary>
        public ICommand CommandSelect {
            get {
                return _select ?? (_select = new RelayCommand(x => {
                    if (x != null) {
                        // Close dialog window with dialog result true (OK)
                        System.Windows.Window activeWindow = (System.Windows.Window)x;
                        // Setting DialogResult on a modal window already closes it; Close is kept
                        // for the same outcome.
                        activeWindow.DialogResult = true;
                        activeWindow.Close();
                    }
                }));
            }
        }

        /// <summary>
        /// Event handling method to trigger reloading the whole table when collection( the pipe networks!) have changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnModifiedCollection(object sender, ICollectibleEventArgs e) {
            // Reentrancy and suppression guard: skipped while CommandUpdate is applying changes,
            // so edits made by this dialog do not rebuild the table label by label; also blocks
            // nested refreshes raised during RefreshData itself.
            if (!_isModifyingCollection) {
                _isModifyingCollection = true;
                RefreshData();
                _isModifyingCollection = false;
            }
        }
        #endregion
    }
}
