/*
 * Two Civil 3D commands edit pipe network structures and a third opens the settings dialog; a
 * static helper converts a pipe elevation between alignment references. Each command constructs
 * the shared app object on first use, checks the licence, loads the settings collection and copies
 * the command's saved selection keyword and filter into the general settings, falling back to
 * global defaults when they are empty. The selection helper then returns the chosen structures,
 * the command edits them, and the keyword, filter and last-used values are written back and saved.
 * The rim elevation command collects failures in the static errorItems list, which ShowErrorItems
 * displays and MenuExportClick writes to a text file.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Civil.Settings;
using Autodesk.Civil.DatabaseServices;
using System.IO;
using PipeNetworkTools.UI;
using PipeNetworkToolsCore;

namespace PipeNetworkTools
{
    public partial class PipeNetworkToolsCommands : IExtensionApplication
    {
        /// <summary>
        /// Shifts an elevation by half the pipe's inner size, with or without the wall thickness,
        /// according to the alignment mode. Circular pipes use InnerDiameterOrWidth and all other
        /// shapes use InnerHeight. Example for a circular pipe with inner diameter 1.0, wall 0.1
        /// and convElev 100: Invert gives 100, OutsourseInvert 100.6, Centerline 100.5,
        /// OutsourseCrown 99.5 and Crown 99.4.
        /// </summary>
        public static double DisplayPipeElevation(Pipe Pipe, double convElev, Settings.Enums.AlignMode alignMode)
        {
            // If the mode matches none of the five cases, this 0.0 is returned unchanged.
            var dispElev = 0.0;
            if (Pipe.CrossSectionalShape == SweptShapeType.Circular) //Changed to accommodate oval and box culverts.
            {
                if (alignMode == Settings.Enums.AlignMode.Invert)
                {
                    dispElev = convElev;
                }
                if (alignMode == Settings.Enums.AlignMode.OutsourseInvert)
                {
                    dispElev = convElev + Pipe.InnerDiameterOrWidth / 2 + Pipe.WallThickness;
                }
                if (alignMode == Settings.Enums.AlignMode.Centerline)
                {
                    dispElev = convElev + Pipe.InnerDiameterOrWidth / 2;
                }
                if (alignMode == Settings.Enums.AlignMode.OutsourseCrown)
                {
                    dispElev = convElev - Pipe.InnerDiameterOrWidth / 2;
                }
                if (alignMode == Settings.Enums.AlignMode.Crown)
                {
                    dispElev = convElev - Pipe.InnerDiameterOrWidth / 2 - Pipe.WallThickness;
                }
            }
            else
            {
                if (alignMode == Settings.Enums.AlignMode.Invert)
                {
                    dispElev = convElev;
                }

                if (alignMode == Settings.Enums.AlignMode.OutsourseInvert)
                {
                    // For a box with inner height 2.0, wall 0.2 and convElev 50, this gives 50 +
                    // 1.0 + 0.2 = 51.2.
                    dispElev = convElev + Pipe.InnerHeight / 2 + Pipe.WallThickness;
                }

                if (alignMode == Settings.Enums.AlignMode.Centerline)
                {
                    dispElev = convElev + Pipe.InnerHeight / 2;
                }

                if (alignMode == Settings.Enums.AlignMode.OutsourseCrown)
                {
                    dispElev = convElev - Pipe.InnerHeight / 2;
                }

                if (alignMode == Settings.Enums.AlignMode.Crown)
                {
                    dispElev = convElev - Pipe.InnerHeight / 2 - Pipe.WallThickness;
                }
            }
            return dispElev;
        }

        /// <summary>
        /// Sets structure rim elevations, or switches structures to follow the surface with an
        /// adjustment value, for all selected structures at once or one structure at a time.
        /// </summary>
        [CommandMethod("MELMEVEX_SetRimElevations")]
        public static void SetRimElevationsCommand()
        {
            // appDataObject is static and shared by every command in this class, so it is created
            // only on the first call in a session.
            if (appDataObject == null)
            {
                appDataObject = new PipeNetworkToolsApp();
            }
            if(RaldaTia.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                Document myDwg = Application.DocumentManager.MdiActiveDocument;
                Editor myEd = Application.DocumentManager.MdiActiveDocument.Editor;
                Database myDB = Application.DocumentManager.MdiActiveDocument.Database;

                // A null collection means the settings file could not be read, so the command
                // stops before any prompt.
                var settingsCollection = appDataObject.ReadSettings(false, "");

                if (settingsCollection == null)
                {
                    MELMEVEX_AppCoreResources.Core.UiUtility.ShowMessageBoxError(appDataObject.appData.AppName,
                        MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings,
                        string.Format(MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName), null);
                    return;
                }

                var settingsGeneral = (Settings.SettingsGeneral)settingsCollection.GetSettingsByType(typeof(Settings.SettingsGeneral));

                var settingsSetRimElev = (Settings.SettingsSetRimElevations)settingsCollection.GetSettingsByType(typeof(Settings.SettingsSetRimElevations));

                var settingsGlobal = (Settings.SettingsGlobals)settingsCollection.GetSettingsByType(typeof(Settings.SettingsGlobals));

                // The first run has no rim elevation settings stored, so defaults are created and
                // placed in the collection so that the later ReplaceSettings and save include
                // them.
                if (settingsSetRimElev == null)
                {
                    settingsSetRimElev = new Settings.SettingsSetRimElevations();
                    settingsCollection.ReplaceSettings(settingsSetRimElev);
                }

                // The general settings object carries the keyword and filter into the selection
                // helper; they are copied back to the command's own settings at the end.
                settingsGeneral.Keyword = settingsSetRimElev.Keyword;
                settingsGeneral.FilterKey = settingsSetRimElev.FilterKey;


                // An empty keyword falls back to the global selection mode, or to the network
                // keyword when the user is not prompted for a mode. An empty filter becomes Yes
                // only when filtering is prompted for and the global filtering is Yes; otherwise
                // it becomes No.
                if (settingsGeneral.Keyword == "" ||
                    settingsGeneral.FilterKey == "")
                {
                    if (settingsGeneral.Keyword == "")
                    {
                        if (settingsGlobal.PromptForSelectionMode)
                        {
                            settingsGeneral.Keyword = settingsGlobal.PromptSelectionMode.ToString();
                        }
                        else
                        {
                            settingsGeneral.Keyword = RaldaTia.Localization.Keywords.KeywordNetwork;
                        }
                    }
                    if (settingsGeneral.FilterKey == "")
                    {
                        if (settingsGlobal.PromptForSelectionFiltering)
                        {
                            if (settingsGlobal.SelectionFiltering == Settings.Enums.YesNo.Yes)
                            {
                                settingsGeneral.FilterKey = RaldaTia.Localization.Keywords.KeywordYes;
                            }
                            else
                            {
                                settingsGeneral.FilterKey = RaldaTia.Localization.Keywords.KeywordNo;
                            }
                        }
                        else
                        {
                            settingsGeneral.FilterKey = RaldaTia.Localization.Keywords.KeywordNo;
                        }
                    }
                }

                // errorItems is a static field that the error dialog and the export command also
                // read, so it is reset here to hold only this run's failures.
                errorItems = new List<string>();
                PromptKeywordOptions pKeyOpts = new PromptKeywordOptions("");
                pKeyOpts.Message = Environment.NewLine + RaldaTia.Localization.PromptStrings.PromptSelectHowToApplyValuesToStructure;
                pKeyOpts.Keywords.Add(RaldaTia.Localization.Keywords.KeywordAll);
                pKeyOpts.Keywords.Add(RaldaTia.Localization.Keywords.KeywordIndividual);
                // The saved Mode becomes the default only when it matches one of the two keywords;
                // otherwise the first keyword, All, is the default.
                if (GenSelectionPrompts.CheckKeyWordListForValue(pKeyOpts.Keywords, settingsSetRimElev.Mode))
                {
                    pKeyOpts.Keywords.Default = settingsSetRimElev.Mode;
                }
                else
                {
                    pKeyOpts.Keywords.Default = pKeyOpts.Keywords[0].DisplayName;
                }
                pKeyOpts.AllowNone = false;
                // The All or Individual choice is asked before the structures are selected. Its
                // result is only tested afterwards, so a result matching neither keyword skips
                // both branches while the update and the settings save below still run.
                PromptResult pKeyRes = myDwg.Editor.GetKeywords(pKeyOpts);

                // Saved values become the defaults for the elevation and adjustment prompts, and
                // the values entered in this run are saved back at the end.
                double dblNewRimElevation = Convert.ToDouble(settingsSetRimElev.LastUsedElevation);
                double dblNewAdjValue = Convert.ToDouble(settingsSetRimElev.AdjustValue);
                Settings.Enums.SelectionMode mySelectionMode = Settings.Enums.SelectionMode.NA;
                bool blnSelectAllNets = false;

                // Limits selection to structures and allows several items, network selection,
                // alignments and the optional filter. The helper takes this object by reference
                // and may change the keyword and filter fields.
                SelectionHelperData objSelHelperData = new SelectionHelperData()
                {
                    myDwg = myDwg,
                    myEd = myEd,
                    kwordname = settingsGeneral.Keyword,
                    fwordname = settingsGeneral.FilterKey,
                    pipeOnly = false,
                    structureOnly = true,
                    pipeOrStructure = false,
                    inclSettings = false,
                    settingsTab = 0,
                    inclNetworkKeyword = true,
                    singleNetworkSelection = false,
                    inclMultiple = true,
                    inclFilter = settingsGlobal.PromptForSelectionFiltering,
                    selectionMode = mySelectionMode,
                    allNetworks = blnSelectAllNets,
                    retProfObjIdColl = PipeNetworkToolsGlobals.profPartIdColl,
                    inclAlignments = true,
                    SettingsType = typeof(Settings.SettingsSetRimElevations),
                    settingsCollection = settingsCollection
                };

                ObjectIdCollection retResults = SelectionHelper.PrimarySelectionHelper(ref objSelHelperData);

                // The keyword and filter the user settled on during selection are kept so that
                // they become the defaults next time.
                settingsGeneral.Keyword = objSelHelperData.kwordname;
                settingsGeneral.FilterKey = objSelHelperData.fwordname;

                // A null result ends the command without updating structures or saving settings.
                if (retResults == null)
                {
                    return;
                }

                // In All mode a single prompt supplies one value, which is applied to every
                // selected structure.
                if (pKeyRes.StringResult == RaldaTia.Localization.Keywords.KeywordAll) //the keyword is _All
                {
                    double dblValue = 0;
                    dblValue = GenSelectionPrompts.PromptForElevationAdjustment(myDwg, RaldaTia.Localization.PromptStrings.PromptEnterSurfaceAdjustmentOrRimElevation + ": ", dblNewRimElevation, true);
                    // The prompt signals cancel and the surface choice with the two fixed sentinel
                    // values tested here rather than with a separate status.
                    if (dblValue == -999999999.0)//Prompt was Cancelled
                    {
                        myEd.WriteMessage(RaldaTia.Localization.StringResources.CommandCancelled);
                        GenACADFunctions.UnhighlightAllEntities();
                        return;
                    }
                    else if (dblValue == -888888888.0) //Surface chosen
                    {
                        // A second prompt asks for the adjustment value and defaults to the last
                        // saved one.
                        dblNewAdjValue = GenSelectionPrompts.PromptForElevationAdjustment(myDwg, RaldaTia.Localization.PromptStrings.PromptEnterSurfaceAdjustment + ": ", dblNewAdjValue, false);
                        foreach (ObjectId thisStructureID in retResults)
                        {
                            GenPipeNetworkFunctions.setStructureSurfAdj(thisStructureID, true);
                            myEd.WriteMessage(Environment.NewLine +
                                string.Format(RaldaTia.Localization.MessageStrings.MessageStructureSurfaceAdjustmentSetting,
                                GenPipeNetworkFunctions.GetObjectName(thisStructureID), RaldaTia.Localization.Keywords.KeywordTrue));

                            // Both sentinels are at or below -888888888.0, so a cancelled or
                            // surface result from the adjustment prompt leaves each structure's
                            // existing adjustment value untouched.
                            if (dblNewAdjValue > -888888888.0)
                            {
                                GenPipeNetworkFunctions.setStructureSurfAdjValue(thisStructureID, dblNewAdjValue);
                                myEd.WriteMessage(" " +
                                    string.Format(RaldaTia.Localization.MessageStrings.MessageStructureAdjustmentValue, dblNewAdjValue.ToString()));
                            }
                            myEd.WriteMessage("... ");
                        }
                    }
                    else //If Not Surface
                    {
                        // The entered elevation is kept so that it is saved as the next default.
                        dblNewRimElevation = dblValue;
                        foreach (ObjectId thisStructureID in retResults)
                        {
                            GenPipeNetworkFunctions.setStructureSurfAdj(thisStructureID, false);
                            myEd.WriteMessage(Environment.NewLine + string.Format(RaldaTia.Localization.MessageStrings.MessageStructureSurfaceAdjustmentSetting,
                                GenPipeNetworkFunctions.GetObjectName(thisStructureID), RaldaTia.Localization.Keywords.KeywordFalse));
                            GenPipeNetworkFunctions.setStructureRimElev(thisStructureID, dblNewRimElevation);
                            double dblActualRim = 0;
                            // After setting the rim, the structure is read back; blnRes is false
                            // when the stored rim differs from the requested one, and dblActualRim
                            // receives the stored value.
                            var blnRes = GenPipeNetworkFunctions.verifyStructureRimElev(thisStructureID, dblNewRimElevation, ref dblActualRim);
                            // The actual rim is rounded to the drawing's standard elevation
                            // precision before it is shown, so the message matches how elevations
                            // are displayed.
                            dblActualRim = Math.Round(dblActualRim, GenC3DFunctions.getStandardElevationRoundingPrec());
                            // In All mode, failures are only collected and shown together after
                            // the loop, so the user is not interrupted for each structure.
                            if (!blnRes)
                            {
                                string errStr = Environment.NewLine +
                                    string.Format(RaldaTia.Localization.MessageStrings.MessageStructureRimAdjustmentCannotSet,
                                        GenPipeNetworkFunctions.GetObjectName(thisStructureID), dblNewRimElevation, dblActualRim);
                                errorItems.Add(errStr);
                            }
                            else
                            {
                                myEd.WriteMessage(Environment.NewLine +
                                    string.Format(RaldaTia.Localization.MessageStrings.MessageStructureName, GenPipeNetworkFunctions.GetObjectName(thisStructureID)) + " " +
                                    string.Format(RaldaTia.Localization.MessageStrings.MessageRimElevationSetTo, dblNewRimElevation));
                            }
                        }
                    }
                }

                // Individual mode prompts once for each structure. The default for each prompt is
                // the last rim elevation entered, so the same value can be repeated by accepting
                // the default.
                if (pKeyRes.StringResult == RaldaTia.Localization.Keywords.KeywordIndividual) //the keyword is _Individual
                {
                    bool commandCancelled = false;
                    foreach (ObjectId thisStructureID in retResults)
                    {
                        bool tryAgain;
                        // The do-while repeats the prompt for the same structure when the user
                        // asks to retry after a rim value could not be set.
                        do
                        {
                            tryAgain = false;
                            myEd.WriteMessage(Environment.NewLine +
                                string.Format(RaldaTia.Localization.MessageStrings.MessageStructureName, GenPipeNetworkFunctions.GetObjectName(thisStructureID)) + ": ");
                            double dblValue = 0; double dblActualRim = 0;
                            dblValue = GenSelectionPrompts.PromptForElevationAdjustment(myDwg, RaldaTia.Localization.PromptStrings.PromptEnterSurfaceAdjustmentOrRimElevation + ": ", dblNewRimElevation, true);
                            if (dblValue == -999999999.0)//Prompt was Cancelled
                            {
                                myEd.WriteMessage(RaldaTia.Localization.StringResources.CommandCancelled);
                                GenACADFunctions.UnhighlightAllEntities();
                                // Setting this flag ends the do-while, because tryAgain is false,
                                // and the check after it leaves the foreach. Structures already
                                // handled keep their changes.
                                commandCancelled = true;
                            }
                            else if (dblValue == -888888888.0) //Surface chosen
                            {
                                dblNewAdjValue = GenSelectionPrompts.PromptForElevationAdjustment(myDwg, RaldaTia.Localization.MessageStrings.MessageSurfaceAdjustmentValue + ": ", dblNewAdjValue, false);
                                GenPipeNetworkFunctions.setStructureSurfAdj(thisStructureID, true);
                                myEd.WriteMessage(Environment.NewLine + string.Format(RaldaTia.Localization.MessageStrings.MessageStructureSurfaceAdjustmentSetting,
                                    GenPipeNetworkFunctions.GetObjectName(thisStructureID), RaldaTia.Localization.Keywords.KeywordTrue));
                                if (dblNewAdjValue > -888888888.0)
                                {
                                    GenPipeNetworkFunctions.setStructureSurfAdjValue(thisStructureID, dblNewAdjValue);
                                    myEd.WriteMessage(RaldaTia.Localization.MessageStrings.MessageStructureAdjustmentValue, dblNewAdjValue.ToString());
                                }
                                myEd.WriteMessage("... ");
                            }
                            else //If Not Surface
                            {
                                // Updating the shared default means the next structure's prompt
                                // offers this elevation.
                                dblNewRimElevation = dblValue;
                                GenPipeNetworkFunctions.setStructureSurfAdj(thisStructureID, false);
                                errorItems.Add(string.Format(RaldaTia.Localization.MessageStrings.MessageStructureSurfaceAdjustmentSetting,
                                    GenPipeNetworkFunctions.GetObjectName(thisStructureID), RaldaTia.Localization.Keywords.KeywordFalse));
                                myEd.WriteMessage(Environment.NewLine + string.Format(RaldaTia.Localization.MessageStrings.MessageStructureSurfaceAdjustmentSetting,
                                    GenPipeNetworkFunctions.GetObjectName(thisStructureID), RaldaTia.Localization.Keywords.KeywordFalse));

                                GenPipeNetworkFunctions.setStructureRimElev(thisStructureID, dblNewRimElevation);
                                dblActualRim = 0;
                                var blnRes = GenPipeNetworkFunctions.verifyStructureRimElev(thisStructureID, dblNewRimElevation, ref dblActualRim);
                                dblActualRim = Math.Round(dblActualRim, GenC3DFunctions.getStandardElevationRoundingPrec());
                                if (!blnRes)
                                {
                                    string message = Environment.NewLine +
                                        string.Format(RaldaTia.Localization.MessageStrings.MessageStructureRimAdjustmentCannotSet,
                                            GenPipeNetworkFunctions.GetObjectName(thisStructureID), dblNewRimElevation, dblActualRim);

                                    // When the rim cannot be set, the user is asked whether to
                                    // enter a different value. Yes repeats the prompt for this
                                    // structure; any other answer reports the rim that was
                                    // actually stored and moves on.
                                    if (MELMEVEX_AppCoreResources.Core.UiUtility.ShowMessageBoxQuestion(appDataObject.appData.AppName, RaldaTia.Localization.PromptStrings.PromptEnterDifferentRimElevation,
                                        message, null) == MELMEVEX_AppCoreResources.Core.MelmevexMessageBox.MelmevexMessageBoxResults.Yes)
                                    {
                                        tryAgain = true;
                                    }
                                    else
                                    {
                                        myEd.WriteMessage(Environment.NewLine +
                                            string.Format(RaldaTia.Localization.MessageStrings.MessageStructureName, //Structure {0}
                                                GenPipeNetworkFunctions.GetObjectName(thisStructureID)) + " " +
                                            string.Format(RaldaTia.Localization.MessageStrings.MessageRimElevationSetTo, dblActualRim)); //Rim Elevation Set To: {0}
                                    }
                                }
                                else
                                {
                                    myEd.WriteMessage(Environment.NewLine +
                                        string.Format(RaldaTia.Localization.MessageStrings.MessageStructureName, //Structure {0}
                                            GenPipeNetworkFunctions.GetObjectName(thisStructureID)) + " " +
                                        string.Format(RaldaTia.Localization.MessageStrings.MessageRimElevationSetTo, dblNewRimElevation)); //Rim Elevation Set To: {0}
                                }
                            }
                        } while (tryAgain);

                        // A cancel stops the remaining structures from being prompted, but control
                        // still reaches the update and the settings save below.
                        if (commandCancelled)
                        {
                            break;
                        }
                    }
                }

                // The update runs on every selected structure, including those skipped after a
                // cancel in Individual mode.
                GenPipeNetworkFunctions.UpdateStructures(retResults);

                // The error dialog opens only when at least one message was collected in this run.
                if (errorItems.Count > 0)
                {
                    ShowErrorItems();
                }

                // The chosen keyword, filter, last rim elevation and adjustment value are stored
                // so that they become the defaults for the next run.
                settingsSetRimElev.Keyword = settingsGeneral.Keyword;
                settingsSetRimElev.FilterKey = settingsGeneral.FilterKey;
                settingsSetRimElev.LastUsedElevation = dblNewRimElevation;
                settingsSetRimElev.AdjustValue = dblNewAdjValue;
                // Both the command's settings and the general settings are put back into the
                // collection before the whole collection is saved.
                settingsCollection.ReplaceSettings(settingsSetRimElev, settingsGeneral);
                Settings.GenSettingsFunctions.SaveSettings(appDataObject.appData, settingsCollection);
            }//FlexApp License Check
        }

        // Kept apart from the command so that it runs where the dialog's WPF types cannot load.
        private static void ShowErrorItems()
        {
            // Builds the view model for a list dialog that shows the collected errorItems with the
            // error icon.
            MELMEVEX_AppCoreResources.Core.VmEntitySelector vmEntSel = new MELMEVEX_AppCoreResources.Core.VmEntitySelector(appDataObject.appData.AppName, RaldaTia.Localization.UIStrings.TitleErrorReporting, errorItems, Graphics.Icons.ErrorComment);
            vmEntSel.WindowIconPath = Graphics.Ui.AppLogo;
            vmEntSel.CommandIconPath = Graphics.Ui.AppLogo;
            // Only the apply button, labelled OK, remains, so the dialog can only be closed, not
            // cancelled.
            vmEntSel.HideButtonCancel = true;
            vmEntSel.MenuVisibility = false;
            vmEntSel.ButtonApplyText = MELMEVEX_AppCoreResources.Localization.Translation.Label_Ok;
            vmEntSel.MenuVisibility = true;
            // The menu's first button exports the list, and buttons two and three get no text and
            // no command.
            vmEntSel.MenuButton1Text = RaldaTia.Localization.Keywords.KeywordExport;
            vmEntSel.MenuButton1Click = MenuExportClick;
            vmEntSel.MenuButton2Text = "";
            vmEntSel.MenuButton2Click = null;
            vmEntSel.MenuButton3Text = "";
            vmEntSel.MenuButton3Click = null;
            MELMEVEX_AppCoreResources.UI.Dlg_Container objDlg = new MELMEVEX_AppCoreResources.UI.Dlg_Container(
                new MELMEVEX_AppCoreResources.UI.UC_ObjectListBox(),
                vmEntSel
            );
            // The dialog is modal and owned by the main application window, so the command waits
            // until it is closed.
            Application.ShowModalWindow(Application.MainWindow.Handle, objDlg, true);
        }

        /// <summary>
        /// Builds the export command once and caches it in _menuExportSettingsClick, so later
        /// dialogs reuse the same command object.
        /// </summary>
        private static System.Windows.Input.ICommand MenuExportClick
        {
            get
            {
                return _menuExportSettingsClick ?? (_menuExportSettingsClick = new MELMEVEX_AppCoreResources.Core.RelayCommand(x =>
                {
                    // The save dialog offers only .txt files and starts with the report keyword as
                    // the file name and the current directory as the folder.
                    System.Windows.Forms.SaveFileDialog SaveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
                    SaveFileDialog1.Filter = RaldaTia.Localization.UIStrings.FileDialogFilterTextFiles + " (*.txt)|*.txt";
                    SaveFileDialog1.FileName = RaldaTia.Localization.Keywords.KeywordReport;
                    SaveFileDialog1.Title = appDataObject.appData.AppName + " | " + RaldaTia.Localization.UIStrings.WindowTitleSaveFileAs;
                    SaveFileDialog1.InitialDirectory = System.Environment.CurrentDirectory;
                    if (SaveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        //Do Export
                        using (StreamWriter sw = new StreamWriter(SaveFileDialog1.FileName))
                        {
                            // errorItems is read when Export is clicked, so the file holds the
                            // messages of the run whose dialog is open, one per line. StreamWriter
                            // overwrites any existing file at that path.
                            foreach (string thisStr in errorItems)
                            {
                                sw.WriteLine(thisStr);
                            }
                            sw.Close();
                        }
                    }
                }, null));
            }
        }



        /// <summary>
        /// Sets a single sump depth on every selected structure and makes depth the sump control
        /// method. All edits run in one transaction.
        /// </summary>
        [CommandMethod("MELMEVEX_SetSumpDepths")]
        public static void SetSumpDepthsCommand()
        {
            if (appDataObject == null)
            {
                appDataObject = new PipeNetworkToolsApp();
            }
            if(RaldaTia.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                Document myDwg = Application.DocumentManager.MdiActiveDocument;
                Editor myEd = Application.DocumentManager.MdiActiveDocument.Editor;
                Database myDB = Application.DocumentManager.MdiActiveDocument.Database;

                var settingsCollection = appDataObject.ReadSettings(false, "");

                if (settingsCollection == null)
                {
                    MELMEVEX_AppCoreResources.Core.UiUtility.ShowMessageBoxError(appDataObject.appData.AppName,
                        MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings,
                        string.Format(MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName), null);
                    return;
                }

                var settingsGeneral = (Settings.SettingsGeneral)settingsCollection.GetSettingsByType(typeof(Settings.SettingsGeneral));

                var settingsSetSumpDepths = (Settings.SettingsSetSumpDepths)settingsCollection.GetSettingsByType(typeof(Settings.SettingsSetSumpDepths));

                var settingsGlobal = (Settings.SettingsGlobals)settingsCollection.GetSettingsByType(typeof(Settings.SettingsGlobals));

                // Default sump depth settings are created and added to the collection on first
                // use, as in the rim elevation command.
                if (settingsSetSumpDepths == null)
                {
                    settingsSetSumpDepths = new Settings.SettingsSetSumpDepths();
                    settingsCollection.ReplaceSettings(settingsSetSumpDepths);
                }

                // The keyword and filter are resolved with the same fallback rules as in the rim
                // elevation command.
                settingsGeneral.Keyword = settingsSetSumpDepths.Keyword;
                settingsGeneral.FilterKey = settingsSetSumpDepths.FilterKey;


                if (settingsGeneral.Keyword == "" ||
                    settingsGeneral.FilterKey == "")
                {
                    if (settingsGeneral.Keyword == "")
                    {
                        if (settingsGlobal.PromptForSelectionMode)
                        {
                            settingsGeneral.Keyword = settingsGlobal.PromptSelectionMode.ToString();
                        }
                        else
                        {
                            settingsGeneral.Keyword = RaldaTia.Localization.Keywords.KeywordNetwork;
                        }
                    }
                    if (settingsGeneral.FilterKey == "")
                    {
                        if (settingsGlobal.PromptForSelectionFiltering)
                        {
                            if (settingsGlobal.SelectionFiltering == Settings.Enums.YesNo.Yes)
                            {
                                settingsGeneral.FilterKey = RaldaTia.Localization.Keywords.KeywordYes;
                            }
                            else
                            {
                                settingsGeneral.FilterKey = RaldaTia.Localization.Keywords.KeywordNo;
                            }
                        }
                        else
                        {
                            settingsGeneral.FilterKey = RaldaTia.Localization.Keywords.KeywordNo;
                        }
                    }
                }

                // Selection, reading the current depth, the edits and the unhighlight share this
                // transaction, so the changes take effect together at the commit below.
                using (Transaction myT = myDwg.TransactionManager.StartTransaction())
                {
                    SelectionHelperData objSelHelperData = new SelectionHelperData()
                    {
                        myDwg = myDwg,
                        myEd = myEd,
                        kwordname = settingsGeneral.Keyword,
                        fwordname = settingsGeneral.FilterKey,
                        pipeOnly = false,
                        structureOnly = true,
                        pipeOrStructure = false,
                        inclSettings = false,
                        settingsTab = 0,
                        inclNetworkKeyword = true,
                        singleNetworkSelection = false,
                        inclMultiple = true,
                        inclAlignments = true,
                        SettingsType = typeof(Settings.SettingsSetSumpDepths),
                        settingsCollection = settingsCollection,
                        inclFilter = settingsGlobal.PromptForSelectionFiltering
                    };
                    var ssetResults = SelectionHelper.PrimarySelectionHelper(ref objSelHelperData);

                    settingsGeneral.Keyword = objSelHelperData.kwordname;
                    settingsGeneral.FilterKey = objSelHelperData.fwordname;

                    // A null selection aborts the transaction, leaving the drawing unchanged, and
                    // returns without saving settings.
                    if (ssetResults == null)
                    {
                        myT.Abort();
                        return;
                    }
                    // The prompt defaults to the first selected structure's sump depth, or 0.0
                    // when the selection is empty.
                    var dblCurSD = 0.0;
                    if (ssetResults.Count > 0)
                    {
                        ObjectId item = ssetResults[0];
                        dblCurSD = (item.GetObject(OpenMode.ForWrite) as Structure).SumpDepth;
                    }
                    var dTpsumpDepth = GenSelectionPrompts.PromptForElevationAdjustment(myDwg, RaldaTia.Localization.PromptStrings.PromptEnterDepthToApply + ": ", dblCurSD, false);
                    // A cancelled prompt skips the edits, but the transaction is still committed
                    // after the highlight is cleared.
                    if (dTpsumpDepth != -999999999.0) //Prompt was not Cancelled
                    {
                        foreach (ObjectId item in ssetResults)
                        {
                            var thisStruct = item.GetObject(OpenMode.ForWrite) as Autodesk.Civil.DatabaseServices.Structure;
                            thisStruct.ControlSumpBy = Autodesk.Civil.DatabaseServices.StructureControlSumpType.Depth;
                            // Math.Abs stores the magnitude, so an entry of -1.5 is applied as a
                            // depth of 1.5.
                            thisStruct.SumpDepth = Math.Abs(dTpsumpDepth);
                        }
                    }

                    // Un-Highlight all

                    GenACADFunctions.UnhighlightAllEntities(myT);

                    // The commit applies the sump changes and the unhighlight made through this
                    // transaction.
                    myT.Commit();

                }

                // Only the keyword and filter are saved for this command; the entered depth is not
                // stored as a default.
                settingsSetSumpDepths.Keyword = settingsGeneral.Keyword;
                settingsSetSumpDepths.FilterKey = settingsGeneral.FilterKey;
                settingsCollection.ReplaceSettings(settingsSetSumpDepths, settingsGeneral);
                Settings.GenSettingsFunctions.SaveSettings(appDataObject.appData, settingsCollection);
            }//FlexApp License Check            
        }

        /// <summary>
        /// Opens the settings dialog. NoActionRecording keeps this command out of the AutoCAD
        /// action recorder.
        /// </summary>
        [CommandMethod("MELMEVEX_PnptSettings", CommandFlags.NoActionRecording)]
        public static void SettingsCommand()
        {
            if (appDataObject == null)
            {
                appDataObject = new PipeNetworkToolsApp();
            }
            if(RaldaTia.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                Settings.SettingsCollection settingsCollection = appDataObject.ReadSettings(false, "");

                if (settingsCollection == null)
                {
                    MELMEVEX_AppCoreResources.Core.UiUtility.ShowMessageBoxError(appDataObject.appData.AppName,
                        MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings,
                        string.Format(MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName), null);
                    return;
                }

                // Settings are saved only when the dialog returns true; any other result leaves
                // the file unchanged.
                if (PipeNetworkTools.Objects.DialogHelper.ShowSettings(settingsCollection, null, null) == true)
                {
                    var settingsGlobals = settingsCollection.GetSettingsByType(typeof(Settings.SettingsGlobals)) as Settings.SettingsGlobals;
                    // UIDwgInit is set to true on the global settings, when they are present,
                    // before the collection is saved.
                    if (settingsGlobals != null) { settingsGlobals.UIDwgInit = true; }
                    Settings.GenSettingsFunctions.SaveSettings(appDataObject.appData, settingsCollection);
                }
            }
        }

    }
}
