/*
 * Defines three command-line commands that hand structure reports and report settings to an
 * external report module. The two report commands share one flow: get a license, check that the
 * drawing has pipe networks, read stored settings, and resolve the selection keyword and filter.
 * They then let the user pick structures inside a transaction, turn the result into plan part IDs,
 * and call the report by name with those IDs and an encrypted code. After that they copy the final
 * keyword and filter back into the part-selection settings. The settings command skips selection
 * and only routes a Settings or Blocks choice to the module.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Settings;
using MELMEVEX_AppCoreResources.Api;
using MELMEVEX_Core.ApiCaller;
using MELMEVEX_Core.Modules;
using RaldaTia.Localization;
using static RaldaTia.Modules.Globals;
using MELMEVEX_AppCoreResources.Core;
using PipeNetworkTools.UI;


namespace PipeNetworkTools
{
    public partial class PipeNetworkToolsCommands : IExtensionApplication
    {
        /// <summary>
        /// Command that gathers the user's selected pipe network structures and sends them to the
        /// precast barrel report, which the called method name suggests runs with a window.
        /// </summary>
        [CommandMethod("MELMEVEX_StructurePrecastBarrelsReport")]
        public void CommandStructureBarrelReport()
        {
            // The app object is created on first use, because the license check and settings
            // reading below both go through it.
            if (appDataObject == null)
                appDataObject = new PipeNetworkToolsApp();

            //flexnet check
            if (!FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                // Without a license the command ends before reading settings or touching the
                // drawing.
                return;
            }

            // Encrypted from the external API name and key, then passed with the ID list so the
            // called report module receives the code along with the structures.
            string apiCode = Encryption.Encrypt(ExternalApiCodes.ExternalApiName, true, ExternalApiCodes.ExteralApiEncryption);

            //document items
            var doc = Application.DocumentManager.MdiActiveDocument;
            // The editor is used for command-line messages and handed to the selection helper.
            var ed = Application.DocumentManager.MdiActiveDocument.Editor;
            var db = Application.DocumentManager.MdiActiveDocument.Database;

            // Everything below needs at least one pipe network; otherwise only a message is
            // written.
            if (GenPipeNetworkFunctions.CheckForPipeNetworks() == true)
            {
                var scs = appDataObject.ReadSettings();
                // A null settings collection means reading failed, so an error dialog names the
                // settings file to check and the command stops.
                if (scs == null)
                {
                    UiUtility.ShowMessageBoxError(appDataObject.appData.AppName, MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings, string.Format(MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName));
                    return;
                }

                // Each settings section is looked up by its type in the shared collection and cast
                // back to that type.
                var sg = (SettingsGeneral)scs.GetSettingsByType(typeof(SettingsGeneral));

                var sprsh = (SettingsPartSelectionHelper)scs.GetSettingsByType(typeof(SettingsPartSelectionHelper));
                var sglobals = (SettingsGlobals)scs.GetSettingsByType(typeof(SettingsGlobals));

                // A missing part-selection section is replaced by a default instance, so the
                // keyword copy below has a source.
                if (sprsh == null)
                    sprsh = new SettingsPartSelectionHelper();

                if (sprsh != null)
                {
                    // The stored keyword and filter start as the current choices, and only empty
                    // values are replaced by defaults next.
                    sg.Keyword = sprsh.Keyword;
                    sg.FilterKey = sprsh.FilterKey;

                    // Example: a stored Keyword of "" with PromptForSelectionMode off becomes
                    // KeywordNetwork, and a stored FilterKey of "" becomes KeywordYes only when
                    // filtering is prompted and SelectionFiltering is Yes, otherwise KeywordNo.
                    if (sg.Keyword == "" || sg.FilterKey == "")
                    {
                        if (sg.Keyword == "")
                        {
                            if (sglobals.PromptForSelectionMode)
                                sg.Keyword = sglobals.PromptSelectionMode.ToString();
                            else
                                sg.Keyword = Keywords.KeywordNetwork;
                        }
                        if (sg.FilterKey == "")
                        {
                            if (sglobals.PromptForSelectionFiltering)
                            {
                                if (sglobals.SelectionFiltering == Settings.Enums.YesNo.Yes)
                                    sg.FilterKey = Keywords.KeywordYes;
                                else
                                    sg.FilterKey = Keywords.KeywordNo;
                            }
                            else
                                sg.FilterKey = Keywords.KeywordNo;
                        }

                    }

                }

                // Collects the object IDs that are passed on to the report.
                ObjectIdCollection outBoundSelectedIDCollection = new ObjectIdCollection();
                // The transaction covers selection and the highlight clean-up that follows.
                using (Transaction Trans = doc.TransactionManager.StartTransaction())
                {
                    // Asks for structures only, allows multiple picks and all networks, and offers
                    // the network keyword and alignments. The resolved keyword and filter are
                    // passed in as the starting choices.
                    var ssd = new SelectionHelperData
                    {
                        myDwg = doc,
                        myEd = ed,
                        kwordname = sg != null ? sg.Keyword : "",
                        fwordname = sg != null ? sg.FilterKey : "",
                        pipeOnly = false,
                        structureOnly = true,
                        pipeOrStructure = false,
                        inclSettings = false,
                        settingsTab = 0,
                        inclNetworkKeyword = true,
                        singleNetworkSelection = false,
                        inclMultiple = true,
                        inclFilter = sg != null ? sglobals.PromptForSelectionFiltering : false,
                        allNetworks = true,
                        inclAlignments = true,

                        SettingsType = typeof(SettingsPartSelectionHelper),
                        settingsCollection = scs

                    };

                    // The data is passed by reference, so the helper can change kwordname and
                    // fwordname; they are read back next so the user's latest choices are kept.
                    var psh = SelectionHelper.PrimarySelectionHelper(ref ssd);
                    sg.Keyword = ssd.kwordname;
                    sg.FilterKey = ssd.fwordname;


                    if (psh != null)
                    {
                        // Converts the selection result into plan part object IDs.
                        foreach (var item in GenPipeNetworkFunctions.GetPlanPartIDs(psh))
                        {
                            outBoundSelectedIDCollection.Add(item);
                        }


                        // A selection that yields no parts counts as a cancel: highlights are
                        // cleared, a message is shown, and the report is never called.
                        if (outBoundSelectedIDCollection.Count == 0)
                        {
                            GenACADFunctions.UnhighlightAllEntities(Trans);
                            ed.WriteMessage(System.Environment.NewLine + StringResources.NoSelectionCancel);
                            Trans.Dispose();
                            return;
                        }

                        // The collection is copied into a typed list because the list is what gets
                        // passed inside the argument array.
                        List<ObjectId> objIDList = outBoundSelectedIDCollection.Cast<ObjectId>().ToList();


                        // The module, type and method are named by plain strings, so they must
                        // match the target exactly. The arguments are the ID list and the
                        // encrypted code, in that order.
                        ProxyApiCaller.Call("MELMEVEX_PipeNetworkStructureReport", "MELMEVEX_PipeNetworkStructureReport", "PipeNetworkStructureReport.PrecastBarrels.PrecastBarrels", "RunPrecastBarrelsWithWindow", new object[] { objIDList, apiCode });



                        // Clears the selection highlighting once the report call has returned.
                        GenACADFunctions.UnhighlightAllEntities(Trans);
                    }
                    else
                    {
                        // A null result from the selection helper is treated as a cancel.
                        ed.WriteMessage(System.Environment.NewLine + StringResources.NoSelectionCancel);
                        Trans.Dispose();
                        return;
                    }
                }

                // Copies the final keyword and filter into the part-selection settings object, so
                // its Keyword and FilterKey hold the latest choices.
                sprsh.Keyword = sg.Keyword;
                sprsh.FilterKey = sg.FilterKey;
            }
            else
            {
                ed.WriteMessage(System.Environment.NewLine + StringResources.NoPipeNetworksInDrawing);
            }
        }

        /// <summary>
        /// Command with the same flow as the barrel report, but it sends the selected structures to
        /// the structure detail report's CreateApi method.
        /// </summary>
        [CommandMethod("MELMEVEX_StructureDetailReport")]
        public void CommandStructureDetailReport()
        {
            if (appDataObject == null)
                appDataObject = new PipeNetworkToolsApp();

            //flexnet check
            if (!FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                return;
            }

            // Same encrypted code as in the barrel command, passed as the second argument to
            // CreateApi.
            string apiCode = Encryption.Encrypt(ExternalApiCodes.ExternalApiName, true, ExternalApiCodes.ExteralApiEncryption);

            //document items
            var doc = Application.DocumentManager.MdiActiveDocument;
            var ed = Application.DocumentManager.MdiActiveDocument.Editor;
            var db = Application.DocumentManager.MdiActiveDocument.Database;

            // Without pipe networks there is nothing to select, so only a message is written.
            if (GenPipeNetworkFunctions.CheckForPipeNetworks() == true)
            {
                var scs = appDataObject.ReadSettings();
                if (scs == null)
                {
                    UiUtility.ShowMessageBoxError(appDataObject.appData.AppName, MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings, string.Format(MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName));
                    return;
                }

                var sg = (SettingsGeneral)scs.GetSettingsByType(typeof(SettingsGeneral));

                var sprsh = (SettingsPartSelectionHelper)scs.GetSettingsByType(typeof(SettingsPartSelectionHelper));
                var sglobals = (SettingsGlobals)scs.GetSettingsByType(typeof(SettingsGlobals));

                // A default instance covers a missing part-selection section, as in the barrel
                // command.
                if (sprsh == null)
                    sprsh = new SettingsPartSelectionHelper();

                if (sprsh != null)
                {
                    sg.Keyword = sprsh.Keyword;
                    sg.FilterKey = sprsh.FilterKey;

                    // Empty keyword or filter values get the same defaults as in the barrel
                    // command.
                    if (sg.Keyword == "" || sg.FilterKey == "")
                    {
                        if (sg.Keyword == "")
                        {
                            if (sglobals.PromptForSelectionMode)
                                sg.Keyword = sglobals.PromptSelectionMode.ToString();
                            else
                                sg.Keyword = Keywords.KeywordNetwork;
                        }
                        if (sg.FilterKey == "")
                        {
                            if (sglobals.PromptForSelectionFiltering)
                            {
                                if (sglobals.SelectionFiltering == Settings.Enums.YesNo.Yes)
                                    sg.FilterKey = Keywords.KeywordYes;
                                else
                                    sg.FilterKey = Keywords.KeywordNo;
                            }
                            else
                                sg.FilterKey = Keywords.KeywordNo;
                        }

                    }

                }

                ObjectIdCollection outBoundSelectedIDCollection = new ObjectIdCollection();
                using (Transaction Trans = doc.TransactionManager.StartTransaction())
                {
                    var ssd = new SelectionHelperData
                    {
                        myDwg = doc,
                        myEd = ed,
                        kwordname = sg != null ? sg.Keyword : "",
                        fwordname = sg != null ? sg.FilterKey : "",
                        pipeOnly = false,
                        structureOnly = true,
                        pipeOrStructure = false,
                        inclSettings = false,
                        settingsTab = 0,
                        inclNetworkKeyword = true,
                        singleNetworkSelection = false,
                        inclMultiple = true,
                        inclFilter = sg != null ? sglobals.PromptForSelectionFiltering : false,
                        allNetworks = true,
                        inclAlignments = true,

                        SettingsType = typeof(SettingsPartSelectionHelper),
                        settingsCollection = scs
                    };

                    // Keyword and filter changes made during selection are read back, as in the
                    // barrel command.
                    var psh = SelectionHelper.PrimarySelectionHelper(ref ssd);
                    sg.Keyword = ssd.kwordname;
                    sg.FilterKey = ssd.fwordname;


                    if (psh != null)
                    {
                        foreach (var item in GenPipeNetworkFunctions.GetPlanPartIDs(psh))
                        {
                            outBoundSelectedIDCollection.Add(item);
                        }


                        // No plan parts means no report: highlights are cleared and the command
                        // ends.
                        if (outBoundSelectedIDCollection.Count == 0)
                        {
                            GenACADFunctions.UnhighlightAllEntities(Trans);
                            ed.WriteMessage(System.Environment.NewLine + StringResources.NoSelectionCancel);
                            Trans.Dispose();
                            return;
                        }

                        List<ObjectId> objIDList = outBoundSelectedIDCollection.Cast<ObjectId>().ToList();


                        // Calls CreateApi by name with the ID list and the encrypted code.
                        ProxyApiCaller.Call("MELMEVEX_PipeNetworkStructureReport", "MELMEVEX_PipeNetworkStructureReport", "PipeNetworkStructureReport.StructureReport.StructureReport", "CreateApi", new object[] { objIDList, apiCode });



                        GenACADFunctions.UnhighlightAllEntities(Trans);
                        // The transaction is committed after highlights are cleared.
                        Trans.Commit();
                    }
                    else
                    {
                        ed.WriteMessage(System.Environment.NewLine + StringResources.NoSelectionCancel);
                        Trans.Dispose();
                        return;
                    }
                }

                // The part-selection settings object receives the final keyword and filter.
                sprsh.Keyword = sg.Keyword;
                sprsh.FilterKey = sg.FilterKey;
            }
            else
            {
                ed.WriteMessage(System.Environment.NewLine + StringResources.NoPipeNetworksInDrawing);
            }
        }

        /// <summary>
        /// Command that opens the structure report's settings or places its resource blocks, chosen
        /// by keyword. It needs no pipe network or selection.
        /// </summary>
        [CommandMethod("MELMEVEX_StructureDetailReportSettings")]
        public void CommandStructureDetailReportSettings()
        {
            if (appDataObject == null)
                appDataObject = new PipeNetworkToolsApp();

            //flexnet check
            if (!FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                return;
            }

            //document items
            Editor pEd = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            string encMessageKey = Encryption.Encrypt(ExternalApiCodes.ExternalApiName, true, ExternalApiCodes.ExteralApiEncryption);

            // The prompt accepts only the Settings and Blocks keywords. AllowNone false means an
            // empty Enter is not returned as a valid answer.
            PromptKeywordOptions keywordOption = new PromptKeywordOptions("");
            keywordOption.Message = "\nSelect Setting Option [Settings/Blocks]: ";
            keywordOption.Keywords.Add("Settings");
            keywordOption.Keywords.Add("Blocks");
            keywordOption.AllowNone = false;
            PromptResult pr = pEd.GetKeywords(keywordOption);

            // Escape or any other non-OK status ends the command with a cancelled message.
            if (pr.Status != PromptStatus.OK)
            {
                pEd.WriteMessage(System.Environment.NewLine + StringResources.CommandCancelled);
                return;
            }

            // StringResult holds the keyword's global name, so it is compared with the exact
            // strings added above. Neither called method gets arguments.
            if (pr.StringResult == "Settings")
                ProxyApiCaller.Call("MELMEVEX_PipeNetworkStructureReport", "MELMEVEX_PipeNetworkStructureReport", "PipeNetworkStructureReport.StructureReport.StructureReport", "GetSettingsFromUserApi", null);

            if (pr.StringResult == "Blocks")
                ProxyApiCaller.Call("MELMEVEX_PipeNetworkStructureReport", "MELMEVEX_PipeNetworkStructureReport", "PipeNetworkStructureReport.StructureReport.StructureReport", "PlaceResourceBlocksApi", null);
        }



    }
}
