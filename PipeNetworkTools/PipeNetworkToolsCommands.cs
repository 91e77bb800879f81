/*
 * Implements Civil 3D pipe network commands: an About dialog, setting all pipes connected to
 * selected structures to one elevation, fitting pipe ends to a surface or surface profile, and
 * storing a slope value on selected pipes as extended data. Each editing command follows the same
 * order: create the shared app object if needed, pass a license check, read the settings
 * collection, then fetch or create its own settings section. It then runs its prompts and edits
 * inside one transaction and finally writes the settings back to the settings file. The surface
 * and slope commands copy their stored selection keyword and filter key into the general settings
 * section. The selection helper may change them, and they are copied back before saving.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Input;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.DatabaseServices;
using MELMEVEX_AppCoreResources.Core;
using RaldaTia.Localization;
using Settings;
using Settings.Enums;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;
using PipeNetworkTools.UI;

namespace PipeNetworkTools
{
    public partial class PipeNetworkToolsCommands : IExtensionApplication
    {
        [DllImport("User32.dll")] private static extern int SetForegroundWindow(IntPtr hWnd);

        #region class level global variables
        public static Point3d finalPt;

        private static Point3d pipeStrtFlat;
        private static Point3d pipeStrt;
        private static Point3d pipeEnd;
        private static double pipeInnerDia;
        private static double pipeWallThk;
        private static double pipeSlope;
        private static double finalElev;
        static Settings.SettingsPipeLabel _settings;
        private static Document doc;
        private static Editor ed;
        private static Database db;
        private static ObjectIdCollection selPartIdColl;

        private static SettingsModifyPartStylesRulesMats
         _settingsMpsrm;
        private static PipeNetworkTools.UI.ViewModels.VmModifyPartStyleRuleMaterials
            vm;


        private static List<string>
            pipeNoMatch;
        private static List<string>
            structNoMatch;


        private static Point3d
            m_cursorPos;


        private static List<string>
            errorItems;

        private static ICommand
            _menuExportSettingsClick;


        private static Document
            currentDocument;
        #endregion class level global variables


        #region globally accessible objects within the PipeNetworkToolsCommands class
        // create class level properties which are available throughout the PipeNetworkToolspp class
        public static PipeNetworkToolsApp appDataObject;

        /// <summary>
        /// Supplies the software details that the About command passes to its view model.
        /// </summary>
        public static PipeNetworkTools.Objects.AppCommon appCommon;

        public static Settings.SettingsCollection settingsCollection;

        public static Settings.SettingsPNTStartup settingsRibbon;
        #endregion globally accessible objects within the PipeNetworkToolspp class


        #region Custom Ribbon Stuff
        // create Custom Ribbon Panel Tab
        private static Autodesk.Windows.RibbonTab melmevexRibbonTab;
        #endregion Custom Ribbon Stuff



        #region Products
        /// <summary>
        /// Shows the About dialog as a modal window owned by the main AutoCAD window. NoUndoMarker
        /// keeps this command from adding an entry to the drawing's undo history.
        /// </summary>
        [CommandMethod("MELMEVEX_PnptAbout", CommandFlags.NoUndoMarker)]
        public static void AppCodeAbout()
        {
            // The shared app object is created on first use by whichever command runs first, so
            // each command can be the first one called in a session.
            if (appDataObject == null)
                appDataObject = new PipeNetworkToolsApp();
            // Instantiate a ViewModel
            var viewModel = new MELMEVEX_AppCoreResources.Core.VmAbout(appCommon.software);

            // Instantiate the dialog box

            var winAbout = new MELMEVEX_AppCoreResources.UI.Dlg_About(viewModel);

            // Blocks until the user closes the dialog.
            AcApp.ShowModalWindow(AcApp.MainWindow.Handle, winAbout, true);
        } 
        /// <summary>
        /// Lets the user pick structures and sets the near end of every pipe connected to them from
        /// one chosen elevation. That elevation is first derived from the first structure's first
        /// connected pipe and then confirmed or changed by the user. All edits, including those
        /// made across repeated selection rounds, share one transaction and commit together at the
        /// end.
        /// </summary>
        [CommandMethod("MELMEVEX_AdjustConnectedPipesElev")]
        public static void AdjustConnectedPipesElevCommand()
        {
            if (appDataObject == null) appDataObject = new PipeNetworkToolsApp();
            // GetLicense takes appData by reference so it can update it. When the check fails the
            // method ends with no message of its own and no drawing changes.
            if (RaldaTia.Modules.Globals.FlexAppProgram.GetLicense(
                ref appDataObject.appData))
            {
                // get the current drawing and database
                Document doc = AcApp.DocumentManager.MdiActiveDocument;
                Editor ed = AcApp.DocumentManager.MdiActiveDocument.Editor;
                Database db = AcApp.DocumentManager.MdiActiveDocument.Database;

                // A null collection means the settings file could not be read. The error box names
                // that file, and the command returns before any transaction is started.
                Settings.SettingsCollection settingsCol = appDataObject.ReadSettings(false, "");
                if (settingsCol == null)
                {
                    UiUtility.ShowMessageBoxError(appDataObject.appData.AppName,
                        MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings,
                        string.Format(MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings_Resolution,
                            appDataObject.settingsFileName));
                    return;
                }

                // The general and global sections are read on the assumption that they exist. Only
                // the command's own section gets a default when missing.
                var settingsGeneral =
                    (SettingsGeneral)settingsCol.GetSettingsByType(typeof(SettingsGeneral));

                var settings =
                    (SettingsAdjustConnectedPipesElev)settingsCol.GetSettingsByType(typeof(SettingsAdjustConnectedPipesElev));

                var settingsGlobal =
                    (SettingsGlobals)settingsCol.GetSettingsByType(typeof(SettingsGlobals));

                // A default section is added here so that the save at the end writes it to the
                // file even when the user never changes it.
                if (settings == null)
                {
                    // add the command settings to the settings collection if they don't exist
                    settings = new SettingsAdjustConnectedPipesElev();
                    settingsCol.ReplaceSettings(settings);
                }

                // One transaction covers the whole selection loop, so structures edited before a
                // reprompt stay pending until the single Commit after the loop.
                Transaction myT = doc.TransactionManager.StartTransaction();

                // start transaction
                using (myT)
                {
                    // The loop repeats the selection prompt after the Settings keyword or after a
                    // structure without pipes. It leaves through break once a selection is
                    // processed or is empty.
                    while (true)
                    {
                        // Limits picking to structures and to network parts shown in profile
                        // views. The settings flag and type let the prompt offer a keyword that
                        // opens this command's settings.
                        var promptHelperData = new PromptHelperData
                        {
                            doc = doc,
                            prmptStrg = Environment.NewLine + PromptStrings.PromptSelectStructures + ": ",
                            settings = true,
                            SettingsType = typeof(SettingsAdjustConnectedPipesElev),
                            settingsCollection = settingsCol,
                            ObjectTypes = new[] { "AECC_STRUCTURE", "AECC_GRAPH_PROFILE_NETWORK_PART" },
                            PromptRemoveString = Environment.NewLine + PromptStrings.PromptRemoveStructures + ": "
                        };

                        var selectedObjectIds = GenSelectionPrompts.PromptForObjectsByType(ref promptHelperData);

                        // Exit cancels the command: disposing the transaction without Commit
                        // discards any edits from earlier rounds, and the settings are not saved.
                        if (promptHelperData.selKWord == Keywords.KeywordExit)
                        {
                            doc.Editor.WriteMessage(Environment.NewLine + StringResources.CommandCancelled);
                            myT.Dispose();
                            return;
                        }

                        // After the settings dialog closes, control falls to the end of the loop
                        // body, so the selection prompt is shown again with the possibly changed
                        // settings.
                        if(promptHelperData.selKWord == Keywords.KeywordSettings)
                        {
                            PipeNetworkTools.Objects.DialogHelper.ShowSettings(settingsCol, typeof(SettingsAdjustConnectedPipesElev));
                        }
                        else
                        {
                            // A null result is treated as a cancel, while an empty collection is
                            // handled just below as a normal finish.
                            if (selectedObjectIds == null)
                            {
                                doc.Editor.WriteMessage(Environment.NewLine + StringResources.CommandCancelled);
                                myT.Dispose();
                                return;
                            }

                            // An empty selection leaves the loop, so the transaction is committed
                            // and the settings saved even though nothing was picked.
                            if (selectedObjectIds.Count <= 0) break;

                            // finalElev is shared by every structure in this selection. A value of
                            // 0 means no elevation has been chosen yet, so only the first
                            // structure with pipes triggers the calculation and prompt, and later
                            // ones reuse the result.
                            double finalElev = 0;
                            // Set when a picked structure has no connected pipes; it sends control
                            // back to the selection prompt instead of finishing.
                            var reprompt = false;

                            foreach (ObjectId selectedId in selectedObjectIds)
                            {
                                var oid = selectedId;
                                if (!oid.IsNull)
                                {
                                    // A part picked in a profile view is swapped for its plan-view
                                    // part, so the structure test below works for both kinds of
                                    // pick. The isPipe output is not used afterwards.
                                    if (oid.ObjectClass == RXClass.GetClass(typeof(ProfileViewPart)))
                                    {
                                        var isPipe = false;

                                        oid = GenPipeNetworkFunctions
                                            .GetPlanViewPartFromProfilePart(myT.GetObject(oid, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity,
                                                ref isPipe);
                                    }

                                    // Only structures are processed; any other resolved object
                                    // cancels the whole command in the else branch below.
                                    if (oid.ObjectClass == RXClass.GetClass(typeof(Structure)))
                                    {
                                        // A one-item collection, because UpdateStructures below
                                        // takes a collection and only this structure needs
                                        // refreshing.
                                        ObjectIdCollection structId = new ObjectIdCollection();
                                        structId.Add(oid);

                                        var structure = oid.GetObject(OpenMode.ForRead)
                                            as Structure;

                                        // Structures picked before this one in the same round have
                                        // already been edited inside the open transaction.
                                        // Breaking here keeps those edits pending and prompts for
                                        // a new selection.
                                        if (structure.ConnectedPipesCount == 0)
                                        {
                                            doc.Editor.WriteMessage(Environment.NewLine +
                                                                    string.Format(ErrorMessages.ErrorStructureNoConnectedPipes, 
                                                                        structure.Name));
                                            reprompt = true;
                                            break;
                                        }
                                        // get connected pipe info
                                        ObjectId connPipeId = structure.get_ConnectedPipe(0);
                                        // The first connected pipe is used as the reference pipe
                                        // for the elevation at this structure.
                                        Pipe connPipe = connPipeId.GetObject(OpenMode.ForRead) as Pipe;

                                        if (finalElev == 0)
                                        {
                                            // The pipe end nearer to the structure's insertion
                                            // point is taken as the end at this structure. For
                                            // example, a pipe whose start is 0.4 away and whose
                                            // end is 52 away uses StartPoint.Z. The align mode
                                            // comes from the global settings when
                                            // AlignModeUseGlobals is set, and otherwise from this
                                            // command's own settings.
                                            if (connPipe.StartPoint.DistanceTo(structure.StartPoint) <
                                                connPipe.EndPoint.DistanceTo(structure.StartPoint))
                                            {
                                                // if the connected pipe start point is closer to the structure then calculate the start points elevation
                                                finalElev = GenPipeNetworkFunctions.CalculatePipeOutputElevation(connPipe, 
                                                    connPipe.StartPoint.Z, 
                                                    settings.AlignModeUseGlobals ?
                                                    settingsGlobal.AlignPipesMode :
                                                    settings.AlignMode);
                                            }
                                            else
                                            {
                                                // if the connected pipe end point is closer then the structure then calculate elevation then calculate the endpoints elevation
                                                finalElev = GenPipeNetworkFunctions.CalculatePipeOutputElevation(connPipe, 
                                                    connPipe.EndPoint.Z, 
                                                    settings.AlignModeUseGlobals ?
                                                    settingsGlobal.AlignPipesMode :
                                                    settings.AlignMode);
                                            }

                                            // The calculated elevation is offered as the default,
                                            // so pressing Enter accepts it, and the user may type
                                            // another value. The same align mode is passed to the
                                            // prompt.
                                            finalElev = GenSelectionPrompts.PromptForElevation(doc,
                                              Keywords.KeywordPipe.ToLower(),
                                              finalElev,
                                              settings.AlignModeUseGlobals ?
                                                settingsGlobal.AlignPipesMode :
                                                settings.AlignMode);
                                        }
                                        

                                        // When the prompt returns -100000, no pipes of this
                                        // structure are changed and UpdateStructures is not
                                        // called.
                                        if (finalElev != -100000)
                                        {
                                            // Each connected pipe, including the reference pipe,
                                            // is opened for write. Only its end nearest the
                                            // structure is moved vertically; X and Y stay
                                            // unchanged.
                                            for (int i = 0; i <= structure.ConnectedPipesCount - 1; ++i)
                                            {
                                                ObjectId partId = structure.get_ConnectedPipe(i);
                                                Pipe part = partId.GetObject(OpenMode.ForWrite) as Pipe;

                                                if (part.StartPoint.DistanceTo(structure.StartPoint) <
                                                    part.EndPoint.DistanceTo(structure.StartPoint))
                                                {
                                                    // The output elevation is converted back to the
                                                    // elevation of this pipe's own end, using the same
                                                    // align mode that produced it.
                                                    double pipeElev = GenPipeNetworkFunctions
                                                        .CalculatePipeInputElevation(part, finalElev, 
                                                        settings.AlignModeUseGlobals ?
                                                            settingsGlobal.AlignPipesMode :
                                                            settings.AlignMode);

                                                    part.StartPoint = new Point3d(part.StartPoint.X, part.StartPoint.Y, pipeElev);
                                                }
                                                else
                                                {
                                                    double pipeElev = GenPipeNetworkFunctions
                                                        .CalculatePipeInputElevation(part, finalElev, 
                                                        settings.AlignModeUseGlobals ?
                                                            settingsGlobal.AlignPipesMode :
                                                            settings.AlignMode);

                                                    part.EndPoint = new Point3d(part.EndPoint.X, part.EndPoint.Y, pipeElev);
                                                }
                                            }

                                            // Refreshes this structure after its pipes have moved,
                                            // while the transaction is still open.
                                            GenPipeNetworkFunctions.UpdateStructures(structId);
                                        }
                                    }
                                    else
                                    {
                                        // A resolved object that is not a structure ends the
                                        // command. The uncommitted transaction is disposed, so
                                        // every edit made so far is dropped.
                                        doc.Editor.WriteMessage(Environment.NewLine + StringResources.CommandCancelled);
                                        myT.Dispose();
                                        return;
                                    }
                                }
                                else
                                {
                                    // A null id also ends the command with all pending edits
                                    // discarded.
                                    doc.Editor.WriteMessage(Environment.NewLine + StringResources.CommandCancelled);
                                    myT.Dispose();
                                    return;
                                }
                            }

                            // Starts another selection round in the same transaction after a
                            // structure with no pipes.
                            if (reprompt) continue;

                            break;
                        }
                    }

                    // close the transaction
                    myT.Commit();
                }

                // save settings date to the settings file
                settingsCol.ReplaceSettings(settings, settingsGeneral);
                // Saving runs only after a normal finish. Every cancel path above returns before
                // this point.
                GenSettingsFunctions.SaveSettings(appDataObject.appData, settingsCol);
            }
        }
        /// <summary>
        /// Moves the ends of the selected pipes to a picked surface or surface profile. Each end is
        /// offset by its own user-entered distance, and the number of adjusted pipes is reported.
        /// </summary>
        [CommandMethod("MELMEVEX_AdjustPipeElevationsToSurface")]
        public static void AdjustPipeElevationsToSurfaceCommand()
        {
            if (appDataObject == null)
                appDataObject = new PipeNetworkToolsApp();
            // Without a license the command does nothing.
            if (RaldaTia.Modules.Globals.FlexAppProgram.GetLicense(
                ref appDataObject.appData))
            {
                // get the current drawing and database
                Document doc = AcApp.DocumentManager.MdiActiveDocument;
                Editor ed = AcApp.DocumentManager.MdiActiveDocument.Editor;
                Database db = AcApp.DocumentManager.MdiActiveDocument.Database;

                // On a read failure the error names the settings file, and the command stops
                // before any prompt.
                Settings.SettingsCollection settingsCol = appDataObject.ReadSettings(false, "");
                if (settingsCol == null)
                {
                    UiUtility.ShowMessageBoxError(appDataObject.appData.AppName,
                        MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings,
                        string.Format(MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings_Resolution,
                            appDataObject.settingsFileName));
                    return;
                }

                var settingsGeneral =
                    (SettingsGeneral)settingsCol.GetSettingsByType(typeof(SettingsGeneral));

                var settings =
                    (SettingsAdjustPipeElevationsToSurface)settingsCol.GetSettingsByType(typeof(SettingsAdjustPipeElevationsToSurface));

                var settingsGlobal =
                    (SettingsGlobals)settingsCol.GetSettingsByType(typeof(SettingsGlobals));

                // A new default section is added to the collection so the final ReplaceSettings
                // and save include it.
                if (settings == null)
                {
                    // add the command settings to the settings collection if they don't exist
                    settings = new SettingsAdjustPipeElevationsToSurface();
                    settingsCol.ReplaceSettings(settings);
                }

                // copy settings out of the settings class into a separate general setting 
                // this way different commands can have different varied default keyword and filter key settings
                // yet still have up-to-date defaults when committing or saving the final setting
                // again a bit self-defeating but better to have this add-on confusion rather than a totally
                // confused software application just because of the way keyword and filter key variables are handled
                settingsGeneral.Keyword = settings.Keyword;
                settingsGeneral.FilterKey = settings.FilterKey;

                // Empty stored values are filled from the globals. For example, with an empty
                // Keyword and PromptForSelectionMode off, the keyword becomes the network keyword.
                // An empty FilterKey becomes Yes only when filtering is prompted for and
                // SelectionFiltering is Yes; otherwise it becomes No.
                if (settingsGeneral.Keyword == "" || settingsGeneral.FilterKey == "")
                {
                    if (settingsGeneral.Keyword == "")
                    {
                        if (settingsGlobal.PromptForSelectionMode)
                        {
                            settingsGeneral.Keyword = settingsGlobal.PromptSelectionMode.ToString();
                        }
                        else
                        {
                            settingsGeneral.Keyword = Keywords.KeywordNetwork;
                        }
                    }
                    if (settingsGeneral.FilterKey == "")
                    {
                        if (settingsGlobal.PromptForSelectionFiltering)
                        {
                            if (settingsGlobal.SelectionFiltering == YesNo.Yes)
                            {
                                settingsGeneral.FilterKey = Keywords.KeywordYes;
                            }
                            else
                            {
                                settingsGeneral.FilterKey = Keywords.KeywordNo;
                            }
                        }
                        else
                        {
                            settingsGeneral.FilterKey = Keywords.KeywordNo;
                        }
                    }
                }

                // start transaction
                using (Transaction myT = doc.TransactionManager.StartTransaction())
                {
                    // Pipes and structures may both be picked, along with the network, alignment
                    // and multiple selection options. The filter option is shown only when the
                    // globals ask for filtering. settingsTab chooses the settings page offered by
                    // the Settings keyword.
                    var selHelperData =
                        new SelectionHelperData
                        {
                            myDwg = doc,
                            myEd = ed,
                            kwordname = settingsGeneral.Keyword,
                            fwordname = settingsGeneral.FilterKey,
                            pipeOnly = false,
                            structureOnly = false,
                            pipeOrStructure = true,
                            inclSettings = true,
                            settingsTab = 3,
                            inclNetworkKeyword = true,
                            singleNetworkSelection = false,
                            inclMultiple = true,
                            inclAlignments = true,
                            SettingsType = typeof(SettingsAdjustPipeElevationsToSurface),
                            inclFilter = settingsGlobal.PromptForSelectionFiltering,
                            settingsCollection = settingsCol
                        };
                    // The helper may change the keyword and filter key during the prompt, and they
                    // are read back next so the last choice is what gets saved.
                    ObjectIdCollection selPartIds =
                        SelectionHelper.PrimarySelectionHelper(ref selHelperData);

                    settingsGeneral.Keyword = selHelperData.kwordname;
                    settingsGeneral.FilterKey = selHelperData.fwordname;

                    // A null selection aborts the transaction and returns before the settings are
                    // saved, so keyword changes from this run are lost.
                    if (selPartIds == null)
                    {
                        myT.Abort();
                        return;
                    }

                    // Each prompt defaults to 0, which places that pipe end directly at the
                    // surface elevation.
                    double startElevationAdjustment = GenSelectionPrompts.PromptForElevationAdjustment(
                        doc,
                        Environment.NewLine +
                        string.Format(PromptStrings.PromptEnterPipeDistanceRelativeToSurface, Keywords.KeywordStart) + ": ",
                        0,
                        false);

                    // The end offset is asked for separately, so the two ends can sit at different
                    // depths relative to the surface.
                    double endElevationAdjustment = GenSelectionPrompts.PromptForElevationAdjustment(
                        doc,
                        Environment.NewLine +
                        string.Format(PromptStrings.PromptEnterPipeDistanceRelativeToSurface, Keywords.KeywordEnd) + ": ",
                        0,
                        false);

                    // define selection prompts
                    var surfId = GenSelectionPrompts.PromptSurface(new PromptHelperData
                    {
                        doc = doc,
                        prmptStrg = Environment.NewLine + PromptStrings.PromptSelectSurfaceOrSurfProf + ": ",
                        allowNone = true,
                        allowProfileSelection = true,
                        settingsCollection = settingsCol
                    }, "");

                    // Having no surface or profile ends the command. Highlighting from the
                    // selection is removed before the abort, and the settings are not saved.
                    if (surfId == ObjectId.Null)
                    {
                        ed.WriteMessage(Environment.NewLine + StringResources.CommandCancelled);

                        GenACADFunctions.UnhighlightAllEntities(myT);

                        myT.Abort();
                        return;
                    }

                    // A double, because each pipe adds half of its returned value. For example, a
                    // return of 2 adds 1 and a return of 1 adds 0.5.
                    double numPipesAdjusted = 0;
                    foreach (ObjectId partId in selPartIds)
                    {
                        Autodesk.AutoCAD.DatabaseServices.Entity entity = partId.GetObject(OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity;

                        // The exact type check skips structures and anything else in the
                        // selection, so only pipes are adjusted and counted.
                        if (entity.GetType() == typeof(Pipe))
                        {
                            // Top and Bottom are the outside of the wall; Top and Crown hang the pipe below the
                            // surface line (Sewer), Invert and Bottom sit it on the line (Utility).
                            AlignMode alignMode = settings.AlignModeUseGlobals ?
                                    settingsGlobal.AlignPipesMode :
                                    settings.ElevationMode;
                            // Worked mapping: Top gives true and Sewer, Crown gives false and
                            // Sewer, Bottom gives true and Utility, Invert gives false and
                            // Utility, and Centerline gives false and Centerline. Without global
                            // settings the mode comes from ElevationMode, not AlignMode.
                            var result = GenPipeNetworkFunctions.AdjustPipeToSurface(doc,
                                partId,
                                surfId,
                                alignMode == AlignMode.Top || alignMode == AlignMode.Bottom,
                                startElevationAdjustment,
                                endElevationAdjustment, 
                                alignMode == AlignMode.Centerline ? AlignMode.Centerline :
                                    alignMode == AlignMode.Top || alignMode == AlignMode.Crown ? AlignMode.Sewer : AlignMode.Utility);

                            numPipesAdjusted = numPipesAdjusted + (result * 0.5);
                        }
                    }

                    // The count is formatted as a double, so halved values can show a fraction.
                    ed.WriteMessage(Environment.NewLine +
                                                string.Format(MessageStrings.MessageCountPipeElevationsAjusted, numPipesAdjusted)+ " ");


                    // Clears the selection highlighting before the commit so no parts stay
                    // highlighted after the command.
                    GenACADFunctions.UnhighlightAllEntities(myT);

                    // close the transaction
                    myT.Commit();
                }

                // copy the selection keywords back before saving settings date to the settings file
                settings.Keyword = settingsGeneral.Keyword;
                // The values the selection helper returned are stored into the command's section
                // first, so ReplaceSettings and the save persist the user's last choice.
                settings.FilterKey = settingsGeneral.FilterKey;
                settingsCol.ReplaceSettings(settings, settingsGeneral);
                GenSettingsFunctions.SaveSettings(appDataObject.appData, settingsCol);
            }
        }
        /// <summary>
        /// The command entry point forwards the shared app data to the overload below, which does
        /// the work.
        /// </summary>
        [CommandMethod("MELMEVEX_PnptAssignPipeSlopeValues")]
        public static void AssignPipeSlopeValuesCommand()
        {
            if (appDataObject == null) appDataObject = new PipeNetworkToolsApp();
            AssignPipeSlopeValuesCommand(appDataObject.appData);
        }
        /// <summary>
        /// The appData argument is used only for the application name in the settings error box.
        /// The license check uses the shared app object's data.
        /// </summary>
        public static void AssignPipeSlopeValuesCommand(FlexLicense.FlexAppData appData)
        {
            if (appDataObject == null) appDataObject = new PipeNetworkToolsApp();
            // Without a license nothing is prompted or changed.
            if (RaldaTia.Modules.Globals.FlexAppProgram.GetLicense(
                ref appDataObject.appData))
            {
                // get the current drawing and database
                Document doc = AcApp.DocumentManager.MdiActiveDocument;
                Editor ed = AcApp.DocumentManager.MdiActiveDocument.Editor;
                Database db = AcApp.DocumentManager.MdiActiveDocument.Database;

                Settings.SettingsCollection settingsCol = appDataObject.ReadSettings(false, "");
                if (settingsCol == null)
                {
                    UiUtility.ShowMessageBoxError(appData.AppName,
                        MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings,
                        string.Format(MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings_Resolution,
                            appDataObject.settingsFileName));
                    return;
                }

                var settingsGeneral =
                    (SettingsGeneral)settingsCol.GetSettingsByType(typeof(SettingsGeneral));

                var settings =
                    (SettingsAssignPipeSlopeValues)settingsCol.GetSettingsByType(typeof(SettingsAssignPipeSlopeValues));

                var settingsGlobal =
                    (SettingsGlobals)settingsCol.GetSettingsByType(typeof(SettingsGlobals));

                // A default section is created and added when missing so it is saved with the
                // others at the end.
                if (settings == null)
                {
                    // add the command settings to the settings collection if they don't exist
                    settings = new SettingsAssignPipeSlopeValues();
                    settingsCol.ReplaceSettings(settings);
                }

                // copy settings out of the settings class into a separate general setting 
                // this way different commands can have different varied default keyword and filter key settings
                // yet still have up-to-date defaults when committing or saving the final setting
                // again a bit self-defeating but better to have this add-on confusion rather than a totally
                // confused software application just because of the way keyword and filter key variables are handled
                settingsGeneral.Keyword = settings.Keyword;
                settingsGeneral.FilterKey = settings.FilterKey;

                // Same fallback as in the surface command: an empty keyword becomes the global
                // prompt selection mode or the network keyword. An empty filter key becomes Yes
                // only when filtering is prompted for and set to Yes.
                if (settingsGeneral.Keyword == "" || settingsGeneral.FilterKey == "")
                {
                    if (settingsGeneral.Keyword == "")
                    {
                        if (settingsGlobal.PromptForSelectionMode)
                        {
                            settingsGeneral.Keyword = settingsGlobal.PromptSelectionMode.ToString();
                        }
                        else
                        {
                            settingsGeneral.Keyword = Keywords.KeywordNetwork;
                        }
                    }
                    if (settingsGeneral.FilterKey == "")
                    {
                        if (settingsGlobal.PromptForSelectionFiltering)
                        {
                            if (settingsGlobal.SelectionFiltering == YesNo.Yes)
                            {
                                settingsGeneral.FilterKey = Keywords.KeywordYes;
                            }
                            else
                            {
                                settingsGeneral.FilterKey = Keywords.KeywordNo;
                            }
                        }
                        else
                        {
                            settingsGeneral.FilterKey = Keywords.KeywordNo;
                        }
                    }
                }

                // Counted outside the transaction block so it can drive the singular or plural
                // message.
                int numPipesSloped = 0;

                // start transaction
                using (Transaction myT = doc.TransactionManager.StartTransaction())
                {
                    // Only pipes can be picked, and no settings keyword is offered here, so
                    // settingsTab is 0.
                    var selHelperData =
                        new SelectionHelperData
                        {
                            myDwg = doc,
                            myEd = ed,
                            kwordname = settingsGeneral.Keyword,
                            fwordname = settingsGeneral.FilterKey,
                            pipeOnly = true,
                            structureOnly = false,
                            pipeOrStructure = false,
                            inclSettings = false,
                            settingsTab = 0,
                            inclNetworkKeyword = true,
                            singleNetworkSelection = false,
                            inclAlignments = true,
                            inclMultiple = true,
                            SettingsType = typeof(SettingsAssignPipeSlopeValues),
                            inclFilter = settingsGlobal.PromptForSelectionFiltering,
                            settingsCollection = settingsCol
                        };
                    ObjectIdCollection selPartIds =
                        SelectionHelper.PrimarySelectionHelper(ref selHelperData);

                    // Read back right away so the helper's keyword and filter choices are kept for
                    // the save.
                    settingsGeneral.Keyword = selHelperData.kwordname;
                    settingsGeneral.FilterKey = selHelperData.fwordname;

                    // A cancelled selection aborts the transaction and skips the settings save.
                    if (selPartIds == null)
                    {
                        myT.Abort();
                        return;
                    }

                    // get user input of slope
                    double slope;
                    // Keeps asking until the value is zero or positive. Zero is accepted, while a
                    // negative value shows an error box and repeats the prompt.
                    while(true)
                    {
                        // The slope mode comes from the globals when SlopeModeUseGlobals is set,
                        // and otherwise from this command's settings. It is shown in the prompt
                        // text and passed to PromptForSlope, and its result is converted to a
                        // double.
                        slope = Convert.ToDouble(GenSelectionPrompts.PromptForSlope(doc, Environment.NewLine +
                                PromptStrings.PromptEnterSlope +
                                " (" +
                                (settings.SlopeModeUseGlobals ?
                        settingsGlobal.SlopeMode :
                        settings.SlopeMode).ToString() +
                                "): ",
                        settings.SlopeModeUseGlobals ?
                        settingsGlobal.SlopeMode :
                        settings.SlopeMode,
                        false, SlopeAcrossPipes.slopeValue,
                        false));

                        if (slope >= 0)
                        {
                            break;
                        }

                        UiUtility.ShowMessageBoxError(Product.PipeNetworkTools,
                            MessageStrings.MessageEnterSlopeAsPositive, null);
                    }

                    // Every id is treated as a pipe because the selection was limited to pipes.
                    foreach (ObjectId pipeId in selPartIds)
                    {
                        Pipe pipePart = pipeId.GetObject(OpenMode.ForRead) as Pipe;

                        // Stores the pipe's own handle and the slope as text in the pipe's
                        // extended data. The slope is written in the units of the active slope
                        // mode, not converted.
                        GenPipeNetworkFunctions.AddPipeSlopeXdata(pipeId,
                            pipePart.Handle.ToString(), 
                            slope.ToString(), 
                            appDataObject.appData);

                        // Counts every pipe that received the extended data, so the count equals
                        // the number of selected pipes.
                        numPipesSloped += 1;
                    }

                    // Clears the selection highlighting before the commit.
                    GenACADFunctions.UnhighlightAllEntities(myT);

                    // close the transaction
                    myT.Commit();

                    // The singular message is used only for exactly one pipe. Zero and two or more
                    // pipes use the plural message.
                    if (numPipesSloped == 1)
                    {
                        // The message shows the slope converted to a decimal, then the slope mode
                        // name in parentheses, for example a count, the decimal slope, and
                        // "(mode)".
                        ed.WriteMessage(Environment.NewLine + 
                            numPipesSloped + " " +
                            MessageStrings.MessagePipeSlopeAssignedSingle + " " +
                            GenMath.ConvertSlopeToDecimal(slope, 
                                settings.SlopeModeUseGlobals ?
                                    settingsGlobal.SlopeMode :
                                    settings.SlopeMode) +
                            "(" + (settings.SlopeModeUseGlobals ?
                                    settingsGlobal.SlopeMode :
                                    settings.SlopeMode) + "), " +
                            MessageStrings.MessageForPipeSlopeCommands + " ");
                    }
                    else
                    {
                        ed.WriteMessage(Environment.NewLine +
                            numPipesSloped + " " +
                            MessageStrings.MessagePipeSlopeAssignedMultiple + " " +
                            GenMath.ConvertSlopeToDecimal(slope,
                                settings.SlopeModeUseGlobals ?
                                    settingsGlobal.SlopeMode :
                                    settings.SlopeMode) +
                            "(" + (settings.SlopeModeUseGlobals ?
                                    settingsGlobal.SlopeMode :
                                    settings.SlopeMode) + "), " +
                            MessageStrings.MessageForPipeSlopeCommands + " ");
                    }
                }

                // copy the selection keywords back before saving settings date to the settings file
                settings.Keyword = settingsGeneral.Keyword;
                // The keyword and filter values from the selection prompt are copied into the
                // command's section before saving, so the next run starts with them.
                settings.FilterKey = settingsGeneral.FilterKey;
                settingsCol.ReplaceSettings(settings, settingsGeneral);
                GenSettingsFunctions.SaveSettings(appDataObject.appData, settingsCol);
            }
        }


        #endregion Products
    }
}
