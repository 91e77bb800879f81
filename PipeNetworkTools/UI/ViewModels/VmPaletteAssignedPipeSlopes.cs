/*
 * Backs a palette that lists the pipes passing an XData check, and lets the user refresh the list,
 * change settings, remove entries or run the slope assignment. Both constructors and RefreshData
 * load settings before pipe data, because GetPipeData hands _SAPSettings to each
 * VmPalettePipeSlopes row it creates. _pipeSlopes is cleared and refilled in place rather than
 * replaced, so a grid bound to PipeSlopes keeps the same instance. The two header texts are
 * computed from _SAPSettings on every read, so they are re-announced whenever the settings are
 * reloaded.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Input;

using MELMEVEX_AppCoreResources.Core;
using RaldaTia.Localization;
using PipeNetworkTools.UI;

using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;


using PipeNetworkTools.Graphics;
using RaldaTia.Modules;
using PipeNetworkTools.Objects;
namespace PipeNetworkTools.UI.ViewModels
{
    public class VmPaletteAssignedPipeSlopes : VmPaletteBase
    {
        /// <summary>
        /// Filled by GetSettings; stays null when Globals.AppData is null or the loaded collection
        /// holds no SettingsAssignPipeSlopeValues.
        /// </summary>
        private Settings.SettingsAssignPipeSlopeValues _settings;
        private ObservableCollection<VmPalettePipeSlopes> _pipeSlopes;

        /// <summary>
        /// Supplies SlopeMode for the header texts and is passed to every row; when null, the
        /// headers fall back to their unformatted strings.
        /// </summary>
        private Settings.SettingsPipeSlopeSingleMultiple _SAPSettings;

        #region Propertie

        
        public ObservableCollection<VmPalettePipeSlopes> PipeSlopes
        {
            get 
            {
                // Created on first use, so a read before GetPipeData still returns a collection
                // rather than null.
                if (_pipeSlopes == null)
                {
                    _pipeSlopes = new ObservableCollection<VmPalettePipeSlopes>();
                }
                // Raises AssignedSlope and ActualSlope change notifications on this view model
                // once per row; with no rows, none are raised.
                foreach(VmPalettePipeSlopes p in _pipeSlopes)
                {
                    TriggerChanged("AssignedSlope");
                    TriggerChanged("ActualSlope");
                }
                return _pipeSlopes;
            }
            set
            {
                _pipeSlopes = value;
                OnPropertyChanged("PipeSlopes");
            }
        }

        public Settings.SettingsAssignPipeSlopeValues Settings
        {
            get { return _settings; }

            set
            {
                _settings = value;
                OnPropertyChanged("Settings");
            }
        }

        public string AssignedSlopeHeaderText
        {
            get
            {
                if (_SAPSettings != null)
                {
                    // Treats the localized header as a format string, with SlopeMode's text as its
                    // argument.
                    return string.Format(UIStrings.PalettePipeSlopesDataGridHeaderAssignedSlope, _SAPSettings.SlopeMode.ToString());
                }
                else
                {
                    return UIStrings.PalettePipeSlopesDataGridHeaderAssignedSlope;
                }
                
            }
        }

        public string ActualSlopeHeaderText
        {
            get
            {
                if (_SAPSettings != null)
                {
                    return string.Format(UIStrings.PalettePipeSlopesDataGridHeaderActualSlope, _SAPSettings.SlopeMode.ToString());
                }
                else
                {
                    return UIStrings.PalettePipeSlopesDataGridHeaderActualSlope;
                }
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Settings must be loaded before GetPipeData; otherwise each row would receive a null
        /// _SAPSettings.
        /// </summary>
        public VmPaletteAssignedPipeSlopes() : base()
        {
            PipeNetworkToolsApp pnta = new PipeNetworkToolsApp();
            GetSettings();
            GetPipeData();
        }

        /// <summary>
        /// Sets PaletteName first, so later NotifyControlUpdate calls from CommandSettings name
        /// this palette.
        /// </summary>
        public VmPaletteAssignedPipeSlopes(string paletteName)
        {
            PaletteName = paletteName;
            GetSettings();
            GetPipeData();
        }

        #endregion

        #region Commands

        public void GetPipeData()
        {
            ObjectIdCollection ids = GenPipeNetworkFunctions.CollectAllPipes();

            if(_pipeSlopes == null)
            {
                _pipeSlopes = new ObservableCollection<VmPalettePipeSlopes>();
            }

            // Clearing the existing instance keeps bindings to PipeSlopes attached and prevents
            // duplicate rows when a refresh calls this again.
            _pipeSlopes.Clear();

            foreach(ObjectId id in ids)
            {
                // Only pipes for which CheckForXData returns true with these flags and
                // Globals.AppData get a row; every other pipe from CollectAllPipes is skipped.
                if (GenPipeNetworkFunctions.CheckForXData(id, false, false, true, false, false, Globals.AppData))
                {
                    _pipeSlopes.Add(new VmPalettePipeSlopes(id, _SAPSettings));
                }
            }
        }

        private void GetSettings()
        {
            // When Globals.AppData is null nothing is read, so both settings fields keep their
            // previous values, which are null after RefreshData.
            if (Globals.AppData != null)
            {
                PipeNetworkToolsApp appLoader = new PipeNetworkToolsApp();
                Settings.SettingsCollection loadedSettings = appLoader.ReadSettings(false, "");

                // The as casts yield null instead of throwing when GetSettingsByType returns an
                // object of another type.
                _settings = loadedSettings.GetSettingsByType(typeof(Settings.SettingsAssignPipeSlopeValues)) as Settings.SettingsAssignPipeSlopeValues;
                _SAPSettings = loadedSettings.GetSettingsByType(typeof(Settings.SettingsPipeSlopeSingleMultiple)) as Settings.SettingsPipeSlopeSingleMultiple;
            }
        }


        /// <summary>
        /// Nulls both settings first, so if GetSettings reads nothing the headers fall back to
        /// unformatted text and the rebuilt rows get null settings.
        /// </summary>
        public override void RefreshData()
        {
            _settings = null;
            _SAPSettings = null;
            _pipeSlopes.Clear();
            GetSettings();
            GetPipeData();
            TriggerChanged("AssignedSlopeHeaderText");
            TriggerChanged("ActualSlopeHeaderText");
        }

        private ICommand _refresh;
        public override ICommand CommandRefresh
        {
            get
            {
                // The command is created once and cached in _refresh, so every read returns the
                // same instance.
                return _refresh ?? (_refresh = new RelayCommand(x =>
                {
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
                    // Reloads and notifies only when the dialog returns true; false or null leaves
                    // the view model unchanged.
                    if (DialogHelper.ShowSettings(PipeNetworkToolsCommands.appDataObject.ReadSettings(false, ""), typeof(Settings.SettingsPipeSlopeSingleMultiple), null) == true)
                    {
                        GetSettings();
                        TriggerChanged("AssignedSlopeHeaderText");
                        TriggerChanged("ActualSlopeHeaderText");
                        GetPipeData();
                        PipeNetworkToolsCore.PaletteSets.PaletteSetPipeNetworkTools.NotifyControlUpdate(PaletteName);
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
                        // The command parameter must be the DataGrid itself; any other non-null
                        // object makes this cast throw.
                        DataGrid dg = (DataGrid)x;
                        if (dg.SelectedItems.Count > 0)
                        {
                            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
                            {
                                VmPaletteAssignedPipeSlopes vm = (VmPaletteAssignedPipeSlopes)dg.DataContext;
                                // Walks the selection from last to first because removing a row
                                // from PipeSlopes also drops it from SelectedItems; with three
                                // selected rows, i runs 2, 1, 0 and each lookup still finds an
                                // item.
                                for (int i = dg.SelectedItems.Count - 1; i >= 0; i--)
                                {
                                    VmPalettePipeSlopes currentItem = dg.SelectedItems[i] as VmPalettePipeSlopes;
                                    using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
                                    {
                                        // Removes the pipe's slope XData in the drawing before the
                                        // row leaves the grid.
                                        GenPipeNetworkFunctions.RemovePipeSlopeXDATA(currentItem.PipeId, Globals.AppData);
                                    }
                                    vm.PipeSlopes.Remove(currentItem);
                                }
                                TriggerChanged("PipeSlopes");
                            }
                        }
                    }
                }));
            }
        }

        private ICommand _assignPipeSlopes;
        public ICommand CommandAssignPipeSlopes
        {
            get
            {
                return _assignPipeSlopes ?? (_assignPipeSlopes = new RelayCommand(x =>
                {
                    using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
                    {
                        // RefreshData runs inside the same lock after the command, so the rows are
                        // rebuilt from the XData as it stands once the assignment finishes.
                        PipeNetworkToolsCommands.AssignPipeSlopeValuesCommand(Globals.AppData);
                        RefreshData();
                    }
                }));
            }
        }

        #endregion
    }
}
