/*
 * Two AutoCAD commands tag pipe-network structures picked by the user with xdata: one stores a
 * drop value that the user types in, and the other only marks each structure as skipped. Both
 * follow the same order. They create the shared app object if needed, check the license, load the
 * settings collection, and seed the selection keyword and filter key from the command's saved
 * settings, falling back to global settings or defaults. Then, inside one transaction, they run
 * the shared selection helper, write xdata for each selected id, commit and report a count.
 * Finally the keyword and filter choices are written back and the settings are saved.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.DatabaseServices;

using MELMEVEX_AppCoreResources;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.Localization;


using FenviLia;

using RaldaTia;
using RaldaTia.Localization;
using static RaldaTia.Modules.Globals;

using Settings;
using PipeNetworkTools.UI;
using PipeNetworkToolsCore;

namespace PipeNetworkTools
{
    //extension application for autocad load location
    public partial class PipeNetworkToolsCommands : IExtensionApplication
    {
        [CommandMethod("MELMEVEX_PnptAssignStructureDropValues")]
        public static void AssignStructureDropValuesCommand()

        {
            //if the object was not created, this is the first instance, thus we need to create it.
            if (appDataObject == null)
                appDataObject = new PipeNetworkToolsApp();

            // GetLicense receives appData by reference; a false result ends the command before the
            // drawing or settings are touched.
            if (!RaldaTia.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
                return;


            //Establish access to current drawing information.
            Autodesk.AutoCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            Database db = Application.DocumentManager.MdiActiveDocument.Database;

            // A null collection means the settings could not be read, so an error naming the
            // settings file is shown and nothing else runs.
            SettingsCollection setColl = appDataObject.ReadSettings(); //get the list of all the settings.
            if (setColl == null)
            {
                UiUtility.ShowMessageBoxError(appDataObject.appData.AppName,
                    Translation.Error_ReadingSettings,
                    string.Format(Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName));
                return;
            }

            // Each settings object is looked up by its type and cast; setGeneral serves as the
            // working copy of keyword and filter key for the fallback logic and the selection
            // helper.
            SettingsGeneral setGeneral = (SettingsGeneral)setColl.GetSettingsByType(typeof(SettingsGeneral));
            SettingsAssignStructureDropValues set = (SettingsAssignStructureDropValues)setColl.GetSettingsByType(typeof(SettingsAssignStructureDropValues));
            SettingsGlobals setGlob = (SettingsGlobals)setColl.GetSettingsByType(typeof(SettingsGlobals));

            // When this command has no stored settings yet, a fresh default object is inserted so
            // the save at the end persists it.
            if (set == null)
            {
                set = new SettingsAssignStructureDropValues();
                setColl.ReplaceSettings(set);
            }

            // The command's remembered choices overwrite the general values, so each command keeps
            // its own last keyword and filter.
            setGeneral.Keyword = set.Keyword;
            setGeneral.FilterKey = set.FilterKey;

            //if left empty for some unknown reason, sed values to global settings or built-in defaults
            if (setGeneral.Keyword == "" || setGeneral.FilterKey == "")
            {
                // Keyword fallback: with PromptForSelectionMode on, the text of the global
                // PromptSelectionMode value is used; otherwise the network keyword is used.
                if (setGeneral.Keyword == "")
                {
                    if (setGlob.PromptForSelectionMode)
                    {
                        setGeneral.Keyword = setGlob.PromptSelectionMode.ToString();

                    }
                    else
                    {
                        setGeneral.Keyword = Keywords.KeywordNetwork;
                    }
                }

                // Filter fallback gives Yes only when global filtering prompts are on and
                // SelectionFiltering is Yes; every other combination gives No.
                if (setGeneral.FilterKey == "")
                {
                    if (setGlob.PromptForSelectionFiltering)
                    {
                        if (setGlob.SelectionFiltering == Settings.Enums.YesNo.Yes)
                        {
                            setGeneral.FilterKey = Keywords.KeywordYes;
                        }
                        else
                        {
                            setGeneral.FilterKey = Keywords.KeywordNo;
                        }
                    }
                    else
                    {
                        setGeneral.FilterKey = Keywords.KeywordNo;
                    }
                }

            }

            // Counts processed ids; a value of exactly 1 picks the singular summary message.
            int selCount = 0; //number of successful entity selections


            // Selection, xdata writes and unhighlighting share one transaction, so they are
            // committed together or aborted together.
            using (Transaction acTrans = doc.TransactionManager.StartTransaction())
            {


                // structureOnly limits picks to structures, inclMultiple and inclNetworkKeyword
                // allow many items or whole networks, and the filter prompt is offered only if
                // global filtering prompts are enabled.
                SelectionHelperData dataObjGeneric = new SelectionHelperData()
                {
                    myDwg = doc,
                    myEd = ed,
                    kwordname = setGeneral.Keyword,
                    fwordname = setGeneral.FilterKey,
                    pipeOnly = false,
                    structureOnly = true,
                    pipeOrStructure = false,
                    inclSettings = false,
                    settingsTab = 0,
                    inclNetworkKeyword = true,
                    singleNetworkSelection = false,
                    inclAlignments = true,
                    inclMultiple = true,
                    SettingsType = typeof(SettingsAssignStructureDropValues),
                    settingsCollection = setColl,
                    inclFilter = setGlob.PromptForSelectionFiltering

                };


                // The data object is passed by reference so the helper can return the keyword and
                // filter key the user chose.
                ObjectIdCollection pipeIDsFinal = SelectionHelper.PrimarySelectionHelper(ref dataObjGeneric);

                setGeneral.Keyword = dataObjGeneric.kwordname;
                setGeneral.FilterKey = dataObjGeneric.fwordname;

                // On a null result the transaction is aborted and the method returns before the
                // settings save, so choices made during selection are not stored.
                if (pipeIDsFinal == null)
                {
                    acTrans.Abort();
                    return;
                }


                // The previous drop, kept in a static global for the session, is passed in as the
                // prior value; the entered value then replaces it for the next run.
                double dStDrop = GenSelectionPrompts.PromptForElevationAdjustment(doc, PromptStrings.PromptEnterStructureDrop + ": ", PipeNetworkToolsGlobals.lastSetElevAdj, false); //get the structure drop

                //remember the drop value for the next use
                PipeNetworkToolsGlobals.lastSetElevAdj = dStDrop;

                //iterate each selected object, and grab the structure
                foreach (ObjectId id in pipeIDsFinal)
                {
                    // The structure handle and the drop go to AddStructureDropXdata as strings;
                    // for example a drop of 0.15 becomes "0.15" under a culture with a period
                    // decimal separator.
                    Structure str = id.GetObject(OpenMode.ForRead) as Structure;


                        GenPipeNetworkFunctions.AddStructureDropXdata(id, str.Handle.ToString(), dStDrop.ToString(), appDataObject.appData);

                        // Incremented once per id in the collection, so the count equals the
                        // number of ids returned by selection.
                        selCount = selCount + 1;



                }

                // Highlighting is cleared inside the transaction before the batch is committed.
                GenACADFunctions.UnhighlightAllEntities(acTrans);
                acTrans.Commit(); //save the transaction for the whole batch

                //write out any summaries or information return from the command.

                if (selCount == 1)
                    ed.WriteMessage(Environment.NewLine + selCount.ToString() + " " + MessageStrings.MessageStructDropValueAssignedSingle + " " + dStDrop.ToString() +
                        ", " + MessageStrings.MessageForPipeSlopeCommands + " ");
                else
                    ed.WriteMessage(Environment.NewLine + selCount.ToString() + " " + MessageStrings.MessageStructDropValueAssignedMultiple + " " + dStDrop.ToString() +
                        ", " + MessageStrings.MessageForPipeSlopeCommands + " ");

            }

            //store the user selections and save the settings

            set.Keyword = setGeneral.Keyword;
            // Copying back lets the next run of this command start from the keyword and filter the
            // user last chose.
            set.FilterKey = setGeneral.FilterKey;

            // Both objects are put back into the collection, and the whole collection is then
            // written out through SaveSettings.
            setColl.ReplaceSettings(set, setGeneral);
            GenSettingsFunctions.SaveSettings(appDataObject.appData, setColl);


        }



        /// <summary>
        /// Follows the same steps as the drop command, but asks for no value and writes only a skip
        /// marker per structure.
        /// </summary>
        [CommandMethod("MELMEVEX_PnptAssignStructureSkips")]
        public static void AssignStructureSkipsCommand()

        {
            //if the object was not created, this is the first instance, thus we need to create it.
            if (appDataObject == null)
                appDataObject = new PipeNetworkToolsApp();

            // The same license gate applies; a failed check returns at once.
            if (!RaldaTia.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
                return;


            //Establish access to current drawing information.
            Autodesk.AutoCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            Database db = Application.DocumentManager.MdiActiveDocument.Database;

            // A settings read failure shows the same error and stops before any transaction.
            SettingsCollection setColl = appDataObject.ReadSettings(); //get the list of all the settings.
            if (setColl == null)
            {
                UiUtility.ShowMessageBoxError(appDataObject.appData.AppName,
                    Translation.Error_ReadingSettings,
                    string.Format(Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName));
                return;
            }

            SettingsGeneral setGeneral = (SettingsGeneral)setColl.GetSettingsByType(typeof(SettingsGeneral));
            // This command keeps its own keyword and filter in SettingsAssignStructureSkips,
            // separate from the drop command's.
            SettingsAssignStructureSkips set = (SettingsAssignStructureSkips)setColl.GetSettingsByType(typeof(SettingsAssignStructureSkips));
            SettingsGlobals setGlob = (SettingsGlobals)setColl.GetSettingsByType(typeof(SettingsGlobals));

            // Missing skip settings are created with defaults and inserted so they are saved
            // later.
            if (set == null)
            {
                set = new SettingsAssignStructureSkips();
                setColl.ReplaceSettings(set);
            }

            setGeneral.Keyword = set.Keyword;
            setGeneral.FilterKey = set.FilterKey;

            //if left empty for some unknown reason, sed values to global settings or built-in defaults
            if (setGeneral.Keyword == "" || setGeneral.FilterKey == "")
            {
                // The keyword is taken from global settings if prompting is enabled, otherwise the
                // network keyword is used.
                if (setGeneral.Keyword == "")
                {
                    if (setGlob.PromptForSelectionMode)
                    {
                        setGeneral.Keyword = setGlob.PromptSelectionMode.ToString();

                    }
                    else
                    {
                        setGeneral.Keyword = Keywords.KeywordNetwork;
                    }
                }

                // The filter key becomes Yes only when filtering prompts are on and global
                // filtering is Yes.
                if (setGeneral.FilterKey == "")
                {
                    if (setGlob.PromptForSelectionFiltering)
                    {
                        if (setGlob.SelectionFiltering == Settings.Enums.YesNo.Yes)
                        {
                            setGeneral.FilterKey = Keywords.KeywordYes;
                        }
                        else
                        {
                            setGeneral.FilterKey = Keywords.KeywordNo;
                        }
                    }
                    else
                    {
                        setGeneral.FilterKey = Keywords.KeywordNo;
                    }
                }

            }

            // Drives the singular or plural skip summary.
            int selCount = 0; //number of successful entity selections


            // All skip markers for the batch are written in one transaction.
            using (Transaction acTrans = doc.TransactionManager.StartTransaction())
            {


                // Same structure-only, multi-select setup as the drop command, with SettingsType
                // pointing at the skip settings.
                SelectionHelperData dataObjGeneric = new SelectionHelperData()
                {
                    myDwg = doc,
                    myEd = ed,
                    kwordname = setGeneral.Keyword,
                    fwordname = setGeneral.FilterKey,
                    pipeOnly = false,
                    structureOnly = true,
                    pipeOrStructure = false,
                    inclSettings = false,
                    settingsTab = 0,
                    inclNetworkKeyword = true,
                    singleNetworkSelection = false,
                    inclMultiple = true,
                    inclAlignments = true,
                    SettingsType = typeof(SettingsAssignStructureSkips),
                    settingsCollection = setColl,
                    inclFilter = setGlob.PromptForSelectionFiltering

                };


                // The keyword and filter key the user picked come back through the by-reference
                // data object.
                ObjectIdCollection pipeIDsFinal = SelectionHelper.PrimarySelectionHelper(ref dataObjGeneric);

                setGeneral.Keyword = dataObjGeneric.kwordname;
                setGeneral.FilterKey = dataObjGeneric.fwordname;

                // A null selection aborts and returns without saving the settings.
                if (pipeIDsFinal == null)
                {
                    acTrans.Abort();
                    return;
                }



                //iterate each selected object, and grab the structure
                foreach (ObjectId id in pipeIDsFinal)
                {
                    // The object is opened for read, but the result is not kept; the xdata call
                    // receives only the id and appData.
                    id.GetObject(OpenMode.ForRead);


                        // The skip marker carries no value argument, unlike the drop xdata, which
                        // passes handle and drop text.
                        GenPipeNetworkFunctions.AddStructureSkipXdata(id, appDataObject.appData);

                        selCount = selCount + 1;



                }

                // Highlighting is cleared before the single commit.
                GenACADFunctions.UnhighlightAllEntities(acTrans);
                acTrans.Commit(); //save the transaction for the whole batch

                //write out any summaries or information return from the command.

                if (selCount == 1)
                    ed.WriteMessage(Environment.NewLine + selCount.ToString() + " " + MessageStrings.MessageSkipAssignedSingle + 
                        ", " + MessageStrings.MessageForPipeSlopeCommands + " ");
                else
                    ed.WriteMessage(Environment.NewLine + selCount.ToString() + " " + MessageStrings.MessageSkipAssignedMultiple + 
                        ", " + MessageStrings.MessageForPipeSlopeCommands + " ");

            }

            //store the user selections and save the settings

            set.Keyword = setGeneral.Keyword;
            // Stores the chosen keyword and filter so the next skip run begins with them.
            set.FilterKey = setGeneral.FilterKey;

            setColl.ReplaceSettings(set, setGeneral);
            // Persists the updated collection, including the general settings changed during this
            // run.
            GenSettingsFunctions.SaveSettings(appDataObject.appData, setColl);


        }
    }

}
