/*
 * Registers three drawing commands and the plug-in's startup and shutdown hooks for a Civil 3D
 * pipe network tool set. The first command gets a network selection and picks a reference pipe,
 * either by a click or as the first pipe in the selection. It passes that pipe, one of its end
 * structures and a connector position to SwapStartEndAcrossNetwork.SwapPartEnds, then saves the
 * keywords it used. The second walks CrossingsCollection and CrossingTableCollection, updating
 * each label and table and reporting counts; the third updates services on every pipe in the
 * drawing. Each command creates the shared appDataObject if it is null and works only when the
 * license check passes. Initialize sets up globals, loads settings and registers ribbon handlers;
 * Terminate writes the startup section back to the startup settings file.
 */
using System;
using System.IO;
using ACET = Autodesk.Civil.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices;
using ACADCore = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using ACDB = Autodesk.Civil.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Windows;
using CysaVia;
using MELMEVEX_Core.Modules;
using RaldaTia.Localization;
using RaldaTia.Modules;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Collections;
using LorroRen.Interfaces.Labels;
using Exception = System.Exception;
using Setting = Settings;
using UiUtility = MELMEVEX_AppCoreResources.Core.UiUtility;
using FenviLia;
using Autodesk.AutoCAD.Ribbon.Extensions;
using MELMEVEX_AppCoreResources.Logging;
using PipeNetworkToolsCore.Objects;
using PipeNetworkTools.Objects;
using PipeNetworkTools.UI;

namespace PipeNetworkTools
{
    public partial class PipeNetworkToolsCommands : IExtensionApplication
    {
        #region Commands
        /// <summary>
        /// Swaps pipe start and end across one network; nothing happens and no message is shown
        /// when the license check fails. Settings are saved only when the command reaches its end,
        /// so every early return leaves the stored keywords unchanged.
        /// </summary>
        [CommandMethod("MELMEVEX_SwitchPipeStartEndCoords")]
        public static void SwitchPipeStartEndCoordsCommand()
        {
            //get local objects to the current user document
            if (appDataObject == null)
                appDataObject = new PipeNetworkToolsApp();

            // GetLicense takes appData by reference, so the license call can update the shared
            // application data used later in this method.
            if (Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                Document acDoc = ACADCore.DocumentManager.MdiActiveDocument;
                Editor acDocEd = ACADCore.DocumentManager.MdiActiveDocument.Editor;
                Database acCurDb = ACADCore.DocumentManager.MdiActiveDocument.Database;

                // A null collection means the settings file could not be read; the user gets an
                // error naming the settings file and the command stops before any selection.
                Setting.SettingsCollection settingsCollection = appDataObject.ReadSettings();
                if (settingsCollection == null)
                {
                    UiUtility.ShowMessageBoxError(appDataObject.appData.AppName, MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings,
                            string.Format(MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName));

                    return;
                }
                // Each section is fetched by its type and cast, so a section of another type under
                // that key would throw here.
                Setting.SettingsGeneral settingsGeneral = (Setting.SettingsGeneral)settingsCollection.GetSettingsByType(typeof(Setting.SettingsGeneral));
                Setting.SettingsSwitchPipeStartEndCoords settingsColl = (Setting.SettingsSwitchPipeStartEndCoords)settingsCollection.GetSettingsByType(typeof(Setting.SettingsSwitchPipeStartEndCoords));
                Setting.SettingsGlobals settingsGlobal = (Setting.SettingsGlobals)settingsCollection.GetSettingsByType(typeof(Setting.SettingsGlobals));

                // On first use there is no section for this command, so a default one is created
                // and put into the collection; it is then written out with the rest at the end of
                // the command.
                if (settingsColl == null)
                {
                    settingsColl = new Setting.SettingsSwitchPipeStartEndCoords();
                    settingsCollection.ReplaceSettings(settingsColl);
                }

                // The general section carries the last keyword and filter choice of this command
                // into the selection helper.
                settingsGeneral.Keyword = settingsColl.Keyword;
                settingsGeneral.FilterKey = settingsColl.FilterKey;

                // Empty values get defaults from the global settings. Example: empty keyword with
                // PromptForSelectionMode false gives the network keyword; empty filter key with
                // PromptForSelectionFiltering true and SelectionFiltering Yes gives the Yes
                // keyword, otherwise No.
                if (settingsGeneral.Keyword == "" || settingsGeneral.FilterKey == "")
                {
                    if (settingsGeneral.Keyword == "")
                        if (settingsGlobal.PromptForSelectionMode)
                            settingsGeneral.Keyword = settingsGlobal.PromptSelectionMode.ToString();
                        else
                            settingsGeneral.Keyword = Keywords.KeywordNetwork;

                    if (settingsGeneral.FilterKey == "")
                        if (settingsGlobal.PromptForSelectionFiltering)
                        {
                            if (settingsGlobal.SelectionFiltering == Setting.Enums.YesNo.Yes)
                                settingsGeneral.FilterKey = Keywords.KeywordYes;
                            else
                                settingsGeneral.FilterKey = Keywords.KeywordNo;
                        }
                        else
                            settingsGeneral.FilterKey = Keywords.KeywordNo;
                }
                // Stays 0 when the user ends the pipe prompt without picking, so the final message
                // then reports zero parts.
                int updatedParts = 0;
                using (Transaction acTrans = acDoc.TransactionManager.StartTransaction())
                {
                    // Asks for pipes or structures, offers the network keyword and allows a single
                    // network only; the filter prompt follows the global filtering setting.
                    SelectionHelperData selData = new SelectionHelperData
                    {
                        myDwg = acDoc,
                        myEd = acDocEd,
                        kwordname = settingsGeneral.Keyword,
                        fwordname = settingsGeneral.FilterKey,
                        pipeOnly = false,
                        structureOnly = false,
                        pipeOrStructure = true,
                        inclSettings = false,
                        settingsTab = 0,
                        inclNetworkKeyword = true,
                        singleNetworkSelection = true,
                        inclAlignments = false,
                        inclMultiple = false,
                        SettingsType = typeof(Setting.SettingsSwitchPipeStartEndCoords),
                        settingsCollection = settingsCollection,
                        inclFilter = settingsGlobal.PromptForSelectionFiltering,
                    };

                    // The helper gets selData by reference and may change the keyword and filter
                    // the user picked, so both are copied back to be saved at the end.
                    var networkIDs = SelectionHelper.PrimarySelectionHelper(ref selData);
                    settingsGeneral.Keyword = selData.kwordname;
                    settingsGeneral.FilterKey = selData.fwordname;

                    // A null result is treated as a cancelled selection: the transaction is
                    // aborted and nothing is saved.
                    if (networkIDs == null)
                    {
                        acDocEd.WriteMessage(Environment.NewLine + StringResources.CommandCancelled);
                        acTrans.Abort();
                        return;
                    }

                    if (networkIDs != null)
                    {
                        // Check for selection on locked layers
                        if (GenACADFunctions.IsLayerLocked(acDoc, networkIDs))
                        {
                            GenACADFunctions.UnhighlightAllEntities(acTrans);
                            acDocEd.WriteMessage(Environment.NewLine + ErrorMessages.ErrorNetworkOnLockedLayer);
                            acTrans.Dispose();
                            return;
                        }

                        // The parts of the selection are highlighted while the user picks the
                        // reference pipe; an empty selection ends the command silently.
                        if (networkIDs.Count > 0)
                        {
                            GenACADFunctions.UnhighlightAllEntities(acTrans);
                            GenACADFunctions.HighlightSelectedEntities(acTrans, GenPipeNetworkFunctions.GetPartIDs(networkIDs));
                        }
                        else
                        {
                            GenACADFunctions.UnhighlightAllEntities(acTrans);
                            acTrans.Dispose();
                            return;
                        }
                    }
                    else
                    {
                        GenACADFunctions.UnhighlightAllEntities(acTrans);
                        acTrans.Dispose();
                        return;
                    }

                    // If this is the first time this command is used, there will be no start for key, so we check it here.
                    if (string.IsNullOrEmpty(settingsColl.StartFrom))
                    {
                        settingsColl.StartFrom = Keywords.KeywordStart;
                    }
                    // Default for the network path follows the saved start-from choice; it changes
                    // when the user types the Start or End keyword at the pipe prompt.
                    ACDB.ConnectorPositionType connectorPosType = settingsColl.StartFrom == Keywords.KeywordEnd ? ACDB.ConnectorPositionType.Start : ACDB.ConnectorPositionType.End;

                    // Network keyword path: the user picks a pipe, and the prompt offers only the
                    // keyword opposite to the current StartFrom value.
                    if (settingsGeneral.Keyword == Keywords.KeywordNetwork)
                    {
                        PromptEntityOptions prEntOpts = new PromptEntityOptions(Environment.NewLine +
                            String.Format(PromptStrings.PromptPipeSwapStartEnd, settingsColl.StartFrom.ToLower()) + " ");
                        prEntOpts.SetRejectMessage(Environment.NewLine + MessageStrings.MessageSelectedObjectNotPipe);
                        prEntOpts.AddAllowedClass(typeof(ACDB.Pipe), true);
                        if (settingsColl.StartFrom == Keywords.KeywordStart)
                        {
                            prEntOpts.Keywords.Add(Keywords.KeywordEnd);
                        }
                        else
                        {
                            prEntOpts.Keywords.Add(Keywords.KeywordStart);
                        }
                        prEntOpts.AppendKeywordsToMessage = true;
                        prEntOpts.AllowObjectOnLockedLayer = false;
                        prEntOpts.AllowNone = true;
                        PromptEntityResult prEntRes = acDocEd.GetEntity(prEntOpts);
                        // Each time the user types the offered keyword, StringResult is non-empty,
                        // so StartFrom, the prompt text, the offered keyword and connectorPosType
                        // all flip and the prompt repeats. Example: StartFrom Start offers End;
                        // typing End sets StartFrom End and connectorPosType Start, and the next
                        // prompt offers Start. The loop ends on a pick, Enter or cancel.
                        while (!string.IsNullOrEmpty(prEntRes.StringResult))
                        {
                            settingsColl.StartFrom = prEntRes.StringResult;
                            if (prEntRes.StringResult == Keywords.KeywordEnd)
                            {
                                prEntOpts.Message = Environment.NewLine +
                                    String.Format(PromptStrings.PromptPipeSwapStartEnd, Keywords.KeywordEnd.ToLower()) + " ";
                                prEntOpts.Keywords.Clear();
                                prEntOpts.Keywords.Add(Keywords.KeywordStart);
                                connectorPosType = ACDB.ConnectorPositionType.Start;
                            }
                            else
                            {
                                prEntOpts.Message = Environment.NewLine +
                                    String.Format(PromptStrings.PromptPipeSwapStartEnd, Keywords.KeywordStart.ToLower()) + " ";
                                prEntOpts.Keywords.Clear();
                                prEntOpts.Keywords.Add(Keywords.KeywordEnd);
                                connectorPosType = ACDB.ConnectorPositionType.End;
                            }
                            prEntRes = acDocEd.GetEntity(prEntOpts);
                        }

                        // Enter (allowed by AllowNone) or cancel leaves Status other than OK, so
                        // nothing is swapped but the transaction is still committed and settings
                        // saved.
                        if (prEntRes.Status == PromptStatus.OK)
                        {
                            // Returning here leaves the using block, which disposes the
                            // transaction without commit; no message is written and no settings
                            // are saved.
                            if (prEntRes.ObjectId == ObjectId.Null)
                            {
                                return;
                            }
                            // Each end of the pipe is measured at its connected structure's
                            // location when one exists, else at the pipe's own start or end point.
                            ACDB.Pipe acPipe = acTrans.GetObject(prEntRes.ObjectId, OpenMode.ForRead) as ACDB.Pipe;
                            Point3d startPt;
                            if (acPipe.StartStructureId != ObjectId.Null)
                            {
                                startPt = (acTrans.GetObject(acPipe.StartStructureId, OpenMode.ForRead) as ACDB.Structure).Location;
                            }
                            else
                            {
                                startPt = acPipe.StartPoint;
                            }
                            Point3d endPt;
                            if (acPipe.EndStructureId != ObjectId.Null)
                            {
                                endPt = (acTrans.GetObject(acPipe.EndStructureId, OpenMode.ForRead) as ACDB.Structure).Location;
                            }
                            else
                            {
                                endPt = acPipe.EndPoint;
                            }

                            // The end nearer to the picked point supplies the structure passed to
                            // SwapPartEnds. Example: a pick 2 units from the start location and 10
                            // from the end passes StartStructureId; equal distances pass
                            // EndStructureId.
                            if (prEntRes.PickedPoint.DistanceTo(startPt) < prEntRes.PickedPoint.DistanceTo(endPt))
                            {
                                updatedParts = SwapStartEndAcrossNetwork.SwapPartEnds(networkIDs, acPipe.ObjectId, acPipe.StartStructureId, connectorPosType);
                            }
                            else
                            {
                                updatedParts = SwapStartEndAcrossNetwork.SwapPartEnds(networkIDs, acPipe.ObjectId, acPipe.EndStructureId, connectorPosType);
                            }
                        }

                    }
                    else
                    {
                        // Keyword/selection path: the first pipe in the selection is the reference
                        // pipe; later slots are searched in order until a pipe is found, and a
                        // selection with no pipe ends the command.
                        ACDB.Pipe acPipe = acTrans.GetObject(networkIDs[0], OpenMode.ForRead) as ACDB.Pipe;
                        // Starts at index 1 because index 0 was already tried above; the loop
                        // stops at the first pipe found.
                        for (int k = 1; acPipe == null && k < networkIDs.Count; k++)
                        {
                            acPipe = acTrans.GetObject(networkIDs[k], OpenMode.ForRead) as ACDB.Pipe;
                        }
                        // A selection of structures only ends the command here with highlighting
                        // cleared and nothing saved.
                        if (acPipe == null)
                        {
                            GenACADFunctions.UnhighlightAllEntities(acTrans);
                            acTrans.Dispose();
                            return;
                        }
                        ACDB.Pipe lastPipe = null;
                        int i = networkIDs.Count;
                        // Walks back from the end of the selection until a pipe is found, so
                        // lastPipe is the last pipe in selection order; a pipe is known to exist
                        // in the selection at this point.
                        while (lastPipe == null)
                        {
                            // Decrements before reading, so the first index checked is Count - 1.
                            i--;
                            lastPipe = acTrans.GetObject(networkIDs[i], OpenMode.ForRead) as ACDB.Pipe;
                        }

                        // An end of the reference pipe with no structure uses the pipe end point
                        // in the distance test below.
                        ACDB.Structure fromStr = acPipe.StartStructureId != ObjectId.Null ? acTrans.GetObject(acPipe.StartStructureId, OpenMode.ForRead) as ACDB.Structure : null;
                        ACDB.Structure toStr = acPipe.EndStructureId != ObjectId.Null ? acTrans.GetObject(acPipe.EndStructureId, OpenMode.ForRead) as ACDB.Structure : null;
                        Point3d fromPt = fromStr != null ? fromStr.Location : acPipe.StartPoint;
                        Point3d toPt = toStr != null ? toStr.Location : acPipe.EndPoint;

                        // Compares each end of the reference pipe with the end point of the last
                        // pipe, and the end farther from it supplies the structure. Example: start
                        // location 50 units away and end location 5 units away passes
                        // StartStructureId; a tie passes EndStructureId. This path always passes
                        // ConnectorPositionType.End.
                        if (fromPt.DistanceTo(lastPipe.EndPoint) > toPt.DistanceTo(lastPipe.EndPoint))
                        {
                            updatedParts = SwapStartEndAcrossNetwork.SwapPartEnds(networkIDs, acPipe.ObjectId, acPipe.StartStructureId, ACDB.ConnectorPositionType.End);
                        }
                        else
                        {
                            updatedParts = SwapStartEndAcrossNetwork.SwapPartEnds(networkIDs, acPipe.ObjectId, acPipe.EndStructureId, ACDB.ConnectorPositionType.End);
                        }
                    }
                    // Highlighting set during selection is cleared before the changes are
                    // committed.
                    GenACADFunctions.UnhighlightAllEntities(acTrans);
                    acTrans.Commit();
                }

                // Only exactly one part uses the singular message; zero and larger counts use the
                // plural one.
                if (updatedParts == 1)
                {
                    acDocEd.WriteMessage(Environment.NewLine + String.Format(MessageStrings.MessagePipeStartEndReverseSingle, updatedParts.ToString() + " "));
                }
                else
                {
                    acDocEd.WriteMessage(Environment.NewLine + String.Format(MessageStrings.MessagePipeStartEndReverseMultiple, updatedParts.ToString() + " "));
                }

                // The keyword and filter from this run are stored in the command's own section,
                // and both sections replace their copies before the collection is written to disk.
                settingsColl.Keyword = settingsGeneral.Keyword;
                settingsColl.FilterKey = settingsGeneral.FilterKey;
                settingsCollection.ReplaceSettings(settingsGeneral);
                settingsCollection.ReplaceSettings(settingsColl);
                Setting.GenSettingsFunctions.SaveSettings(appDataObject.appData, settingsCollection);
            }
        }

        /// <summary>
        /// Refreshes crossing labels first and crossing tables second, each pass with its own
        /// progress bar and its own success and failure counts.
        /// </summary>
        [CommandMethod("MELMEVEX_UpdateCrossingLabelsTables")]
        public void UpdateCrossingLabelsTablesCommand()
        {
            //get local objects to the current user document
            Document acDoc = ACADCore.DocumentManager.MdiActiveDocument;
            Editor acDocEd = ACADCore.DocumentManager.MdiActiveDocument.Editor;
            if (appDataObject == null)
                appDataObject = new PipeNetworkToolsApp();
            // Counts Update results that returned true or false; they are reset before the table
            // pass.
            int updatedParts = 0,
                notUpdatedParts = 0;
            if (Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                // The progress bar is sized by the number of crossings.
                GenACADFunctions.InitializeProgressBar(UIStrings.ProgressBarUpdatingLabels, CysaVia.CysaVia.CrossingsCollection.Count);
                // One try block covers the whole label pass, so an exception stops the remaining
                // labels; the progress bar is still cleared and the counts reached so far are
                // reported.
                try
                {
                    foreach (ICollectible item in CysaVia.CysaVia.CrossingsCollection)
                    {
                        // Each collection item is cast directly, so an item that is not an
                        // IPipeCrossing throws and ends the pass through the catch below.
                        IPipeCrossing crossing = (IPipeCrossing)item;
                        // Labels are visited from the last index down to 0.
                        for (int i = crossing.CrossingLabels.Count - 1; i >= 0; i--)
                        {
                            // Update returns true when the label was updated; any other result
                            // counts as not updated.
                            if (crossing.CrossingLabels[i].Update())
                            {
                                updatedParts++;
                            }
                            else
                            {
                                notUpdatedParts++;
                            }
                            GenACADFunctions.StepProgressbar();
                        }
                    }
                }
                catch (Exception ex)
                {
                    acDocEd.WriteMessage(Environment.NewLine + ErrorMessages.ErrorUpdatingCrossingLabels + " " + ex.Message);
                }
                GenACADFunctions.ClearProgressBar();
                // Singular wording is used only for a count of exactly one; zero uses the plural
                // form.
                acDocEd.WriteMessage(Environment.NewLine + ((updatedParts == 1) ? String.Format(MessageStrings.MessageCrossingLabelsUpdatedSingle, updatedParts) : String.Format(MessageStrings.MessageCrossingLabelsUpdatedMultiple, updatedParts)));
                acDocEd.WriteMessage(Environment.NewLine + ((notUpdatedParts == 1) ? String.Format(MessageStrings.MessageCrossingLabelsNotUpdatedSingle, notUpdatedParts) : String.Format(MessageStrings.MessageCrossingLabelsNotUpdatedMultiple, notUpdatedParts)));

                // Run crossing tables
                GenACADFunctions.InitializeProgressBar(UIStrings.ProgressBarUpdatingTables, CysaVia.CysaVia.CrossingTableCollection.Count);
                // Counters are reset so the table report does not include label results.
                updatedParts = 0;
                notUpdatedParts = 0;
                // As with labels, an exception ends the table pass early, and the partial counts
                // are still reported.
                try
                {
                    foreach (ICollectible item in CysaVia.CysaVia.CrossingTableCollection)
                    {
                        IPipeCrossingTable crossingTable = (IPipeCrossingTable)item;
                        // The bar steps before each UpdateTable call, once per table.
                        GenACADFunctions.StepProgressbar();
                        if (crossingTable.UpdateTable())
                        {
                            updatedParts++;
                        }
                        else
                        {
                            notUpdatedParts++;
                        }
                    }
                }
                catch (Exception ex)
                {
                    acDocEd.WriteMessage(Environment.NewLine + ErrorMessages.ErrorUpdatingCrossingTables + " " + ex.Message);
                }
                GenACADFunctions.ClearProgressBar();
                acDocEd.WriteMessage(Environment.NewLine + ((updatedParts == 1) ? String.Format(MessageStrings.MessageCrossingTablesUpdatedSingle, updatedParts) : String.Format(MessageStrings.MessageCrossingTablesUpdatedMultiple, updatedParts)));
                acDocEd.WriteMessage(Environment.NewLine + ((notUpdatedParts == 1) ? String.Format(MessageStrings.MessageCrossingTablesNotUpdatedSingle, notUpdatedParts) : String.Format(MessageStrings.MessageCrossingTablesNotUpdatedMultiple, notUpdatedParts)));
            }
            else
            {
                // Unlike the other two commands, this one tells the user when the license check
                // fails.
                acDocEd.WriteMessage(Environment.NewLine + StringResources.NoLicense);
            }
        }

        /// <summary>
        /// Updates services on every pipe of every pipe network in the drawing and then refreshes
        /// the services table.
        /// </summary>
        [CommandMethod("MELMEVEX_UpdateServiceConnectionElev")]
        public static void UpdateServiceConnectionElevCommand()
        {
            //get local objects to the current user document
            if (appDataObject == null)
                appDataObject = new PipeNetworkToolsApp();

            if (Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                Document acDoc = ACADCore.DocumentManager.MdiActiveDocument;
                Editor acDocEd = ACADCore.DocumentManager.MdiActiveDocument.Editor;
                Database acCurDb = ACADCore.DocumentManager.MdiActiveDocument.Database;

                // The Civil document supplies the pipe network IDs read inside the transaction
                // below.
                ACET.CivilDocument civDoc = ACET.CivilApplication.ActiveDocument;

                // A settings read failure shows an error and ends the command before the document
                // is locked.
                Setting.SettingsCollection settingsCollection = appDataObject.ReadSettings();
                if (settingsCollection == null)
                {
                    UiUtility.ShowMessageBoxError(appDataObject.appData.AppName, MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings,
                            string.Format(MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName));
                    return;
                }
                // The document lock is held across the XData upgrades and the whole transaction.
                using (acDoc.LockDocument())
                {
                    // The XData upgrade and the slope catalog check run before the transaction
                    // starts and before pipes are collected.
                    GenPipeNetworkFunctions.UpgradeXDATAMainApp(appDataObject.appData);
                    GenPipeNetworkFunctions.UpgradeToServiceXData(appDataObject.appData);
                    GenPipeNetworkFunctions.CheckAndWarnOnSlopeCatalog(settingsCollection);

                    //Start the transaction
                    using (Transaction acTrans = acDoc.TransactionManager.StartTransaction())
                    {
                        // When CheckForPipeNetworks returns false, the transaction is committed
                        // with no changes.
                        if (GenPipeNetworkFunctions.CheckForPipeNetworks())
                        {
                            ObjectIdCollection networkIDs = civDoc.GetPipeNetworkIds();
                            ObjectIdCollection pipeIDs = new ObjectIdCollection();
                            foreach (ObjectId id in networkIDs)
                            {
                                // ObjectId.GetObject opens the network through the top transaction
                                // of the database, which is the one started above.
                                ACDB.Network network = id.GetObject(OpenMode.ForRead) as ACDB.Network;
                                foreach (ObjectId pipeId in network.GetPipeIds())
                                {
                                    // Pipe IDs from all networks are gathered into one collection
                                    // so UpdateServices runs once across the drawing.
                                    pipeIDs.Add(pipeId);
                                }
                            }
                            GenPipeNetworkFunctions.UpdateServices(pipeIDs, settingsCollection, appDataObject.appData);
                            // The services table refresh runs only after all services are updated,
                            // inside the same transaction and document lock.
                            UpdateServicesTableCommand(true);
                        }
                        acTrans.Commit();
                    }
                }
            }
        }

        #endregion

        #region ExtensionApplication Overrides
        ///<summary>
        /// Create user interface elements and add drawing
        /// and editing event handlers at application startup
        ///</summary>
        public void Initialize()
        {
            // Globals are filled before settings are loaded because LoadSettings and the commands
            // use appDataObject.
            Globals.FlexAppProgram = new FlexLicense.FlexAppProgram();
            appDataObject = new PipeNetworkToolsApp();
            appDataObject.appLogger.Log(LogType.Info, "Initialize", "AppDataObject Created");
            appCommon = new AppCommon(appDataObject.appData);
            appDataObject.appLogger.Log(LogType.Info, "Initialize", "AppCommonObject Created");
            Globals.AppData = appDataObject.appData;
            Globals.Drawing = new Drawing();
            Globals.Application = new PipeNetworkToolsCore.Objects.Application(appCommon, appDataObject.appData);
            Globals.Application.SettingsFileName = appDataObject.settingsFileName;
            Globals.Logger = new FenviLia.Logger();

            // When the main settings file is missing, ribbon visibility comes from the startup
            // settings file instead.
            if (!File.Exists(System.IO.Path.Combine(appDataObject.appData.AppPath, appDataObject.settingsFileName)))
            {
                appDataObject.appLogger.Log(LogType.Info, "Initialize", "Settings.xml doesn't exist, looking for StartupSettings.xml");
                Setting.SettingsCollection settingsCollection = new Setting.SettingsCollection();
                // LoadSettings reads from collection.FileName, so pointing it at the startup file
                // makes that file the source.
                settingsCollection.FileName = System.IO.Path.Combine(appDataObject.appData.AppPath, appDataObject.settingsStartupFileName);
                if (File.Exists(System.IO.Path.Combine(appDataObject.appData.AppPath, appDataObject.settingsStartupFileName)))
                {
                    appDataObject.appLogger.Log(LogType.Info, "Initialize", "StartupSettings.xml exists, setting it as the source for ribbon display control");

                    LoadSettings(ref settingsCollection);

                    settingsRibbon = settingsCollection.GetSettingsByType(typeof(Setting.SettingsPNTStartup)) as Setting.SettingsPNTStartup;
                }
                else
                {
                    appDataObject.appLogger.Log(LogType.Info, "Initialize", "StartupSettings.xml does not exist, creating it");

                    // The startup file is missing here; LoadSettings reads whatever ReadSettings
                    // returns for that path, the startup section is kept, and a new collection
                    // holding only that section is written out as the startup file.
                    LoadSettings(ref settingsCollection);

                    settingsRibbon = settingsCollection.GetSettingsByType(typeof(Setting.SettingsPNTStartup)) as Setting.SettingsPNTStartup;

                    settingsCollection = new Setting.SettingsCollection();
                    settingsCollection.FileName = System.IO.Path.Combine(appDataObject.appData.AppPath, appDataObject.settingsStartupFileName);

                    settingsCollection.ReplaceSettings(settingsRibbon);

                    settingsCollection.WriteSettingsFile();
                }
            }
            else
            {
                // Refers to the settingsCollection field rather than a local; it is created with
                // or retargeted to the main settings file before loading.
                if (settingsCollection == null)
                    settingsCollection = new Setting.SettingsCollection(System.IO.Path.Combine(appDataObject.appData.AppPath, appDataObject.settingsFileName));
                else
                    settingsCollection.FileName = System.IO.Path.Combine(appDataObject.appData.AppPath, appDataObject.settingsFileName);
                // LoadSettings also sets settingsRibbon from the startup section of the main
                // settings file.
                LoadSettings(ref settingsCollection);
            }

            // The ribbon content handler is always registered; the version update handler is added
            // only when the startup section asks to show the ribbon.
            RibbonEventManager.InitializeRibbon += new RibbonStateEventHandler(LoadMyRibbonContent);
            // A null settingsRibbon registers no update handler and logs nothing.
            if (settingsRibbon != null)
            {
                if (settingsRibbon.ShowRibbon)
                {
                    appDataObject.appLogger.Log(LogType.Info, "Initialize", "Ribbon set to show; initializing ribbon");

                    RibbonEventManager.InitializeRibbon += new RibbonStateEventHandler(LoadRibbonUpdates);
                }
                else
                {
                    appDataObject.appLogger.Log(LogType.Info, "Initialize", "Ribbon set to not show; ribbon will not be displayed");
                }
            }

            // Document, crossing label and service connection event handlers are attached after
            // settings and ribbon handlers are set.
            AddDocumentEvents();
            AddCrossingLabelEvents();
            AddServiceConnectionEvents();

        }

        /// <summary>
        /// Copies the startup section of the current settings into a collection that holds only
        /// that section and writes it to the startup file, which Initialize reads next time if the
        /// main settings file is missing.
        /// </summary>
        public void Terminate()
        {
            settingsCollection = appDataObject.ReadSettings();
            Setting.SettingsPNTStartup curSettingsGen = settingsCollection.GetSettingsByType(typeof(Setting.SettingsPNTStartup)) as Setting.SettingsPNTStartup;

            settingsCollection = new Setting.SettingsCollection();
            settingsCollection.FileName = System.IO.Path.Combine(appDataObject.appData.AppPath, appDataObject.settingsStartupFileName);
            settingsCollection.ReplaceSettings(curSettingsGen);

            settingsCollection.WriteSettingsFile();
        }

        /// <summary>
        /// Reads settings into the referenced collection, using the default path when it is null
        /// and its FileName otherwise. On failure it logs, shows an error and returns false with
        /// the collection set to null; on success it sets settingsRibbon as a side effect.
        /// </summary>
        public static bool LoadSettings(ref Setting.SettingsCollection collection)
        {
            appDataObject.appLogger.Log(LogType.Info, "LoadSettings", "Reading Settings");
            if (collection == null)
                collection = appDataObject.ReadSettings(true, "");
            else
                collection = appDataObject.ReadSettings(true, collection.FileName);

            if (collection == null)
            {
                appDataObject.appLogger.Log(LogType.Info, "LoadSettings", MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings + Environment.NewLine +
                                                                                             string.Format(MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName));
                UiUtility.ShowMessageBoxError(appDataObject.appData.AppName, MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings,
                                                                             string.Format(MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName));
                return false;
            }

            settingsRibbon = collection.GetSettingsByType(typeof(Setting.SettingsPNTStartup)) as Setting.SettingsPNTStartup;
            appDataObject.appLogger.Log(LogType.Info, "LoadSettings", "Settings successfully read");
            return true;
        }
        #endregion

        /// <summary>
        /// Runs each time the ribbon control is initialized. bAdd becomes true when a tab with this
        /// tool's ID is already present, and content is created and the tab added only while it
        /// stays false, so repeated initializations add no duplicate tab.
        /// </summary>
        void LoadMyRibbonContent(object sender, RibbonStateEventArgs e)
        {
            // Since this will be called each time the UI RibbonControl
            // gets initialized, let's check to only add our content if it's
            // not already there.
            String sRibbonTabId = GetRibbonTabId();
            bool bAdd = false;
            foreach (RibbonTab tab in e.RibbonControl.Tabs)
            {
                if (tab.Id == sRibbonTabId)
                    bAdd = true;
            }
            if (bAdd == false)
            {
                CreateRibbonContent();
                e.RibbonControl.Tabs.Add(melmevexRibbonTab);
            }

        }

        /// <summary>
        /// Registered only when the startup settings show the ribbon; it shows version updates and
        /// turns their toggle on each time the ribbon initializes.
        /// </summary>
        void LoadRibbonUpdates(object sender, RibbonStateEventArgs e)
        {
            RibbonShowVersionUpdates();
            RibbonToggleVersionUpdates(true);
        }
    }

}
