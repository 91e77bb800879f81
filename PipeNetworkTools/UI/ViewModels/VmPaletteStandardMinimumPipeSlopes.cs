/*
 * Backs a palette for minimum pipe slope catalogs: XML files in a catalog folder whose rows are
 * shown as VmPipeStandardData items. The chosen catalog name is stored in the pipe slope settings
 * section and saved with the app settings. CatalogList and CatalogContents hold no state; each get
 * rescans the folder or re-reads the selected file. Because of that, every command that writes a
 * file then raises a change notification so bound controls fetch fresh data. GetSettings must run
 * before the catalog members are used, since it fills the settings and the folder path.
 */
using MELMEVEX_AppCoreResources.Core;
using RaldaTia.Localization;
using RaldaTia.Modules;
using PipeNetworkToolsCore.PaletteSets;
using Settings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using PipeNetworkTools.Objects;
using System.Windows.Forms;
using System.Windows.Controls;
using PipeNetworkTools.UI;

namespace PipeNetworkTools.UI.ViewModels
{
    public class VmPaletteStandardMinimumPipeSlopes : VmPaletteBase
    {
        #region Members
        /// <summary>
        /// Stays null while Globals.AppData is null; members that read it check for null first.
        /// </summary>
        private SettingsPipeSlopeSingleMultiple _settings { get; set; }
        private SettingsGlobals _settingsGlobal { get; set; }
        private string _newCatalogName;
        private bool _newCatalogEnabled;
        private string _rootCatalogPath;

        private ICommand _settingsCommand;
        private ICommand _commandDeleteCatalog;
        private ICommand _commandCreateCatalog;
        private ICommand _commandRemoveItems;
        private ICommand _commandAddItem;
        private ICommand _commandImportCatalog;
        #endregion

        #region Properties
        public string RootCatalogPath
        {
            get { return _rootCatalogPath; }
            set { _rootCatalogPath = value; OnPropertyChanged(nameof(RootCatalogPath)); }
        }

        public SettingsPipeSlopeSingleMultiple Settings
        {
            get { return _settings; }
            set { _settings = value; OnPropertyChanged(nameof(Settings)); }
        }

        public string PipeSlopeHeaderText
        {
            get
            {
                if (_settings != null)
                {
                    // Uses the global slope mode when the section is set to follow globals,
                    // otherwise its own mode.
                    return string.Format(UIStrings.PaletteCatalogDataGridHeaderPipeSlope, _settings.SlopeModeUseGlobals ? _settingsGlobal.SlopeMode.ToString() : _settings.SlopeMode.ToString());
                }
                else
                {
                    return UIStrings.PaletteCatalogDataGridHeaderPipeSlope;
                }
            }
        }

        /// <summary>
        /// The selection lives in the settings section rather than in a field, so it is "" until
        /// settings are loaded.
        /// </summary>
        public string SelectedCatalog
        {
            get
            {
                if (_settings != null)
                {
                    return _settings.SlopeCatalogName;
                }
                else
                {
                    return "";
                }
            }
            // Writes the name into the section and saves settings to disk on each set, even when
            // the name is unchanged. Without settings the value is dropped and no notification is
            // raised.
            set
            {
                if (_settings != null)
                {
                    SettingsPipeSlopeSingleMultiple newSetting = _settings;
                    newSetting.SlopeCatalogName = value;

                    // Reads the stored settings again and swaps in this section, so the file is
                    // saved with the other sections as they are on disk.
                    var settings = PipeNetworkToolsCommands.appDataObject.ReadSettings();
                    settings.ReplaceSettings(newSetting);
                    GenSettingsFunctions.SaveSettings(PipeNetworkToolsCommands.appDataObject.appData, settings);

                    OnPropertyChanged("SelectedCatalog");
                    // The rows come from the selected file, so the grid must reload when the
                    // selection changes.
                    TriggerChanged("CatalogContents");
                }

            }
        }

        /// <summary>
        /// Returns a new collection from a fresh folder scan on each get. It is empty while
        /// Globals.AppData is null.
        /// </summary>
        public ObservableCollection<string> CatalogList
        {
            get
            {
                var catalogList = new ObservableCollection<string>();
                if (Globals.AppData != null)
                {
                    foreach (string catalog in SlopeCatalogSettings.GetSettingsFiles(RootCatalogPath))
                    {
                        catalogList.Add(catalog);
                    }
                }

                return catalogList;
            }
        }

        /// <summary>
        /// Reads the selected catalog file on each get. It returns an empty collection when there
        /// is no app data, no folder path or no selection.
        /// </summary>
        public ObservableCollection<VmPipeStandardData> CatalogContents
        {
            get
            {
                var vmPipeStandardData = new ObservableCollection<VmPipeStandardData>();
                if (Globals.AppData != null)
                {
                    var catalog = new SlopeCatalogSettings();

                    if (!string.IsNullOrEmpty(RootCatalogPath) && !string.IsNullOrEmpty(SelectedCatalog))
                    {
                        catalog.ReadSettings(Path.Combine(RootCatalogPath, SelectedCatalog));

                        foreach (PipeStandardData data in catalog.SlopeCatalogList)
                        {
                            // A row with no catalog name takes the selected one;
                            // VmPipeStandardData.SaveData skips rows whose catalog name is empty.
                            if (string.IsNullOrEmpty(data.Catalog))
                            {
                                data.Catalog = SelectedCatalog;
                            }
                            VmPipeStandardData vmData = new VmPipeStandardData(data, RootCatalogPath);
                            vmPipeStandardData.Add(vmData);
                        }
                    }
                }

                return vmPipeStandardData;
            }
        }

        /// <summary>
        /// The create button follows the text: "" disables it and "A" enables it. A null value
        /// leaves the flag as it was.
        /// </summary>
        public string NewCatalogName
        {
            get { return _newCatalogName; }
            set
            {
                _newCatalogName = value;
                OnPropertyChanged("NewCatalogName");
                if (_newCatalogName != null)
                {
                    if (_newCatalogName.Length > 0)
                    {
                        NewCatalogEnabled = true;
                    }
                    else
                    {
                        NewCatalogEnabled = false;
                    }
                }
            }
        }

        public bool NewCatalogEnabled
        {
            get { return _newCatalogEnabled; }
            set { _newCatalogEnabled = value; OnPropertyChanged(nameof(NewCatalogEnabled)); }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Takes the folder path from the app settings through GetSettings.
        /// </summary>
        public VmPaletteStandardMinimumPipeSlopes()
        {
            NewCatalogEnabled = false;
            GetSettings();
            if (_settings != null)
            {
                SetSelectedCatalogAtInitialize();
            }
        }

        public VmPaletteStandardMinimumPipeSlopes(string paletteName, string rootCatalogPath)
        {
            // rootCatalogPath is kept only while Globals.AppData is null; otherwise GetSettings
            // replaces it with the app's SlopeCatalogPath.
            PaletteName = paletteName;
            _rootCatalogPath = rootCatalogPath;
            NewCatalogEnabled = false;
            GetSettings();
            // No null check is needed here, because SetSelectedCatalogAtInitialize checks the
            // settings itself.
            SetSelectedCatalogAtInitialize();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Does nothing without app data, so earlier values stay; on the first call they stay null.
        /// Setting RootCatalogPath through the property raises its notification.
        /// </summary>
        private void GetSettings()
        {
            if (Globals.AppData != null)
            {
                var appInfo = new PipeNetworkToolsApp();
                RootCatalogPath = appInfo.SlopeCatalogPath;
                var settings = appInfo.ReadSettings();

                _settings = (SettingsPipeSlopeSingleMultiple)settings.GetSettingsByType(typeof(SettingsPipeSlopeSingleMultiple));
                _settingsGlobal = (SettingsGlobals)settings.GetSettingsByType(typeof(SettingsGlobals));
            }
        }

        /// <summary>
        /// Falls back to the first catalog file when the saved name is not found in the folder; an
        /// empty folder leaves no catalog selected.
        /// </summary>
        private void SetSelectedCatalogAtInitialize()
        {
            // Assigns through the SelectedCatalog setter, so settings are saved during
            // construction.
            if (_settings != null)
            {
                if (CatalogList.Contains(_settings.SlopeCatalogName))
                {
                    SelectedCatalog = _settings.SlopeCatalogName;
                }
                else
                {
                    SelectedCatalog = CatalogList.Count > 0 ? CatalogList[0] : "";
                }
            }
        }

        /// <summary>
        /// The new ID is the last row's ID plus one, e.g. rows with IDs 0, 1 and 2 give 3; the
        /// first row of an empty catalog gets ID 0 and the selected catalog's name.
        /// </summary>
        private void AddPipeDataRow()
        {
            // Reads the file once to find the next ID and a second time to append, then writes it
            // back.
            var contents = CatalogContents;
            var data = new PipeStandardData()
            {
                ID = contents.Count > 0 ? contents.Last().ID + 1 : 0,
                Catalog = contents.Count > 0 ? contents[0].CatalogName : SelectedCatalog,
            };

            var catalog = new SlopeCatalogSettings();
            catalog.ReadSettings(Path.Combine(RootCatalogPath, SelectedCatalog));
            catalog.SlopeCatalogList.Add(data);

            SlopeCatalogSettings.WriteSettings(RootCatalogPath, catalog);
            // The grid reloads the rows from the written file.
            TriggerChanged("CatalogContents");
        }

        /// <summary>
        /// Removes only the first row with a matching ID. If none matches, the file is rewritten
        /// unchanged. It raises no notification, so a caller removing several rows can refresh once
        /// at the end.
        /// </summary>
        private void RemovePipeDataRow(int pipeRowId)
        {
            var catalog = new SlopeCatalogSettings();
            catalog.ReadSettings(Path.Combine(RootCatalogPath, SelectedCatalog));

            foreach (PipeStandardData data in catalog.SlopeCatalogList)
            {
                if (data.ID == pipeRowId)
                {
                    catalog.SlopeCatalogList.Remove(data);
                    // Leaves the loop right after the removal, so the collection is not enumerated
                    // again after it changed.
                    break;
                }
            }

            SlopeCatalogSettings.WriteSettings(RootCatalogPath, catalog);
        }
        #endregion

        /// <summary>
        /// Reloads settings and notifies the members that depend on them or on the folder.
        /// </summary>
        public override void RefreshData()
        {
            GetSettings();
            TriggerChanged("PipeSlopeHeaderText");
            TriggerChanged("CatalogList");
            TriggerChanged("CatalogContents");
        }

        #region Commands

        public ICommand CommandSettings
        {
            get
            {
                if (_settingsCommand == null)
                {
                    _settingsCommand = new RelayCommand(x =>
                    {
                        // Opens the settings dialog for this section. A cancelled or closed dialog
                        // (false or null) changes nothing.
                        bool? result = DialogHelper.ShowSettings(PipeNetworkToolsCommands.appDataObject.ReadSettings(), typeof(SettingsPipeSlopeSingleMultiple),null);
                        if (result == true)
                        {
                            GetSettings();
                            TriggerChanged("SelectedCatalog");
                            TriggerChanged("CatalogContents");
                            TriggerChanged("PipeSlopeHeaderText");
                            // Tells the palette set that this palette's data changed.
                            PaletteSetPipeNetworkTools.NotifyControlUpdate(PaletteName);
                        }
                    });
                }
                return _settingsCommand;
            }
        }

        public ICommand CommandDeleteCatalog
        {
            get
            {
                if (_commandDeleteCatalog == null)
                {
                    _commandDeleteCatalog = new RelayCommand(x =>
                    {
                        // With no selection the combined path is the folder itself, File.Exists
                        // returns false and nothing is deleted.
                        if (File.Exists(Path.Combine(RootCatalogPath, SelectedCatalog)))
                        {
                            File.Delete(Path.Combine(RootCatalogPath, SelectedCatalog));
                            TriggerChanged("CatalogList");
                            // Falls back to the first remaining file, or to no selection, and
                            // saves that choice.
                            SelectedCatalog = CatalogList.Count > 0 ? CatalogList[0] : "";
                        }
                    });
                }
                return _commandDeleteCatalog;
            }
        }

        public ICommand CommandCreateCatalog
        {
            get
            {
                if (_commandCreateCatalog == null)
                {
                    _commandCreateCatalog = new RelayCommand(x =>
                    {
                        // An empty or null name does nothing; the button is also disabled in that
                        // case.
                        if (_newCatalogName != null && _newCatalogName != "")
                        {
                            bool createCatalog = SlopeCatalogSettings.CreateStandardsFile(RootCatalogPath, NewCatalogName, Globals.AppData.AppName);
                            if (createCatalog)
                            {
                                TriggerChanged("CatalogList");
                                // The new file is selected by the name plus ".xml". This happens
                                // before NewCatalogName is cleared, which also disables the button
                                // again.
                                SelectedCatalog = NewCatalogName + ".xml";
                                NewCatalogName = "";
                            }
                        }
                    });
                }
                return _commandCreateCatalog;
            }
        }

        public ICommand CommandImportCatalog
        {
            get
            {
                if (_commandImportCatalog == null)
                {
                    _commandImportCatalog = new RelayCommand(x =>
                    {
                        bool copyCatalog = true;
                        // The dialog result is not checked; after a cancel FileName is empty,
                        // File.Exists is false and nothing is copied.
                        var openFile = new OpenFileDialog();
                        openFile.AddExtension = true;
                        openFile.DefaultExt = "*.xml";
                        openFile.Filter = "(*.xml)|*.xml";
                        openFile.InitialDirectory = Path.Combine(AppData.AppPath, "SlopeCatalogs");
                        openFile.ShowDialog();

                        if (File.Exists(openFile.FileName))
                        {
                            string sourcePath = openFile.FileName;
                            string fileName = Path.GetFileName(sourcePath);
                            // The copy always goes into the SlopeCatalogs folder under the app
                            // path, keeping the source file name.
                            string destPath = Path.Combine(Path.Combine(AppData.AppPath, "SlopeCatalogs"), fileName);

                            // Picking a file that is already in that folder compares equal,
                            // ignoring case, and skips File.Copy onto itself.
                            if (string.Equals(Path.GetFullPath(sourcePath), Path.GetFullPath(destPath), StringComparison.OrdinalIgnoreCase))
                            {
                                copyCatalog = false;
                            }
                            else if (File.Exists(destPath))
                            {
                                // Asks before replacing a different file of the same name; any
                                // answer other than Reject overwrites it.
                                var result = UiUtility.ShowMessageBoxQuestion(UIStrings.WindowTitleCatalogFileExists, UIStrings.MessageBoxSelectedCatalogFileExists, UIStrings.MessageBoxOverwriteCatalogPrompt);

                                if (result == MelmevexMessageBox.MelmevexMessageBoxResults.Reject) // no was selected so do not copy.
                                {
                                    copyCatalog = false;
                                }
                            }

                            if (copyCatalog)
                            {
                                File.Copy(sourcePath, destPath, true);
                                TriggerChanged("CatalogList");
                            }
                        }

                    });
                }
                return _commandImportCatalog;
            }
        }

        public ICommand CommandRemoveItems
        {
            get
            {
                if (_commandRemoveItems == null)
                {
                    _commandRemoveItems = new RelayCommand(x =>
                    {
                        // The command parameter must be the DataGrid itself; null or an empty
                        // selection does nothing.
                        if (x != null)
                        {
                            System.Windows.Controls.DataGrid dataGrid = (System.Windows.Controls.DataGrid)x;
                            if (dataGrid.SelectedItems.Count > 0)
                            {
                                List<int> selectedRoadNetworkRows = new List<int>();

                                // gets the ID's of each selectedItem
                                foreach (VmPipeStandardData row in dataGrid.Items)
                                {
                                    // Collects IDs by reference match, in the grid's row order.
                                    foreach (VmPipeStandardData selectedRow in dataGrid.SelectedItems)
                                    {
                                        if (selectedRow == row)
                                        {
                                            selectedRoadNetworkRows.Add(selectedRow.ID);
                                        }
                                    }
                                }

                                // remove each item, highest ID first: every read renumbers the rows from 0
                                foreach (int rowId in selectedRoadNetworkRows.OrderByDescending(id => id))
                                {
                                    RemovePipeDataRow(rowId);
                                }

                                // One reload after all removals, since RemovePipeDataRow does not
                                // notify.
                                TriggerChanged("CatalogContents");
                            }
                        }
                    });
                }

                return _commandRemoveItems;
            }
        }

        public ICommand CommandAddItem
        {
            get
            {
                if (_commandAddItem == null)
                {
                    _commandAddItem = new RelayCommand(x =>
                    {
                        // The parameter is only checked for null and is not otherwise used.
                        if (x != null)
                        {
                            AddPipeDataRow();
                        }
                    });
                }

                return _commandAddItem;
            }
        }
        #endregion
    }
}
