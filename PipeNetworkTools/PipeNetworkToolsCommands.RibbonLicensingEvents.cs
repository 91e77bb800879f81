/*
 * Builds the plug-in's ribbon tab and links it to stored ribbon settings, starts external
 * licensing helper programs, and hooks AutoCAD document events. CreateRibbonContent builds the
 * panel sources, calls GetRibbonTab to replace melmevexRibbonTab, and then fills that tab.
 * RibbonToggleVersionUpdates and RibbonShowVersionUpdates only act once that tab exists. Both copy
 * the update fields of settingsRibbon into locals, let the notifier change them, and write them
 * back through settingsCollection. The document handlers rebuild Globals.Drawing, reload style
 * collections for the active document, and keep CommandWillStart hooked on the document stored in
 * currentDocument. The three license commands each rebuild appDataObject, then either launch a
 * helper program or bring its running copy to the front.
 */
#region References

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.Windows;
using PipeNetworkTools.Graphics;
using PipeNetworkTools.Objects;
using PipeNetworkTools.UI;
using PipeNetworkToolsCore.Objects;
using LanvoNo.Objects;
using MELMEVEX_AppCoreResources.AdskVersionControl;
using MELMEVEX_AppCoreResources.Core;
using PelriFen;
using CysaVia;
using FenviLia;
using RaldaTia.Modules;
using RaldaTia.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Acad2 = Autodesk.AutoCAD.ApplicationServices.Application;
using Applications = Autodesk.AutoCAD.ApplicationServices.Application;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;
using Exception = System.Exception;
using Graphics = System.Drawing.Graphics;
using Line = Autodesk.AutoCAD.DatabaseServices.Line;

#endregion

namespace PipeNetworkTools
{
#line hidden
    public partial class PipeNetworkToolsCommands : IExtensionApplication
    {
#line default
        #region Declare Variaibles

        private readonly string LabelCrossingDrawingSettingsKey = "MelmevexCrossingTempSelections";

        /// <summary>
        /// These fields are static, so their values are shared by every instance and persist across
        /// commands and documents for the session until something reassigns them.
        /// </summary>
        public static double checkFreq = 0.1;
        public static double extLength = 4d;
        public static Autodesk.AutoCAD.DatabaseServices.Curve _curve = null;
        public static bool isArc = false;
        public static Autodesk.AutoCAD.DatabaseServices.Arc arc = null;
        private static int modPipeCnt = 0;
        private static int modStrctCnt = 0;
        private static int pipeMatch = 0;
        private static int structMatch = 0;

        /// <summary>
        /// Built once when the type is initialized, from the same resource manager and assembly
        /// that CreateRibbonContent wraps in its own local context.
        /// </summary>
        public static ResourceManagerContext appResourceContext = new ResourceManagerContext(
            RaldaTia.Properties.Resources.ResourceManager,
            typeof(RaldaTia.Properties.Resources).Assembly);

        #endregion

        #region Public Methods
        /// <summary>
        /// Reads settingsRibbon while building the list, because the Recall flags are passed into
        /// the parts, structure, pipe-elevation and labeling panels. settingsRibbon must therefore
        /// be loaded before this runs, or building the list throws. GetHelpFileLocation is called
        /// once for each panel that takes it.
        /// </summary>
        internal void CreateRibbonContent()
        {
            ResourceManagerContext resourceContext = new ResourceManagerContext(
                        RaldaTia.Properties.Resources.ResourceManager,
                        typeof(RaldaTia.Properties.Resources).Assembly);
            // The order of this list is the order in which the panels are appended to the tab's
            // Panels collection. The sources exist before the tab does, so no panel is lost when
            // GetRibbonTab replaces the tab.
            List<RibbonPanelSource> allPanels = new List<RibbonPanelSource>
            {
                TelteVio.Panels.CommonAppPanels.CreateAboutPanel(resourceContext, "Pnpt",
                    appCommon.software.LongTitle, GetHelpFileLocation(), true, false),
                TelteVio.Panels.PipeNetworkToolsPanels.CreateSelectionPanel(resourceContext,
                    GetHelpFileLocation()),
                TelteVio.Panels.PipeNetworkToolsPanels.CreateQuantitiesPanel(resourceContext,
                    "Pnpt", GetHelpFileLocation()),
                TelteVio.Panels.PipeNetworkToolsPanels.CreateNewElevationLineworkPanel(resourceContext, GetHelpFileLocation()),
                TelteVio.Panels.PipeNetworkToolsPanels.CreatePartsPanel(resourceContext,
                    settingsRibbon.RecallSwapMatchInsert, settingsRibbon.RecallModifyParts, GetHelpFileLocation()),
                TelteVio.Panels.PipeNetworkToolsPanels.CreateStructurePanel(resourceContext,
                    settingsRibbon.RecallSlopeStructureSumps, GetHelpFileLocation()),
                TelteVio.Panels.PipeNetworkToolsPanels.CreatePipeElevPanel(resourceContext, "Pnpt",
                    settingsRibbon.RecallSlopeAcrossPipes, settingsRibbon.RecallSlopePipeStructures,
                    GetHelpFileLocation()),
                TelteVio.Panels.PipeNetworkToolsPanels.CreateServicesPanel(resourceContext,
                    GetHelpFileLocation()),
                TelteVio.Panels.PipeNetworkToolsPanels.CreateLabelingPanel(resourceContext,
                    settingsRibbon.RecallLabelCrossings, settingsRibbon.RecallTableCrossings, GetHelpFileLocation()),
                TelteVio.Panels.PipeNetworkToolsPanels.CreateProfileViewPanel(resourceContext,
                    GetHelpFileLocation()),
                TelteVio.Panels.PipeNetworkToolsPanels.CreateNetworkPanel(resourceContext,
                    GetHelpFileLocation())
            };

            // This always builds a fresh tab object, so each call discards any panels added to an
            // earlier melmevexRibbonTab.
            GetRibbonTab();
            if (melmevexRibbonTab != null)
            {
                #region -- Add Panels to tab --

                foreach (RibbonPanelSource panelSource in allPanels)
                {
                    // The tab holds RibbonPanel objects, not sources, so each source is wrapped in
                    // a new panel.
                    RibbonPanel panel = new RibbonPanel {Source = panelSource};
                    melmevexRibbonTab.Panels.Add(panel);
                }

                // Runs only after every panel has been added. It compares each panel's source
                // title with the localized services-beta title. A panel that matches stays in the
                // collection and is only made invisible.
                for (int i = 0; i < melmevexRibbonTab.Panels.Count; i++)
                {
                    RibbonPanel panel = melmevexRibbonTab.Panels[i];
                    if (panel.Source.Title == RaldaTia.Localization.Commands.Panel_ServicesBeta)
                    {
                        panel.IsVisible = false;
                    }
                }

                #endregion
            }
        }

        /// <summary>
        /// The Id is the same in every culture. Name and Title both come from the same localized
        /// RibbonName string, so they are always equal.
        /// </summary>
        internal void GetRibbonTab()
        {
            melmevexRibbonTab = new RibbonTab();
            melmevexRibbonTab.Id = GetRibbonTabId();
            melmevexRibbonTab.Name = GetRibbonTabName();
            melmevexRibbonTab.Title = GetRibbonTabTitle();
        }

        internal string GetRibbonTabName()
        {
            return RaldaTia.Localization.Commands.RibbonName;
        }

        internal string GetRibbonTabId()
        {
            return "PnptRibbon";
        }

        internal string GetRibbonTabTitle()
        {
            return RaldaTia.Localization.Commands.RibbonName;
        }

        /// <summary>
        /// Settings are loaded lazily when either shared object is null. If LoadSettings fails, the
        /// method returns without touching the tab or the file. The startup flag decides which
        /// notifier variant runs; both take the same arguments.
        /// </summary>
        public static void RibbonToggleVersionUpdates(bool startup)
        {
            if (settingsCollection == null || settingsRibbon == null)
            {
                if (!LoadSettings(ref settingsCollection))
                {
                    return;
                }
            }

            if (melmevexRibbonTab != null)
            {
                #region -- Auto-open updates popup --

                // The stored flag is set to the inverse of the tab's current state. For example,
                // if command updates are already on, ShowCommandUpdates becomes false before it is
                // handed to the notifier.
                if (Notifications.AreCommandUpdatesOn(appDataObject.installationPath,
                    appDataObject.appData.AppName, melmevexRibbonTab))
                {
                    settingsRibbon.ShowCommandUpdates = false;
                }
                else
                {
                    settingsRibbon.ShowCommandUpdates = true;
                }

                // Properties cannot be passed by ref, so the three values are copied into locals
                // here. The notifier may change them, and they are written back below.
                string savedVersionDescription = settingsRibbon.RibbonSavedVersion;
                DateTime updatesFirstSeen = settingsRibbon.NewUpdatesFirstSeen;
                bool showCommandUpdates = settingsRibbon.ShowCommandUpdates;

                if (startup)
                {
                    Notifications.NotifyOfCommandUpdateStartup(appDataObject.installationPath,
                        appCommon.software.CurrentVersion, appDataObject.appData.AppName, melmevexRibbonTab,
                        ref savedVersionDescription, ref updatesFirstSeen, ref showCommandUpdates);
                }
                else
                {
                    Notifications.NotifyOfCommandUpdateCommand(appDataObject.installationPath,
                        appCommon.software.CurrentVersion, appDataObject.appData.AppName, melmevexRibbonTab,
                        ref savedVersionDescription, ref updatesFirstSeen, ref showCommandUpdates);
                }

                // ReplaceSettings must run before WriteSettingsFile. Otherwise the file would be
                // written with the previous ribbon values.
                settingsRibbon.RibbonSavedVersion = savedVersionDescription;
                settingsRibbon.NewUpdatesFirstSeen = updatesFirstSeen;
                settingsRibbon.ShowCommandUpdates = showCommandUpdates;
                settingsCollection.ReplaceSettings(settingsRibbon);
                settingsCollection.WriteSettingsFile();

                #endregion
            }
        }

        /// <summary>
        /// Unlike RibbonToggleVersionUpdates, the locals are read before the tab check, and the
        /// shown state is not recomputed from the tab. When the tab is null, nothing is notified or
        /// saved.
        /// </summary>
        public static void RibbonShowVersionUpdates()
        {
            if (settingsCollection == null || settingsRibbon == null)
            {
                if (!LoadSettings(ref settingsCollection))
                {
                    return;
                }
            }

            string savedVersionDescription = settingsRibbon.RibbonSavedVersion;
            DateTime updatesFirstSeen = settingsRibbon.NewUpdatesFirstSeen;
            bool showCommandUpdates = settingsRibbon.ShowCommandUpdates;

            #region -- Auto-open updates popup --

            if (melmevexRibbonTab != null)
            {
                AdskVersionControl versionControl = new AdskVersionControl(appCommon.software);
                SoftwareVersion softwareVersion = versionControl.CurrentVersionOpened;
                // The startup notifier runs only when the opened host reports rVersionInt of 24 or
                // higher. For lower values, the locals are written back unchanged, but the file is
                // still rewritten.
                if (softwareVersion.rVersionInt >= 24)
                {
                    Notifications.NotifyOfCommandUpdateStartup(appDataObject.installationPath,
                        appCommon.software.CurrentVersion, appDataObject.appData.AppName, melmevexRibbonTab,
                        ref savedVersionDescription, ref updatesFirstSeen, ref showCommandUpdates);
                }

                settingsRibbon.RibbonSavedVersion = savedVersionDescription;
                settingsRibbon.NewUpdatesFirstSeen = updatesFirstSeen;
                settingsRibbon.ShowCommandUpdates = showCommandUpdates;
                settingsCollection.ReplaceSettings(settingsRibbon);
                settingsCollection.WriteSettingsFile();

                // Runs whenever the tab exists, whether or not an update is available. NewVersion
                // is converted to a string in both cases, so it must be non-null. The button text
                // is formatted with "Pnpt" as its argument.
                Notifications.NotifyOfProductUpdate(
                    melmevexRibbonTab,
                    appCommon.software.Updates.UpdateAvailable,
                    appCommon.software.Updates.NewVersion.ToString(),
                    RaldaTia.Localization.MessageStrings.MessageUpdatesNewVersion,
                    String.Format(RaldaTia.Localization.Commands.Btn_Updates_Command, "Pnpt"));
            }

            #endregion
        }
        #endregion

        /// <summary>
        /// Each run replaces the shared appDataObject with freshly read settings. The utility is
        /// offered only for a network license; any other license gets a message instead. The editor
        /// comes from MdiActiveDocument, so the command needs an active document.
        /// </summary>
        [CommandMethod("MELMEVEX_PnptNetworkBorrowLicense", CommandFlags.NoUndoMarker)]
        public static void BorrowLicenseCommand()
        {
            Document acDoc = Acad2.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.EditorInput.Editor ed = Acad2.DocumentManager.MdiActiveDocument.Editor;
            Autodesk.AutoCAD.DatabaseServices.Database acCurDb = Acad2.DocumentManager.MdiActiveDocument.Database;

            appDataObject = new PipeNetworkToolsApp();
            appDataObject.ReadSettings(false, "");
            if (appDataObject.appData.IsNetworkLicense)
            {
                // Resolves to the Licensing\Network folder two levels above the assembly
                // directory. See GetAppPath.
                string filePath = GetAppPath("Network", "MELMEVEX_NetworkBorrowLicenseUtility.exe");

                if (File.Exists(filePath))
                {
                    // GetProcessesByName matches names without the .exe extension. A non-empty
                    // result means the tool is already running, so instead of starting a second
                    // copy, only the first match's main window is brought forward.
                    Process[] h = System.Diagnostics.Process.GetProcessesByName("MELMEVEX_NetworkBorrowLicenseUtility");
                    if (h.Length == 0)
                    {
                        Process process = System.Diagnostics.Process.Start(filePath);
                        // Blocks until the new process's message loop is idle. This throws
                        // InvalidOperationException if the process has no graphical interface.
                        process.WaitForInputIdle();
                    }
                    else
                    {
                        IntPtr hwnd = h[0].MainWindowHandle;
                        SetForegroundWindow(hwnd);
                    }
                }
                else
                {
                    string locationMessage = RaldaTia.Localization.MessageStrings.MessageUnableToLocateExe;
                    ed.WriteMessage(Environment.NewLine + locationMessage);
                }
            }
            else
            {
                string locationMessage = RaldaTia.Localization.MessageStrings.MessageLicenseNotNetwork;
                ed.WriteMessage(Environment.NewLine + locationMessage);
            }
        }

        /// <summary>
        /// Follows the same pattern as BorrowLicenseCommand: a network license is required, a
        /// running instance is reused, and if the file is missing a message is written to the
        /// command line.
        /// </summary>
        [CommandMethod("MELMEVEX_PnptNetworkLicenseWhoHas", CommandFlags.NoUndoMarker)]
        public static void NetworkLicenseWhoHasCommand()
        {
            Document acDoc = Acad2.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.EditorInput.Editor ed = Acad2.DocumentManager.MdiActiveDocument.Editor;
            Autodesk.AutoCAD.DatabaseServices.Database acCurDb = Acad2.DocumentManager.MdiActiveDocument.Database;

            appDataObject = new PipeNetworkToolsApp();
            appDataObject.ReadSettings(false, "");
            if (appDataObject.appData.IsNetworkLicense)
            {
                string filePath = GetAppPath("Network", "MELMEVEX_Flexera-NetworkWhoHas.exe");

                if (File.Exists(filePath))
                {
                    Process[] h = System.Diagnostics.Process.GetProcessesByName("MELMEVEX_Flexera-NetworkWhoHas");
                    if (h.Length == 0)
                    {
                        Process process = System.Diagnostics.Process.Start(filePath);
                        process.WaitForInputIdle();

                    }
                    else
                    {
                        IntPtr hwnd = h[0].MainWindowHandle;
                        SetForegroundWindow(hwnd);
                    }
                }
                else
                {
                    string locationMessage = RaldaTia.Localization.MessageStrings.MessageUnableToLocateExe;
                    ed.WriteMessage(Environment.NewLine + locationMessage);
                }
            }
            else
            {
                string locationMessage = RaldaTia.Localization.MessageStrings.MessageLicenseNotNetwork;
                ed.WriteMessage(Environment.NewLine + locationMessage);
            }
        }

        [CommandMethod("MELMEVEX_PnptStandaloneHostId", CommandFlags.NoUndoMarker)]
        public static void StandaloneLicenseHostIdCommand()
        {
            Document acDoc = Acad2.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.EditorInput.Editor ed = Acad2.DocumentManager.MdiActiveDocument.Editor;
            Autodesk.AutoCAD.DatabaseServices.Database acCurDb = Acad2.DocumentManager.MdiActiveDocument.Database;

            appDataObject = new PipeNetworkToolsApp();
            appDataObject.ReadSettings(false, "");
            // The condition is inverted here. The host-id tool is started only when the license is
            // not a network license, and network users get the not-standalone message.
            if (!appDataObject.appData.IsNetworkLicense)
            {
                string filePath = GetAppPath("Standalone", "MELMEVEX_Flexera-StandaloneHostId.exe");

                if (File.Exists(filePath))
                {
                    Process[] h = System.Diagnostics.Process.GetProcessesByName("MELMEVEX_Flexera-StandaloneHostId");
                    if (h.Length == 0)
                    {
                        Process process = System.Diagnostics.Process.Start(filePath);
                        process.WaitForInputIdle();

                    }
                    else
                    {
                        IntPtr hwnd = h[0].MainWindowHandle;
                        SetForegroundWindow(hwnd);
                    }
                }
                else
                {
                    string locationMessage = RaldaTia.Localization.MessageStrings.MessageUnableToLocateExe;
                    ed.WriteMessage(Environment.NewLine + locationMessage);
                }
            }
            else
            {
                string locationMessage = RaldaTia.Localization.MessageStrings.MessageLicenseNotStandalone;
                ed.WriteMessage(Environment.NewLine + locationMessage);
            }
        }

        public static string AssemblyDirectory
        {
            get
            {
                Uri codeBase = new Uri(Assembly.GetExecutingAssembly().CodeBase);
                UriBuilder uri = new UriBuilder(codeBase);
                string path = Uri.UnescapeDataString(uri.Path);
                return Path.GetDirectoryName(path);
            }
        }

        /// <summary>
        /// Climbs two directory levels from the assembly folder and then descends into Licensing.
        /// For example, C:\A\B\C becomes C:\A\Licensing\Network\tool.exe. If the assembly sits
        /// within two levels of a drive root, GetParent returns null and this throws.
        /// </summary>
        private static string GetAppPath(string folderName, string appFileName)
        {
            string parentDirectory = Directory.GetParent(AssemblyDirectory).FullName;
            string licenseFolderDirectory = Directory.GetParent(parentDirectory).FullName;
            return Path.Combine(licenseFolderDirectory, "Licensing", folderName, appFileName);
        }

        /// <summary>
        /// Only one document at a time has this handler subscribed.
        /// DocumentCollection_DocumentChanged moves it to the newly current document, and the
        /// deactivate and destroy handlers remove it.
        /// </summary>
        private static void OnCommandWillStart(object sender, Autodesk.AutoCAD.ApplicationServices.CommandEventArgs e)
        {
            string commandName = e.GlobalCommandName;
            if (commandName.ToLower().Contains("save"))
            {
            }
        }

        /// <summary>
        /// Subscribed by DocumentManager_DocumentActivated.
        /// </summary>
        private static void OnCommandEnded(object sender, Autodesk.AutoCAD.ApplicationServices.CommandEventArgs e)
        {
            string commandName = e.GlobalCommandName;
            commandName = commandName.ToLower();
        }

        #region AutoCAD events

        public void AddDatabaseHandlers(Database db)
        {
        }

        public void RemoveDatabaseHandlers(Database db)
        {
        }

        private void Database_BeginSave(object sender,
            Autodesk.AutoCAD.DatabaseServices.DatabaseIOEventArgs e)
        {
        }

        /// <summary>
        /// Two of the four subscriptions use the DocumentCollection_ handlers, not the
        /// DocumentManager_ ones with similar names. Calling this method twice subscribes each
        /// handler twice, so every event would then run its handler twice.
        /// </summary>
        public void AddDocumentEvents()
        {
            Acad2.DocumentManager.DocumentCreated += DocumentCollection_DocumentCreated;
            Acad2.DocumentManager.DocumentBecameCurrent += DocumentCollection_DocumentChanged;

            Acad2.DocumentManager.DocumentToBeDestroyed += DocumentManager_DocumentToBeDestroyed;
            Acad2.DocumentManager.DocumentToBeDeactivated += DocumentManager_DocumentToBeDeactivated;
        }

        public void AddCrossingLabelEvents()
        {
        }

        public void AddServiceConnectionEvents()
        {
            // After this call, ConnectionModified runs each time ServiceConnections raises its
            // connection-changed event.
            ServiceConnections.ConnectionChangedEventHandler += ConnectionModified;
        }

        #endregion

        #region DocumentManager events

        public void DocumentManager_DocumentToBeDeactivated(object sender, DocumentCollectionEventArgs e)
        {
            if (e.Document != null)
            {
                // Removing a handler that was never added is a no-op, so a document that never
                // became current is handled without error.
                e.Document.CommandWillStart -= OnCommandWillStart;

                RemoveDatabaseHandlers(e.Document.Database);
            }
        }

        public void DocumentManager_DocumentCreated(object sender, DocumentCollectionEventArgs e)
        {
        }

        public void DocumentManager_DocumentToBeDestroyed(object sender, DocumentCollectionEventArgs e)
        {
            // Unhook all event handlers
            RemoveDatabaseHandlers(e.Document.Database);
            // The handler is also removed here, because a document can be destroyed without first
            // being deactivated.
            e.Document.CommandWillStart -= OnCommandWillStart;
            // DeletedConnections is reached through the ServiceConnections type, so closing any
            // one document empties the list for every open drawing.
            ServiceConnections.DeletedConnections.Clear();
        }

        public void DocumentManager_DocumentActivated(object sender, DocumentCollectionEventArgs e)
        {
            // Replaces the shared drawing wrapper with one for the activated document. Each
            // activation adds another CommandEnded subscription to that document.
            Globals.Drawing = new Drawing(e.Document);
            e.Document.CommandEnded += OnCommandEnded;

            // Style collections and the settings cache are reloaded only when the event's document
            // is the one the core library reports as active.
            if (e.Document == PipeNetworkToolsCore.Classes.AutoCAD.Active.Document)
            {
                StylesCollections.LoadCollections();
                CysaVia.CysaVia.LoadCollections();

                RaldaTia.Modules.Globals.Application.InvalidateSettingsCache();
            }
        }

        /// <summary>
        /// Any exception is caught and discarded, so a failed reload or connection lookup does not
        /// leave this handler by exception.
        /// </summary>
        public void DocumentCollection_DocumentCreated(object sender, DocumentCollectionEventArgs e)
        {
            try
            {
                if (e.Document == PipeNetworkToolsCore.Classes.AutoCAD.Active.Document)
                {
                    StylesCollections.LoadCollections();
                    CysaVia.CysaVia.LoadCollections();

                    RaldaTia.Modules.Globals.Application.InvalidateSettingsCache();
                }

                // Service connections are fetched only while the shared list is empty. The first
                // document to be created loads them, and later documents reuse that list.
                if (ServiceConnections.Connections.Count == 0)
                {
                    GetAllServiceConnections();
                }
            }
            catch (Exception e1)
            {
            }
        }

        public void DocumentCollection_DocumentChanged(object sender, DocumentCollectionEventArgs e)
        {
            try
            {
                // A null document skips everything inside the try, but the palette update below
                // still runs.
                if (e.Document != null)
                {
                    Globals.Drawing = new Drawing(e.Document);

                    if (e.Document == PipeNetworkToolsCore.Classes.AutoCAD.Active.Document)
                    {
                        StylesCollections.LoadCollections();
                        CysaVia.CysaVia.LoadCollections();

                        RaldaTia.Modules.Globals.Application.InvalidateSettingsCache();
                    }

                    // For example, switching from drawing A to drawing B unhooks A, hooks B and
                    // stores B. Making B current again leaves the subscription alone, so B is not
                    // hooked twice.
                    if (currentDocument != e.Document)
                    {
                        if (currentDocument != null)
                        {
                            currentDocument.CommandWillStart -= OnCommandWillStart;
                        }

                        currentDocument = e.Document;
                        e.Document.CommandWillStart += OnCommandWillStart;
                    }
                }
            }
            catch (Exception e1)
            {
            }

            // This call sits outside the try, so it runs even after a swallowed exception, and any
            // exception it throws escapes the handler.
            UpdateServiceConnectionsPalette();
        }

        // Apart from the handler, so that the handler runs where the palette's WPF types cannot load (no WPF).
        static void UpdateServiceConnectionsPalette()
        {
            // Passes the shared Connections list, which DocumentCollection_DocumentCreated fills
            // when it is empty.
            PipeNetworkToolsCore.PaletteSets.PaletteSetPipeNetworkTools.UpdateServiceConnectionsPalette(
                PipeNetworkToolsCore.Objects.ServiceConnections.Connections);
        }

        #endregion
    }
}
