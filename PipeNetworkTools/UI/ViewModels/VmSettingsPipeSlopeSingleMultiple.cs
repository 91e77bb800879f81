/*
 * View model behind a pipe-slope settings page. Each property casts the base Settings object to
 * SettingsPipeSlopeSingleMultiple and reads or writes one field, returning a default while no
 * settings object is set. CatalogList rebuilds itself from the files in the SlopeCatalogs folder
 * under AppData.AppPath, and SelectedCatalog matches the stored catalog name against that list.
 * The constructor takes two settings objects out of a shared SettingsCollection. The
 * extended-manager command writes both back into the owning window's collection, closes that
 * window and queues an AutoCAD command chosen by FeatureName. The import command copies an XML
 * file into the catalog folder and signals that the list changed.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.IO;
using System.Windows.Input;
using Autodesk.AutoCAD.ApplicationServices.Core;
using FlexLicense;
using RaldaTia.Modules;
using Settings;
using Settings.Enums;
using RaldaTia.Localization;
using MELMEVEX_AppCoreResources.Core;

namespace PipeNetworkTools.UI.ViewModels
{
    class VmSettingsPipeSlopeSingleMultiple : VmPNPTContainerBase
    {
        /// <summary>
        /// Taken from the same collection as Settings at construction. No property here edits it;
        /// the extended-manager command writes it back to the owner's collection only when it is
        /// not null.
        /// </summary>
        private SettingsAssignPipeSlopeValues _pipeSlopeSettings;
        private SettingsCollection _settingsCollection;
        private ICommand _openExtendedManager;

        #region ViewModel functions/properties


        /// <summary>
        /// While Settings is null the getter returns AlignMode.TopOffset, and the setter drops the
        /// value without any notification. If Settings holds another type, the cast throws
        /// InvalidCastException. The properties below follow the same pattern.
        /// </summary>
        public AlignMode ElevationMode
        {
            get
            {
                return Settings != null ? ((SettingsPipeSlopeSingleMultiple)Settings).ElevationMode : AlignMode.TopOffset;
            }
            set
            {
                if (Settings != null)
                {
                    ((SettingsPipeSlopeSingleMultiple)Settings).ElevationMode = value;
                    OnPropertyChanged("ElevationMode");
                }
            }
        }

        /// <summary>
        /// The fallback when no settings object is set is SlopeMode.GradeTopToTop.
        /// </summary>
        public SlopeMode SlopeMode
        {
            get
            {
                return Settings != null ? ((SettingsPipeSlopeSingleMultiple)Settings).SlopeMode : SlopeMode.GradeTopToTop;
            }
            set
            {
                if (Settings != null)
                {
                    ((SettingsPipeSlopeSingleMultiple)Settings).SlopeMode = value;
                    OnPropertyChanged("SlopeMode");
                }
            }
        }

        public bool AlignModeUseGlobals
        {
            get
            {
                // Casting a null reference gives null rather than throwing, so the null check on
                // the next line covers the case with no settings and the getter returns false.
                var s = (SettingsPipeSlopeSingleMultiple)Settings;
                return s != null && s.AlignModeUseGlobals;
            }
            set
            {
                var s = (SettingsPipeSlopeSingleMultiple)Settings;
                if (s != null)
                {
                    s.AlignModeUseGlobals = value;
                    OnPropertyChanged("AlignModeUseGlobals");
                }
            }
        }

        public bool SlopeModeUseGlobals
        {
            get
            {
                var s = (SettingsPipeSlopeSingleMultiple)Settings;
                return s != null && s.SlopeModeUseGlobals;
            }
            set
            {
                var s = (SettingsPipeSlopeSingleMultiple)Settings;
                if (s != null)
                {
                    s.SlopeModeUseGlobals = value;
                    OnPropertyChanged("SlopeModeUseGlobals");
                }
            }
        }

        /// <summary>
        /// Backed by the NullJump field. The notification uses this view-model name, not the field
        /// name.
        /// </summary>
        public bool PerformDropAtNull
        {
            get
            {
                return Settings != null && ((SettingsPipeSlopeSingleMultiple)Settings).NullJump;
            }
            set
            {
                if (Settings != null)
                {
                    ((SettingsPipeSlopeSingleMultiple)Settings).NullJump = value;
                    OnPropertyChanged("PerformDropAtNull");
                }
            }
        }

        /// <summary>
        /// Backed by the UseCatalog field and false while no settings object is set.
        /// </summary>
        public bool ApplySlopesFromCatalog
        {
            get
            {
                return Settings != null && ((SettingsPipeSlopeSingleMultiple)Settings).UseCatalog;
            }
            set
            {
                if (Settings != null)
                {
                    ((SettingsPipeSlopeSingleMultiple)Settings).UseCatalog = value;
                    OnPropertyChanged("ApplySlopesFromCatalog");
                }
            }
        }

        /// <summary>
        /// The getter does an ordinal, case-sensitive match of SlopeCatalogName against the current
        /// file list. For example, a stored "A" with files ["B", "C"] shows "B", but the stored
        /// name stays "A" until the setter runs.
        /// </summary>
        public string SelectedCatalog
        {
            get
            {
                try
                {
                    if (Settings != null)
                    {
                        var s = (SettingsPipeSlopeSingleMultiple)Settings;
                        // Each access to CatalogList reads the folder again, so the loop and the
                        // fallback below each scan the disk.
                        foreach (var i in CatalogList)
                        {
                            if (i.Text == s.SlopeCatalogName)
                            {
                                return i.Text;
                            }
                        }
                    }

                    if (CatalogList.Count > 0) return CatalogList[0].Text;
                    
                }
                catch (Exception)
                {
                    // ignored
                }
                // Reached when the list is empty or when the lookup throws, since the exception is
                // swallowed.
                return null;
            }
            set
            {
                if (Settings != null)
                {
                    var s = (SettingsPipeSlopeSingleMultiple)Settings;
                    // A null selection leaves the stored catalog name unchanged.
                    if (value != null)
                    {
                        s.SlopeCatalogName = value;
                        OnPropertyChanged("SelectedCatalog");
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new collection on every read, so items are never the same instances between
        /// reads. The collection is empty while AppData or AppPath is null.
        /// </summary>
        public ObservableCollection<ListItem> CatalogList
        {
            get
            {
                var l = new ObservableCollection<ListItem>();
                if (AppData != null && AppData.AppPath != null)
                {
                    var availableFiles = SlopeCatalogSettings.GetSettingsFiles(Path.Combine(AppData.AppPath, "SlopeCatalogs"));
                    foreach (var item in availableFiles)
                    {
                        l.Add(new ListItem(item, Graphics.Icons.Catalog, ""));
                    }
                }

                return l;
            }
        }

        #endregion


        #region constructors

        /// <summary>
        /// Assigns nothing, so the properties return their fallbacks until Settings is set.
        /// </summary>
        public VmSettingsPipeSlopeSingleMultiple()
        {
        }

        /// <summary>
        /// A null appData falls back to Globals.AppData. settingsCollection is dereferenced, so it
        /// must not be null. The "as" casts leave a field null when the collection holds no object
        /// of that type.
        /// </summary>
        public VmSettingsPipeSlopeSingleMultiple(SettingsCollection settingsCollection, FlexAppData appData)
        {
            if (appData != null) AppData = appData;
            else AppData = Globals.AppData;
            _settingsCollection = settingsCollection;
            Settings = settingsCollection.GetSettingsByType(typeof(SettingsPipeSlopeSingleMultiple)) as SettingsPipeSlopeSingleMultiple;
            _pipeSlopeSettings = settingsCollection.GetSettingsByType(typeof(SettingsAssignPipeSlopeValues)) as SettingsAssignPipeSlopeValues;
        }
        #endregion

        public ICommand CommandOpenExtendedManager
        {
            get
            {
                // The parameter is expected to be a Window whose DataContext is a VmSettings. The
                // settings are pushed into that owner's collection before the window closes with
                // DialogResult true, so edits made here reach it.
                return _openExtendedManager ?? (_openExtendedManager = new RelayCommand(x =>
                {
                    if (x != null)
                    {
                        var owner = ((System.Windows.Window)x).DataContext as VmSettings;
                        if (Settings != null)
                        {
                            owner.SettingsCollection.ReplaceSettings(Settings);
                            if (_pipeSlopeSettings != null) owner.SettingsCollection.ReplaceSettings(_pipeSlopeSettings);
                        }
                        ((System.Windows.Window)x).DialogResult = true;
                        ((System.Windows.Window)x).Close();
                    }
                    // Runs even when no window was passed. SendStringToExecute only queues the
                    // command, so it starts after this handler returns, and the trailing newline
                    // submits it. Any FeatureName other than the two checked sends nothing.
                    var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                    if (AppData.FeatureName == "PNPT") doc.SendStringToExecute("MELMEVEX_PnptExtendedSettingsManager\n", true, false, true);
                    else if (AppData.FeatureName == "SAPN") doc.SendStringToExecute("MELMEVEX_SapExtendedSettingsManager\n", true, false, true);
                }));
            }
        }

        private ICommand _commandImportCatalog;

        public ICommand CommandImportCatalog
        {
            get
            {
                return _commandImportCatalog ?? (_commandImportCatalog = new RelayCommand(x =>
                {
                    // Cleared only when the user answers No to the overwrite prompt.
                    bool performCopy = true;
                    var dlg = new System.Windows.Forms.OpenFileDialog();
                    dlg.AddExtension = true;
                    dlg.DefaultExt = "*.xml";
                    dlg.Filter = "(*.xml)|*.xml";
                    dlg.InitialDirectory = Path.Combine(AppData.AppPath, "SlopeCatalogs");
                    // The dialog result is not checked. On cancel, FileName stays empty,
                    // File.Exists returns false and nothing is copied.
                    dlg.ShowDialog();
                    if (File.Exists(dlg.FileName))
                    {
                        var source = dlg.FileName;
                        var fileName = Path.GetFileName(source);
                        // The destination keeps only the file name, so the catalog folder stays
                        // flat.
                        var destinationPath = Path.Combine(Path.Combine(AppData.AppPath, "SlopeCatalogs"), fileName);
                        if (File.Exists(destinationPath))
                        {
                            if (UiUtility.ShowMessageBoxQuestion(UIStrings.WindowTitleCatalogFileExists,
                                    UIStrings.MessageBoxSelectedCatalogFileExists,
                                    UIStrings.MessageBoxOverwriteCatalogPrompt) == MelmevexMessageBox.MelmevexMessageBoxResults.No) performCopy = false;
                        }
                        // The comparison is case-insensitive on full paths. Picking
                        // SlopeCatalogs\A.xml itself still shows the overwrite prompt because the
                        // destination exists, but the copy onto itself is skipped.
                        if(performCopy && !string.Equals(Path.GetFullPath(source), Path.GetFullPath(destinationPath), StringComparison.OrdinalIgnoreCase))
                        {
                            File.Copy(source, destinationPath, true);
                            // Signals that CatalogList changed, so anything bound to it rereads
                            // the folder and sees the new file.
                            TriggerChanged("CatalogList");
                        }
                    }
                }));
            }
        }

    }
}
