/*
 * Implements an AutoCAD command that swaps the part family and size of many Civil 3D pipes and
 * structures in one run. The command gets a license, loads settings with a default fallback for
 * its own section, and resolves the selection and filter keywords. It then prompts for a selection
 * inside one transaction, repeating until the selection can be used or the user cancels. Selected
 * ids are split into pipes and structures and handed to a modal dialog's view model. On
 * confirmation each accepted part is swapped, may keep its description, and takes the overridden
 * style, rule set and material; pipes are then re-levelled by SetSwappedPipeElevations, and the
 * chosen keywords are saved back to settings.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using RaldaTia.Localization;
using static RaldaTia.Modules.Globals;
using Settings.Enums;
using PipeNetworkTools.UI.Views;
using PipeNetworkTools.UI.ViewModels;
using PipeNetworkTools.UI;
using Autodesk.Aec.DatabaseServices;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.UI;
using Settings;
using Autodesk.AutoCAD.EditorInput;


namespace PipeNetworkTools
{
    public partial class PipeNetworkToolsCommands
    {
        #region COMMAND METHODS

        #region Tools   

        /// <summary>
        /// Entry point for the command. Settings are read first, the drawing is changed only inside
        /// the transaction below, and settings are saved last, unless the user cancels at the
        /// selection prompt.
        /// </summary>
        [CommandMethod("MELMEVEX_SwapMultipleNetworkParts")]
        public static void SwampMultipleNetworkPartsCommand()
        {
            // The shared application object is created on first use, so later commands in the
            // session reuse the same appData and settings file name.
            if (appDataObject == null)
            {
                appDataObject = new PipeNetworkToolsApp();
            }

            // A false result ends the command before any document, settings or transaction work is
            // done.
            if (!FlexAppProgram.GetLicense(ref appDataObject.appData)) { return; }

            DocumentCollection acDocMgr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            Document acDoc = acDocMgr.MdiActiveDocument;
            Editor acDocEditor = acDocMgr.MdiActiveDocument.Editor;
            Database acCurDb = acDocMgr.MdiActiveDocument.Database;

            // Get Settings File Values
            SettingsCollection _settingsCollection = appDataObject.ReadSettings(false, "");

            // A null collection means the settings could not be read. The error names the settings
            // file, and the command returns before any transaction is started.
            if (_settingsCollection == null)
            {
                // Done in here as the settingsFile is read by the ReadSettingsFile function.
                UiUtility.ShowMessageBoxError(
                    appDataObject.appData.AppName,
                    MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings,
                    string.Format(
                        MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings_Resolution,
                        appDataObject.settingsFileName
                    )
                );
                return;
            }

            SettingsGeneral Setting_General = (SettingsGeneral)_settingsCollection.GetSettingsByType(typeof(SettingsGeneral));
            SettingsSwapMultipleNetworkParts Setting_AlignNetworkOffPlanCommand = (SettingsSwapMultipleNetworkParts)_settingsCollection.GetSettingsByType(typeof(SettingsSwapMultipleNetworkParts));
            SettingsGlobals Setting_Globals = (SettingsGlobals)_settingsCollection.GetSettingsByType(typeof(SettingsGlobals));

            // Replace with default values if settings not in file
            if (Setting_AlignNetworkOffPlanCommand == null)
            {
                // A default command section is created and put into the collection, so the keyword
                // copy below and the final ReplaceSettings and save always have an object to work
                // with.
                Setting_AlignNetworkOffPlanCommand = new SettingsSwapMultipleNetworkParts();
                _settingsCollection.ReplaceSettings(Setting_AlignNetworkOffPlanCommand);
            }

            // The general settings object serves as the working copy of the keyword pair for the
            // whole selection loop. It is copied back into the command section after the
            // transaction.
            Setting_General.Keyword = Setting_AlignNetworkOffPlanCommand.Keyword;
            Setting_General.FilterKey = Setting_AlignNetworkOffPlanCommand.FilterKey;


            // Setup keywords
            if (Setting_General.Keyword == "" || Setting_General.FilterKey == "")
            {

                // An empty keyword takes the global selection mode name when globals ask to prompt
                // for the selection mode. Otherwise it takes the network keyword.
                if (Setting_General.Keyword == "")
                {
                    if (Setting_Globals.PromptForSelectionMode)
                    {
                        Setting_General.Keyword = Setting_Globals.PromptSelectionMode.ToString();
                    }
                    else
                    {
                        Setting_General.Keyword = Keywords.KeywordNetwork;
                    }
                }

                // The filter key becomes Yes only when globals prompt for filtering and
                // SelectionFiltering is Yes. Every other combination gives No.
                if (Setting_General.FilterKey == "")
                {
                    if (Setting_Globals.PromptForSelectionFiltering)
                    {
                        if (Setting_Globals.SelectionFiltering == YesNo.Yes)
                        {
                            Setting_General.FilterKey = Keywords.KeywordYes;
                        }
                        else
                        {
                            Setting_General.FilterKey = Keywords.KeywordNo;

                        }
                    }
                    else
                    {
                        Setting_General.FilterKey = Keywords.KeywordNo;
                    }
                }
            }

            // One transaction spans every selection attempt and every swap. It is committed after
            // the loop ends and aborted only when the selection helper returns null.
            using (Transaction tr = acDoc.TransactionManager.StartTransaction())
            {
                // The loop repeats only when the split step rejects the selection. Every other
                // path breaks out of it or returns.
                while (true)
                {
                    // The request allows pipes or structures, alignments, several objects and the
                    // network keyword. Filtering is offered only when globals prompt for it, and
                    // the settings type and collection are passed so the prompt can reach this
                    // command's settings.
                    SelectionHelperData sData = new SelectionHelperData()
                    {
                        myDwg = acDoc,
                        myEd = acDocEditor,
                        kwordname = Setting_General.Keyword,
                        fwordname = Setting_General.FilterKey,
                        pipeOnly = false,
                        structureOnly = false,
                        pipeOrStructure = true,
                        inclSettings = true,
                        settingsTab = 16,
                        inclNetworkKeyword = true,
                        singleNetworkSelection = false,
                        SettingsType = typeof(SettingsSwapMultipleNetworkParts),
                        settingsCollection = _settingsCollection,
                        inclFilter = Setting_Globals.PromptForSelectionFiltering,
                        inclAlignments = true,
                        inclMultiple = true
                    };

                    // Select entities
                    ObjectIdCollection acPipeIDs = SelectionHelper.PrimarySelectionHelper(ref sData);
                    // The helper takes sData by ref and may change the keywords the user chose at
                    // the prompt. Copying them back keeps those choices for the next pass and for
                    // the save at the end.
                    Setting_General.Keyword = sData.kwordname;
                    Setting_General.FilterKey = sData.fwordname;

                    // A null result is treated as cancel. The transaction is aborted and the
                    // method returns, so the keyword write-back and the settings save are skipped.
                    if (acPipeIDs == null) { tr.Abort(); return; }

                    // These collections are filled by ref in the split call. Their contents go to
                    // the view model, and the swap loops read them back from there.
                    ObjectIdCollection acPipeIds = new ObjectIdCollection();
                    ObjectIdCollection acStructureIds = new ObjectIdCollection();

                    // An empty but non-null selection goes to the else branch, which prints a
                    // message and breaks. The empty transaction is still committed and the
                    // settings are saved.
                    if (acPipeIDs.Count > 0)
                    {
                        // Splits the selection into pipe ids and structure ids. A false result
                        // sends control to the warning about multiple networks and prompts again.
                        if (GenPipeNetworkFunctions.SeparateCollectionAndPassToDialog(
                            acPipeIDs, false, true, false, false, false, ref acPipeIds, ref acStructureIds))
                        {
                            // The view model receives the command settings by ref. Its parts list
                            // is the one found for the first selected object, so that object's
                            // parts list decides which sizes the dialog offers.
                            VmSwapMultipleParts _viewModel = new VmSwapMultipleParts(ref Setting_AlignNetworkOffPlanCommand, appDataObject.appData)
                            {
                                MenuVisibility = false,
                                SelectedPartListId = GenPipeNetworkFunctions.GetPartsListId(acPipeIDs[0])
                            };
                            // The separated ids are stored on the view model, and both swap loops
                            // below iterate the view model's collections, not the local ones.
                            _viewModel.SelectedPipeIds = acPipeIds;
                            _viewModel.SelectedStructureIds = acStructureIds;

                            // ShowModalWindow yields a nullable bool. Only true runs the swaps,
                            // while false or null skips to unhighlighting and ends the loop.
                            if (true == SwapMultiplePartsInDialog(_viewModel))
                            {
                                // Counts only pipes that finish every step in the try block.
                                // Skipped or failed pipes are not counted.
                                int numSwapPipe = 0;
                                // With no pipe size chosen in the dialog, all selected pipes are
                                // left untouched. Structures are handled independently below.
                                if (_viewModel.PipePartsList.SelectedPipePartSize != null)
                                {
                                    // Swap Pipe Selection
                                    foreach (ObjectId acPipeId in _viewModel.SelectedPipeIds)
                                    {
                                        Autodesk.Civil.DatabaseServices.Pipe acPipe;
                                        // The 'as' cast gives the opened object, which stays open
                                        // for write until the transaction ends.
                                        acPipe = tr.GetObject(acPipeId, OpenMode.ForWrite) as
                                            Autodesk.Civil.DatabaseServices.Pipe;

                                        // Any exception while reading, swapping or re-levelling
                                        // one pipe is reported, and the loop moves on. Changes
                                        // already made to that pipe stay in the transaction and
                                        // are committed with it.
                                        try
                                        {
                                            // Save description
                                            string currentDescription = acPipe.Description;

                                            // Both end levels are read before the swap changes the
                                            // pipe size. The mode is the global AlignPipesMode
                                            // when AlignModeUseGlobals is set, otherwise the
                                            // command's ElevationMode, and the same choice is
                                            // passed to SetSwappedPipeElevations below.
                                            double startElevation = GenPipeNetworkFunctions.GetPipeStartElevation(acPipe,
                                                Setting_AlignNetworkOffPlanCommand.AlignModeUseGlobals == true
                                                ? Setting_Globals.AlignPipesMode
                                                : Setting_AlignNetworkOffPlanCommand.ElevationMode);
                                            double endElevation = GenPipeNetworkFunctions.GetPipeEndElevation(acPipe,
                                                Setting_AlignNetworkOffPlanCommand.AlignModeUseGlobals == true
                                                ? Setting_Globals.AlignPipesMode
                                                : Setting_AlignNetworkOffPlanCommand.ElevationMode);


                                            // Family and size ids come from the single size chosen
                                            // in the dialog, so every selected pipe gets the same
                                            // target.
                                            ObjectId PartFamilyId = _viewModel.PipePartsList.SelectedPipePartSize.PartFamilyId;
                                            ObjectId PartSizeId = _viewModel.PipePartsList.SelectedPipePartSize.PartSizeId;

                                            ObjectId StyleId = ObjectId.Null;
                                            ObjectId RuleSetStyleId = ObjectId.Null;
                                            ObjectId MaterialId = ObjectId.Null;
                                            string[] sizes = null;
                                            bool IncludeInheritGroupOverrides = false;
                                            // Fills the override style, rule set style, material
                                            // and the group-override flag from the chosen size id.
                                            // The sizes array it returns is not read here.
                                            GenPipeNetworkFunctions.GetPartObjIDs(PartSizeId,
                                                ref StyleId, ref RuleSetStyleId, ref MaterialId, ref sizes, ref IncludeInheritGroupOverrides);

                                            // When the flag comes back false, the pipe is reported
                                            // and skipped before any change is made, and it is not
                                            // counted.
                                            if (!IncludeInheritGroupOverrides)
                                            {
                                                acDocEditor.WriteMessage(Environment.NewLine
                                                        + string.Format(ErrorMessages.ErrorSwapFailed,
                                                        acPipe.Name));

                                                // Inside the try block this continue moves straight
                                                // to the next pipe id.
                                                continue;
                                            }


                                            // The description was captured before this call. It is
                                            // restored after the call only when
                                            // MaintainDescriptions is set.
                                            acPipe.SwapPartFamilyAndSize(PartFamilyId, PartSizeId);

                                            if (_viewModel.MaintainDescriptions)
                                            {
                                                acPipe.Description = currentDescription;
                                            }

                                            // Change to Overridden Style and Rule Set Style
                                            if (StyleId != ObjectId.Null)
                                            {
                                                // Only non-null override ids are written. A size
                                                // without an override keeps whatever the swap
                                                // assigned for style, rule set style or material.
                                                acPipe.StyleId = StyleId;
                                            }

                                            if (RuleSetStyleId != ObjectId.Null)
                                            {
                                                acPipe.RuleSetStyleId = RuleSetStyleId;
                                            }

                                            if (MaterialId != ObjectId.Null)
                                            {
                                                acPipe.MaterialId = MaterialId;
                                            }

                                            // Set elevation
                                            SetSwappedPipeElevations(acPipe, Setting_AlignNetworkOffPlanCommand.AlignModeUseGlobals == true
                                                    ? Setting_Globals.AlignPipesMode
                                                    : Setting_AlignNetworkOffPlanCommand.ElevationMode, startElevation, endElevation);

                                            // Reached only after the swap, overrides and
                                            // re-levelling all succeed.
                                            numSwapPipe++;
                                        }
                                        catch (System.Exception)
                                        {
                                            // The message pairs the pipe name with the target size
                                            // name so the user can find the pipe that failed.
                                            acDocEditor.WriteMessage(Environment.NewLine
                                                    + string.Format(ErrorMessages.ErrorSwappingPartName,
                                                    acPipe.Name,
                                                    _viewModel.PipePartsList.SelectedPipePartSize.PartSizeName));
                                        }
                                    }
                                }


                                // Counts structures swapped without error, separately from pipes,
                                // for its own summary line.
                                int numSwapStructure = 0;
                                // With no structure size chosen in the dialog, all selected
                                // structures are left untouched.
                                if (_viewModel.StructurePartsList.SelectedStructurePartSize != null)
                                {
                                    // Swap Structure Selection
                                    foreach (ObjectId acStructureId in _viewModel.SelectedStructureIds)
                                    {
                                        Autodesk.Civil.DatabaseServices.Structure acStructure;
                                        // Structures follow the same steps as pipes, except that
                                        // their elevations are not captured or reset.
                                        acStructure = tr.GetObject(acStructureId, OpenMode.ForWrite) as
                                            Autodesk.Civil.DatabaseServices.Structure;

                                        try
                                        {
                                            // Save description
                                            string currentDescription = acStructure.Description;

                                            // Every selected structure takes the one family and
                                            // size chosen in the dialog.
                                            ObjectId PartFamilyId = _viewModel.StructurePartsList.SelectedStructurePartSize.PartFamilyId;
                                            ObjectId PartSizeId = _viewModel.StructurePartsList.SelectedStructurePartSize.PartSizeId;

                                            ObjectId StyleId = ObjectId.Null;
                                            ObjectId RuleSetStyleId = ObjectId.Null;
                                            ObjectId MaterialId = ObjectId.Null;
                                            string[] sizes = null;
                                            bool IncludeInheritGroupOverrides = false;
                                            GenPipeNetworkFunctions.GetPartObjIDs(PartSizeId,
                                                ref StyleId, ref RuleSetStyleId, ref MaterialId, ref sizes, ref IncludeInheritGroupOverrides);

                                            // When the group-override flag is false, the structure
                                            // is reported, skipped and not counted.
                                            if (!IncludeInheritGroupOverrides)
                                            {
                                                acDocEditor.WriteMessage(Environment.NewLine
                                                        + string.Format(ErrorMessages.ErrorSwapFailed,
                                                        acStructure.Name));

                                                continue;
                                            }

                                            // The description captured above is restored after
                                            // this call only when MaintainDescriptions is set.
                                            acStructure.SwapPartFamilyAndSize(PartFamilyId, PartSizeId);

                                            if (_viewModel.MaintainDescriptions)
                                            {
                                                acStructure.Description = currentDescription;
                                            }

                                            // Change to Overridden Style and Rule Set Style
                                            if (StyleId != ObjectId.Null)
                                            {
                                                acStructure.StyleId = StyleId;
                                            }

                                            if (RuleSetStyleId != ObjectId.Null)
                                            {
                                                acStructure.RuleSetStyleId = RuleSetStyleId;
                                            }

                                            if (MaterialId != ObjectId.Null)
                                            {
                                                acStructure.MaterialId = MaterialId;
                                            }

                                            // Counted only when the swap and all override
                                            // assignments complete without an exception.
                                            numSwapStructure++;
                                        }
                                        catch (System.Exception)
                                        {
                                            // Reports the structure name with the target size
                                            // name, then continues with the next id.
                                            acDocEditor.WriteMessage(Environment.NewLine
                                                    + string.Format(ErrorMessages.ErrorSwappingPartName,
                                                    acStructure.Name,
                                                    _viewModel.StructurePartsList.SelectedStructurePartSize.PartSizeName));
                                        }
                                    }
                                }

                                // Summary lines are printed only for non-zero counts. A count of 1
                                // uses the single-result text, and a count of 3 uses the
                                // multiple-result text filled with 3.
                                if (numSwapPipe != 0)
                                {
                                    acDocEditor.WriteMessage(Environment.NewLine
                                                + string.Format(
                                                numSwapPipe == 1 ?
                                                MessageStrings.MessageSwapPipeResultsSingle :
                                                MessageStrings.MessageSwapPipeResultsMultiple,
                                                numSwapPipe));
                                }

                                // The structure summary is chosen the same way as the pipe
                                // summary, from its own count.
                                if (numSwapStructure != 0)
                                {
                                    acDocEditor.WriteMessage(Environment.NewLine
                                                + string.Format(
                                                numSwapStructure == 1 ?
                                                MessageStrings.MessageSwapStructureResultsSingle :
                                                MessageStrings.MessageSwapStructureResultsMultiple,
                                                numSwapStructure));
                                }
                            }

                            // Runs whether the dialog was confirmed or cancelled. The break then
                            // ends the loop, and the transaction is committed.
                            GenACADFunctions.UnhighlightAllEntities(tr);
                            break;
                        }
                        else
                        {
                            // Shown when the split step rejects the selection. The loop then
                            // prompts again with the current keywords.
                            UiUtility.ShowMessageBoxWarning(appDataObject.appData.
                                AppName, StringResources.WarningSelectionCannotUseMultipleNetworks);
                            // The rejected selection collection is disposed before the next pass
                            // creates a new one.
                            acPipeIDs.Dispose();
                        }
                    }
                    else
                    {
                        // An empty selection prints a message and leaves the loop, so the
                        // transaction is committed with no changes.
                        acDocEditor.WriteMessage(Environment.NewLine + StringResources.NoSelectionCancel);
                        break;
                    }
                }

                // Commits every successful swap and re-levelling from the loop in one step.
                tr.Commit();
            }

            // Keywords from the last prompt go back into the command section. Both sections are
            // then replaced and saved, so the next run starts with them.
            Setting_AlignNetworkOffPlanCommand.Keyword = Setting_General.Keyword;
            Setting_AlignNetworkOffPlanCommand.FilterKey = Setting_General.FilterKey;
            // Save Settings
            _settingsCollection.ReplaceSettings(Setting_General, Setting_AlignNetworkOffPlanCommand);
            // Saving runs after every path except the settings-read failure and the null-selection
            // return.
            GenSettingsFunctions.SaveSettings(appDataObject.appData, _settingsCollection);
        }

        /// <summary>
        /// Hosts UcSwapMultipleParts in a container dialog. The view model is both the control's
        /// DataContext and the container's argument, and the dialog is shown modal over the AutoCAD
        /// main window, returning its result.
        /// </summary>
        private static bool? SwapMultiplePartsInDialog(VmSwapMultipleParts _viewModel)
        {
            Dlg_Container containerDialog = new Dlg_Container(
                new UcSwapMultipleParts() { DataContext = _viewModel }, _viewModel);

            return Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(
                Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, containerDialog);
        }

        /// <summary>
        /// Writes new Z values at both pipe ends from the levels captured before the swap, keeping
        /// each end's X and Y. The offset depends on the align mode, on whether the section is
        /// circular, and for some modes on wall thickness.
        /// </summary>
        private static void SetSwappedPipeElevations(Autodesk.Civil.DatabaseServices.Pipe acPipe, AlignMode alignMode, double startElevation, double endElevation)
        {
            // Modes not listed in this switch leave both end points unchanged.
            switch (alignMode)
            {
                // Crown places the pipe centreline half the inner
                // size below the stored level: with a level of
                // 10.000 and an inner diameter of 0.300 the new Z is
                // 10.000 - 0.150 = 9.850 at that end. Circular pipes
                // use the inner diameter, others the inner height.
                case AlignMode.Crown:
                    if (acPipe.CrossSectionalShape == Autodesk.Civil.DatabaseServices.SweptShapeType.Circular)
                    {
                        acPipe.StartPoint = new Autodesk.AutoCAD.Geometry.Point3d
                            (acPipe.StartPoint.X, acPipe.StartPoint.Y,
                            startElevation - acPipe.InnerDiameterOrWidth / 2);
                        acPipe.EndPoint = new Autodesk.AutoCAD.Geometry.Point3d
                            (acPipe.EndPoint.X, acPipe.EndPoint.Y,
                            endElevation - acPipe.InnerDiameterOrWidth / 2);
                    }
                    else
                    {
                        acPipe.StartPoint = new Autodesk.AutoCAD.Geometry.Point3d
                            (acPipe.StartPoint.X, acPipe.StartPoint.Y,
                            startElevation - acPipe.InnerHeight / 2);
                        acPipe.EndPoint = new Autodesk.AutoCAD.Geometry.Point3d
                            (acPipe.EndPoint.X, acPipe.EndPoint.Y,
                            endElevation - acPipe.InnerHeight / 2);
                    }
                    break;
                // Soffit and Top subtract half the inner size plus the wall thickness. A level of
                // 10.000, inner size 0.300 and wall 0.025 give 10.000 - 0.150 - 0.025 = 9.825.
                case AlignMode.Soffit:
                case AlignMode.Top:
                    if (acPipe.CrossSectionalShape == Autodesk.Civil.DatabaseServices.SweptShapeType.Circular)
                    {
                        acPipe.StartPoint = new Autodesk.AutoCAD.Geometry.Point3d
                            (acPipe.StartPoint.X, acPipe.StartPoint.Y,
                            startElevation - acPipe.InnerDiameterOrWidth / 2 - acPipe.WallThickness);
                        acPipe.EndPoint = new Autodesk.AutoCAD.Geometry.Point3d
                            (acPipe.EndPoint.X, acPipe.EndPoint.Y,
                            endElevation - acPipe.InnerDiameterOrWidth / 2 - acPipe.WallThickness);
                    }
                    else
                    {
                        acPipe.StartPoint = new Autodesk.AutoCAD.Geometry.Point3d
                            (acPipe.StartPoint.X, acPipe.StartPoint.Y,
                            startElevation - acPipe.InnerHeight / 2 - acPipe.WallThickness);
                        acPipe.EndPoint = new Autodesk.AutoCAD.Geometry.Point3d
                            (acPipe.EndPoint.X, acPipe.EndPoint.Y,
                            endElevation - acPipe.InnerHeight / 2 - acPipe.WallThickness);
                    }
                    break;
                // Invert adds half the inner size: level 10.000 and
                // inner height 0.300 give 10.150.
                case AlignMode.Invert:
                    if (acPipe.CrossSectionalShape == Autodesk.Civil.DatabaseServices.SweptShapeType.Circular)
                    {
                        acPipe.StartPoint = new Autodesk.AutoCAD.Geometry.Point3d
                            (acPipe.StartPoint.X, acPipe.StartPoint.Y,
                            startElevation + acPipe.InnerDiameterOrWidth / 2);
                        acPipe.EndPoint = new Autodesk.AutoCAD.Geometry.Point3d
                            (acPipe.EndPoint.X, acPipe.EndPoint.Y,
                            endElevation + acPipe.InnerDiameterOrWidth / 2);
                    }
                    else
                    {
                        acPipe.StartPoint = new Autodesk.AutoCAD.Geometry.Point3d
                            (acPipe.StartPoint.X, acPipe.StartPoint.Y,
                            startElevation + acPipe.InnerHeight / 2);
                        acPipe.EndPoint = new Autodesk.AutoCAD.Geometry.Point3d
                            (acPipe.EndPoint.X, acPipe.EndPoint.Y,
                            endElevation + acPipe.InnerHeight / 2);
                    }
                    break;
                // Obvert and Bottom add half the inner size plus the wall thickness. A level of
                // 10.000, inner size 0.300 and wall 0.025 give 10.000 + 0.150 + 0.025 = 10.175.
                case AlignMode.Obvert:
                case AlignMode.Bottom:
                    if (acPipe.CrossSectionalShape == Autodesk.Civil.DatabaseServices.SweptShapeType.Circular)
                    {
                        acPipe.StartPoint = new Autodesk.AutoCAD.Geometry.Point3d
                            (acPipe.StartPoint.X, acPipe.StartPoint.Y,
                            startElevation + acPipe.InnerDiameterOrWidth / 2 + acPipe.WallThickness);
                        acPipe.EndPoint = new Autodesk.AutoCAD.Geometry.Point3d
                            (acPipe.EndPoint.X, acPipe.EndPoint.Y,
                            endElevation + acPipe.InnerDiameterOrWidth / 2 + acPipe.WallThickness);
                    }
                    else
                    {
                        acPipe.StartPoint = new Autodesk.AutoCAD.Geometry.Point3d
                            (acPipe.StartPoint.X, acPipe.StartPoint.Y,
                            startElevation + acPipe.InnerHeight / 2 + acPipe.WallThickness);
                        acPipe.EndPoint = new Autodesk.AutoCAD.Geometry.Point3d
                            (acPipe.EndPoint.X, acPipe.EndPoint.Y,
                            endElevation + acPipe.InnerHeight / 2 + acPipe.WallThickness);
                    }
                    break;
                // Centre and Centerline use the captured levels as the Z values directly. Both
                // shape branches give the same result, so a level of 10.000 stays 10.000.
                case AlignMode.Centre:
                case AlignMode.Centerline:
                    if (acPipe.CrossSectionalShape == Autodesk.Civil.DatabaseServices.SweptShapeType.Circular)
                    {
                        acPipe.StartPoint = new Autodesk.AutoCAD.Geometry.Point3d
                            (acPipe.StartPoint.X, acPipe.StartPoint.Y,
                            startElevation);
                        acPipe.EndPoint = new Autodesk.AutoCAD.Geometry.Point3d
                            (acPipe.EndPoint.X, acPipe.EndPoint.Y,
                            endElevation);
                    }
                    else
                    {
                        acPipe.StartPoint = new Autodesk.AutoCAD.Geometry.Point3d
                            (acPipe.StartPoint.X, acPipe.StartPoint.Y,
                            startElevation);
                        acPipe.EndPoint = new Autodesk.AutoCAD.Geometry.Point3d
                            (acPipe.EndPoint.X, acPipe.EndPoint.Y,
                            endElevation);
                    }
                    break;

            }
        }

		#endregion
		#endregion
	}
}
