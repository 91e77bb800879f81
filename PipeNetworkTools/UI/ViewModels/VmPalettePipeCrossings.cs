using RaldaTia.Modules;
using Settings;
using LorroRen.Interfaces;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using PipeNetworkTools.Objects;
using static PipeNetworkToolsCore.Classes.AutoCAD;
using System.Linq;
using System;
using RaldaTia.Localization;
using LorroRen.Interfaces.Collections;
using LorroRen.Interfaces.Labels;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using StatusBar = System.Windows.Controls.Primitives.StatusBar;
using MELMEVEX_AppCoreResources.Core;
using CysaVia;
using FenviLia;
using PipeNetworkToolsCore.Objects;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace PipeNetworkTools.UI.ViewModels
{
    public class VmPalettePipeCrossings : VmPaletteBase
    {
        public VmPalettePipeCrossings()
        {
            _isLoading = true;
            _isLoading = false;
        }

        public VmPalettePipeCrossings(string paletteName)
        {
            _isLoading = true;
#if DEBUG
            Active.Database.DisableUndoRecording(true);
#else
            Active.Database.DisableUndoRecording(true);
#endif
            PaletteName = paletteName;
            ConvertCrossings();

            CysaVia.CysaVia.CrossingsCollection.Modified += OnModifiedCollection;
            Globals.Drawing.ActiveDrawingChanged += OnDrawingChanged;
#if DEBUG
            Active.Database.DisableUndoRecording(false);
#else
            Active.Database.DisableUndoRecording(false);
#endif
            _isLoading = false;
        }

        public VmPalettePipeCrossings(string paletteName, List<IPipeCrossing> crossingsList, SettingsBase[] settings)
        {
            _isLoading = true;
#if DEBUG
            Active.Database.DisableUndoRecording(true);
#else
            Active.Database.DisableUndoRecording(true);
#endif
            PaletteName = paletteName;

            GlobalSettings = settings[0] as SettingsGlobals;
            CrossingPipeLabelSettings = settings[1] as SettingsCrossingPipeLabel;

            _crossingLabelVms.Clear();
            foreach (var crossing in crossingsList)
            {
                foreach (var lbl in crossing.CrossingLabels)
                {
                    _crossingLabelVms.Add(new VmPipeCrossingLabel(lbl, GlobalSettings));
                    _crossingLabelVms.Last().PropertyChanged += OnLabelModified;
                }
            }

            CysaVia.CysaVia.CrossingsCollection.Modified += OnModifiedCollection;
            Globals.Drawing.ActiveDrawingChanged += OnDrawingChanged;

#if DEBUG
            Active.Database.DisableUndoRecording(false);
#else
            Active.Database.DisableUndoRecording(false);
#endif
            _isLoading = false;
        }

        private bool _isLoading;
        private SettingsCrossingPipeLabel CrossingPipeLabelSettings
        {
            get
            {
                var settings = settingsCrossingPipeLabel;
                if (settings == null)
                {
                    try
                    {
                        settings = ((Drawing)Globals.Drawing).SettingsCollection.GetSettingsByType(typeof(SettingsCrossingPipeLabel)) as SettingsCrossingPipeLabel;
                    }
                    catch (Exception) {}                   
                }

                if (settings == null)
                {
                    if (PipeNetworkToolsCommands.appDataObject == null) PipeNetworkToolsCommands.appDataObject = new PipeNetworkToolsApp(); //Ignite the AppData

                    var settingsCollection = PipeNetworkToolsCommands.appDataObject.ReadSettings();
                    settingsCrossingPipeLabel = settingsCollection.GetSettingsByType(typeof(SettingsCrossingPipeLabel)) as SettingsCrossingPipeLabel;
                    settings = settingsCrossingPipeLabel;
                }

                return settings;
            }
            set
            {
                if (value == settingsCrossingPipeLabel) return;
                settingsCrossingPipeLabel = value;
            }
        }
        private SettingsGlobals GlobalSettings
        {
            get
            {
                var settings = settingsGlobals;
                if (settings == null)
                {
                    try
                    {
                        settings = ((Drawing)Globals.Drawing).SettingsCollection.GetSettingsByType(typeof(SettingsGlobals)) as SettingsGlobals;
                    }
                    catch (Exception) { }

                }

                if (settings == null)
                {
                    if (PipeNetworkToolsCommands.appDataObject == null) PipeNetworkToolsCommands.appDataObject = new PipeNetworkToolsApp(); //Ignite the AppData

                    var settingsCollection = PipeNetworkToolsCommands.appDataObject.ReadSettings();
                    settingsGlobals = settingsCollection.GetSettingsByType(typeof(SettingsGlobals)) as SettingsGlobals;
                    settings = settingsGlobals;
                }

                return settings;
            }
            set
            {
                if (value == settingsGlobals) return;
                settingsGlobals = value;

                if (_isLoading) return;
                RefreshData();
            }
        }
        public ObservableCollection<IPipeCrossing> Crossings
        {
            get
            {
                var crossings = new ObservableCollection<IPipeCrossing>();
                foreach (var coll in CysaVia.CysaVia.CrossingsCollection)
                {
                    var crossing = (IPipeCrossing)coll;
                    crossings.Add(crossing);
                }
                return crossings;
            }
        }

        public ObservableCollection<MELMEVEX_AppCoreResources.Core.ListItem> Surfaces => VmItemSources.SurfacesWithNone;
        public ObservableCollection<MELMEVEX_AppCoreResources.Core.ListItem> Alignments => VmItemSources.AlignmentsWithNone;

        private ObservableCollection<VmPipeCrossingLabel> _crossingLabelVms = new ObservableCollection<VmPipeCrossingLabel>();
        public ObservableCollection<VmPipeCrossingLabel> CrossingLabelVms
        {
            get => _crossingLabelVms;
            set
            {
                if (value == _crossingLabelVms) return;
                _crossingLabelVms = value;
                OnPropertyChanged("CrossingLabelVms");
            }
        }
        public string ToolTipRightClickToZoomOrSelect => string.Format(Tooltips.ToolTipRightClickToZoomOrSelect, MessageStrings.MessageCrossingDefaultLabel.ToLower(), MessageStrings.MessageCrossingDefaultLabel.ToLower());

        private string _selectedSurfaceValue;
        public string SelectedSurfaceValue
        {
            get {
                if (string.IsNullOrEmpty(_selectedSurfaceValue))
                    return VmItemSources.SurfacesWithNone[0].Text;

                return _selectedSurfaceValue;
            }
            set
            {
                if (string.IsNullOrEmpty(value) || value == UIStrings.FilterListItemNone) value = "";
                _selectedSurfaceValue = value;
                OnPropertyChanged("SelectedSurfaceValue");
            }
        }

        private string _selectedAlignmentValue;
        public string SelectedAlignmentValue
        {
            get {
                if (string.IsNullOrEmpty(_selectedAlignmentValue))
                    return VmItemSources.AlignmentsWithNone[0].Text;

                return _selectedAlignmentValue;
            }
            set
            {
                if (string.IsNullOrEmpty(value) || value == UIStrings.FilterListItemNone) value = "";
                _selectedAlignmentValue = value;
                OnPropertyChanged("SelectedAlignmentValue");
            }
        }

        #region === Private Members

        private SettingsCrossingPipeLabel settingsCrossingPipeLabel;
        private SettingsGlobals settingsGlobals;
        private ICommand _settingsCommand;
        private ICommand _updateCommand;
        private bool _isModifyingCollection = false;
        private Dictionary<long, int> crossingsUpdated = new Dictionary<long, int>();
    
        #endregion

        #region ========= METHODS ==========
        #region === Public Methods ===
        public override void RefreshData()
        {
#if DEBUG
            Active.Database.DisableUndoRecording(true);
#else
            Active.Database.DisableUndoRecording(true);
#endif
            ConvertCrossings();

            TriggerChanged("Alignments");
            TriggerChanged("Surfaces");


            OnPropertyChanged("Crossings");
#if DEBUG
            Active.Database.DisableUndoRecording(false);
#else
            Active.Database.DisableUndoRecording(false);
#endif
        }

        internal void ConvertCrossings()
        {
            _crossingLabelVms.Clear();
            var gs = GlobalSettings;
            foreach (var crossing in Crossings)
            {
                foreach (var lbl in crossing.CrossingLabels)
                {
                    _crossingLabelVms.Add(new VmPipeCrossingLabel(lbl, gs));
                    _crossingLabelVms.Last().PropertyChanged += OnLabelModified;
                }
            }
        }

        public void UpdateCrossings()
        {
            foreach (var item in Crossings)
            {
                // update labels first
                if (item.CrossingLabels != null)
                {
                    for (var idx = item.CrossingLabels.Count - 1; idx >= 0; idx--)
                    {
                        var label = item.CrossingLabels[idx];
                        var type = label?.GetType()?.FullName;
                        var lblId = (long)0;
                        try
                        {
                            lblId = label.ID;
                        }
                        catch { }
                        var vm = _crossingLabelVms.FirstOrDefault(x => x != null && x.ID == lblId);
                        if (vm != null)
                        {
                            var newLabel = vm.GetLabelFromVm();
                            if (label != newLabel && newLabel != null)
                            {
                                item.CrossingLabels.RemoveAt(idx);
                                item.CrossingLabels.Insert(idx, newLabel);
                            }
                        }
                    }
                }

                // update crossing
                if (!item.IsModified && !item.CrossingLabels.Any(lbl => lbl.IsModified))
                    continue;

                if (!crossingsUpdated.TryGetValue(item.ID, out var countUpdates))
                    crossingsUpdated[item.ID] = 1;
                else
                    crossingsUpdated[item.ID] = countUpdates + 1;

                Globals.Drawing.PipeCrossings.Update(item);
            }
        }
        #endregion

        #region === Commands ===
        public ICommand CommandSettings
        {
            get
            {
                return _settingsCommand ?? (_settingsCommand = new RelayCommand(x =>
                {
                    if (PipeNetworkToolsCommands.appDataObject == null)
                        PipeNetworkToolsCommands.appDataObject = new PipeNetworkToolsApp(); //Ignite the AppData
                        if (DialogHelper.ShowSettings(PipeNetworkToolsCommands.appDataObject.ReadSettings(), typeof(SettingsCrossingPipeLabel)) == true)
                    {
                        using (Application.DocumentManager.MdiActiveDocument.LockDocument())
                        {
                            foreach (var lbl in _crossingLabelVms)
                            {
                                lbl.GlobalSettings = GlobalSettings;
                            }
                        }
                        RefreshData();
                    }

                }));
            }
        }
                

        public ICommand CommandUpdate
        {
            get
            {
                return _updateCommand ?? (_updateCommand = new RelayCommand(x =>
                {
                    if (x != null)
                    {
                        var crossingLabelGrid = x as DataGrid;
                        _isModifyingCollection = true;
                        using (Application.DocumentManager.MdiActiveDocument.LockDocument())
                        {
                            foreach (var crossingLabel in crossingLabelGrid.SelectedItems)
                            {
                                ((VmPipeCrossingLabel)crossingLabel).ChangeSurfaceAndAlignment(SelectedSurfaceValue, SelectedAlignmentValue);
                            }
                            UpdateCrossings();
                        }
                        _isModifyingCollection = false;

                        TriggerChanged("CrossingLabelVms");
                    }
                }));
            }
        }

        public void OnModifiedCollection(object sender, ICollectibleEventArgs e)
        {
            if (!_isModifyingCollection)
            {
                _isModifyingCollection = true;
                RefreshData();
                _isModifyingCollection = false;
            }
        }


        public void OnDrawingChanged(object sender, EventArgs e)
        {
            if (Active.Database == null) return;

#if DEBUG
            Active.Database.DisableUndoRecording(true);
#else
            Active.Database.DisableUndoRecording(true);
#endif
            if (((IDrawing)(sender as Drawing)).IsValid)
            {
                RefreshData();
            }
#if DEBUG
            Active.Database.DisableUndoRecording(false);
#else
            Active.Database.DisableUndoRecording(false);
#endif
        }
        #endregion

        public void OnLabelModified(object sender, PropertyChangedEventArgs e)
        {
            bool wasModifying = _isModifyingCollection;
            _isModifyingCollection = true;
            try
            {
                using (Application.DocumentManager.MdiActiveDocument.LockDocument())
                {
                    UpdateCrossings();
                }
            }
            finally
            {
                _isModifyingCollection = wasModifying;
            }
        }
        #endregion
    }
}
