/*
 * Runs an AutoCAD command that totals quantities for selected pipe network parts and places the
 * result in the drawing as MText or a table. After the licence and settings checks it fills in
 * selection defaults and prompts for parts. It then groups the parts by their network into
 * VmPipeNetworkQuantities. PipeNetworkQuantitiesInDialog shows that view model in a modal dialog.
 * When the dialog closes positively, the user picks an insertion point and the label is created
 * there. Logger entries mark each stage, and the chosen keyword and filter are saved back into the
 * settings collection.
 */
using System;
using static RaldaTia.Modules.Globals;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.UI;
using Autodesk.AutoCAD.Runtime;
using PipeNetworkTools.UI.ViewModels;
using PipeNetworkTools.UI.Views;
using PipeNetworkTools.UI;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using System.Collections.Generic;
using RaldaTia.Localization;
using System.Linq;

namespace PipeNetworkTools
{
    public partial class PipeNetworkToolsCommands : IExtensionApplication
    {
        /// <summary>
        /// Command to create a label for the network quantities
        /// </summary>
        #region CommandNetworkQuantityLbl

        [CommandMethod("MELMEVEX_PnptNetworkQuantityLbl")]
        public static void NetworkQuantityLblCommand()
        {
            // appDataObject is shared static state, created lazily by whichever command runs
            // first.
            if (appDataObject == null)
            {
                appDataObject = new PipeNetworkToolsApp();
            }

            // Without a licence the command does nothing: no prompts appear and nothing is saved.
            if (RaldaTia.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                //User had a license for this product
                Document curDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

                //Load drawing settings
                Settings.SettingsCollection sc = appDataObject.ReadSettings();
                // A null collection means the settings file could not be read. The command stops
                // after naming that file in the error message.
                if (sc == null)
                {
                    MELMEVEX_AppCoreResources.Core.UiUtility.ShowMessageBoxError(appDataObject.appData.AppName, MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings,
                        string.Format(MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName));
                    return;
                }
                Logger.Current.Add(new FenviLia.LogData("Command started, loading settings."));
                Settings.SettingsGeneral spRef = (Settings.SettingsGeneral)sc.GetSettingsByType(typeof(Settings.SettingsGeneral));
                // The command section may be missing and gets a default below. The general and
                // global sections are used without a fallback.
                Settings.SettingsNetworkQuantityLbl nql = (Settings.SettingsNetworkQuantityLbl)sc.GetSettingsByType(typeof(Settings.SettingsNetworkQuantityLbl));
                Settings.SettingsGlobals sg = (Settings.SettingsGlobals)sc.GetSettingsByType(typeof(Settings.SettingsGlobals));

                //Check to make sure settings exists
                if (nql == null)
                {
                    // The new default section is registered so that it is saved at the end.
                    nql = new Settings.SettingsNetworkQuantityLbl();
                    sc.ReplaceSettings(nql);
                }

                Logger.Current.Add(new FenviLia.LogData("Settings loaded."));

                Logger.Current.Add(new FenviLia.LogData("Initializing View Model"));

                // The view model is built from the command settings before selection, so parts can
                // be added to its QuantifiedNetworks as they are grouped.
                VmPipeNetworkQuantities vmnq = new VmPipeNetworkQuantities(nql, appDataObject.appData) { MenuVisibility = false };

                Logger.Current.Add(new FenviLia.LogData("Setting keyword filters"));

                //Copy only keyword values that need to be selected
                spRef.Keyword = nql.Keyword;
                // The selection helper reads spRef, so this command's remembered keyword and
                // filter are copied into it.
                spRef.FilterKey = nql.FilterKey;

                //Get Defaults
                if (spRef.Keyword == "" || spRef.FilterKey == "")
                {
                    // An empty keyword takes the global selection mode when prompting for it is
                    // enabled, and otherwise the network keyword.
                    if (spRef.Keyword == "")
                    {
                        if (sg.PromptForSelectionMode)
                        {
                            spRef.Keyword = sg.PromptSelectionMode.ToString();
                        }
                        else
                        {
                            spRef.Keyword = Keywords.KeywordNetwork;
                        }
                    }

                    // The filter becomes Yes only when filter prompting is on and
                    // SelectionFiltering is Yes; otherwise it is No.
                    if (spRef.FilterKey == "")
                    {
                        if (sg.PromptForSelectionFiltering)
                        {
                            if (sg.SelectionFiltering == Settings.Enums.YesNo.Yes)
                            {
                                spRef.FilterKey = Keywords.KeywordYes;
                            }
                            else
                            {
                                spRef.FilterKey = Keywords.KeywordNo;
                            }
                        }
                        else
                        {
                            spRef.FilterKey = Keywords.KeywordNo;
                        }
                    }
                }

                Logger.Current.Add(new FenviLia.LogData("Opening Transaction"));

                //Start transaction to edit the drawing
                using (Transaction tr = curDoc.TransactionManager.StartTransaction())
                {
                    Logger.Current.Add(new FenviLia.LogData("Entering prompt loop"));
                    Logger.Current.Add(new FenviLia.LogData("Building prompt selection helper"));
                    // selectionMode and allNetworks are only starting values. The helper can
                    // change them through ref, and shd.selectionMode is read afterwards to choose
                    // how parts are grouped.
                    SelectionHelperData shd = new SelectionHelperData
                    {
                        myDwg = curDoc,
                        myEd = ed,
                        kwordname = spRef.Keyword,
                        fwordname = spRef.FilterKey,
                        // single network selection, options.
                        pipeOnly = false,
                        structureOnly = false,
                        pipeOrStructure = true,
                        inclSettings = false,
                        settingsTab = 0,
                        inclNetworkKeyword = true,
                        singleNetworkSelection = false,
                        // multiple network, options
                        inclMultiple = true,
                        inclFilter = sg.PromptForSelectionFiltering,
                        selectionMode = Settings.Enums.SelectionMode.AllPartsInNetwork,
                        allNetworks = true,
                        inclAlignments = true,
                        SettingsType = typeof(Settings.SettingsNetworkQuantityLbl),
                        settingsCollection = sc
                    };

                    Logger.Current.Add(new FenviLia.LogData("Prompting for selection set"));

                    var objIdColl = SelectionHelper.PrimarySelectionHelper(ref shd);

                    // An empty or cancelled selection aborts the transaction and returns before
                    // the settings are saved, so keyword changes made during this prompt are lost.
                    if (objIdColl == null || objIdColl.Count == 0)
                    {
                        tr.Abort();
                        return;
                    }

                    Logger.Current.Add(new FenviLia.LogData("Saving keyword filters"));

                    // Values the user chose during selection are read back from the ref argument.
                    spRef.Keyword = shd.kwordname;
                    spRef.FilterKey = shd.fwordname;

                    // In the AllNetworks mode, parts are grouped by the networks they belong to.
                    // In every other mode, every network in the drawing gets its own entry.
                    if (shd.selectionMode == Settings.Enums.SelectionMode.AllNetworks)
                    {
                        //All Parts in Network was selected
                        var networkIds = new List<ObjectId>();

                        foreach (ObjectId objId in objIdColl)
                        {
                            // Parts whose network id is null are left out of the network list.
                            ObjectId networkId = GenPipeNetworkFunctions.GetPartRefNetworkId(objId);
                            if (!networkId.IsNull)
                            {
                                networkIds.Add(networkId);
                            }
                        }

                        Logger.Current.Add(new FenviLia.LogData("Compiling parts from selected networks on to view model"));

                        // Distinct keeps one entry per network, even when many selected parts
                        // share it.
                        foreach (ObjectId networkId in networkIds.Distinct().ToList())
                        {
                            NetworkQuantityLabel.QuantifiedNetwork qn = new NetworkQuantityLabel.QuantifiedNetwork(networkId, appDataObject.appData);

                            foreach (ObjectId objId in objIdColl)
                            {
                                // Matching is done by network name, so networks that share a name
                                // would collect each other's parts. Both names are looked up again
                                // for every part.
                                string measuredNetworkName = GenPipeNetworkFunctions.GetNetworkName(networkId);
                                string measuredPartNetworkName = GenPipeNetworkFunctions.GetNetworkName(GenPipeNetworkFunctions.GetPartRefNetworkId(objId));
                                if (measuredNetworkName == measuredPartNetworkName)
                                {
                                    qn.Add(new NetworkQuantityLabel.QuantifiedPart(appDataObject.appData, objId));
                                }
                            }

                            vmnq.QuantifiedNetworks.Add(qn);
                        }
                    }
                    else
                    {
                        Logger.Current.Add(new FenviLia.LogData("Compiling selected parts into one list on to view model"));
                        //Part selection

                        //We want to group these all under the respective networks, so we have to iterate through the network collection in db to resolve
                        List<ObjectId> pnList = GenPipeNetworkFunctions.GetPipeNetworkIdsInDwg();

                        // Every network in the drawing is added, even one with no selected parts.
                        // For example, three networks with parts in only one give three entries,
                        // two of them empty.
                        for (int i = 0; i < pnList.Count; i++)
                        {
                            NetworkQuantityLabel.QuantifiedNetwork qn = new NetworkQuantityLabel.QuantifiedNetwork(pnList[i], appDataObject.appData);

                            foreach (ObjectId objId in objIdColl)
                            {
                                NetworkQuantityLabel.QuantifiedPart qp = new NetworkQuantityLabel.QuantifiedPart(appDataObject.appData, objId);
                                // A QuantifiedPart is built for every part on every pass, and only
                                // parts whose NetworkId equals this network's id are kept.
                                if (qp.NetworkId == pnList[i])
                                {
                                    qn.Add(qp);
                                }
                            }

                            vmnq.QuantifiedNetworks.Add(qn);
                        }

                        // Highlights are cleared only in this branch before the dialog opens.
                        GenACADFunctions.UnhighlightAllEntities(tr);
                    }

                    Logger.Current.Add(new FenviLia.LogData(string.Format("Added {0} parts to the view model for analysis", vmnq.QuantifiedNetworks.Count)));
                    Logger.Current.Add(new FenviLia.LogData("Initializing and displaying UI"));

                    // Only a true result continues. False or null skips insertion, but the
                    // transaction is still committed and the settings are still saved.
                    if (PipeNetworkQuantitiesInDialog(vmnq) == true)
                    {
                        // Both branches go on to insertion, so an empty Output still produces an
                        // empty label.
                        if (vmnq.Output.Length > 0)
                        {
                            Logger.Current.Add(new FenviLia.LogData("UI closed positively, adding label to drawing"));
                        }
                        else
                        {
                            Logger.Current.Add(new FenviLia.LogData("UI closed positively, no content to add, adding a blank label to drawing"));
                        }

                        //prompt for insertion and get the point
                        PromptPointOptions ppo = new PromptPointOptions(System.Environment.NewLine + string.Format(RaldaTia.Localization.NetworkQuantityLabel.CommandGetInsertionPointLocation, nql.LabelOutputObject));
                        // The prompt text names the output object taken from
                        // nql.LabelOutputObject.
                        PromptPointResult ppr = ed.GetPoint(ppo);

                        // Cancelling the point prompt skips insertion without undoing anything
                        // else.
                        if (ppr.Status == PromptStatus.OK)
                        {
                            Logger.Current.Add(new FenviLia.LogData("Inserting label"));

                            // MText takes precedence when both flags are set. When neither flag is
                            // set, nothing is inserted.
                            if (vmnq.InsertAsMText)
                            {
                                GenACADFunctions.CreateMTEXT(ppr.Value, vmnq.Output, GenACADFunctions.GetTextStyleId(vmnq.LabelStyle), vmnq.LabelLayer, vmnq.LabelHeight);
                            }
                            else if (vmnq.InsertAsTable)
                            {
                                // A table is built from TabulateData rather than from the Output
                                // string.
                                GenACADFunctions.CreateTable(ppr.Value, vmnq.TabulateData(), GenACADFunctions.GetTableStyleID(vmnq.TableStyle), vmnq.TableLayer);
                            }
                        }
                    }

                    // Objects created by CreateMTEXT or CreateTable are kept only if this commit
                    // happens.
                    tr.Commit();
                }

                Logger.Current.Add(new FenviLia.LogData("Saving settings back to drawing"));

                //Save keyword and filter parameters to the Settings
                nql.Keyword = spRef.Keyword;
                nql.FilterKey = spRef.FilterKey;
                // Stores the command section together with the general section that now holds the
                // chosen keyword and filter.
                sc.ReplaceSettings(nql, spRef);

                Settings.GenSettingsFunctions.SaveSettings(appDataObject.appData, sc);

                Logger.Current.Add(new FenviLia.LogData("Command completed"));
            }
        }

        /// <summary>
        /// Returns the dialog's DialogResult, which the caller treats as accepted only when it is
        /// true.
        /// </summary>
        private static bool? PipeNetworkQuantitiesInDialog(VmPipeNetworkQuantities vmnq)
        {
            // Dlg_Container hosts the quantities view and is given the same view model that the
            // caller later reads Output and the style settings from.
            Dlg_Container ucn = new Dlg_Container(new UcPipeNetworkQuantities(vmnq), vmnq);

            // Shows the window modally, owned by the AutoCAD main window. The last argument asks
            // AutoCAD to persist the window's size and position.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, ucn, true);
            // DialogResult stays null when the window closes without setting it, which the caller
            // treats the same as false.
            return ucn.DialogResult;
        }

        #endregion
    }
}
