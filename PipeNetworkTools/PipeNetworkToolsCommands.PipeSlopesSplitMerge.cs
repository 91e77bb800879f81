/*
 * Four AutoCAD commands run pipe-network slope tools and move parts between networks. Each command
 * sets up the shared appDataObject and requires a licence, then reads the settings collection and
 * shows an error and stops if that fails. It then fetches or creates its own settings object, does
 * its work, and writes the settings back. The slope commands hand off to SlopeAcrossPipes, picking
 * align and slope modes from the globals or from the command's own settings. The split/merge
 * command gets a destination network by pick, by creating one or through a dialog, and stores it
 * in PipeNetworkToolsGlobals.selNetworkId. It then moves each selected part inside one transaction
 * and runs the Civil 3D reconnect command afterwards.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Civil.DatabaseServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;


using PipeNetworkTools.Objects;
using PipeNetworkTools.UI;
using Settings;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.Localization;
using MELMEVEX_AppCoreResources.UI;
using RaldaTia.Localization;
using static RaldaTia.Modules.Globals;
using PipeNetworkToolsCore;



namespace PipeNetworkTools
{
    public partial class PipeNetworkToolsCommands : IExtensionApplication
    {
        #region PipeSlopeSingleCommand
        /// <summary>
        /// Single-run slope command: the user picks Slope or Elevations and one SlopeAcrossPipes
        /// routine does the work. Choosing Settings opens the settings dialog and then asks again.
        /// </summary>
        [CommandMethod("MELMEVEX_PnptPipeSlopeSingleExt")]
        public static void PipeSlopeSingleCommand()
        {
            // appDataObject is static and shared by all commands in the class. This command only
            // creates it when it is absent, so an instance left by an earlier command, with its
            // appData, is reused.
            if (appDataObject == null)
            {
                appDataObject = new PipeNetworkToolsApp();
            }

            // GetLicense receives appData by reference. Everything, including the final settings
            // save, runs only when it returns true; on false the command ends with no message of
            // its own.
            if (FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                SettingsCollection settingsCollection = appDataObject.ReadSettings(false, "");

                if (settingsCollection == null)
                {
                    // The resolution text names appDataObject.settingsFileName. Returning here
                    // means nothing is saved for this run.
                    UiUtility.ShowMessageBoxError(
                        appDataObject.appData.AppName,
                        Translation.Error_ReadingSettings,
                        string.Format(Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName),
                        null);
                    return;
                }

                // get the command settings from collection
                SettingsPipeSlopeSingleMultiple settingsCommand = (SettingsPipeSlopeSingleMultiple)settingsCollection.GetSettingsByType(typeof(SettingsPipeSlopeSingleMultiple));
                // The globals supply AlignPipesMode and SlopeMode whenever the command's
                // UseGlobals flags are set.
                SettingsGlobals settingsGlobals = (SettingsGlobals)settingsCollection.GetSettingsByType(typeof(SettingsGlobals));

                // Fresh defaults are put into the collection at once, so the save at the end
                // writes them even if the user cancels.
                if (settingsCommand == null)
                {
                    // no settings for this command, add new
                    settingsCommand = new SettingsPipeSlopeSingleMultiple();
                    settingsCollection.ReplaceSettings(settingsCommand);
                }




                Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

                // With no pipe networks the command only prints a message, but it still falls
                // through to the settings save below.
                if (GenPipeNetworkFunctions.CheckForPipeNetworks() == true)
                {

                    // The slope catalog is checked once, before the keyword loop, not on each
                    // pass.
                    GenPipeNetworkFunctions.CheckAndWarnOnSlopeCatalog(settingsCollection);

                    // The loop goes round again only after the Settings keyword. Slope and
                    // Elevations each run once and then leave.
                    while (true) // create a loop
                    {
                        PromptKeywordOptions pKeyOpts = new PromptKeywordOptions("");
                        pKeyOpts.Message = PromptStrings.PromptSelectMode + ": ";

                        pKeyOpts.AllowNone = false;
                        pKeyOpts.Keywords.Add(Keywords.KeywordSlope);
                        pKeyOpts.Keywords.Add(Keywords.KeywordElevations);
                        pKeyOpts.Keywords.Add(Keywords.KeywordSettings);

                        // The remembered Single_kWord is the default only if it is still one of
                        // the three keywords. Otherwise, for example when it is empty on first
                        // use, the default is the first keyword added, Slope.
                        if (GenSelectionPrompts.CheckKeyWordListForValue(pKeyOpts.Keywords, settingsCommand.Single_kWord))
                        {
                            pKeyOpts.Keywords.Default = settingsCommand.Single_kWord;
                        }
                        else
                        {
                            pKeyOpts.Keywords.Default = pKeyOpts.Keywords[0].DisplayName;
                        }



                        // AllowNone is false, so Enter takes the default keyword.
                        PromptResult pKeyRes = ed.GetKeywords(pKeyOpts);

                        if (pKeyRes.StringResult == Keywords.KeywordSlope)
                        {
                            // Storing the choice makes it the default next time; it is persisted
                            // by the save at the end.
                            settingsCommand.Single_kWord = pKeyRes.StringResult;



                            // If AlignModeUseGlobals is true the global AlignPipesMode is used,
                            // otherwise the command's ElevationMode; the slope mode is chosen the
                            // same way. The catalog path comes from appDataObject.
                            SlopeAcrossPipes.PipeSlopeWithProfileBySlope(settingsCommand.AlignModeUseGlobals ? settingsGlobals.AlignPipesMode : settingsCommand.ElevationMode
                                , settingsCommand.SlopeModeUseGlobals ? settingsGlobals.SlopeMode : settingsCommand.SlopeMode
                                , appDataObject.appData
                                , settingsCollection
                                , appDataObject.SlopeCatalogPath);
                        }


                        if (pKeyRes.StringResult == Keywords.KeywordElevations)
                        {
                            settingsCommand.Single_kWord = pKeyRes.StringResult;

                            // Same mode resolution as the slope branch, but the pipes are set from
                            // elevations instead.
                            SlopeAcrossPipes.PipeSlopeWithProfileByElevation(settingsCommand.AlignModeUseGlobals ? settingsGlobals.AlignPipesMode : settingsCommand.ElevationMode
                                , settingsCommand.SlopeModeUseGlobals ? settingsGlobals.SlopeMode : settingsCommand.SlopeMode
                                , appDataObject.appData
                                , settingsCollection
                                , appDataObject.SlopeCatalogPath);
                        }


                        // Any result other than Settings ends the loop: after Slope or Elevations
                        // has run, or a result matching no keyword.
                        if (pKeyRes.StringResult != Keywords.KeywordSettings)
                        {
                            break;
                        }


                        // settings
                        DialogHelper.ShowSettings(settingsCollection, null, null);
                    }
                    
                }
                else
                {
                    // The newline keeps the message off the end of the command line.
                    ed.WriteMessage(Environment.NewLine + StringResources.NoPipeNetworksInDrawing);
                }


                // update the settings
                settingsCollection.ReplaceSettings(settingsCommand);
                // ReplaceSettings stores the updated command settings, including the remembered
                // keyword, and SaveSettings writes the whole collection through appData.
                GenSettingsFunctions.SaveSettings(appDataObject.appData, settingsCollection);
            }
        }

        #endregion        





        #region PipeSlopeMultipleCommand
        /// <summary>
        /// Slope command for several pipes. The keyword loop only records the mode and handles
        /// Settings; after the loop SlopeAcrossPipes.MultiplePrompt does the work.
        /// </summary>
        [CommandMethod("MELMEVEX_PnptPipeSlopeMultipleExt")]
        public static void PipeSlopeMultipleCommand()
        {
            // This command always builds a new PipeNetworkToolsApp, replacing any shared instance,
            // where the single command reuses one.
            appDataObject = new PipeNetworkToolsApp();

            if (FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                SettingsCollection settingsCollection = appDataObject.ReadSettings(false, "");

                if (settingsCollection == null)
                {
                    UiUtility.ShowMessageBoxError(
                        appDataObject.appData.AppName,
                        Translation.Error_ReadingSettings,
                        string.Format(Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName),
                        null);
                    return;
                }

                // get the command settings from collection
                SettingsPipeSlopeSingleMultiple settingsCommand = (SettingsPipeSlopeSingleMultiple)settingsCollection.GetSettingsByType(typeof(SettingsPipeSlopeSingleMultiple));
                SettingsGlobals settingsGlobals = (SettingsGlobals)settingsCollection.GetSettingsByType(typeof(SettingsGlobals));

                if (settingsCommand == null)
                {
                    // no settings for this command, add new
                    settingsCommand = new SettingsPipeSlopeSingleMultiple();
                    settingsCollection.ReplaceSettings(settingsCommand);
                }


                Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

                if (GenPipeNetworkFunctions.CheckForPipeNetworks() == true)
                {

                    GenPipeNetworkFunctions.CheckAndWarnOnSlopeCatalog(settingsCollection);

                    // The two fields hold the command's own modes while global values are written
                    // into settingsCommand, so they can be put back before the dialog and before
                    // saving.
                    Settings.Enums.AlignMode holdAlignMode;
                    Settings.Enums.SlopeMode holdSlopeMode;

                    while (true) // create a loop
                    {
                        PromptKeywordOptions pKeyOpts = new PromptKeywordOptions("");
                        pKeyOpts.Message = PromptStrings.PromptSelectMode + ": ";

                        pKeyOpts.AllowNone = false;
                        pKeyOpts.Keywords.Add(Keywords.KeywordSlope);
                        pKeyOpts.Keywords.Add(Keywords.KeywordElevations);
                        pKeyOpts.Keywords.Add(Keywords.KeywordSettings);

                        // Same default rule as the single command, but using the separate
                        // Multi_kWord memory.
                        if (GenSelectionPrompts.CheckKeyWordListForValue(pKeyOpts.Keywords, settingsCommand.Multi_kWord))
                        {
                            pKeyOpts.Keywords.Default = settingsCommand.Multi_kWord;
                        }
                        else
                        {
                            pKeyOpts.Keywords.Default = pKeyOpts.Keywords[0].DisplayName;
                        }


                        PromptResult pKeyRes = ed.GetKeywords(pKeyOpts);

                        // Save the Settings to place back at the end
                        holdAlignMode = settingsCommand.ElevationMode;
                        // Captured on every pass, just before the global overrides are applied.
                        holdSlopeMode = settingsCommand.SlopeMode;

                        // Check AlignMod and SlopeMode to use Globals instead

                        if (settingsCommand.AlignModeUseGlobals)
                        {
                            // MultiplePrompt is given no mode arguments. The global modes are
                            // written into settingsCommand itself, not passed as in the single
                            // command.
                            settingsCommand.ElevationMode = settingsGlobals.AlignPipesMode;
                        }


                        if (settingsCommand.SlopeModeUseGlobals)
                        {
                            settingsCommand.SlopeMode = settingsGlobals.SlopeMode;
                        }



                        // Slope and Elevations lead to the same MultiplePrompt call. Here the
                        // keyword is only remembered as the next default.
                        if (pKeyRes.StringResult == Keywords.KeywordSlope)
                        {
                            settingsCommand.Multi_kWord = pKeyRes.StringResult;
                        }


                        if (pKeyRes.StringResult == Keywords.KeywordElevations)
                        {
                            settingsCommand.Multi_kWord = pKeyRes.StringResult;
                        }


                        // For anything but Settings the loop ends with the global overrides still
                        // applied, and MultiplePrompt then runs whatever the keyword result was.
                        if (pKeyRes.StringResult != Keywords.KeywordSettings)
                        {
                            break;
                        }

                        // The command's own modes are restored before the dialog opens, so it
                        // shows and saves them rather than the global ones; the next pass applies
                        // the overrides again.
                        settingsCommand.ElevationMode = holdAlignMode;
                        settingsCommand.SlopeMode = holdSlopeMode;





                        // settings
                        DialogHelper.ShowSettings(settingsCollection, null, null);




                    }

                    // Pipe to Pipe Slopes
                    SlopeAcrossPipes.MultiplePrompt(settingsCollection
                        , appDataObject.appData
                        , appDataObject.SlopeCatalogPath);


                    // Place back the settings
                    settingsCommand.ElevationMode = holdAlignMode;
                    // Restored before the save below, so the stored command settings keep their
                    // own modes and not the global values.
                    settingsCommand.SlopeMode = holdSlopeMode;

                }
                else
                {
                    ed.WriteMessage(Environment.NewLine + StringResources.NoPipeNetworksInDrawing);
                }


                // update the settings
                settingsCollection.ReplaceSettings(settingsCommand);
                GenSettingsFunctions.SaveSettings(appDataObject.appData, settingsCollection);
            }
        }

        #endregion        







        #region PipeSlopeThroughSystemCommand
        /// <summary>
        /// Branching slope command: a fixed mode and both settings objects go to
        /// SlopeAcrossPipes.SelectApplyFromLowPoint.
        /// </summary>
        [CommandMethod("MELMEVEX_PnptBranchingPipeSlopes")]
        public static void PipeSlopeThroughSystemCommand()
        {
            // Like the multiple command, this always builds a new PipeNetworkToolsApp.
            appDataObject = new PipeNetworkToolsApp();

            if (FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                SettingsCollection settingsCollection = appDataObject.ReadSettings(false, "");

                if (settingsCollection == null)
                {
                    UiUtility.ShowMessageBoxError(
                        appDataObject.appData.AppName,
                        Translation.Error_ReadingSettings,
                        string.Format(Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName),
                        null);
                    return;
                }

                // get the command settings from collection
                SettingsPipeSlopeSingleMultiple settingsCommand = (SettingsPipeSlopeSingleMultiple)settingsCollection.GetSettingsByType(typeof(SettingsPipeSlopeSingleMultiple));
                SettingsGlobals settingsGlobals = (SettingsGlobals)settingsCollection.GetSettingsByType(typeof(SettingsGlobals));

                if (settingsCommand == null)
                {
                    // no settings for this command, add new
                    settingsCommand = new SettingsPipeSlopeSingleMultiple();
                    settingsCollection.ReplaceSettings(settingsCommand);
                }


                Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

                if (GenPipeNetworkFunctions.CheckForPipeNetworks() == true)
                {

                    GenPipeNetworkFunctions.CheckAndWarnOnSlopeCatalog(settingsCollection);

                    // The low-part mode is fixed at OneSystem and is never asked of the user. Both
                    // the globals and the command settings are handed to SelectApplyFromLowPoint.
                    PipeNetworkToolsCore.Enums.LowPartSystemMode lowSysMode = PipeNetworkToolsCore.Enums.LowPartSystemMode.OneSystem;

                    // Pipe to Pipe Slopes from low point
                    SlopeAcrossPipes.SelectApplyFromLowPoint(appDataObject.appData, settingsCollection, settingsGlobals, settingsCommand, lowSysMode);
                }
                else
                {
                    ed.WriteMessage(Environment.NewLine + StringResources.NoPipeNetworksInDrawing);
                }


                // update the settings
                settingsCollection.ReplaceSettings(settingsCommand);
                // Saved even when the drawing has no networks, since this sits outside the network
                // check.
                GenSettingsFunctions.SaveSettings(appDataObject.appData, settingsCollection);
            }
        }

        #endregion        


        #region Split/Merge Parts
        /// <summary>
        /// Moves selected pipes and structures into one destination network and erases any source
        /// network left with no parts. It then runs the Civil 3D reconnect command.
        /// </summary>
        [CommandMethod("MELMEVEX_SplitMergeParts")]
        public static void SplitMergePartsCommand()
        {
            // Reuses an existing shared appDataObject, as the single slope command does.
            if (appDataObject == null)
            {
                appDataObject = new PipeNetworkToolsApp();
            }

            if (FlexAppProgram.GetLicense(ref appDataObject.appData))
            {

                // The document supplies the transaction manager used for the whole selection and
                // move below.
                Document dwg = Application.DocumentManager.MdiActiveDocument;
                Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
                Database db = Application.DocumentManager.MdiActiveDocument.Database;

                // Create the Settings collection containing all possible settings files.
                SettingsCollection settingsCollection = appDataObject.ReadSettings(false, "");

                if (settingsCollection == null)
                {
                    UiUtility.ShowMessageBoxError(
                        appDataObject.appData.AppName,
                        Translation.Error_ReadingSettings,
                        string.Format(Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName),
                        null);
                    return;
                }

                // SettingsGeneral also carries Keyword and FilterKey; the command's stored values
                // are copied into it before selection.
                SettingsGeneral settingsGeneral = (SettingsGeneral)settingsCollection.GetSettingsByType(typeof(SettingsGeneral));
                SettingsSplitMergeParts settingsCommand = (SettingsSplitMergeParts)settingsCollection.GetSettingsByType(typeof(SettingsSplitMergeParts));
                SettingsGlobals settingsGlobals = (SettingsGlobals)settingsCollection.GetSettingsByType(typeof(SettingsGlobals));


                if (settingsCommand == null)
                {
                    // no settings for this command, add new
                    settingsCommand = new SettingsSplitMergeParts();
                    settingsCollection.ReplaceSettings(settingsCommand);
                }

                // put the profile values into the generics
                settingsGeneral.Keyword = settingsCommand.Keyword;
                settingsGeneral.FilterKey = settingsCommand.FilterKey;



                // The shared destination id is reset so a value left by an earlier run cannot
                // become this run's destination. The Null check after the destination prompt
                // relies on this.
                PipeNetworkToolsGlobals.selNetworkId = ObjectId.Null;




                // Blank values are filled from the globals. With PromptForSelectionFiltering
                // false, FilterKey becomes the No keyword whatever SelectionFiltering holds. With
                // PromptForSelectionMode false, Keyword becomes the Network keyword.
                if (settingsCommand.Keyword == "" || settingsCommand.FilterKey == "")
                {
                    // at least one seems to be blank

                    if (settingsCommand.Keyword == "")
                    {
                        if (settingsGlobals.PromptForSelectionMode)
                        {
                            settingsCommand.Keyword = settingsGlobals.PromptSelectionMode.ToString();
                        }
                        else
                        {
                            settingsCommand.Keyword = Keywords.KeywordNetwork;
                        }
                    }


                    if (settingsCommand.FilterKey == "")
                    {
                        if (settingsGlobals.PromptForSelectionFiltering)
                        {
                            if (settingsGlobals.SelectionFiltering == Settings.Enums.YesNo.Yes)
                            {
                                settingsCommand.FilterKey = Keywords.KeywordYes;
                            }
                            else
                            {
                                settingsCommand.FilterKey = Keywords.KeywordNo;
                            }
                        }
                        else
                        {
                            settingsCommand.FilterKey = Keywords.KeywordNo;
                        }
                    }
                }



                // Selection, the destination lookup and every move share this transaction. Only
                // the full success path commits; the early returns leave it to be disposed
                // uncommitted.
                using (Transaction tr = dwg.TransactionManager.StartTransaction())
                {
                    //get selection
                    SelectionHelperData sd = new SelectionHelperData()
                    {
                        myDwg = dwg,
                        myEd = ed,
                        kwordname = settingsCommand.Keyword,
                        fwordname = settingsCommand.FilterKey,
                        pipeOnly = false,
                        structureOnly = false,
                        pipeOrStructure = true,   // Either structure or pipe will do
                        inclSettings = true,
                        settingsTab = 13,
                        inclNetworkKeyword = false, // include the "Network" keyword
                        singleNetworkSelection = false,
                        inclMultiple = true,
                        inclAlignments = true,
                        SettingsType = typeof(SettingsSplitMergeParts),
                        settingsCollection = settingsCollection,
                        inclFilter = settingsGlobals.PromptForSelectionFiltering,
                    };



                    // The helper takes sd by reference and may change kwordname and fwordname to
                    // what the user chose during selection.
                    ObjectIdCollection SSObjs = SelectionHelper.PrimarySelectionHelper(ref sd);

                    // Copying back keeps the user's latest keyword and filter choices for the
                    // save.
                    settingsCommand.Keyword = sd.kwordname;
                    settingsCommand.FilterKey = sd.fwordname;





                    // Check if cancelled
                    if (SSObjs == null)
                    {
                        // A null collection marks a cancelled selection, and the transaction is
                        // aborted before returning.
                        ed.WriteMessage(Environment.NewLine + StringResources.CommandCancelled);
                        tr.Abort();
                        return;
                    }







                    // find network to merge into
                    Network destNetwork = null;


                    // New is the only extra keyword offered. kWordRes receives by reference the
                    // keyword typed when no entity was picked.
                    List<string> myKeywords = new List<string>();
                    myKeywords.Add(Keywords.KeywordNew);
                    string kWordRes = null;


                    // the Keyword Part option
                    ObjectId mergeObj = GenSelectionPrompts.PromptKeywordPipeStructure(
                        dwg,
                        (Environment.NewLine + PromptStrings.PromptSelectInDestinationNetwork + " <" + PromptStrings.PromptEnterForDialog + ">: "),
                        myKeywords,
                        ref kWordRes);


                    // A non-null id means an entity was picked, and its network becomes the
                    // destination.
                    if (mergeObj != ObjectId.Null)
                    {
                        Entity destEntity = mergeObj.GetObject(OpenMode.ForRead) as Entity;
                        // The type test is an exact GetType match. A profile view part is first
                        // mapped to its plan-view part, and that part's network is used.
                        if (destEntity.GetType() == typeof(Autodesk.Civil.DatabaseServices.ProfileViewPart))
                        {
                            bool wasStructure = false;
                            ObjectId partId = GenPipeNetworkFunctions.GetPlanViewPartFromProfilePart(destEntity, ref wasStructure);

                            Entity partEnt = partId.GetObject(OpenMode.ForRead) as Entity;

                            // If the mapped part is neither a Pipe nor a Structure, selNetworkId
                            // stays Null and the check below cancels the command.
                            if (partEnt.GetType() == typeof(Autodesk.Civil.DatabaseServices.Pipe))
                            {
                                PipeNetworkToolsGlobals.selNetworkId = (partEnt as Pipe).NetworkId;
                            }

                            if (partEnt.GetType() == typeof(Autodesk.Civil.DatabaseServices.Structure))
                            {
                                PipeNetworkToolsGlobals.selNetworkId = (partEnt as Structure).NetworkId;
                            }
                        }


                        // A pipe or structure picked directly in plan gives its own network.
                        if (destEntity.GetType() == typeof(Autodesk.Civil.DatabaseServices.Pipe))
                        {
                            PipeNetworkToolsGlobals.selNetworkId = (destEntity as Pipe).NetworkId;
                        }

                        if (destEntity.GetType() == typeof(Autodesk.Civil.DatabaseServices.Structure))
                        {
                            PipeNetworkToolsGlobals.selNetworkId = (destEntity as Structure).NetworkId;
                        }
                    }
                    else
                    {
                        // the keyword new was chosen .. make it
                        if (kWordRes == Keywords.KeywordNew)
                        {
                            // Create a network
                            PipeNetworkToolsGlobals.selNetworkId = GenPipeNetworkFunctions.CreateNetwork(settingsCommand.NetNameFormat, settingsCommand.CounterCode);
                        }
                        else
                        {
                            // With no entity picked and no New keyword, for example after Enter,
                            // the network list dialog opens. Closing it without a choice
                            // unhighlights the selection and ends the command.
                            if (!PickDestinationNetworkInDialog())
                            {
                                ed.WriteMessage(Environment.NewLine + StringResources.CommandCancelled);
                                GenACADFunctions.UnhighlightAllEntities(tr);
                                return;
                            }

                        }
                    }



                    // check that the network was included
                    if (PipeNetworkToolsGlobals.selNetworkId == ObjectId.Null)
                    {
                        // Reached when no destination was found, such as a picked entity of
                        // another type. The transaction is left uncommitted.
                        ed.WriteMessage(Environment.NewLine + StringResources.CommandCancelled + " ");
                        return;
                    }

                    // we now have the destination Network
                    destNetwork = PipeNetworkToolsGlobals.selNetworkId.GetObject(OpenMode.ForRead) as Network;




                    // Iterate through those networks to be merged
                    int mergeCount = 0;

                    // Each selected id is moved on its own, using a new one-item collection and
                    // the network that part belongs to.
                    foreach (ObjectId foundId in SSObjs)
                    {
                        Entity ent = foundId.GetObject(OpenMode.ForRead) as Entity;

                        // define the dummy network
                        ObjectId srcNetworkId = ObjectId.Null;
                        ObjectIdCollection objidsToMerge = new ObjectIdCollection();


                        if (ent.GetType() == typeof(Autodesk.Civil.DatabaseServices.Pipe))
                        {
                            srcNetworkId = (ent as Pipe).NetworkId;
                            // Can't seem to take a full collection
                            objidsToMerge.Add(foundId);
                        }
                        if (ent.GetType() == typeof(Autodesk.Civil.DatabaseServices.Structure))
                        {
                            srcNetworkId = (ent as Structure).NetworkId;
                            // Can't seem to take a full collection
                            objidsToMerge.Add(foundId);
                        }


                        // The source network is opened for write because MoveParts changes it and
                        // it may be erased just below.
                        Network srcNetwork = srcNetworkId.GetObject(OpenMode.ForWrite) as Network;
                        srcNetwork.MoveParts(objidsToMerge, destNetwork.ObjectId);

                        // They are not allowed to have zero parts .. delete
                        if (srcNetwork.GetPipeIds().Count == 0 && srcNetwork.GetStructureIds().Count == 0)
                        {
                            // Example: selecting a network's only structure leaves it with zero
                            // pipes and zero structures, so it is reported by name and erased.
                            ed.WriteMessage(Environment.NewLine + string.Format(MessageStrings.MessageNetworkHasNoParts, srcNetwork.Name) + " ");
                            srcNetwork.Erase();
                        }

                        // The count is of selected parts, not networks, and that is the number
                        // shown in the merge message.
                        mergeCount++;
                    }



                    GenACADFunctions.UnhighlightAllEntities(tr);
                    ed.WriteMessage(Environment.NewLine + string.Format(MessageStrings.MessagePartsMergedIntoName, mergeCount, destNetwork.Name) + " ");

                    // Committ the transaction
                    tr.Commit();

                    // The final keywords come from sd. The using block then disposes the committed
                    // transaction before the reconnect command is sent through ed.Command.
                    settingsGeneral.Keyword = sd.kwordname;
                    settingsGeneral.FilterKey = sd.fwordname;
                }


                // Possibly ReConnect the networks
                ed.Command("_AECCRECONNECTNETWORK");


                // The keyword and filter go back into the command settings, and both objects are
                // replaced in the collection together.
                settingsCommand.Keyword = settingsGeneral.Keyword;
                settingsCommand.FilterKey = settingsGeneral.FilterKey;
                settingsCollection.ReplaceSettings(settingsCommand, settingsGeneral);

                // Reached only on the success path; the cancel returns above skip saving.
                GenSettingsFunctions.SaveSettings(appDataObject.appData, settingsCollection);
            }

        }

        // Apart from the command, so that picking or creating the destination runs where the dialog's WPF types cannot load.
        private static bool PickDestinationNetworkInDialog()
        {
            // the network list was put up.
            List<string> pipeNetworkNames = GenPipeNetworkFunctions.GetPipeNetworkNamesInDwg(false);

            // The list holds every pipe network name in the drawing, and the same text, names and
            // icon are shown in a list-box dialog.
            VmEntitySelector vmEntSel = new VmEntitySelector(appDataObject.appData.AppName, PromptStrings.PromptSelectNetworksToMerge, pipeNetworkNames, Graphics.Icons.PipeNetwork);
            // Single selection means exactly one network name comes back as SelectedEntityName.
            vmEntSel.MultipleSelection = System.Windows.Controls.SelectionMode.Single;
            vmEntSel.MenuVisibility = false;
            Dlg_Container dlg = new Dlg_Container(new UC_ObjectListBox(), vmEntSel);

            // ShowModalWindow returns a nullable bool; only an explicit true counts as a choice.
            // Null or false returns false and leaves selNetworkId as reset by the command.
            bool? hasPickedOne = Application.ShowModalWindow(Application.MainWindow.Handle, dlg, true);
            if (hasPickedOne.HasValue && hasPickedOne.Value == true)
            {
                // The chosen name is turned back into an ObjectId. If that lookup yields
                // ObjectId.Null, the caller's Null check ends the command.
                PipeNetworkToolsGlobals.selNetworkId = GenPipeNetworkFunctions.GetPipeNetworkIdByName(vmEntSel.SelectedEntityName);
                return true;
            }
            return false;
        }
        #endregion








    }
}
