/*
 * A view model for the settings dialog. It holds a settings collection and a list of per-tab view
 * models, tracks the current tab index, and keeps the Next and Previous buttons enabled or
 * disabled to match that index. Its commands save all tab edits to file, export the settings to
 * XML, import settings from XML or from another drawing, and open help or training links. When the
 * dialog is confirmed, the current tab index is written back into the general settings, so the
 * dialog reopens on the same tab. The last folders used for import and export are stored under the
 * application's registry key.
 */
using AcColor = Autodesk.AutoCAD.Colors.Color;
using Autodesk.AutoCAD.Colors;

using Settings.Enums;

using System;
using System.Windows.Forms;
using System.Windows.Input;

using RaldaTia.Localization;
using System.IO;
using PipeNetworkTools.UI.Views;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using MELMEVEX_AppCoreResources.UI;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using System.Reflection;
using RaldaTia.Modules;
using FlexLicense;
using System.Collections.ObjectModel;
using MELMEVEX_AppCoreResources.Core;
using Microsoft.Win32;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;

namespace PipeNetworkTools.UI.ViewModels
{
    public class VmSettings : VmPNPTContainerBase
    {
        #region " Properties "

        /// <summary>
        /// Backing field for SettingsCollection. The second constructor assigns it directly, so no
        /// change notification is raised during construction.
        /// </summary>
        private Settings.SettingsCollection _settingsCollection;
        /// <summary>
        /// Counts the tab view models and returns 0 when the list is null.
        /// SetEnableNextPreviousButtons uses this count to find the last tab.
        /// </summary>
        public int SettingsTabCount
        {
            get
            {
                if (_VmSettingsCollection != null)
                {
                    if (_VmSettingsCollection.Count > 0)
                    {
                        return _VmSettingsCollection.Count;
                    }
                    else return 0;
                }
                else return 0;
            }
        }

        /// <summary>
        /// Called from Settings Dlg view code behind to
        /// store the index of the settings tab when
        /// the dialog window is closed. This value
        /// is originally read from settings in xml file
        /// </summary>
        private int _settingsTabIndex;
        /// <summary>
        /// The setter refreshes the button states before raising the notification, so bindings
        /// already see the new enabled states when the index change arrives.
        /// </summary>
        public int SettingsTabIndex
        {
            get
            {
                return _settingsTabIndex;
            }
            set
            {
                _settingsTabIndex = value;
                SetEnableNextPreviousButtons();
                OnPropertyChanged("SettingsTabIndex");
            }
        }

        public Settings.SettingsCollection SettingsCollection 
        {
            get { return _settingsCollection; }
            set 
            { 
                _settingsCollection = value;
                OnPropertyChanged(nameof(SettingsCollection));
            }
        }

        /// <summary>
        /// Each entry is one settings tab. By position, entry 0 is the global settings tab and
        /// entry 1 is the startup tab.
        /// </summary>
        private ObservableCollection<VmPNPTContainerBase> _VmSettingsCollection;
        public ObservableCollection<VmPNPTContainerBase> VmSettingsCollection
        {
            get
            {
                return _VmSettingsCollection;
            }
            set
            {
                _VmSettingsCollection = value;
                OnPropertyChanged(nameof(VmSettingsCollection));
            }
        }

        public VmSettingsStartup VmStartupSettings
        {
            get
            {
                if (VmSettingsCollection != null && VmSettingsCollection.Count > 1)
                {
                    // The startup tab is taken from position 1, so it needs at least two entries;
                    // with fewer entries null is returned.
                    return (VmSettingsStartup)VmSettingsCollection[1];
                }
                return null;
            }
            set
            {
                if (VmSettingsCollection != null)
                {
                    // Writing to position 1 needs at least two entries. With fewer, the
                    // ObservableCollection indexer throws ArgumentOutOfRangeException.
                    VmSettingsCollection[1] = value;

                    OnPropertyChanged("VmStartupSettings");
                }
            }
        }

        /// <summary>
        /// The global settings tab is read from position 0, but the getter still needs at least two
        /// entries. With exactly one entry it returns null.
        /// </summary>
        public VmSettingsGlobal VmGlobalSettings
        {
            get
            {
                if (VmSettingsCollection != null && VmSettingsCollection.Count > 1)
                {
                    return (VmSettingsGlobal)VmSettingsCollection[0];
                }
                return null;
            }
            set
            {
                if (VmSettingsCollection != null)
                {
                    VmSettingsCollection[0] = value;

                    OnPropertyChanged("VmGlobalSettings");
                }
            }
        }

        /// <summary>
        /// The folder the import dialogs open in, persisted in the registry under the
        /// "SettingsImport" value. Blank or whitespace values are ignored on set, so the last good
        /// folder is kept.
        /// </summary>
        private string SettingsImportLocation
        {
            get
            {
                return GetPathFromRegistry("SettingsImport");
            }
            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    SavePathToRegistry("SettingsImport", value);
                }
            }
        }

        /// <summary>
        /// Same pattern as SettingsImportLocation, using the "SettingsExport" registry value for
        /// the export dialog.
        /// </summary>
        private string SettingsExportLocation
        {
            get
            {
                return GetPathFromRegistry("SettingsExport");
            }
            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    SavePathToRegistry("SettingsExport", value);
                }
            }
        }

        #endregion

        #region " Construction "


        /// <summary>
        /// Uses the global app data and has no settings collection. SetWindowDefaults therefore
        /// skips restoring the tab index, and SetValuesFromSettings leaves the tab list null.
        /// </summary>
        public VmSettings() : base()
        {
            AppData = Globals.AppData;

            this.SetWindowDefaults();
            this.SetValuesFromSettings();

            // For the "SAPN" feature, both navigation buttons are hidden after SetWindowDefaults
            // has shown them.
            if (Globals.AppData.FeatureName == "SAPN")
            {
                HideButtonNext = true;
                HideButtonPrevious = true;
            }
        }
        /// <summary>
        /// A null appData falls back to Globals.AppData.
        /// </summary>
        public VmSettings(Settings.SettingsCollection settingsCollection, FlexAppData appData = null) : base()
        {
            if (appData != null)
            {
                AppData = appData;
            }
            else AppData = Globals.AppData;

            // The field must be set before SetWindowDefaults runs, because that method reads
            // SettingsCollection to restore the saved tab index.
            _settingsCollection = settingsCollection;

            this.SetWindowDefaults();
            this.SetValuesFromSettings();

            // This check reads Globals.AppData, not the appData argument.
            if (Globals.AppData.FeatureName == "SAPN")
            {
                HideButtonNext = true;
                HideButtonPrevious = true;
            }
        }

        #endregion

        #region " Methods "

        /// <summary>
        /// Opens the application's subkey, named by Globals.AppData.AppName, under a vendor key in
        /// HKLM\SOFTWARE, read-only. Returns the named value as text. The null-conditional call
        /// lets a missing vendor key fall through to the default.
        /// </summary>
        private string GetPathFromRegistry(string keyName)
        {
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\VelsaBex Consultants, LLC", false);

            RegistryKey currentAppKey = rk?.OpenSubKey(Globals.AppData.AppName, false);

            if (currentAppKey != null)
            {
                object value = currentAppKey.GetValue(keyName);
                if (value != null)
                {
                    return value.ToString();
                }
            }

            // If the key or the value is missing, the dialogs start at the root of drive C.
            return @"C:\";
        }
        /// <summary>
        /// Opens the vendor key for writing and creates the application subkey if it is absent.
        /// Returns true only when a new value was written and reads back equal. It returns false
        /// when the value is unchanged, when the vendor key is missing, or when any exception
        /// occurs, for example a write to HKLM without sufficient rights.
        /// </summary>
        private bool SavePathToRegistry(string keyName, string newValue)
        {
            bool success = false;

            string keyValue = Globals.AppData.AppName;

            try
            {
                RegistryKey rk;
                rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\VelsaBex Consultants, LLC", true);

                if (rk != null)
                {
                    RegistryKey currentapp = rk.OpenSubKey(keyValue, true);

                    if (currentapp == null)
                    {
                        currentapp = rk.CreateSubKey(keyValue, true);
                    }

                    if (currentapp != null)
                    {
                        // Skips the write when the stored value already equals the new one, so
                        // success stays false in that case.
                        if (!newValue.Equals(currentapp.GetValue(keyName)))
                        {
                            currentapp.SetValue(keyName, newValue);

                            // The value is read back after writing, so success reflects what the
                            // registry actually holds.
                            success = newValue.Equals(currentapp.GetValue(keyName));
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

            return success;
        }

        /// <summary>
        /// Sets the fixed size, title, icons, menu labels and button visibility, then restores the
        /// last-used tab from the general settings.
        /// </summary>
        private void SetWindowDefaults()
        {
            WindowWidth = 800;
            WindowHeight = 600;

            if (Globals.AppData != null)
            {
                // The title is set only when global app data exists. Otherwise WindowTitle keeps
                // its base value.
                WindowTitle = Globals.AppData.AppName + " | " + UIStrings.SettingsDialogTitle;
            }

            CommandName = UIStrings.SettingsDialogTitle;
            CommandIconPath = "pack://application:,,,/RaldaTia;component/Resources/Cmd_Settings_256x256.png";
            WindowIconPath = "pack://application:,,,/MELMEVEX_AppCoreResources;component/Resources/VelsaBex_32x32.ico";

            HideButtonNext = false;
            HideButtonPrevious = false;

            HelpVisibility = true;

            // At this point the tab list is still null, because SetValuesFromSettings runs later,
            // so SettingsTabCount is 0. With index 0 this disables Previous and leaves
            // ButtonNextIsEnabled as it was, since 0 is neither equal to nor less than -1.
            SetEnableNextPreviousButtons();

            if (SettingsCollection != null)
            {
                Settings.SettingsGeneral sgGeneral = SettingsCollection.GetSettingsByType(typeof(Settings.SettingsGeneral)) as Settings.SettingsGeneral;

                if (sgGeneral != null)
                {
                    // Goes through the property setter, so the button states are recomputed for
                    // the restored index.
                    SettingsTabIndex = sgGeneral.CurrentTab;
                }
            }

            MenuVisibility = true;

            // Set custom menu button names
            MenuButton1Text = MELMEVEX_AppCoreResources.Localization.Translation.Label_MenuExportSettings;
            MenuButton2Text = MELMEVEX_AppCoreResources.Localization.Translation.Label_MenuImportSettingsXml;
            MenuButton3Text = MELMEVEX_AppCoreResources.Localization.Translation.Label_MenuImportSettingsDwg;
        }

        /// <summary>
        /// Creates an empty tab list only when a settings collection is present. With the
        /// parameterless constructor the list stays null.
        /// </summary>
        private void SetValuesFromSettings()
        {
            if (_settingsCollection != null)
            {
                VmSettingsCollection = new ObservableCollection<VmPNPTContainerBase>();
            }
        }

        /// <summary>
        /// Example with 5 tabs: index 0 disables Previous and enables Next, index 2 enables both,
        /// and index 4 (count minus 1) enables Previous and disables Next. A negative index changes
        /// neither Previous branch.
        /// </summary>
        private void SetEnableNextPreviousButtons()
        {
            if (_settingsTabIndex == 0)
            {
                this.ButtonPreviousIsEnabled = false;
            }
            else if (_settingsTabIndex > 0)
            {
                this.ButtonPreviousIsEnabled = true;
            }

            if (_settingsTabIndex == SettingsTabCount - 1)
            {
                this.ButtonNextIsEnabled = false;
            }
            else if (_settingsTabIndex < SettingsTabCount - 1)
            {
                this.ButtonNextIsEnabled = true;
            }
        }

        #endregion

        #region " Command "



        private ICommand _select;
        public ICommand CommandSelect
        {
            get
            {
                // Expects the dialog window as the command parameter; a null parameter does
                // nothing. The command records the current tab in the general settings and flags
                // UIDwgInit in the global settings. It then lets every tab write its edits, saves
                // the collection to file, and closes the window with a positive result.
                return _select ?? (_select = new RelayCommand((x) =>
                {
                    if (x != null)
                    {
                        Settings.SettingsGeneral general = SettingsCollection.GetSettingsByType(typeof(Settings.SettingsGeneral)) as Settings.SettingsGeneral;
                        // The result of the "as" cast is used without a null check, so the
                        // collection must contain a SettingsGeneral entry.
                        general.CurrentTab = SettingsTabIndex;

                        Settings.SettingsGlobals globals = SettingsCollection.GetSettingsByType(typeof(Settings.SettingsGlobals)) as Settings.SettingsGlobals;
                        if (globals != null)
                        {
                            globals.UIDwgInit = true;
                        }

                        // Each tab pushes its edits into the settings objects here, before the
                        // file save below. Saving first would write the file without those edits.
                        foreach (VmPNPTContainerBase vmPNPT in this.VmSettingsCollection)
                        {
                            vmPNPT.SaveStyleData();
                        }

                        #region "     Save Settings To File "

                        global::Settings.GenSettingsFunctions.SaveSettings(Globals.AppData, SettingsCollection);

                        #endregion

                        System.Windows.Window win = x as System.Windows.Window;

                        // DialogResult is set only while the window is loaded. WPF throws if
                        // DialogResult is set on a window not shown as a dialog.
                        if (win.IsLoaded)
                        {
                            win.DialogResult = true;
                        }

                        win.Close();
                    }
                }));
            }
        }

        private ICommand _previous;
        public ICommand CommandPrevious
        {
            get
            {
                return _previous ?? (_previous = new RelayCommand((x) =>
                {
                    // Stops at tab 0. The property setter refreshes the buttons.
                    if (SettingsTabIndex > 0) SettingsTabIndex--;
                }));
            }
        }

        private ICommand _next;
        public ICommand CommandNext
        {
            get
            {
                return _next ?? (_next = new RelayCommand((x) =>
                {
                    // Bounded by the number of command settings rather than by SettingsTabCount.
                    // With 4 command settings, the index stops at 3.
                    if (SettingsTabIndex < SettingsCollection.CommandSettings.Count - 1) SettingsTabIndex++;

                }));
            }
        }

        private ICommand _menuExportSettingsClick;
        public ICommand MenuButton1Click
        {
            get
            {
                // Export. The save dialog opens in the last export folder and proposes the current
                // settings file's name. The file is written only when the user confirms and the
                // name is non-empty, and afterwards the chosen folder is remembered.
                return _menuExportSettingsClick ?? (_menuExportSettingsClick = new RelayCommand((x) =>
                {
                    // Save settings File --------------------

                    SaveFileDialog newFile = new SaveFileDialog();

                    newFile.Filter = UIStrings.FileDialogFilterSettingsFile + " (*.xml)|*.xml";
                    newFile.AddExtension = true;
                    newFile.Title = UIStrings.WindowTitleSaveFileAs;
                    if (!string.IsNullOrEmpty(SettingsExportLocation))
                    {
                        newFile.InitialDirectory = SettingsExportLocation;
                    }

                    if (_settingsCollection != null)
                    {
                        newFile.FileName = Path.GetFileName(this._settingsCollection.FileName);
                    }

                    System.Windows.Forms.DialogResult result = newFile.ShowDialog();

                    if (result == System.Windows.Forms.DialogResult.OK && newFile.FileName != "")
                    {
                        SettingsCollection.WriteSettingsFile(newFile.FileName);
                    }

                    SettingsExportLocation = Path.GetDirectoryName(newFile.FileName);
                }));
            }
        }

        private ICommand _menuImportSettingsXmlClick;
        public ICommand MenuButton2Click
        {
            get
            {
                // Import from XML. The command parameter must be the Dlg_Container hosting the
                // tabs. The chosen file is loaded into a new collection, and it replaces the
                // current one only if it holds at least one command setting.
                return _menuImportSettingsXmlClick ?? (_menuImportSettingsXmlClick = new RelayCommand((x) =>
                {
                    OpenFileDialog newFile = new OpenFileDialog();

                    newFile.Filter = UIStrings.FileDialogFilterSettingsFile + " (*.xml)|*.xml";
                    newFile.Title = UIStrings.WindowTitleImportSettingsFromFile;
                
                    if (!string.IsNullOrEmpty(SettingsImportLocation))
                    {
                        newFile.InitialDirectory = SettingsImportLocation;
                    }

                    if (_settingsCollection != null)
                    {
                        newFile.FileName = Path.GetFileName(this._settingsCollection.FileName);
                    }

                    newFile.ShowDialog();

                    if (File.Exists(newFile.FileName) && x != null)
                    {
                        #region "     Get settings collection from XML file "

                        Settings.SettingsCollection scNew = new Settings.SettingsCollection(newFile.FileName);

                        if (scNew.CommandSettings.Count > 0)
                        {
                            SettingsCollection = scNew;

                            Dlg_Container dlg = x as Dlg_Container;

                            UcSettingsTabControl uc = new UcSettingsTabControl(this);

                            // The tab control is rebuilt so it binds to the new collection. The
                            // first child of the content grid is assumed to be the current tab
                            // control and is replaced.
                            dlg.ContentGridControl.Children.RemoveAt(0);
                            dlg.ContentGridControl.Children.Add(uc);
                        }
                        #endregion

                        // The folder is remembered whenever the chosen file exists, even if its
                        // contents were rejected.
                        SettingsImportLocation = Path.GetDirectoryName(newFile.FileName);
                    }


                }));
            }
        }

        private ICommand _menuImportSettingsDwgClick;
        public ICommand MenuButton3Click
        {
            get
            {
                // Import from another drawing. Unlike the XML import, the text read from the
                // drawing is merged into the existing collection with ReadSettings, not swapped in
                // as a new collection.
                return _menuImportSettingsDwgClick ?? (_menuImportSettingsDwgClick = new RelayCommand((x) =>
                {
                    OpenFileDialog newFile = new OpenFileDialog();

                    newFile.Filter = UIStrings.FileDialogFilterDrawingFile + " (*.dwg)|*.dwg";
                    newFile.Title = UIStrings.WindowTitleImportSettingsFromFile;

                    if (!string.IsNullOrEmpty(SettingsImportLocation))
                    {
                        newFile.InitialDirectory = SettingsImportLocation;
                    }

                    newFile.ShowDialog();

                    if (File.Exists(newFile.FileName))
                    {
                        #region "     Get settings collection from DWG file "

                        string templateXml = "";

                        // The side database is created without a default drawing and without being
                        // tied to an open document, and it is disposed by the using block.
                        using (Database dwgFileDb = new Database(false, false))
                        {
                            try
                            {
                                // Opens the drawing for shared reading, allowing code-page
                                // conversion, with an empty password.
                                dwgFileDb.ReadDwgFile(
                                            newFile.FileName,
                                            FileShare.Read,
                                            true,
                                            "");

                                // Read settings from external drawing
                                templateXml = global::Settings.GenSettingsFunctions.ReadSettingsFromDrawing(Globals.AppData, dwgFileDb);

                                // A missing result is turned into "", so the check below treats it
                                // the same as a drawing with no settings.
                                if (templateXml == null)
                                {
                                    templateXml = "";
                                }

                                // Loads everything into memory and releases the file before the
                                // database is disposed.
                                dwgFileDb.CloseInput(true);
                            }
                            catch (Exception exs)
                            {
                                // Only a sharing violation, meaning the drawing is open elsewhere,
                                // shows a message. Any other failure is silent, and templateXml
                                // stays "", so nothing is imported.
                                if (exs.Message == "eFileSharingViolation")
                                {
                                    UiUtility.ShowMessageBoxError(
                                        ErrorMessages.ErrorOpeningFile,
                                        ErrorMessages.ErrorDrawingFileAlreadyOpen,
                                        ErrorMessages.ErrorDrawingFileVerifyFileClosedRetry);
                                }
                            }
                        }
                        #endregion

                        // Like the XML import, the tab control is replaced only when settings text
                        // was found and the dialog was passed as the parameter.
                        if (templateXml != "" && x != null)
                        {
                            SettingsCollection.ReadSettings(templateXml);

                            Dlg_Container dlg = x as Dlg_Container;

                            UcSettingsTabControl uc = new UcSettingsTabControl(this);

                            dlg.ContentGridControl.Children.RemoveAt(0);
                            dlg.ContentGridControl.Children.Add(uc);
                        }
                    }


                }));
            }
        }

        private ICommand _helpClick;
        public ICommand HelpClick
        {
            get
            {
                // Builds a path to a local help page and opens it. The page is chosen by feature
                // name: "PNPT", "SAPN" or "PNQL"; any other name opens nothing.
                return _helpClick ?? (_helpClick = new RelayCommand((x) =>
                {
                    if (Globals.AppData != null)
                    {
                        UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);

                        // Goes two folders up from the assembly's folder. For an assembly in
                        // A\B\C\tool.dll, the folder is A\B\C and the result is A, so the page is
                        // looked up under A\Resources.
                        string cadPath = Directory.GetParent(Directory.GetParent(
                            Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path))).FullName).FullName;

                        Document doc = AcadApp.DocumentManager.MdiActiveDocument;

                        string helpFile = "";

                        if (Globals.AppData.FeatureName == "PNPT")
                        {
                            helpFile = cadPath + "\\Resources\\MELMEVEX_PipeNetworkTools.html";
                        }
                        else if (Globals.AppData.FeatureName == "SAPN")
                        {
                            helpFile = cadPath + "\\Resources\\MELMEVEX_SlopeAcrossPipes.html";
                        }
                        else if (Globals.AppData.FeatureName == "PNQL")
                        {
                            helpFile = cadPath + "\\Resources\\MELMEVEX_NetworkQuantityLabel.html";
                        }

                        if (helpFile != "")
                        {
                            try
                            {
                                // Opens the page with its default handler. If that throws, it
                                // retries by passing the path to IExplorer.
                                System.Diagnostics.Process.Start(helpFile);
                            }
                            catch
                            {
                                System.Diagnostics.Process.Start("IExplorer", helpFile);
                            }
                        }
                    }
                }));
            }
        }

        private ICommand _trainingClick;
        public ICommand TrainingClick
        {
            get
            {
                // Opens the training video link taken from AppCommon.software, using the same
                // open-then-retry pattern as HelpClick. It does nothing when no software record
                // exists.
                return _trainingClick ?? (_trainingClick = new RelayCommand((x) =>
                {
                    if (AppCommon.software != null)
                    {
                        string helpFile = AppCommon.software.VideoLink;

                        try
                        {
                            System.Diagnostics.Process.Start(helpFile);
                        }
                        catch
                        {
                            System.Diagnostics.Process.Start("IExplorer", helpFile);
                        }
                    }
                }));
            }
        }

        #endregion

    }
}
