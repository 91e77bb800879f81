/*
 * View model for the service-connection palette. It lists the connections held in the shared
 * ServiceConnections.Connections collection as VmServiceConnection rows, and applies elevation
 * adjustments, slopes and ignore flags to the rows selected in a DataGrid. Header and label texts
 * show the current alignment or slope mode. That mode comes from the global settings when the
 * service settings ask for it, with Invert or Decimal as the defaults when no settings are loaded.
 * Refreshing reloads settings, rebuilds the rows and pushes the new settings into every connection
 * object. Commands that edit the drawing run under a document lock, and most end by raising a
 * change for ServiceConnections so the grid re-reads its rows.
 */
using Autodesk.Aec.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using FlexLicense;
using PipeNetworkTools.Objects;
using PipeNetworkToolsCore;
using PipeNetworkToolsCore.Objects;
using PipeNetworkToolsCore.PaletteSets;
using MELMEVEX_AppCoreResources.Core;
using RaldaTia.Localization;
using RaldaTia.Modules;
using Settings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Input;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
namespace PipeNetworkTools.UI.ViewModels
{
    public class VmPaletteServiceConnectionManager : VmPaletteBase
    {
        #region Fields

        /// <summary>
        /// Null when Globals.AppData was null at load time. Each header and the slope command check
        /// for null and fall back to defaults.
        /// </summary>
        private SettingsServiceConnections _settings;
        private SettingsGlobals _settingsGlobal;

        /// <summary>
        /// Rows bound to the grid. GetServiceConnections clears and refills this collection, while
        /// GetPipeData replaces it with a new one.
        /// </summary>
        private ObservableCollection<VmServiceConnection> _vmServiceConnections;

        private ObservableCollection<ServiceConnection> _serviceConnections;

        /// <summary>
        /// Values typed into the palette and copied onto the selected rows by the apply commands;
        /// both start at 0.
        /// </summary>
        private double _connectionElevationAdjustment = 0.0;
        private double _setServiceSlope = 0.0;
        #endregion

        #region Properties

        public string ServiceElevationHeaderText
        {
            get
            {
                if (_settings != null)
                {
                    // Elevation columns show the alignment mode: the global AlignPipesMode when
                    // AlignModeUseGlobals is set, otherwise the palette's own ElevationMode.
                    return string.Format(UIStrings.PaletteServiceConnectionsDataGridHeaderServicePipeElevation, _settings.AlignModeUseGlobals ? _settingsGlobal.AlignPipesMode.ToString() : _settings.ElevationMode.ToString());
                }
                else
                {
                    return string.Format(UIStrings.PaletteServiceConnectionsDataGridHeaderServicePipeElevation, Settings.Enums.AlignMode.Invert.ToString());
                }
            }
        }
        public string MainPipeElevationHeaderText
        {
            get
            {
                if (_settings != null)
                {
                    return string.Format(UIStrings.PaletteServiceConnectionsDataGridHeaderMainPipeElevation, _settings.AlignModeUseGlobals ? _settingsGlobal.AlignPipesMode.ToString() : _settings.ElevationMode.ToString());
                }
                else
                {
                    return string.Format(UIStrings.PaletteServiceConnectionsDataGridHeaderMainPipeElevation, Settings.Enums.AlignMode.Invert.ToString());
                }
            }
        }
        public string ActualServiceSlopeHeaderText
        {
            get
            {
                if (_settings != null)
                {
                    // Slope columns and the label follow the same global-or-local rule using
                    // SlopeMode, and fall back to Decimal without settings.
                    return string.Format(UIStrings.PaletteServiceConnectionsDataGridHeaderActualServiceSlope, _settings.SlopeModeUseGlobals ? _settingsGlobal.SlopeMode.ToString() : _settings.SlopeMode.ToString());
                }
                else
                {
                    return string.Format(UIStrings.PaletteServiceConnectionsDataGridHeaderActualServiceSlope, Settings.Enums.SlopeMode.Decimal.ToString());
                }
            }
        }
        public string SetServiceSlopeHeaderText
        {
            get
            {
                if (_settings != null)
                {
                    return string.Format(UIStrings.PaletteServiceConnectionsDataGridHeaderSetServiceSlope, _settings.SlopeModeUseGlobals ? _settingsGlobal.SlopeMode.ToString() : _settings.SlopeMode.ToString());
                }
                else
                {
                    return string.Format(UIStrings.PaletteServiceConnectionsDataGridHeaderSetServiceSlope, Settings.Enums.SlopeMode.Decimal.ToString());
                }
            }
        }
        public string SetServiceSlopeLabelText
        {
            get
            {
                if (_settings != null)
                {
                    return string.Format(UIStrings.PaletteServiceConnectionsLabelSetServiceSlope, _settings.SlopeModeUseGlobals ? _settingsGlobal.SlopeMode.ToString() : _settings.SlopeMode.ToString());
                }
                else
                {
                    return string.Format(UIStrings.PaletteServiceConnectionsLabelSetServiceSlope, Settings.Enums.SlopeMode.Decimal.ToString());
                }
            }
        }
        public ObservableCollection<VmServiceConnection> ServiceConnections
        {
            get
            {
                // Stays null until GetServiceConnections or GetPipeData runs, as it does with the
                // parameterless constructor.
                return _vmServiceConnections;
            }
            set
            {
                _vmServiceConnections = value;
                OnPropertyChanged("ServiceConnections");
            }
        }
        public double SetServiceSlope
        {
            get
            {
                // Entered in the active slope mode; CommandApplySlope converts it before storing
                // it on a row.
                return _setServiceSlope;
            }
            set
            {
                _setServiceSlope = value;
                OnPropertyChanged("SetServiceSlope");
            }
        }
        public double ConnectionElevationAdjustment
        {
            get
            {
                return _connectionElevationAdjustment;
            }
            set
            {
                _connectionElevationAdjustment = value;
                OnPropertyChanged("ConnectionElevationAdjustment");
            }
        }

        public string ToolTipRightClickToZoomOrSelect
        {
            get
            {
                // Fills the tooltip template with lower-case service and pipe keywords.
                return string.Format(Tooltips.ToolTipRightClickToZoomOrSelect, Keywords.KeywordService.ToLower(), Keywords.KeywordPipe.ToLower());
            }
        }
        #endregion

        #region Constructors

        public VmPaletteServiceConnectionManager()
        {

        }
        public VmPaletteServiceConnectionManager(string paletteName)
        {
            PaletteName = paletteName;

            // Settings must be loaded before the rows, because the header texts and the later
            // slope handling read them.
            GetSettings();
            GetServiceConnections();
        }
        /// <summary>
        /// Builds the same state as the single-argument constructor, with settings read from the
        /// shared application object.
        /// </summary>
        public VmPaletteServiceConnectionManager(string paletteName, FlexAppData appData)
        {
            PaletteName = paletteName;

            GetSettings();
            GetServiceConnections();
        }
        #endregion

        #region Functions

        /// <summary>
        /// Alternative loader that scans every pipe passing the XData check with only the second
        /// flag set. For each, it finds the main pipe from the first associated handle stored on
        /// that pipe and builds a row from the two ids, replacing the row collection.
        /// </summary>
        public void GetPipeData()
        {
            _vmServiceConnections = new ObservableCollection<VmServiceConnection>();

            ObjectIdCollection pipeIds = GenPipeNetworkFunctions.CollectAllPipes();

            foreach (ObjectId id in pipeIds)
            {

                if (GenPipeNetworkFunctions.CheckForXData(id, false, true, false, false, false, Globals.AppData))
                {
                    bool isWholePipe = false;
                    ObjectId mainPipeId = GenPipeNetworkFunctions.GetPipeIdByHandle(GenPipeNetworkFunctions.XDATAGetAssociatedPipe1Handle(id, true, Globals.AppData), ref isWholePipe);

                    _vmServiceConnections.Add(new VmServiceConnection(mainPipeId, id));

                }
            }

            // The new collection went straight into the field without the property setter, so the
            // change is raised here.
            OnPropertyChanged("ServiceConnections");
        }

        private void GetSettings()
        {
            // Loads settings only when Globals.AppData exists; otherwise the previous values
            // remain.
            if (Globals.AppData != null)
            {
                // Both settings are read from PipeNetworkToolsCommands.appDataObject.
                PipeNetworkToolsApp app = new PipeNetworkToolsApp();
                SettingsCollection settings = PipeNetworkToolsCommands.appDataObject.ReadSettings(false, "");
                _settings = (SettingsServiceConnections)settings.GetSettingsByType(typeof(SettingsServiceConnections));
                _settingsGlobal = (SettingsGlobals)settings.GetSettingsByType(typeof(SettingsGlobals));
            }
        }

        public override void RefreshData()
        {
            // Clearing first means that, without AppData, _settings ends up null and the headers
            // use their defaults.
            _settings = null;

            GetSettings();
            GetServiceConnections();

            // Runs after GetSettings, so every connection object gets the same settings snapshot
            // that the headers use.
            foreach (ServiceConnection ser in PipeNetworkToolsCore.Objects.ServiceConnections.Connections)
            {
                ser.Settings = _settings;
                ser.SettingsGlobals = _settingsGlobal;
            }

            // Raised after the settings reload because these texts depend on the slope mode.
            TriggerChanged("ActualServiceSlopeHeaderText");
            TriggerChanged("SetServiceSlopeHeaderText");
            TriggerChanged("SetServiceSlopeLabelText");
        }

        /// <summary>
        /// Rebuilds the rows from the shared Connections list. Before adding, it scans the rows
        /// already added, so connections that share a ConnectionId yield a single row built from
        /// the first one.
        /// </summary>
        internal void GetServiceConnections()
        {
            // Going through the property raises PropertyChanged when the collection is first
            // created.
            if (ServiceConnections == null)
            {
                ServiceConnections = new ObservableCollection<VmServiceConnection>();
            }

            // Clearing instead of replacing keeps the same instance, so existing grid bindings see
            // the new rows.
            ServiceConnections.Clear();
            foreach (ServiceConnection connection in PipeNetworkToolsCore.Objects.ServiceConnections.Connections)
            {
                bool listed = false;
                foreach (VmServiceConnection vmSer in ServiceConnections)
                {
                    if (vmSer.ID == connection.ConnectionId)
                    {
                        listed = true;
                    }
                }

                if (listed == false)
                {
                    ServiceConnections.Add(new VmServiceConnection(connection));
                }

            }
        }
        #endregion


        #region Commands

        private ICommand _refresh;
        public override ICommand CommandRefresh
        {
            get
            {
                // Cached per instance and replaces the base command, though both end up calling
                // the overridden RefreshData.
                return _refresh ?? (_refresh = new RelayCommand(x =>
                {
                    //Refresh Data in Palette...
                    RefreshData();

                }));
            }
        }


        private ICommand _settingsCommand;
        public ICommand CommandSettings
        {
            get
            {
                return _settingsCommand ?? (_settingsCommand = new RelayCommand(x =>
                {
                    // Opens the settings dialog with the pipe-slope settings type. Only a
                    // confirmed dialog (result true) reloads this palette directly.
                    bool? result = DialogHelper.ShowSettings(PipeNetworkToolsCommands.appDataObject.ReadSettings(false, ""), typeof(SettingsPipeSlopeSingleMultiple), null);

                    if (result == true)
                    {
                        RefreshData();
                    }

                }));
            }
        }

        private ICommand _removeSelectedItem;
        public ICommand CommandRemoveSelectedItems
        {
            get
            {
                return _removeSelectedItem ?? (_removeSelectedItem = new RelayCommand(x =>
                {
                    if (x != null)
                    {
                        // The command parameter must be the DataGrid itself; any other object
                        // fails this cast.
                        System.Windows.Controls.DataGrid g = (System.Windows.Controls.DataGrid)x;

                        if (g.SelectedItems.Count > 0)
                        {
                            // Walks the selection from the end, because removing a row can shrink
                            // SelectedItems and shift later indices.
                            for (int i = g.SelectedItems.Count - 1; i >= 0; i--)
                            {
                                VmServiceConnection svr = g.SelectedItems[i] as VmServiceConnection;

                                using (Application.DocumentManager.MdiActiveDocument.LockDocument())
                                {
                                    // Strips the service and slope XData from the service pipe,
                                    // each under its own document lock.
                                    GenPipeNetworkFunctions.RemovePipeServiceXDATA(svr.ServicePipeId, Globals.AppData);
                                    GenPipeNetworkFunctions.RemovePipeSlopeXDATA(svr.ServicePipeId, Globals.AppData);
                                }
                                ServiceConnections.Remove(svr);
                            }

                            TriggerChanged("ServiceConnections");
                        }
                    }

                }));
            }
        }

        private ICommand _applyAdjustment;
        public ICommand CommandApplyAdjustment
        {
            get
            {
                return _applyAdjustment ?? (_applyAdjustment = new RelayCommand(x =>
                {
                    if (x != null)
                    {

                        System.Windows.Controls.DataGrid g = (System.Windows.Controls.DataGrid)x;

                        double s = ConnectionElevationAdjustment;

                        using (Application.DocumentManager.MdiActiveDocument.LockDocument())
                        {
                            // Every selected row gets the same adjustment, passed as text in the
                            // current culture.
                            foreach (VmServiceConnection c in g.SelectedItems)
                            {
                                c.ConnectionAdjustment = ConnectionElevationAdjustment.ToString();
                            }
                        }

                        TriggerChanged("ServiceConnections");
                    }
                }));
            }
        }

        private ICommand _applySlope;
        public ICommand CommandApplySlope
        {
            get
            {
                return _applySlope ?? (_applySlope = new RelayCommand(x =>
                {
                    if (x != null)
                    {

                        System.Windows.Controls.DataGrid g = (System.Windows.Controls.DataGrid)x;

                        double s = SetServiceSlope;

                        foreach (VmServiceConnection c in g.SelectedItems)
                        {
                            using (Application.DocumentManager.MdiActiveDocument.LockDocument())
                            {
                                // Without settings, the entered value is stored unchanged as text.
                                if (_settings != null)
                                {
                                    // notPercent stays true unless the active slope mode is Percent;
                                    // the global mode is used when the settings ask for it.
                                    bool notPercent = true;

                                    // Percent is detected from the global slope mode when
                                    // SlopeModeUseGlobals is set, and from the palette's own mode
                                    // otherwise.
                                    if (_settings.SlopeModeUseGlobals)
                                    {
                                        if (_settingsGlobal.SlopeMode == Settings.Enums.SlopeMode.Percent)
                                        {
                                            notPercent = false;
                                        }
                                    }
                                    else
                                    {
                                        if (_settings.SlopeMode == Settings.Enums.SlopeMode.Percent)
                                        {
                                            notPercent = false;
                                        }
                                    }

                                    double slope = SetServiceSlope;

                                    // Only a Percent mode causes a conversion, and it calls
                                    // ConvertSlopeToDecimal with Decimal as the mode; every other
                                    // mode keeps the entered value as is.
                                    if (!notPercent)
                                    {
                                        slope = GenMath.ConvertSlopeToDecimal(SetServiceSlope, Settings.Enums.SlopeMode.Decimal);
                                    }

                                    // The row receives the slope as text formatted with the
                                    // current culture.
                                    c.ServiceSlopeValue = slope.ToString();
                                }
                                else
                                {
                                    c.ServiceSlopeValue = SetServiceSlope.ToString();
                                }
                            }
                        }
                        TriggerChanged("ServiceConnections");
                    }
                }));
            }
        }

        private ICommand _ignoreServiceSlopes;
        public ICommand CommandIgnoreServiceSlope
        {
            get
            {
                return _ignoreServiceSlopes ?? (_ignoreServiceSlopes = new RelayCommand(x =>
                {

                    if (x != null)
                    {

                        System.Windows.Controls.DataGrid g = (System.Windows.Controls.DataGrid)x;


                        // One lock covers the whole loop, since setting the flag on each row can
                        // touch the drawing.
                        using (Application.DocumentManager.MdiActiveDocument.LockDocument())
                        {
                            foreach (VmServiceConnection c in g.SelectedItems)
                            {
                                c.IgnoreServiceSlope = true;
                            }
                        }
                        TriggerChanged("ServiceConnections");
                    }

                }));
            }
        }


        private ICommand _setServiceConnections;
        public ICommand CommandSetServiceConnections
        {
            get
            {
                return _setServiceConnections ?? (_setServiceConnections = new RelayCommand(x =>
                {

                    using (Application.DocumentManager.MdiActiveDocument.LockDocument())
                    {
                        // Runs the connection command, then raises a change without rebuilding the
                        // rows.
                        PipeNetworkToolsCommands.ServiceConnectionElevCommand();
                        TriggerChanged("ServiceConnections");
                    }

                }));
            }
        }


        private ICommand _updateServices;
        public ICommand CommandUpdateServices
        {
            get
            {
                return _updateServices ?? (_updateServices = new RelayCommand(x =>
                {

                    using (Application.DocumentManager.MdiActiveDocument.LockDocument())
                    {
                        // Rows are rebuilt after the update so they match
                        // ServiceConnections.Connections as it stands once the command has
                        // finished.
                        PipeNetworkToolsCommands.UpdateServiceConnectionElevCommand();
                        GetServiceConnections();
                        TriggerChanged("ServiceConnections");
                    }
                }));
            }
        }
        #endregion
    }
}
