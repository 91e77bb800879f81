/*
 * Runs the command that builds a layout profile along the alignment of a chosen profile view from
 * selected pipes. The command checks the license and loads settings, then asks for a profile view
 * and a set of pipes or structures inside one transaction. It shows a settings dialog for the
 * profile name, layer, style and label set, and then calls the builder. The builder turns each
 * pipe's two ends into station and elevation points, asks before it projects pipes that lie off
 * the alignment, and adds the sorted points as PVIs. The builder aborts the transaction itself
 * when it fails, so the caller returns at once; every other path commits and saves the keyword and
 * filter choices.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.Localization;
using MELMEVEX_AppCoreResources.UI;
using RaldaTia.Localization;
using static RaldaTia.Modules.Globals;
using Settings;
using Settings.Enums;

using CommandMethod = Autodesk.AutoCAD.Runtime.CommandMethodAttribute;
using Colors = Autodesk.AutoCAD.Colors;
using DialogResult = System.Windows.Forms.DialogResult;

using Environment = System.Environment;
using Exception = System.Exception;
using File = System.IO.File;
using KeyStrokes = System.Windows.Input.Keyboard;
using Rectangle = System.Windows.Shapes.Rectangle;
using MelmevexMessageBox = MELMEVEX_AppCoreResources.Core.MelmevexMessageBox;
using PipeNetworkTools.UI;

namespace PipeNetworkTools
{
    /// <summary>
    /// Main class where commands are created and extension application is initialized.
    /// </summary>
    public partial class PipeNetworkToolsCommands : Autodesk.AutoCAD.Runtime.IExtensionApplication
    {
        [Autodesk.AutoCAD.Runtime.CommandMethodAttribute("MELMEVEX_CreateProfileOfPipes")]
        public static void CreateProfileOfPipesCommand()
        {
            #region Initialization

            // The app data object is static and created lazily, so the first command run of the
            // session builds it and later runs reuse it.
            if (appDataObject == null) appDataObject = new PipeNetworkToolsApp();

            // The license check receives appData by reference, so it may update it; when it
            // returns false the command ends before any document access.
            if (!FlexAppProgram.GetLicense(ref appDataObject.appData)) { return; }

            // Get current document
            Autodesk.AutoCAD.ApplicationServices.Document myDwg = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.EditorInput.Editor myEd = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            Autodesk.AutoCAD.DatabaseServices.Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            // A null collection means the settings could not be read, and the command stops with
            // an error naming the settings file before any transaction starts.
            Settings.SettingsCollection settingsCol = appDataObject.ReadSettings(false, "");
            if (settingsCol == null) {
                MELMEVEX_AppCoreResources.Core.UiUtility.ShowMessageBoxError(appDataObject.appData.AppName, Translation.Error_ReadingSettings,
                    string.Format(Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName), null);
                return;
            }

            var settings = (SettingsGeneral)settingsCol.GetSettingsByType(typeof(SettingsGeneral));
            Settings.SettingsCreateProfileOfPipes settingsFunction = (Settings.SettingsCreateProfileOfPipes)settingsCol.GetSettingsByType(typeof(Settings.SettingsCreateProfileOfPipes));
            var settingsGlobals = (SettingsGlobals)settingsCol.GetSettingsByType(typeof(SettingsGlobals));

            // A missing function settings object is created with its defaults and put into the
            // collection, so the settings button in the prompts and the final save both find it.
            if (settingsFunction == null) {
                settingsFunction = new Settings.SettingsCreateProfileOfPipes();
                settingsCol.ReplaceSettings(settingsFunction);
            }

            var promptForSelectionMode = settingsGlobals.PromptForSelectionMode;
            var promptSelectionMode = settingsGlobals.PromptSelectionMode;
            var promptForSelectionFiltering = settingsGlobals.PromptForSelectionFiltering;
            var selectionFiltering = settingsGlobals.SelectionFiltering;

            #endregion

            // Every step that touches the drawing runs in this one transaction; each cancel or
            // failure path aborts it, and the using block disposes it on every return.
            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = myDwg.TransactionManager.StartTransaction())
            {
                // The prompt is tied to this collection and to SettingsCreateProfileOfPipes, so
                // its settings option edits the same object that is saved at the end.
                var promptObject = new PromptHelperData();
                promptObject.doc = myDwg;
                promptObject.prmptStrg = RaldaTia.Localization.PromptStrings.PromptSelectProfileView;
                promptObject.settings = true;
                promptObject.SettingsType = typeof(SettingsCreateProfileOfPipes);
                promptObject.showNone = false;
                promptObject.settingsCollection = settingsCol;

                //
                // Select profile view
                //
                Autodesk.AutoCAD.DatabaseServices.ObjectId pViewId = GenSelectionPrompts.PromptProfileView(promptObject); 
                // A null id ends the command with the cancelled message; nothing is saved, because
                // the save at the end is never reached.
                if (pViewId == Autodesk.AutoCAD.DatabaseServices.ObjectId.Null)
                {
                    myEd.WriteMessage(Environment.NewLine + RaldaTia.Localization.StringResources.CommandCancelled);
                    tr.Abort();
                    return;
                }

                // The view's alignment is opened once here, and every pipe point is later
                // converted to station and offset against it.
                var pView = pViewId.GetObject(Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead)
                    as Autodesk.Civil.DatabaseServices.ProfileView;
                Autodesk.Civil.DatabaseServices.Alignment al = pView.AlignmentId.GetObject(Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead)
                    as Autodesk.Civil.DatabaseServices.Alignment;

                //
                // Select pipes
                //
                settings.Keyword = settingsFunction.Keyword;
                settings.FilterKey = settingsFunction.FilterKey;

                // Only an empty stored keyword or filter key is replaced; a value from an earlier
                // run is kept as it is.
                if (settings.Keyword == "" || settings.FilterKey == "")
                {
                    if (settings.Keyword == "") { 
                        // The selection mode keyword comes from the global default mode when
                        // global prompting is on; otherwise the network keyword is used.
                        if (settingsGlobals.PromptForSelectionMode) { settings.Keyword = settingsGlobals.PromptSelectionMode.ToString(); }
                        else { settings.Keyword = Keywords.KeywordNetwork; }
                    }
                    if (settings.FilterKey == "") { 
                        if (settingsGlobals.PromptForSelectionFiltering)
                        {
                            // The filter key becomes Yes only when global filter prompting is on
                            // and the global filtering choice is Yes; every other case gives No.
                            if (settingsGlobals.SelectionFiltering == YesNo.Yes) { settings.FilterKey = Keywords.KeywordYes; }
                            else { settings.FilterKey = Keywords.KeywordNo; }
                        }
                        else { settings.FilterKey = Keywords.KeywordNo; }
                    }
                }
                // The helper data goes in by reference, and the helper writes the keyword and
                // filter key the user chose back into kwordname and fwordname.
                var promptSelection = new SelectionHelperData();
                promptSelection.myDwg = myDwg;
                promptSelection.myEd = myEd;
                promptSelection.kwordname = settings.Keyword;
                promptSelection.fwordname = settings.FilterKey;
                promptSelection.pipeOnly = false;
                promptSelection.structureOnly = false;
                promptSelection.pipeOrStructure = true;
                promptSelection.inclSettings = true;
                promptSelection.settingsTab = 9;
                promptSelection.inclNetworkKeyword = false;
                promptSelection.singleNetworkSelection = true;
                promptSelection.inclMultiple = false;
                promptSelection.SettingsType = typeof(SettingsCreateProfileOfPipes);
                promptSelection.settingsCollection = settingsCol;
                promptSelection.inclFilter = settingsGlobals.PromptForSelectionFiltering;
                // The selection may hold pipes and structures, because pipeOrStructure is set;
                // structures are skipped later when PVIs are built.
                Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection myPipes = SelectionHelper.PrimarySelectionHelper(ref promptSelection);

                // save selected keyword and filterkey
                if (myPipes != null && myPipes.Count > 0)
                {
                    // The chosen keyword and filter key are kept only when something was selected;
                    // otherwise the defaults resolved above are the ones saved.
                    settings.Keyword = promptSelection.kwordname;
                    settings.FilterKey = promptSelection.fwordname;
                    settingsFunction.Keyword = settings.Keyword;
                    settingsFunction.FilterKey = settings.FilterKey;

                    //
                    // Show and change settings
                    //
                    settingsFunction.ObjectName = string.Format(MessageStrings.MessageCreateProfileNameFormat,
                        settingsFunction.ElevationMode,
                        GenPipeNetworkFunctions.GetObjectName(myPipes[0]),
                        GenPipeNetworkFunctions.GetObjectName(
                            myPipes.Count == 1 ? myPipes[0] : myPipes[myPipes.Count - 1]));

                    // The dialog starts from settingsFunction, including the ObjectName just
                    // formatted from the elevation mode and the names of the first and last
                    // selected objects; with one selection the same name appears twice.
                    string profileName, layerName, styleName, labelSetName;
                    // The builder runs only when the dialog was confirmed. A false result means it
                    // has already aborted the transaction, so this return skips the unhighlight,
                    // the commit and the settings save.
                    if (ShowCreateProfileSettingsInDialog(settingsFunction, out profileName, out layerName, out styleName, out labelSetName)
                        && !CreateProfileOfPipes(myEd, tr, pView, al, myPipes, profileName, layerName, styleName, labelSetName, settingsFunction, settingsGlobals))
                    {
                        return;
                    }
                }

                // This point is reached when nothing was selected, when the dialog was cancelled,
                // or when the profile was built.
                GenACADFunctions.UnhighlightAllEntities(tr);

                tr.Commit();
            }

            // The keyword and filter key are copied back once more so that the saved function
            // settings match the general settings, even on the path with no selection.
            settingsFunction.Keyword = settings.Keyword;
            settingsFunction.FilterKey = settings.FilterKey;
            settingsCol.ReplaceSettings(settingsFunction, settings);
            Settings.GenSettingsFunctions.SaveSettings(appDataObject.appData, settingsCol);
        }

        // Apart from the command, so that the work before and after the dialog runs where its WPF types cannot load.
        private static bool ShowCreateProfileSettingsInDialog(Settings.SettingsCreateProfileOfPipes settingsFunction, out string profileName, out string layerName, out string styleName, out string labelSetName)
        {
            // The view model is built from the function settings, so the dialog opens with the
            // stored elevation and alignment modes and the object name formatted by the command.
            var vmSettingsCreateProfileOfPipes = new PipeNetworkTools.UI.ViewModels.VmSettingsCreateProfileOfPipes(settingsFunction, appDataObject.appData.AppName);
            vmSettingsCreateProfileOfPipes.CommandIconPath = Graphics.Commands.CreateProfilePipes;
            vmSettingsCreateProfileOfPipes.MenuVisibility = false;
            MELMEVEX_AppCoreResources.UI.Dlg_Container win = new MELMEVEX_AppCoreResources.UI.Dlg_Container(new PipeNetworkTools.UI.Views.UcCreateProfileSettings() { DataContext = vmSettingsCreateProfileOfPipes }, vmSettingsCreateProfileOfPipes);

            // The window is modal and owned by the AutoCAD main window, so the values below are
            // read only after the user closes it.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, win, true);
            profileName = vmSettingsCreateProfileOfPipes.ProfileName;
            layerName = vmSettingsCreateProfileOfPipes.SelectedObjectLayer;
            styleName = vmSettingsCreateProfileOfPipes.SelectedObjectStyle;
            labelSetName = vmSettingsCreateProfileOfPipes.SelectedSpecial;
            // Both modes are written back whatever the dialog result, so a cancelled dialog still
            // changes settingsFunction, and the command then saves it.
            settingsFunction.ElevationMode = vmSettingsCreateProfileOfPipes.ElevationMode;
            settingsFunction.AlignModeUseGlobals = vmSettingsCreateProfileOfPipes.AlignModeUseGlobals;
            // DialogResult is a nullable bool, so a window closed without a result counts as
            // cancelled, just like false.
            return win.DialogResult == true;
        }

        /// <summary>
        /// Creates the profile through the pipes with the values confirmed in the settings dialog.
        /// False when the command was cancelled and the transaction aborted.
        /// </summary>
        private static bool CreateProfileOfPipes(Autodesk.AutoCAD.EditorInput.Editor myEd, Autodesk.AutoCAD.DatabaseServices.Transaction tr, Autodesk.Civil.DatabaseServices.ProfileView pView, Autodesk.Civil.DatabaseServices.Alignment al,
            Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection myPipes, string profileName, string layerName, string styleName, string labelSetName, Settings.SettingsCreateProfileOfPipes settingsFunction, SettingsGlobals settingsGlobals)
        {
            // The active document is needed again for the structure width lookups in the fallback
            // path below.
            Autodesk.AutoCAD.ApplicationServices.Document myDwg = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            var layerId = GenACADFunctions.GetLayerIdByName(layerName);
            var profileStyleId = GenC3DFunctions.GetProfileStyleByName(styleName);
            var labelStyleId = GenC3DFunctions.GetProfileLabelSetStyleByName(labelSetName);

            // The command cancels only when all three names fail to resolve; if one or two
            // resolve, the profile is still created and the null ids are passed on.
            if (layerId == Autodesk.AutoCAD.DatabaseServices.ObjectId.Null && profileStyleId == Autodesk.AutoCAD.DatabaseServices.ObjectId.Null
                && labelStyleId == Autodesk.AutoCAD.DatabaseServices.ObjectId.Null)
            {
                myEd.WriteMessage(Environment.NewLine + RaldaTia.Localization.StringResources.CommandCancelled);

                GenACADFunctions.UnhighlightAllEntities(tr);

                tr.Abort();
                return false;
            }


            //
            // Create profile
            //
            
            Autodesk.Civil.DatabaseServices.Profile pProf = null;
            try
            {
                // The profile is created empty on the view's own alignment and then opened for
                // write so that PVIs can be added after every pipe is processed.
                var pProfId = Autodesk.Civil.DatabaseServices.Profile.CreateByLayout(profileName, pView.AlignmentId, layerId, profileStyleId, labelStyleId);
                pProf = pProfId.GetObject(Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite) as Autodesk.Civil.DatabaseServices.Profile;

                // allPVIs collects station and elevation pairs, and allOffset collects the offset
                // of every pipe end; the offsets decide whether the user is asked about
                // projection.
                List<Tuple<double, double>> allPVIs = new List<Tuple<double, double>>();
                List<double> allOffset = new List<double>();

                for (int i = 0; i <= myPipes.Count - 1; i++)
                {
                    Autodesk.AutoCAD.DatabaseServices.ObjectId pipeObjectId = myPipes[i];
                    Autodesk.AutoCAD.DatabaseServices.Entity pPipe = pipeObjectId.GetObject(Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity;
                    // The exact type is compared, so structures and any other entity in the
                    // selection add no points and no offsets.
                    if (pPipe.GetType() == typeof(Autodesk.Civil.DatabaseServices.Pipe))
                    {
                        Autodesk.Civil.DatabaseServices.Pipe pipe = (Autodesk.Civil.DatabaseServices.Pipe)pPipe;
                        double startStation = 0.0;
                        double startOffset = 0.0;
                        double endStation = 0.0;
                        double endOffset = 0.0;
                        // Each structure gives the points where the pipe crosses its outline; the
                        // number of points decides which of the paths below is used.
                        Autodesk.AutoCAD.Geometry.Point3dCollection pipeInt1 = 
                            GenMath.GetPipeIntersectionsOfStructure(pipe.ObjectId, pipe.StartStructureId);
                        Autodesk.AutoCAD.Geometry.Point3dCollection pipeInt2 = 
                            GenMath.GetPipeIntersectionsOfStructure(pipe.ObjectId, pipe.EndStructureId);

                        double startStructureWidth = 0.0;
                        double endStructureWidth = 0.0;

                        // Get elevations of pipe intersections on main axis
                        double startElevation = GenPipeNetworkFunctions.GetElevOnMainAtPoint
                            (pipe, new Autodesk.AutoCAD.Geometry.Point2d(pipe.StartPoint.X, pipe.StartPoint.Y));
                        double endElevation = GenPipeNetworkFunctions.GetElevOnMainAtPoint
                            (pipe, new Autodesk.AutoCAD.Geometry.Point2d(pipe.EndPoint.X, pipe.EndPoint.Y));

                        // calculate is set when either structure gives null or a count other than
                        // one or two; the fallback then replaces the stations and elevations of
                        // both ends, even the one that was resolved.
                        bool calculate = false;
                        if (pipeInt1 != null)
                        {
                            if (pipeInt1.Count == 1)
                            {
                                // A single crossing point supplies both the station and offset and
                                // the main axis elevation of the start end.
                                al.StationOffset(pipeInt1[0].X, pipeInt1[0].Y, ref startStation, ref startOffset);
                                startElevation = GenPipeNetworkFunctions.GetElevOnMainAtPoint
                                    (pipe, new Autodesk.AutoCAD.Geometry.Point2d(pipeInt1[0].X, pipeInt1[0].Y));
                            }
                            else
                            {
                                if (pipeInt1.Count == 2)
                                {
                                    // With two crossings, the point farther from the pipe's start
                                    // point is taken, as for the end structure. With distances of
                                    // 0.4 for the first point and 0.9 for the second, the second
                                    // point is used.
                                    if (pipeInt1[0].DistanceTo(pipe.StartPoint) < pipeInt1[1].DistanceTo(pipe.StartPoint))
                                    {
                                        al.StationOffset(pipeInt1[1].X, pipeInt1[1].Y, ref startStation, ref startOffset);
                                        startElevation = GenPipeNetworkFunctions.GetElevOnMainAtPoint
                                            (pipe, new Autodesk.AutoCAD.Geometry.Point2d(pipeInt1[1].X, pipeInt1[1].Y));
                                    }
                                    else
                                    {
                                        al.StationOffset(pipeInt1[0].X, pipeInt1[0].Y, ref startStation, ref startOffset);
                                        startElevation = GenPipeNetworkFunctions.GetElevOnMainAtPoint
                                            (pipe, new Autodesk.AutoCAD.Geometry.Point2d(pipeInt1[0].X, pipeInt1[0].Y));
                                    }
                                }
                                else calculate = true;
                            }
                        }
                        else { calculate = true; }


                        // The end structure is handled in the same way as the start structure, and
                        // its results go to endStation, endOffset and endElevation.
                        if (pipeInt2 != null)
                        {
                            if (pipeInt2.Count == 1)
                            {
                                al.StationOffset(pipeInt2[0].X, pipeInt2[0].Y, ref endStation, ref endOffset);
                                endElevation = GenPipeNetworkFunctions.GetElevOnMainAtPoint
                                    (pipe, new Autodesk.AutoCAD.Geometry.Point2d(pipeInt2[0].X, pipeInt2[0].Y));
                            }
                            else
                            {
                                if (pipeInt2.Count == 2)
                                {
                                    // The end structure's two intersections are compared
                                    // by distance from the pipe's end point, and the
                                    // farther one, the wall the pipe reaches first, is taken.
                                    if (pipeInt2[0].DistanceTo(pipe.EndPoint) < pipeInt2[1].DistanceTo(pipe.EndPoint))
                                    {
                                        al.StationOffset(pipeInt2[1].X, pipeInt2[1].Y, ref endStation, ref endOffset);
                                        endElevation = GenPipeNetworkFunctions.GetElevOnMainAtPoint
                                            (pipe, new Autodesk.AutoCAD.Geometry.Point2d(pipeInt2[1].X, pipeInt2[1].Y));
                                    }
                                    else
                                    {
                                        al.StationOffset(pipeInt2[0].X, pipeInt2[0].Y, ref endStation, ref endOffset);
                                        endElevation = GenPipeNetworkFunctions.GetElevOnMainAtPoint
                                            (pipe, new Autodesk.AutoCAD.Geometry.Point2d(pipeInt2[0].X, pipeInt2[0].Y));
                                    }
                                }
                                else calculate = true;
                            }
                        }
                        else { calculate = true; }

                        // The mode is the global AlignPipesMode when AlignModeUseGlobals is set,
                        // otherwise the function's ElevationMode; the same choice is used for both
                        // ends and again in the fallback.
                        startElevation = GenPipeNetworkFunctions.CalculatePipeOutputElevation(pipe, startElevation,
                            settingsFunction.AlignModeUseGlobals ? settingsGlobals.AlignPipesMode : settingsFunction.ElevationMode);
                        endElevation = GenPipeNetworkFunctions.CalculatePipeOutputElevation(pipe, endElevation,
                            settingsFunction.AlignModeUseGlobals ? settingsGlobals.AlignPipesMode : settingsFunction.ElevationMode);

                        // The fallback starts from the pipe's own end points and moves both
                        // stations inward by the widths of the structures.
                        if (calculate)
                        {
                            al.StationOffset(pipe.StartPoint.X, pipe.StartPoint.Y, ref startStation, ref startOffset);
                            al.StationOffset(pipe.EndPoint.X, pipe.EndPoint.Y, ref endStation, ref endOffset);

                            startStructureWidth = GenPipeNetworkFunctions.GetPipeStartStructureWidth(myDwg, pipe.ObjectId);
                            endStructureWidth = GenPipeNetworkFunctions.GetPipeEndStructureWidth(myDwg, pipe.ObjectId);

                            // For start 100, end 150 and widths 1.2 and 1.5, the result is 101.2
                            // and 148.5; when the stations run the other way, the signs are
                            // swapped so the points still move toward each other.
                            if (startStation < endStation) { startStation = startStation + startStructureWidth; endStation = endStation - endStructureWidth; }
                            else { startStation = startStation - startStructureWidth; endStation = endStation + endStructureWidth; }
                            // These calls overwrite the elevations adjusted above, so in the
                            // fallback only the mode-based pipe end elevations are used.
                            startElevation = GenPipeNetworkFunctions.GetPipeStartElevation(pipe,
                                settingsFunction.AlignModeUseGlobals ? settingsGlobals.AlignPipesMode : settingsFunction.ElevationMode);
                            endElevation = GenPipeNetworkFunctions.GetPipeEndElevation(pipe,
                                settingsFunction.AlignModeUseGlobals ? settingsGlobals.AlignPipesMode : settingsFunction.ElevationMode); 
                            // The width times the slope shifts each elevation along the pipe's
                            // grade. With a slope of 0.02 and a start width of 1.2, the lower
                            // start rises by 0.024.
                            if (startElevation < endElevation) { startElevation = startElevation + (startStructureWidth * pipe.Slope); endElevation = endElevation - (endStructureWidth * pipe.Slope); }
                            else { startElevation = startElevation - (startStructureWidth * pipe.Slope); endElevation = endElevation + (endStructureWidth * pipe.Slope); }

                        }

                        // Both offsets are recorded whichever path gave them, so the offset spread
                        // covers every end of every pipe.
                        allOffset.Add(startOffset);
                        allOffset.Add(endOffset);

                        int startNumber = 0;
                        int endNumber = 0;
                        // Duplicates are found by exact double equality against the points from
                        // earlier pipes only; both counts are taken before either end of this pipe
                        // is added, so a shared structure between two pipes adds one PVI.
                        for (int j = 0; j <= allPVIs.Count - 1; j++)
                        {
                            if (allPVIs[j].Item1 == startStation) startNumber = startNumber + 1;
                            if (allPVIs[j].Item1 == endStation) endNumber = endNumber + 1;
                        }

                        if (startNumber == 0) { Tuple<double, double> station = new Tuple<double, double>(startStation, startElevation); allPVIs.Add(station); }
                        if (endNumber == 0) { Tuple<double, double> station = new Tuple<double, double>(endStation, endElevation); allPVIs.Add(station); }
                    }
                }

                // Any nonzero spread, however small, triggers the question; for offsets 0, 0 and
                // 0.001 the user is asked. With no pipe in the selection the list is empty, Max
                // throws, and the outer catch reports the failure and aborts.
                if (allOffset.Max() - allOffset.Min() != 0 && MELMEVEX_AppCoreResources.Core.UiUtility.ShowMessageBoxQuestion(appDataObject.appData.AppName,
                    MessageStrings.MessagePipesOffsetFromAlignment, MessageStrings.MessageProjectingOffsetFromAlignment, null) != MELMEVEX_AppCoreResources.Core.MelmevexMessageBox.MelmevexMessageBoxResults.Yes)
                {
                    myEd.WriteMessage(Environment.NewLine + RaldaTia.Localization.StringResources.CommandCancelled);

                    GenACADFunctions.UnhighlightAllEntities(tr);

                    tr.Abort();
                    return false;
                }

                // The points are sorted by station because the pipes can come in any order and a
                // pipe's stations can run backward along the alignment.
                allPVIs.Sort((p, q) => p.Item1.CompareTo(q.Item1));

                for (int i = 0; i <= allPVIs.Count - 1; i++)
                {
                    // A point the profile rejects with ArgumentException is reported with its
                    // station and elevation, and is then skipped while the rest are still added.
                    try { pProf.PVIs.AddPVI(allPVIs[i].Item1, allPVIs[i].Item2); }
                    catch (ArgumentException)
                    {
                        myEd.WriteMessage(Environment.NewLine + string.Format(RaldaTia.Localization.ErrorMessages.ErrorCreatingProfile, allPVIs[i].Item1, allPVIs[i].Item2));
                    }
                }
            }
            catch (Exception e)
            {
                // Any other exception, including one from profile creation or the empty offset
                // list, is reported, highlights are cleared and the transaction is aborted, so the
                // caller must not commit.
                myEd.WriteMessage(Environment.NewLine + RaldaTia.Localization.ErrorMessages.ErrorCreatingProfile + ": " + e.Message);

                GenACADFunctions.UnhighlightAllEntities(tr);

                tr.Abort();
                return false;
            }
            // True leaves the transaction open, and the command commits it after it clears
            // highlights.
            return true;
        }
    }
}
