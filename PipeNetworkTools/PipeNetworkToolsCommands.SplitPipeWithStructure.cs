/*
 * Adds the command that splits a Civil 3D pipe in two and puts a new structure at the split point.
 * The command checks the licence and loads the saved settings first. The user then picks a profile
 * view, a pipe in it, and a break location, given either as a point in the view or as a station.
 * That station is turned into a plan point on the profile view's alignment. The structure part
 * comes from a dialog, either chosen fresh or filled in from an existing structure. The structure
 * is added, the pipe is broken at it, and its reference data is set, all in one transaction. The
 * part settings are saved only after that transaction commits.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using MELMEVEX_AppCoreResources.Core;
using RaldaTia.Localization;
using static RaldaTia.Modules.Globals;
using RaldaTia;
using Autodesk.AutoCAD.EditorInput;
using PipeNetworkTools.UI.ViewModels;
using MELMEVEX_AppCoreResources.UI;
using MELMEVEX_AppCoreResources;
using PipeNetworkTools.UI.Views;
using PipeNetworkTools.UI;
using Settings;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;

namespace PipeNetworkTools
{
    public partial class PipeNetworkToolsCommands : IExtensionApplication
    {
        /// <summary>
        /// Entry point of the command. Nothing is changed in the drawing until the structure
        /// insertion near the end, so every early return before it leaves the drawing as it was.
        /// </summary>
        [CommandMethod("MELMEVEX_SplitPipeWithStructure")]
        public static void SplitPipeWithStructureCommand()
        {
            // The app object is a static shared by the commands of this partial class. It is
            // created on first use, so its appData exists before the licence check reads it.
            if (appDataObject == null)
                appDataObject = new PipeNetworkToolsApp();
            // The whole command runs only when the licence check succeeds. Otherwise the method
            // does nothing.
            if (FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                Document activeDocument = Application.DocumentManager.MdiActiveDocument;
                Editor editor = Application.DocumentManager.MdiActiveDocument.Editor;
                Database database = Application.DocumentManager.MdiActiveDocument.Database;
                // A null collection means the settings could not be read. The user sees an error
                // naming the settings file, and the command stops before any prompt.
                SettingsCollection settingsCollection = appDataObject.ReadSettings(false, "");
                if (settingsCollection == null)
                {
                    MELMEVEX_AppCoreResources.Core.UiUtility.ShowMessageBoxError(appDataObject.appData.AppName, MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings, string.Format(MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName));
                    return;
                }
                SettingsGeneral settingsGeneral = (SettingsGeneral)settingsCollection.GetSettingsByType(typeof(SettingsGeneral));
                // A missing entry for this command is replaced with a default instance and
                // registered in the collection. Later code can then use it without null checks,
                // and it is saved at the end.
                SettingsSplitPipeWithStructure settingsSplitPipeWithStructure = (SettingsSplitPipeWithStructure)settingsCollection.GetSettingsByType(typeof(SettingsSplitPipeWithStructure));
                if (settingsSplitPipeWithStructure == null) // If no previously saved settings exists, get a new one.
                {
                    settingsSplitPipeWithStructure = new SettingsSplitPipeWithStructure();
                    settingsCollection.ReplaceSettings(settingsSplitPipeWithStructure);
                }
                // Every object below is opened through this transaction. Each explicit Dispose
                // before a return ends it without a commit, so nothing opened for write is kept.
                using (Transaction tr = activeDocument.TransactionManager.StartTransaction())
                {
                    // The profile view supplies both the alignment used for the station math and
                    // the extents used to validate a picked point.
                    ObjectId profileViewId = GenSelectionPrompts.PromptProfileView(new PromptHelperData { doc = activeDocument, prmptStrg = PromptStrings.PromptSelectProfileView, settingsCollection = settingsCollection });
                    if (profileViewId == ObjectId.Null)
                    {
                        editor.WriteMessage(Environment.NewLine + StringResources.NoSelectionCancel);
                        tr.Dispose();
                        return;
                    }
                    ProfileView profileView = profileViewId.GetObject(OpenMode.ForRead) as ProfileView;
                    // The alignment comes from the profile view, not from the pipe. The pipe is
                    // then measured against this alignment.
                    Autodesk.Civil.DatabaseServices.Alignment alignment = profileView.AlignmentId.GetObject(OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Alignment;

                    ObjectId pipeIdToSplit;
                    Entity entity;
                    // Repeats until the selection resolves to a Pipe. A null selection cancels the
                    // whole command, and any other object type prints a reselect message and
                    // prompts again.
                    do
                    {
                        pipeIdToSplit = GenSelectionPrompts.PromptProfilePart(activeDocument, Environment.NewLine + PromptStrings.PromptSelectPipeToBreak + ": ");
                        if (pipeIdToSplit == ObjectId.Null)
                        {
                            editor.WriteMessage(Environment.NewLine + StringResources.NoSelectionCancel);
                            tr.Dispose();
                            return;
                        }
                        entity = pipeIdToSplit.GetObject(OpenMode.ForRead) as Entity;
                        // A pick inside the profile view returns its profile view part. That part
                        // is mapped to its plan-view part, so the type test and all later work use
                        // the real network pipe.
                        if (entity.GetType() == typeof(ProfileViewPart))
                        {
                            bool planPartFound = false;
                            pipeIdToSplit = GenPipeNetworkFunctions.GetPlanViewPartFromProfilePart(entity, ref planPartFound);
                        }
                        if ((pipeIdToSplit.GetObject(OpenMode.ForRead) as Entity).GetType() != typeof(Pipe))
                        {
                            editor.WriteMessage(Environment.NewLine + MessageStrings.MessageSelectedObjectNotPVPipeReselect + " ");
                        }
                    } while ((pipeIdToSplit.GetObject(OpenMode.ForRead) as Entity).GetType() != typeof(Pipe));

                    Pipe pipe = pipeIdToSplit.GetObject(OpenMode.ForRead) as Pipe;
                    // The network is opened for write because both AddStructure and BreakPipe
                    // below change it.
                    Network pipeNetwork = pipe.NetworkId.GetObject(OpenMode.ForWrite) as Network;

                    double startStation = 0;
                    double startOffset = 0;
                    double endStation = 0;
                    double endOffset = 0;
                    // The station of each pipe end on the alignment sets the only range where a
                    // break station is accepted. For example, ends at stations 100 and 150 allow
                    // 120 but reject 160.
                    alignment.StationOffset(pipe.StartPoint.X, pipe.StartPoint.Y, ref startStation, ref startOffset);
                    alignment.StationOffset(pipe.EndPoint.X, pipe.EndPoint.Y, ref endStation, ref endOffset);
                    // If either end lies more than 0.1 drawing units off the alignment, the user
                    // must confirm. The structure is later placed on the alignment itself, at
                    // offset 0. For example, offsets 0.05 and 0.3 trigger the question, and
                    // answering No cancels. With both offsets within 0.1, no question is shown.
                    if ((Math.Abs(startOffset) > 0.1 | Math.Abs(endOffset) > 0.1) && UiUtility.ShowMessageBoxQuestion(appDataObject.appData.AppName, MessageStrings.MessagePipesOffsetFromAlignment, MessageStrings.MessageProjectingOffsetFromAlignmentContinue) == MelmevexMessageBox.MelmevexMessageBoxResults.No)
                    {
                        editor.WriteMessage(Environment.NewLine + StringResources.CommandCancelled);
                        tr.Dispose();
                        return;
                    }

                    // AllowNone is false, so pressing Enter without a keyword is not accepted. The
                    // user must pick Point or Station, or cancel.
                    PromptKeywordOptions pKeyOpts = new PromptKeywordOptions("");
                    pKeyOpts.Message = Environment.NewLine + PromptStrings.PromptSelectPipeBreakMethod + ": ";
                    pKeyOpts.Keywords.Add(Keywords.KeywordPoint);
                    pKeyOpts.Keywords.Add(Keywords.KeywordStation);
                    pKeyOpts.AllowNone = false;
                    PromptResult pKeyRes = activeDocument.Editor.GetKeywords(pKeyOpts);
                    double pipeStation = 0;
                    double pipeElevation = 0;
                    if (pKeyRes.Status == PromptStatus.OK)
                    {
                        if (pKeyRes.StringResult == Keywords.KeywordPoint)
                        {
                            Point3d pInsPnt;
                            // The picked point must lie inside the profile view's extents in both
                            // X and Y. It is then converted to a station, which must fall between
                            // the pipe's end stations. Each failed check prints a message and asks
                            // again, so the loop ends only on success or on cancel.
                            do
                            {
                                pInsPnt = GenSelectionPrompts.PromptPoint(activeDocument, Environment.NewLine + PromptStrings.PromptSelectPipeBreakLocation + ": ");
                                // This Z value is how the point prompt reports that the user
                                // cancelled. The command stops without changes.
                                if (pInsPnt.Z == -11111)
                                {
                                    editor.WriteMessage(Environment.NewLine + StringResources.CommandCancelled);
                                    tr.Dispose();
                                    return;
                                }
                                if (GenMath.CheckIfNumberIsBetweenTwoNumbers(pInsPnt.X, profileView.GeometricExtents.MinPoint.X, profileView.GeometricExtents.MaxPoint.X) == false)
                                {
                                    editor.WriteMessage(Environment.NewLine + ErrorMessages.ErrorPointOutsidePVReselect + " ");
                                    continue;
                                }
                                if (GenMath.CheckIfNumberIsBetweenTwoNumbers(pInsPnt.Y, profileView.GeometricExtents.MinPoint.Y, profileView.GeometricExtents.MaxPoint.Y) == false)
                                {
                                    editor.WriteMessage(Environment.NewLine + ErrorMessages.ErrorPointOutsidePVReselect + " ");
                                    continue;
                                }
                                // Turns the drawing X and Y inside the profile view into a station
                                // and elevation. Only the station is used further on.
                                profileView.FindStationAndElevationAtXY(pInsPnt.X, pInsPnt.Y, ref pipeStation, ref pipeElevation);
                                if (GenMath.CheckIfNumberIsBetweenTwoNumbers(pipeStation, startStation, endStation))
                                    break;
                                else
                                    editor.WriteMessage(Environment.NewLine + ErrorMessages.ErrorPointOutsidePipeReselect + " ");
                            } while (true);
                        }
                        else if (pKeyRes.StringResult == Keywords.KeywordStation)
                        {
                            // Asks for a station until it falls within the pipe's station range.
                            // Like the point path, it leaves only on success or on cancel.
                            do
                            {
                                pipeStation = GenSelectionPrompts.PromptForStation(activeDocument, Environment.NewLine + PromptStrings.PromptSelectPipeBreakStation + ": ");
                                // Positive infinity is the station prompt's cancel result and ends
                                // the command.
                                if (pipeStation == double.PositiveInfinity)
                                {
                                    editor.WriteMessage(Environment.NewLine + StringResources.CommandCancelled);
                                    tr.Dispose();
                                    return;
                                }
                                if (GenMath.CheckIfNumberIsBetweenTwoNumbers(pipeStation, startStation, endStation))
                                    break;
                                else
                                    editor.WriteMessage(Environment.NewLine + ErrorMessages.ErrorPointOutsidePipeReselect + " ");
                            } while (true);
                        }
                    }
                    else if (pKeyRes.Status == PromptStatus.Cancel)
                    {
                        // This cancel path returns without calling Dispose. The using block still
                        // disposes the transaction, so it is not committed.
                        activeDocument.Editor.WriteMessage(Environment.NewLine + StringResources.CommandCancelled + " ");
                        return;
                    }
                    double structureStation = 0;
                    double structureOffset = 0;
                    // Converts the break station at offset 0 into the two plan coordinates, which
                    // become X and Y of the placement point. The point therefore lies on the
                    // alignment, with Z 0. For example, station 120 gives the alignment's own
                    // point at station 120.
                    alignment.PointLocation(pipeStation, 0, ref structureStation, ref structureOffset);
                    Point3d placementLocation = new Point3d(structureStation, structureOffset, 0);

                    // These are outputs of the part-selection step. A null id left here means that
                    // property is not set on the new structure later.
                    ObjectId surfaceId = ObjectId.Null;
                    ObjectId alignmentId = ObjectId.Null;
                    ObjectId styleId = ObjectId.Null;
                    bool runRuleSet = false;
                    ObjectId sizeId = ObjectId.Null;
                    ObjectId familyId = ObjectId.Null;
                    string structSizeName = null;
                    string structFamilyName = null;
                    string structDesc = null;
                    ObjectId existingFamId = ObjectId.Null;
                    ObjectId existingSizeId = ObjectId.Null;
                    ObjectId existingSurfId = ObjectId.Null;
                    string[] idx = null;
                    bool retVal = false;
                    bool partSelected = false;
                    // Loops until a part is chosen or the keyword prompt returns a status other
                    // than OK. Only the Match path can go round again: that happens when the
                    // chosen part cannot be resolved in the network.
                    while (true)
                    {
                        PromptKeywordOptions promptKeywordOptions = new PromptKeywordOptions("");
                        promptKeywordOptions.Message = Environment.NewLine + PromptStrings.PromptSelectPartSelectionMethod + ": ";
                        promptKeywordOptions.Keywords.Add(Keywords.KeywordDialog);
                        promptKeywordOptions.Keywords.Add(Keywords.KeywordMatch);
                        promptKeywordOptions.AllowNone = false;
                        PromptResult promptResult = activeDocument.Editor.GetKeywords(promptKeywordOptions);
                        if (promptResult.Status == PromptStatus.OK)
                        {
                            if (promptResult.StringResult == Keywords.KeywordDialog)
                            {
                                // The dialog fills in the size, family, surface, alignment,
                                // rule-set style and run-rules flag through the ref arguments. A
                                // dialog closed with a false result cancels the command.
                                if (!SelectStructurePartInDialog(ref settingsSplitPipeWithStructure, pipeIdToSplit, ref sizeId, ref familyId, ref surfaceId, ref alignmentId, ref styleId, ref runRuleSet))
                                {
                                    activeDocument.Editor.WriteMessage(Environment.NewLine + StringResources.CommandCancelled + " ");
                                    return;
                                }
                                partSelected = true;
                                break;
                            }
                            else if (promptResult.StringResult == Keywords.KeywordMatch)
                            {
                                ObjectId existingStructureId;
                                // Same selection pattern as the pipe loop. A profile view part is
                                // mapped to its plan part, and only a Structure ends the loop.
                                do
                                {
                                    existingStructureId = GenSelectionPrompts.PromptStructure(new PromptHelperData
                                    {
                                        doc = activeDocument,
                                        prmptStrg = Environment.NewLine + PromptStrings.PromptSelectStructureMatch + ": ",
                                        settings = true,
                                        settingsCollection = settingsCollection,
                                        SettingsType = typeof(SettingsSplitPipeWithStructure),
                                    });
                                    if (existingStructureId == ObjectId.Null)
                                    {
                                        activeDocument.Editor.WriteMessage(Environment.NewLine + StringResources.NoSelectionCancel);
                                        tr.Dispose();
                                        return;
                                    }
                                    entity = existingStructureId.GetObject(OpenMode.ForRead) as Entity;
                                    if (entity.GetType() == typeof(ProfileViewPart))
                                    {
                                        bool planPartFound = false;
                                        existingStructureId = GenPipeNetworkFunctions.GetPlanViewPartFromProfilePart(entity, ref planPartFound);
                                    }
                                    if ((existingStructureId.GetObject(OpenMode.ForRead) as Entity).GetType() != typeof(Structure))
                                    {
                                        activeDocument.Editor.WriteMessage(Environment.NewLine + ErrorMessages.ErrorObjectNotStructureReselect + " ");
                                    }
                                } while ((existingStructureId.GetObject(OpenMode.ForRead) as Entity).GetType() != typeof(Structure));

                                Structure existingStructure = existingStructureId.GetObject(OpenMode.ForRead) as Structure;
                                // The existing structure's size, description and family names are
                                // read first. They preset the dialog, and they are the names used
                                // to look the part up again afterwards.
                                structSizeName = GenPipeNetworkFunctions.GetPartSizeName(existingStructureId);
                                structDesc = GenPipeNetworkFunctions.GetPartDescription(existingStructureId);
                                structFamilyName = GenPipeNetworkFunctions.GetPartFamilyName(existingStructureId);
                                // The dialog opens preset from the existing structure and may
                                // change the size and family names through the ref arguments. The
                                // lookup on the next line therefore uses whatever the user finally
                                // chose.
                                if (!MatchStructurePartInDialog(ref settingsSplitPipeWithStructure, pipeIdToSplit, existingStructure, ref structSizeName, ref structFamilyName, ref sizeId, ref familyId, ref surfaceId, ref alignmentId, ref styleId, ref runRuleSet))
                                {
                                    activeDocument.Editor.WriteMessage(Environment.NewLine + StringResources.CommandCancelled + " ");
                                    return;
                                }
                                // Resolves the description, size and family names against the
                                // pipe's network and can overwrite familyId and sizeId. A false
                                // retVal means no matching part was found, so the user is told and
                                // the method keyword is asked again.
                                GenPipeNetworkFunctions.GetStructPartObjIDs(pipe.NetworkId, structDesc, structSizeName, structFamilyName,
                                    ref familyId, ref sizeId, ref existingFamId, ref existingSizeId, ref existingSurfId, ref idx, ref retVal);
                                if (retVal)
                                {
                                    partSelected = true;
                                    break;
                                }
                                activeDocument.Editor.WriteMessage(Environment.NewLine + ErrorMessages.ErrorObjectPSNNotExistReselect + " ");
                            }
                            else
                            {
                                // Reached only by a keyword other than the two added above. It
                                // counts as a selection with the ids left as they are.
                                partSelected = true;
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    // A non-OK keyword status leaves partSelected false, and the command ends
                    // without changes.
                    if (!partSelected)
                    {
                        activeDocument.Editor.WriteMessage(Environment.NewLine + StringResources.NoSelectionCancel);
                        tr.Dispose();
                        return;
                    }

                    ObjectId newStructureId = ObjectId.Null;
                    ObjectId resultConnectionPipeId = ObjectId.Null;
                    try
                    {
                        // The structure must exist before the pipe is broken, because BreakPipe
                        // receives its id. Both calls use the same placement point, so the pipe is
                        // cut where the structure stands. Rotation is 0.
                        pipeNetwork.AddStructure(familyId, sizeId, placementLocation, 0, ref newStructureId, runRuleSet);
                        pipeNetwork.BreakPipe(pipeIdToSplit, placementLocation, newStructureId, ref resultConnectionPipeId);
                        // The structure is opened for write, because its properties are modified
                        // below.
                        Structure structure = newStructureId.GetObject(OpenMode.ForWrite) as Structure;
                        // Alignment, surface and style are applied only when the selection step
                        // produced an id. A null id leaves the structure's default for that
                        // property.
                        if (alignmentId != ObjectId.Null)
                        {
                            structure.RefAlignmentId = alignmentId;
                        }
                        if (surfaceId != ObjectId.Null)
                        {
                            structure.RefSurfaceId = surfaceId;
                            // The rim is set from the surface at the structure's location. A NaN
                            // result means the point is off the surface: the rim is left unchanged
                            // with a message, and the command still commits.
                            double surfaceElevation = GenSurfaceFunctions.GetSurfaceElevationAtPoint(surfaceId, structure.Location);
                            if (!double.IsNaN(surfaceElevation))
                            {
                                structure.RimElevation = surfaceElevation;
                            }
                            else
                            {
                                activeDocument.Editor.WriteMessage(Environment.NewLine + ErrorMessages.ErrorStructureNotOnSurfaceNoRimElevation + " ");
                            }
                        }
                        if (styleId != ObjectId.Null)
                        {
                            structure.RuleSetStyleId = styleId;
                            // Rules are applied only when a rule-set style was set and the user
                            // asked for them to run.
                            if (runRuleSet)
                            {
                                structure.ApplyRules();
                            }
                        }
                        // Commit keeps the new structure, the split pipe and the structure's
                        // properties together.
                        tr.Commit();
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception ex)
                    {
                        UiUtility.ShowMessageBoxInfo(appDataObject.appData.AppName, ErrorMessages.ErrorInsertingStructure, ex.Message);
                        tr.Dispose();
                        return;
                    }
                }
                // Reached only after a successful commit. The settings variable was passed by ref
                // into the dialog view models, and that variable is what is stored and saved here.
                settingsCollection.ReplaceSettings(new SettingsBase[] { settingsGeneral, settingsSplitPipeWithStructure });
                GenSettingsFunctions.SaveSettings(appDataObject.appData, settingsCollection);
            }
        }

        /// <summary>
        /// Opens the part dialog for the pipe being split, with its menu hidden, as a modal window
        /// over the main window. On a false dialog result it returns false and leaves every ref
        /// output untouched. Otherwise the chosen surface, alignment and rule-set names are
        /// resolved to ids, and the chosen size supplies both part ids.
        /// </summary>
        private static bool SelectStructurePartInDialog(ref SettingsSplitPipeWithStructure settingsSplitPipeWithStructure, ObjectId pipeIdToSplit, ref ObjectId sizeId, ref ObjectId familyId, ref ObjectId surfaceId, ref ObjectId alignmentId, ref ObjectId styleId, ref bool runRuleSet)
        {
            // The view model receives the settings by ref, and the dialog and the user control
            // share this one instance. Everything read after the dialog closes comes from it.
            VmSelectStructurePart vmSearchPipeFitting = new VmSelectStructurePart(ref settingsSplitPipeWithStructure, appDataObject.appData)
            {
                SelectedPipeId = pipeIdToSplit,
                MenuVisibility = false,
            };
            UcSelectStructureParts ucSelectStructureParts = new UcSelectStructureParts
            {
                DataContext = vmSearchPipeFitting
            };
            Dlg_Container dlg_BreakPressureFittingWithElement = new Dlg_Container(ucSelectStructureParts, vmSearchPipeFitting);
            Application.ShowModalWindow(Application.MainWindow.Handle, dlg_BreakPressureFittingWithElement, true);
            if (dlg_BreakPressureFittingWithElement.DialogResult == false)
                return false;
            sizeId = vmSearchPipeFitting.SelectedPartSize.PartSizeId;
            familyId = vmSearchPipeFitting.SelectedPartSize.PartFamilyId;
            surfaceId = GenSurfaceFunctions.GetSurfaceIdByName(vmSearchPipeFitting.SelectedSurfaceName);
            bool alignFound = false;
            // The found flag is not checked. Whatever id the lookup returns for the chosen name is
            // passed back.
            alignmentId = GenAlignmentFunctions.GetAlignIdByName(vmSearchPipeFitting.SelectedAlignmentName, ref alignFound);
            styleId = GenPipeNetworkFunctions.GetRulesSetStyleIdByNameAndType(vmSearchPipeFitting.SelectedRuleSetName, PartType.Structure);
            runRuleSet = vmSearchPipeFitting.RunRuleSet;
            return true;
        }

        /// <summary>
        /// Works like SelectStructurePartInDialog, but the dialog opens preset from an existing
        /// structure. The preset covers its family and size, its reference surface and alignment,
        /// and its rule-set style. Running the rules starts off. After a confirmed dialog, the
        /// chosen size and family names are also returned, so the caller can look the part up in
        /// the network by name.
        /// </summary>
        private static bool MatchStructurePartInDialog(ref SettingsSplitPipeWithStructure settingsSplitPipeWithStructure, ObjectId pipeIdToSplit, Structure existingStructure, ref string structSizeName, ref string structFamilyName, ref ObjectId sizeId, ref ObjectId familyId, ref ObjectId surfaceId, ref ObjectId alignmentId, ref ObjectId styleId, ref bool runRuleSet)
        {
            VmSelectStructurePart vmSearchPipeFitting = new VmSelectStructurePart(ref settingsSplitPipeWithStructure, appDataObject.appData)
            {
                MenuVisibility = false,
            };
            vmSearchPipeFitting.SelectedPipeId = pipeIdToSplit;
            // Presets the size only within the first family whose name matches. The outer loop
            // stops after that family whether or not a size matched, and then no size is preset.
            foreach (var item in vmSearchPipeFitting.PartsList)
            {
                if (item.PartFamilyName != structFamilyName) continue;
                foreach (var item2 in item.PartSizes)
                {
                    if (item2.PartSizeName == structSizeName)
                    {
                        vmSearchPipeFitting.SelectedPartSize = item2;
                        break;
                    }
                }
                break;
            }
            vmSearchPipeFitting.SelectedSurfaceName = existingStructure.RefSurfaceName;
            vmSearchPipeFitting.SelectedAlignmentName = existingStructure.RefAlignmentName;
            vmSearchPipeFitting.SelectedRuleSetName = existingStructure.RuleSetStyleName;
            // Running the rules starts off, so a matched structure keeps the values the user sees
            // unless they switch rules on.
            vmSearchPipeFitting.RunRuleSet = false;
            UcSelectStructureParts ucSelectStructureParts = new UcSelectStructureParts
            {
                DataContext = vmSearchPipeFitting
            };
            Dlg_Container dlg_BreakPressureFittingWithElement = new Dlg_Container(ucSelectStructureParts, vmSearchPipeFitting);
            Application.ShowModalWindow(Application.MainWindow.Handle, dlg_BreakPressureFittingWithElement, true);
            if (dlg_BreakPressureFittingWithElement.DialogResult == false)
                return false;
            sizeId = vmSearchPipeFitting.SelectedPartSize.PartSizeId;
            familyId = vmSearchPipeFitting.SelectedPartSize.PartFamilyId;
            surfaceId = GenSurfaceFunctions.GetSurfaceIdByName(vmSearchPipeFitting.SelectedSurfaceName);
            bool alignFound = false;
            alignmentId = GenAlignmentFunctions.GetAlignIdByName(vmSearchPipeFitting.SelectedAlignmentName, ref alignFound);
            styleId = GenPipeNetworkFunctions.GetRulesSetStyleIdByNameAndType(vmSearchPipeFitting.SelectedRuleSetName, PartType.Structure);
            runRuleSet = vmSearchPipeFitting.RunRuleSet;

            // The family name is read back from the chosen size's family id. The returned name
            // therefore belongs to the size actually selected, even if the user switched families
            // in the dialog.
            structSizeName = vmSearchPipeFitting.SelectedPartSize.PartSizeName;
            structFamilyName = GenPipeNetworkFunctions.GetFamilyNameFromId(vmSearchPipeFitting.SelectedPartSize.PartFamilyId);
            return true;
        }
    }
}
