/*
 * Manages the list of named service connection settings in a settings window. It keeps the
 * collection, the selected entry, the canvas display settings and the state of an inline rename
 * prompt. One constructor builds a single default entry with slope, elevation and custom
 * templates, and the other builds the entries from a stored model. Commands add, delete, rename,
 * import and export entries, and save or reload them through the service of the parent window.
 * Save, reload and status messages happen only when that parent is a VmServiceConnections or a
 * VmServiceConnectionsManager. ToModel turns the whole set back into a
 * SettingsServiceConnectionSettings.
 */
using PipeNetworkTools.Graphics;
using MELMEVEX_AppCoreResources.Core;
using ObroTia.Alias;
using ZalteVia.Services;
using ZalteVia.ViewModels;
using ZalteVia.ViewModels.Linking;
using ZalteVia.ViewModels.Settings.Templates;
using TorraTra;
using SCSettings;
using SCSettings.Extensions;
using SCSettings.Templates;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace ZalteVia.ViewModels.Settings
{
    public class VmServiceConnectionsSettings : BaseViewModel
    {
        /// <summary>
        /// Window that owns these settings; its concrete type decides which service is used to
        /// save, reload and report.
        /// </summary>
        public BaseViewModelWindow Parent { get; set; }
        public IServiceConnectionServiceBase ServiceConnectionService { get; set; }
        public ObservableCollection<VmServiceConnectionsSetting> Settings { get; set; }
        private VmServiceConnectionsSetting _setting;
        public VmServiceConnectionsSetting Setting { get { return _setting; } set { SetProperty(ref _setting, value); } }
        /// <summary>
        /// Passed on unchanged to every instance of this class that reload and import build.
        /// </summary>
        public List<VmPartsList> PartsLists { get; set; }
        public VmCanvasDisplaySettings CanvasDisplaySettings { get; set; }
        private VmName _vmSettingRename;
        /// <summary>
        /// Rename prompt that is currently open, or null when there is none; the prompt callbacks
        /// clear it.
        /// </summary>
        public VmName VmSettingRename { get { return _vmSettingRename; } set { SetProperty(ref _vmSettingRename, value); } }
        /// <summary>
        /// Stored as an int and cast to and from Visibility; it starts collapsed, so the rename
        /// prompt stays hidden until a command opens it.
        /// </summary>
        private int _settingRenameVisibility = (int)Visibility.Collapsed;
        public Visibility SettingRenameVisibility { get { return (Visibility)_settingRenameVisibility; } set { SetProperty(ref _settingRenameVisibility, (int)value); } }
        public bool IsMetric { get; set; }

        public VmServiceConnectionsSettings(BaseViewModelWindow parent, IServiceConnectionServiceBase servConnService, List<VmPartsList> partsLists)
            : base(Icons.Name)
        {
            Parent = parent;
            Settings = new ObservableCollection<VmServiceConnectionsSetting>();
            CanvasDisplaySettings = new VmCanvasDisplaySettings(this, new SettingsCanvasDisplaySettings());

            ServiceConnectionService = servConnService;
            PartsLists = partsLists;

            // The default entry gets three templates in this order: slope, elevation, custom.
            var newSetting = new VmServiceConnectionsSetting(this);
            var vmTemplateSlope = new VmTemplateSlope(newSetting);
            newSetting.Templates.Add(vmTemplateSlope);
            var vmTemplateElevation = new VmTemplateElevation(newSetting);
            newSetting.Templates.Add(vmTemplateElevation);
            var vmTemplateCustom = new VmTemplateCustom(newSetting);
            newSetting.Templates.Add(vmTemplateCustom);
            Settings.Add(newSetting);
            Setting = newSetting;
            // Last() picks the custom template, because it was added last.
            Setting.Template = Setting.Templates.Last();
        }

        public VmServiceConnectionsSettings(BaseViewModelWindow parent, IServiceConnectionServiceBase servConnService, SettingsServiceConnectionSettings mServiceConnectionSettings, List<VmPartsList> partsLists)
            : base(Icons.Name)
        {
            Parent = parent;
            Settings = new ObservableCollection<VmServiceConnectionsSetting>();
            // Falls back to empty display settings when the stored model has none.
            CanvasDisplaySettings = new VmCanvasDisplaySettings(this, mServiceConnectionSettings.CanvasDisplaySettings ?? new SettingsCanvasDisplaySettings());
            ServiceConnectionService = servConnService;

            PartsLists = partsLists;

            foreach (var setting in mServiceConnectionSettings.Settings)
            {
                Settings.Add(new VmServiceConnectionsSetting(this, setting));
            }
            // Selects the first stored entry, or null when the model has no entries.
            Setting = Settings.FirstOrDefault();
        }

        public override SettingsSCBase ToModel()
        {
            var settingsFromVm = new SettingsServiceConnectionSettings();
            // Each entry's model is cast with as, so an entry whose ToModel returns another type
            // ends up as null in the list.
            settingsFromVm.Settings = Settings.Select(s => s.ToModel() as SettingsServiceConnectionSetting).ToList();
            settingsFromVm.CanvasDisplaySettings = CanvasDisplaySettings.ToModel() as SettingsCanvasDisplaySettings;
            return settingsFromVm;
        }

        #region Command Settings

        public ICommand _addSetting;
        public ICommand AddSetting
        {
            get
            {
                return _addSetting ?? (_addSetting = new RelayCommand(x => {
                    var newSetting = new VmServiceConnectionsSetting(this);

                    Settings.Add(newSetting);
                    // The new entry is selected before the prompt opens, so the prompt starts from
                    // its name.
                    Setting = newSetting;

                    SettingRenameVisibility = Visibility.Visible;
                    // The callback renames whatever entry is selected at the time it runs. Whether
                    // or not the prompt was cancelled, it then clears the prompt and hides it.
                    VmSettingRename = new VmName(Setting.Name, result =>
                    {
                        if (!result.WasCancelled)
                        {
                            Setting.Name = result.Name;
                        }
                        VmSettingRename = null;
                        SettingRenameVisibility = Visibility.Collapsed;
                    });


                }));
            }
        }

        #region Command DeleteSetting

        public ICommand _deleteSetting;
        public ICommand DeleteSetting
        {
            get
            {
                return _deleteSetting ?? (_deleteSetting = new RelayCommand(x =>
                {
                    if (Setting == null)
                        return;
                    
                    // After removal, the last remaining entry is selected; when none remain,
                    // Setting is not changed here.
                    Settings.Remove(Setting);
                    if (Settings.Any())
                    {
                        Setting = Settings.LastOrDefault();                        
                    }
                }));
            }
        }

        #endregion Command DeleteSetting

        #region Command OnSaveSettings

        public ICommand _saveSettings;
        public ICommand SaveSettings
        {
            get { return _saveSettings ?? (_saveSettings = new RelayCommand(x => OnSaveSettings())); }
        }

        public void OnSaveSettings()
        {
            var message = UIStringsAlias.SettingsSaved;
            // Parent types are checked in turn; for any other parent nothing is written and no
            // message appears. Settings are written before the saved message is shown.
            if (Parent is VmServiceConnections vmSC)
            {
                vmSC.ServiceConnService.WriteSettings(ToModel() as SettingsServiceConnectionSettings);
                vmSC.ServiceConnService.WriteMessage(message);
                return;
            }

            if (Parent is VmServiceConnectionsManager vmSCM)
            {
                vmSCM.ServiceConnService.WriteSettings(ToModel() as SettingsServiceConnectionSettings);
                vmSCM.ServiceConnService.WriteMessage(message);
                return;
            }
        }

        #endregion Command OnSaveSettings

        #region Command OnUndoSettings

        public ICommand _undoSettings;
        public ICommand UndoSettings
        {
            get { return _undoSettings ?? (_undoSettings = new RelayCommand(x => OnUndoSettings())); }
        }

        public void OnUndoSettings()
        {
            // Drops unsaved edits by reading the stored settings again and replacing the parent's
            // Settings with a new instance; the Manager type is checked first.
            if (Parent is VmServiceConnectionsManager parentVmSCM)
            {
                var sSettings = parentVmSCM.ServiceConnService.ReadSettings();
                // A null read means nothing is stored, so a fresh default set with one entry is
                // built instead.
                parentVmSCM.Settings = sSettings == null ? new VmServiceConnectionsSettings(this.Parent, this.ServiceConnectionService, this.PartsLists) : new VmServiceConnectionsSettings(this.Parent, this.ServiceConnectionService, sSettings, this.PartsLists);
            }
            else if (Parent is VmServiceConnections parentVmSC)
            {
                var sSettings = parentVmSC.ServiceConnService.ReadSettings();
                parentVmSC.Settings = sSettings == null ? new VmServiceConnectionsSettings(this.Parent, this.ServiceConnectionService, this.PartsLists) : new VmServiceConnectionsSettings(this.Parent, this.ServiceConnectionService, sSettings, this.PartsLists);
            }
        }

        #endregion Command OnUndoSettings

        #region Command Rename

        public ICommand _renameSetting;
        public ICommand RenameSetting
        {
            get { return _renameSetting ?? (_renameSetting = new RelayCommand(x => OnRenameSetting())); }
        }

        public void OnRenameSetting()
        {
            // Errors while opening the prompt are reported through the service instead of being
            // thrown.
            try
            {
                if (Setting == null)
                    return;

                SettingRenameVisibility = Visibility.Visible;
                VmSettingRename = new VmName(Setting.Name, result =>
                {
                    if (!result.WasCancelled)
                        Setting.Name = result.Name;

                    VmSettingRename = null;
                    SettingRenameVisibility = Visibility.Collapsed;
                });
            }
            catch (Exception exc)
            {
                ServiceConnectionService.WriteErrorMessage(exc);
            }
        }

        #endregion Command Rename

        #region Command OnImportSettings

        public ICommand _importSettings;
        public ICommand ImportSettings
        {
            get { return _importSettings ?? (_importSettings = new RelayCommand(x => OnImportSettings())); }
        }

        public void OnImportSettings()
        {
            try
            {
                var sSettings = SettingsSCBase.ImportSettings(); //returns null on cancel
                if (sSettings == null) // Is Cancel
                    return;

                // A temporary instance converts the imported model into entry view models; only
                // its Settings are kept, and its canvas display settings are dropped.
                var vmSC = new VmServiceConnectionsSettings(this.Parent, this.ServiceConnectionService, sSettings, this.PartsLists);

                // Holds the names already in use. Each imported name is added once chosen, so two
                // imported entries with the same name also end up with different names.
                var assignedSlopeNames = new HashSet<string>(Settings.Select(x => x.Name));
                VmServiceConnectionsSetting newSetting = null;
                foreach (var newSettings in vmSC.Settings)
                {
                    // Returns a name not yet in the set, compared ordinally, so names that differ
                    // only in letter case count as different.
                    var name = stringExtensions.GetUniqueName(newSettings.Name, assignedSlopeNames, StringComparison.Ordinal);
                    assignedSlopeNames.Add(name);

                    newSettings.Name = name;
                    // The entries were built under the temporary instance, so their parent is
                    // pointed back to this one.
                    newSettings.Parent = this;
                    Settings.Add(newSettings);

                    if (newSetting == null)
                        newSetting = newSettings;
                }

                // Selects the first imported entry; an import with no entries leaves the selection
                // as it was.
                if (newSetting != null)
                    Setting = newSetting;
            }
            catch (Exception exc)
            {
                // Any failure, including one in the import dialog, is reported and stops the
                // import; entries added before the failure stay in the list.
                ServiceConnectionService.WriteErrorMessage(exc);
                return;
            }

        }

        #endregion Command OnImportSettings

        #region Command OnExportSettings

        public ICommand _exportSettings;
        public ICommand ExportSettings
        {
            get { return _exportSettings ?? (_exportSettings = new RelayCommand(x => OnExportSettings())); }
        }

        public void OnExportSettings()
        {
            var serviceConnectionSettings = ToModel() as SettingsServiceConnectionSettings;
            if (serviceConnectionSettings == null)
                return;

            // The whole set is exported, with the selected entry's name passed along, or an empty
            // string when nothing is selected; the file path comes back through the out parameter.
            SettingsSCBase.ExportSettings(serviceConnectionSettings, Setting?.Name ?? string.Empty, out string path);

            // The path is appended directly to the saved text, with no separator added here.
            var message = UIStringsAlias.SettingsSaved + path;

            // As with saving, only these two parent types get the message.
            if (Parent is VmServiceConnections vmSC)
            {
                vmSC.ServiceConnService.WriteMessage(message);
                return;
            }

            if (Parent is VmServiceConnectionsManager vmSCM)
            {
                vmSCM.ServiceConnService.WriteMessage(message);
                return;
            }

        }

        #endregion Command OnExportSettings

        #endregion Command Settings
    }
}
