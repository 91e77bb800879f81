using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using RaldaTia;
using TorraTra;
using TelteVio.Panels;
using MELMEVEX_AppCoreResources.Core;
using LanvoNo;
using LanvoNo.RibbonHelpers;
using Autodesk.Internal.Windows;

namespace TelteVio
{
    /// <summary>
    /// Owns the custom ribbon tab for the lifetime of the add-in. It rebuilds the tab whenever
    /// AutoCAD reloads ribbon state, such as on a workspace switch, after CUI commands, on palette
    /// set creation or on a document switch.
    /// </summary>
    public class Ribbon
    {

        SoftwareDefinition AppDefinition;
        string UpdateMessage;
        string UpdateButtonToHighlight;

        #region Private Fields

        DocumentCollection _dwgManager;

        string RibbonTabName;

        Settings.SettingsPNTStartup PnptSettings;
        #endregion
        public LanvoNo.MelmevexRibbon melmevexRibbon;

        public event DocumentCollectionEventHandler _dwgBecameCurrent;

        public Ribbon()
        {
            InitalizeRibbon();
        }

        /// <summary>
        /// The update message and command name are only passed on to MelmevexRibbon, which stores
        /// them. Settings may be null, and then the tab is never built at startup.
        /// </summary>
        public Ribbon(SoftwareDefinition SoftwareDefinition, Settings.SettingsPNTStartup Settings, string UpdateAvailableMessage, string RibbonCommandName) {
            AppDefinition = SoftwareDefinition;
            UpdateMessage = UpdateAvailableMessage;
            UpdateButtonToHighlight = RibbonCommandName;
            PnptSettings = Settings;
            InitalizeRibbon();
        }

        private void InitalizeRibbon() {

            // The tab Id is this name with spaces removed. RibbonPersist and Application_Idle must
            // strip spaces the same way, or they will not find the tab and will add a duplicate.
            RibbonTabName = RaldaTia.Localization.Commands.RibbonName;
            _dwgManager = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;

            // Lifetime of our ribbon is exactly the lifetime of our assembly. Unfortunately AutoCAD has already fully
            // initialized before the assembly is lazyloaded, so we do a deferred creation. This is what most AutoCAD
            // ribbon code samples do.
            if (ComponentManager.Ribbon == null)
                ComponentManager.ItemInitialized += ComponentManager_ItemInitialized;
            else
                Application.Idle += Application_Idle;
        }


        /// <summary>
        /// Builds the tab with an empty panel list and hooks the events that trigger a rebuild.
        /// AddPanels fills in the panels afterwards.
        /// </summary>
        public void CreateInitialRibbon()
        {
            var myPanels = new List<RibbonPanelSource>();

            melmevexRibbon = new LanvoNo.MelmevexRibbon(RibbonTabName, myPanels, AppDefinition, UpdateMessage, UpdateButtonToHighlight);

            Application.SystemVariableChanged += new SystemVariableChangedEventHandler(TrapWSCurrentChange);
            _dwgManager.DocumentBecameCurrent += DwgManager_DocumentBecameCurrent;

            // This hooks only the document active at this moment. Documents opened later do not
            // raise CommandEnded here.
            Application.DocumentManager.MdiActiveDocument.CommandEnded += MdiActiveDocument_CommandEnded;

            // Not sure how AutoCAD installs its ribbon, so we defer until palette
            // creation, at which time it surely exists.
            Autodesk.AutoCAD.Ribbon.RibbonServices.RibbonPaletteSetCreated += RibbonServices_RibbonPaletteSetCreated;
        }

        // Add Ribbon Panels
        public void AddPanels()
        {
            var myPanels = new List<RibbonPanelSource>();
            var context = PipeNetworkTools.PipeNetworkToolsCommands.appResourceContext;
            Uri helpSource = PipeNetworkTools.PipeNetworkToolsCommands.GetHelpFileLocation();

            // Panels appear on the tab in the order they are added to this list.
            myPanels.Add(CommonAppPanels.CreateAboutPanel(context, "Pnpt", AppDefinition.LongTitle, helpSource));
            myPanels.Add(PipeNetworkToolsPanels.CreateSelectionPanel(context, helpSource));
            myPanels.Add(PipeNetworkToolsPanels.CreateQuantitiesPanel(context, "Pnpt", helpSource));
            myPanels.Add(PipeNetworkToolsPanels.CreateNewElevationLineworkPanel(context, helpSource));
            myPanels.Add(PipeNetworkToolsPanels.CreatePartsPanel(context, PnptSettings.RecallSwapMatchInsert, PnptSettings.RecallModifyParts, helpSource));
            myPanels.Add(PipeNetworkToolsPanels.CreateStructurePanel(context, PnptSettings.RecallSlopeStructureSumps, helpSource));
            myPanels.Add(PipeNetworkToolsPanels.CreatePipeElevPanel(context, "Pnpt", PnptSettings.RecallSlopeAcrossPipes, PnptSettings.RecallSlopePipeStructures, helpSource));
            myPanels.Add(PipeNetworkToolsPanels.CreateServicesPanel(context, helpSource));
            myPanels.Add(PipeNetworkToolsPanels.CreateLabelingPanel(context, PnptSettings.RecallLabelCrossings, PnptSettings.RecallTableCrossings, helpSource));
            myPanels.Add(PipeNetworkToolsPanels.CreateProfileViewPanel(context, helpSource));
            myPanels.Add(PipeNetworkToolsPanels.CreateNetworkPanel(context, helpSource));

            // Replacing the list also defines which panels RibbonPersist re-adds when it recreates
            // the tab.
            melmevexRibbon.RibbonSourcePanels = myPanels;
            // This appends to the existing tab. If it is called twice on the same tab, every panel
            // is added twice.
            melmevexRibbon.AddPanelsAndUpdates();

        }

        /// <summary>
        /// Any exception while enumerating, such as a null panel list, is reported as "not found"
        /// rather than thrown.
        /// </summary>
        static bool DoesTabContainPanelName(LanvoNo.MelmevexRibbon ribTab, string panelName)
        {
            try
            {
                foreach (RibbonPanelSource rps in ribTab.RibbonSourcePanels)
                {
                    if (rps.Name == panelName)
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            // return false if we can't find it
            return false;
        }

        /// <summary>
        /// Fires for every ribbon item that initializes. The code acts only once the ribbon control
        /// exists, then unsubscribes so the setup runs once.
        /// </summary>
        void ComponentManager_ItemInitialized(object sender, RibbonItemEventArgs e)
        {
            if (ComponentManager.Ribbon != null)
            {
                if (PnptSettings != null && PnptSettings.ShowRibbon)
                {
                    CreateInitialRibbon();
                }

                // The handler is detached even when ShowRibbon is off, so the tab will not appear
                // later without a restart.
                ComponentManager.ItemInitialized -= ComponentManager_ItemInitialized;

                // melmevexRibbon stays null when ShowRibbon is false, so no panels are added in
                // that case.
                if (melmevexRibbon != null)
                    AddPanels();
            }
        }



        void DwgManager_DocumentBecameCurrent(object sender, DocumentCollectionEventArgs e)
        {

            RibbonPersist();

        }

        // We need to trap WSCURRENT changes as they are made, as the AutoCAD 
        // workspace initialization/switch functions grab the current ribbon state into memory.
        // Once a workspace is loaded, we get the WSSWITCH event, but then RibbonServices just
        // goes ahead and reloads the old state from memory.
        void TrapWSCurrentChange(object sender, SystemVariableChangedEventArgs e)
        {
            if (e.Name.Equals("WSCURRENT"))
            {
                // CMDNAMES lists the commands in progress, including nested ones. The check uses a
                // substring match.
                string cmdNames = (string)Application.GetSystemVariable("CMDNAMES");
                // "CUI" already matches QUICKCUI, CUIUNLOAD and CUILOAD, so any command name
                // containing CUI skips the rebuild here. MdiActiveDocument_CommandEnded handles
                // those commands after they end instead.
                if (cmdNames.ToUpper().IndexOf("QUICKCUI") >= 0 ||
                    cmdNames.ToUpper().IndexOf("CUI") >= 0 ||
                    cmdNames.ToUpper().IndexOf("CUIUNLOAD") >= 0 ||
                    cmdNames.ToUpper().IndexOf("CUILOAD") >= 0)
                {
                    return;
                }

                RibbonPersist();
            }
        }

        void MdiActiveDocument_CommandEnded(object sender, CommandEventArgs e)
        {
            if (e.GlobalCommandName == "QUICKCUI" || e.GlobalCommandName == "CUI" || e.GlobalCommandName == "CUIUNLOAD" || e.GlobalCommandName == "CUILOAD")
                RibbonPersist();

        }
        /// <summary>
        /// Runs once after the ribbon exists. It creates the tab only if no tab with the
        /// space-stripped Id is present, then unsubscribes.
        /// </summary>
        void Application_Idle(object sender, EventArgs e)
        {
            if (ComponentManager.Ribbon != null)
            {
                RibbonControl ribbon = ComponentManager.Ribbon;

                bool found = false;

                foreach (RibbonTab ribbontab in ribbon.Tabs)
                {
                    if (ribbontab.Id == RibbonTabName.Replace(" ", ""))
                    {

                        found = true;

                    }
                }
                if (!found && PnptSettings != null && PnptSettings.ShowRibbon)
                {
                    CreateInitialRibbon();
                    AddPanels();
                }
                Application.Idle -= Application_Idle;
            }
        }

        void RibbonServices_RibbonPaletteSetCreated(object sender, EventArgs e)
        {
            RibbonPersist();
        }

        void Application_EndCustomizationMode(object sender, EventArgs e)
        {
            RibbonPersist();
        }

        /// <summary>
        /// Re-adds the tab and its current panels when AutoCAD has dropped it. If the tab is
        /// already present, nothing happens, which prevents duplicates.
        /// </summary>
        void RibbonPersist()
        {
            // This assumes the ribbon control and melmevexRibbon already exist. All callers are
            // hooked only after CreateInitialRibbon has run.
            RibbonControl ribbon = ComponentManager.Ribbon;

            bool found = false;

            foreach (RibbonTab ribbontab in ribbon.Tabs)
            {
                if (ribbontab.Id == RibbonTabName.Replace(" ", ""))
                {

                    found = true;

                }
            }
            if (!found)
            {
                melmevexRibbon.CreateRibbonAndAddPanels();
            }
        }
    }
}
