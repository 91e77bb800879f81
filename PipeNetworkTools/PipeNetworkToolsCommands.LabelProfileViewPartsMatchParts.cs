/*
 * Provides two Civil 3D commands for pipe network parts. The labelling command checks the license
 * and loads settings, then shows a modal WPF dialog where the user picks structure and pipe label
 * standards. It then opens one transaction, prompts for a profile view and a set of parts, and
 * adds one profile label per chosen standard to each part drawn in that view. The matching command
 * prompts for a reference pipe or structure and then a target of the same kind, and copies the
 * reference's family and size, style, rule set, reference alignment, reference surface and
 * material onto the target. Both commands create the shared appDataObject on first use, and both
 * write their remembered keywords back into the settings collection and save it after the
 * transaction commits.
 */
using static RaldaTia.Modules.Globals;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil;
using Autodesk.Civil.DatabaseServices;

using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.Localization;
using MELMEVEX_AppCoreResources.UI;

using RaldaTia.Localization;

using PipeNetworkTools.UI.ViewModels;
using PipeNetworkTools.UI.Views;
using PipeNetworkTools.UI;

using System;
using System.Windows.Controls;

namespace PipeNetworkTools
{
    /// <summary>
    /// This class contains the commands invoked by entering the command name on the AutoCAD Command Bar.
    /// </summary>
    public partial class PipeNetworkToolsCommands : IExtensionApplication
    {
        /// <summary>
        /// Command to label profile view parts.
        /// </summary>
        [CommandMethod("MELMEVEX_LabelProfileViewParts")]
        public static void LabelProfileViewPartsCommand()
        {
            // appDataObject is static state shared by every command in this partial class, so it
            // is created on the first call and reused by later commands.
            if (appDataObject == null)
            {
                appDataObject = new PipeNetworkToolsApp();
            }

            // Everything below needs a license. When GetLicense does not return true, the command
            // ends silently here. appData is passed by ref, so the license check may replace it.
            if (FlexAppProgram.GetLicense(ref appDataObject.appData) == true)
            {
                Settings.SettingsCollection settingsCollection = appDataObject.ReadSettings();
                // A null collection means the settings could not be read at all. The error message
                // names the settings file so the user can locate it.
                if (settingsCollection == null)
                {
                    UiUtility.ShowMessageBoxError(appDataObject.appData.AppName, Translation.Error_ReadingSettings,
                        string.Format(Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName));
                    return;
                }

                var settings = (Settings.SettingsGeneral)settingsCollection.GetSettingsByType(typeof(Settings.SettingsGeneral));

                var labelProfileViewPartsSettings =
                    (Settings.SettingsLabelProfileViewParts)settingsCollection.GetSettingsByType(typeof(Settings.SettingsLabelProfileViewParts));

                var global = (Settings.SettingsGlobals)settingsCollection.GetSettingsByType(typeof(Settings.SettingsGlobals));

                // A missing section gets defaults. The defaults are put into the collection so
                // that the dialog edits them and the final save writes them.
                if (labelProfileViewPartsSettings == null)
                {
                    labelProfileViewPartsSettings = new Settings.SettingsLabelProfileViewParts();
                    settingsCollection.ReplaceSettings(labelProfileViewPartsSettings);
                }

                // The dialog gets the collection by ref. If it is cancelled, the command ends
                // before any transaction is opened, so the drawing is untouched.
                if (!ShowLabelProfileViewPartsInDialog(ref settingsCollection, out var structureLabelStandards, out var pipeLabelStandards))
                {
                    return;
                }
                LabelProfileViewParts(settingsCollection, settings, labelProfileViewPartsSettings, global, structureLabelStandards, pipeLabelStandards);
            }
        }

        // Apart from the command, so that the labelling after the dialog runs where its WPF types cannot load.
        private static bool ShowLabelProfileViewPartsInDialog(ref Settings.SettingsCollection settingsCollection, out System.Collections.Generic.IEnumerable<VmLabelProfileLabelStandard> structureLabelStandards, out System.Collections.Generic.IEnumerable<VmLabelProfileLabelStandard> pipeLabelStandards)
        {
            // The view model takes the settings collection by ref, so the collection the command
            // holds afterwards is whatever the view model leaves in that reference.
            var vm = new VmLabelProfileViewParts(appDataObject.appData, appDataObject.LabelProfileViewPartsPath, ref settingsCollection);
            vm.MenuVisibility = false;

            var container = new Dlg_Container(new UcLabelProfileViewParts { DataContext = vm }, vm);

            // ShowModalWindow blocks until the dialog closes, with AutoCAD's main window as owner.
            // The standards are read only after that.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(
                Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, container, true);
            // The standards are read whatever the dialog result is. When the dialog was cancelled,
            // the caller discards them.
            structureLabelStandards = vm.StructureLabelStandards;
            pipeLabelStandards = vm.PipeLabelStandards;
            // DialogResult is a nullable bool. Only an explicit false counts as cancelled, so a
            // window closed with a null result is treated as confirmed.
            return container.DialogResult != false;
        }

        /// <summary>
        /// Labels the parts picked in a profile view with the label standards confirmed in the dialog.
        /// </summary>
        private static void LabelProfileViewParts(Settings.SettingsCollection settingsCollection, Settings.SettingsGeneral settings, Settings.SettingsLabelProfileViewParts labelProfileViewPartsSettings,
            Settings.SettingsGlobals global, System.Collections.Generic.IEnumerable<VmLabelProfileLabelStandard> structureLabelStandards, System.Collections.Generic.IEnumerable<VmLabelProfileLabelStandard> pipeLabelStandards)
        {
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            var ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            var db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

            // All labels are created in this single transaction. The early returns abort it, so a
            // failed selection leaves no partial labels, and only the commit at the end keeps
            // them.
            using (var t = doc.TransactionManager.StartTransaction())
            {
                int numStructureLabels = 0;
                int numPipeLabels = 0;

                // A return of ObjectId.Null means no profile view was picked. That aborts the
                // whole command before any part is selected.
                var profileToBeUsed =
                    GenSelectionPrompts.PromptProfileView(new PromptHelperData
                    {
                        doc = doc,
                        prmptStrg = PromptStrings.PromptSelectProfileView,
                        settingsCollection = settingsCollection
                    }
                    );

                if (profileToBeUsed == ObjectId.Null)
                {
                    t.Abort();
                    UiUtility.ShowMessageBoxError(appDataObject.appData.AppName, ErrorMessages.ErrorNoProfileSelected, "");
                    return;
                }

                // The keywords remembered for this command are copied into the general settings
                // object, which carries them through the selection prompts.
                settings.Keyword = labelProfileViewPartsSettings.Keyword;
                settings.FilterKey = labelProfileViewPartsSettings.FilterKeyword;

                // Fallback for empty keywords. The selection mode comes from the global settings
                // only when prompting for it is enabled; otherwise the network keyword is used.
                // The filter keyword is Yes only when filtering prompts are on and global
                // filtering is Yes. For example, prompting on with SelectionFiltering No gives the
                // No keyword, and prompting off always gives No.
                if (settings.Keyword == "" || settings.FilterKey == "")
                {
                    if (settings.Keyword == "")
                    {
                        if (global.PromptForSelectionMode == true)
                        {
                            settings.Keyword = global.PromptSelectionMode.ToString();
                        }
                        else
                        {
                            settings.Keyword = Keywords.KeywordNetwork;
                        }
                    }
                    if (settings.FilterKey == "")
                    {
                        if (global.PromptForSelectionFiltering == true)
                        {
                            if (global.SelectionFiltering == Settings.Enums.YesNo.Yes)
                            {
                                settings.FilterKey = Keywords.KeywordYes;
                            }
                            else
                            {
                                settings.FilterKey = Keywords.KeywordNo;
                            }
                        }
                        else
                        {
                            settings.FilterKey = Keywords.KeywordNo;
                        }
                    }
                }

                // The selection accepts both pipes and structures, allows multiple picks and the
                // network keyword, and offers the filter prompt only when the global settings ask
                // for it.
                SelectionHelperData structPipeSelectData = new SelectionHelperData
                {
                    myDwg = doc,
                    myEd = ed,
                    kwordname = settings.Keyword,
                    fwordname = settings.FilterKey,
                    pipeOnly = false,
                    structureOnly = false,
                    pipeOrStructure = true,
                    inclSettings = false,
                    inclNetworkKeyword = true,
                    singleNetworkSelection = false,
                    inclMultiple = true,
                    inclFilter = global.PromptForSelectionFiltering,
                    SettingsType = typeof(Settings.SettingsLabelProfileViewParts),
                    settingsCollection = settingsCollection
                };

                // The helper data is passed by ref, and the helper may change the keywords the
                // user picked. The next two lines pull them back so the final save remembers them.
                var idCol = SelectionHelper.PrimarySelectionHelper(ref structPipeSelectData);
                settings.Keyword = structPipeSelectData.kwordname;
                settings.FilterKey = structPipeSelectData.fwordname;

                // A null or empty selection aborts the transaction, so nothing is labelled.
                if (idCol == null || idCol.Count == 0)
                {
                    t.Abort();
                    UiUtility.ShowMessageBoxError(appDataObject.appData.AppName, ErrorMessages.ErrorNopartsSelected, "");
                    return;
                }

                foreach (ObjectId objId in idCol)
                {
                    Autodesk.AutoCAD.DatabaseServices.Entity entity = objId.GetObject(OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity;
                    // The exact type comparison means only Structure and Pipe entities are
                    // labelled. Any other selected entity falls through both checks and is
                    // skipped.
                    if (entity.GetType() == typeof(Structure))
                    {
                        Structure structure = (Structure)entity;
                        // A structure not drawn in a profile view has no profile view part, so it
                        // gets no labels. continue moves straight to the next selected id.
                        if (structure.ProfileViewPartId == ObjectId.Null)
                            continue;

                        structure.UpgradeOpen();

                        // One label is created per structure standard, so two standards on three
                        // structures give six labels and numStructureLabels ends at 6.
                        foreach (VmLabelProfileLabelStandard labelStandard in structureLabelStandards)
                        {
                            // The label is attached to the picked profile view and to this
                            // structure's profile view part. Its style is looked up by the name
                            // stored in the standard.
                            ObjectId sPLabelId = StructureProfileLabel.Create(profileToBeUsed, structure.ProfileViewPartId, GenC3DFunctions.getStructureLabelStyleByName(labelStandard.StyleName));

                            var profileLabel = sPLabelId.GetObject(OpenMode.ForWrite) as StructureProfileLabel;

                            var profileView = profileToBeUsed.GetObject(OpenMode.ForRead) as ProfileView;

                            // Above moves the label's Y to the top of the profile view's bounds,
                            // and Below moves it to the view's Location Y. Both keep the created
                            // X. Any other placement type leaves the created location as it is.
                            switch (labelStandard.StructureLabelPlacementType)
                            {
                                case Autodesk.Civil.StructureProfileLabelPlacementType.Above:
                                    Point3d topLabelLocation = new Point3d(profileLabel.LabelLocation.X, profileView.Bounds.Value.MaxPoint.Y, 0);
                                    profileLabel.LabelLocation = topLabelLocation;
                                    profileLabel.ResetLocation();
                                    break;
                                case Autodesk.Civil.StructureProfileLabelPlacementType.Below:
                                    Point3d bottomLabelLocation = new Point3d(profileLabel.LabelLocation.X, profileView.Location.Y, 0);
                                    profileLabel.LabelLocation = bottomLabelLocation;
                                    profileLabel.ResetLocation();
                                    break;
                            }

                            // AnchorType2 is compared as a string against the list strings. Any
                            // value that matches none of them, including null, ends in the
                            // hydraulic gradeline option.
                            if (labelStandard.AnchorType2 == ListStrings.GraphViewTop)
                            {
                                profileLabel.DimensionAnchorOption = DimensionAnchorOptionType.StructureTopElevation;
                            }
                            else if (labelStandard.AnchorType2 == ListStrings.GraphViewBottom)
                            {
                                profileLabel.DimensionAnchorOption = DimensionAnchorOptionType.StructureSumpElevation;
                            }
                            else if (labelStandard.AnchorType2 == ListStrings.GraphViewFixed)
                            {
                                profileLabel.DimensionAnchorOption = DimensionAnchorOptionType.FixedElevation;
                            }
                            else if (labelStandard.AnchorType2 == ListStrings.GraphViewAbove)
                            {
                                profileLabel.DimensionAnchorOption = DimensionAnchorOptionType.AboveASurface;
                            }
                            else if (labelStandard.AnchorType2 == ListStrings.GraphViewBelow)
                            {
                                profileLabel.DimensionAnchorOption = DimensionAnchorOptionType.BelowASurface;
                            }
                            else
                            {
                                profileLabel.DimensionAnchorOption = DimensionAnchorOptionType.HydraulicGradeline;
                            }
                            // The location is reset again after the anchor option changes, before
                            // the anchor value is set.
                            profileLabel.ResetLocation();
                            // The stored Anchor is divided by 12 before it is assigned, so an
                            // Anchor of 24 gives a dimension anchor value of 2.
                            profileLabel.DimensionAnchorValue = (labelStandard.Anchor / 12);
                            numStructureLabels++;
                        }
                    }

                    if (entity.GetType() == typeof(Pipe))
                    {
                        Pipe pipe = (Pipe)entity;
                        // Pipes without a profile view part are skipped just like structures. Pipe
                        // labels get no placement or anchor adjustment after they are created.
                        if (pipe.ProfileViewPartId == ObjectId.Null) continue;

                        pipe.UpgradeOpen();

                        foreach (VmLabelProfileLabelStandard labelStandard in pipeLabelStandards)
                        {
                            // The id returned by Create is not kept. Each pipe standard adds one
                            // label and one to the pipe count.
                            PipeProfileLabel.Create(pipe.ProfileViewPartId, profileToBeUsed, 0.5, GenC3DFunctions.getPipePlanProfileLabelStyleByName(labelStandard.StyleName));
                            numPipeLabels++;
                        }
                    }
                }

                // Highlighting left from the selection prompts is cleared inside the transaction,
                // before it commits.
                GenACADFunctions.UnhighlightAllEntities(t);

                // The singular message is used only for a count of exactly 1. A count of 0 uses
                // the plural form.
                ed.WriteMessage(Environment.NewLine + string.Format((numStructureLabels == 1 ? MessageStrings.MessageProfileViewLabelsCreatedSingle : MessageStrings.MessageProfileViewLabelsCreatedMultiple), numStructureLabels, Keywords.KeywordStructure));
                ed.WriteMessage(Environment.NewLine + string.Format((numPipeLabels == 1 ? MessageStrings.MessageProfileViewLabelsCreatedSingle : MessageStrings.MessageProfileViewLabelsCreatedMultiple), numPipeLabels, Keywords.KeywordPipe));

                t.Commit();
            }

            // This point is reached only when the transaction committed, so keywords from an
            // aborted run are never saved.
            labelProfileViewPartsSettings.Keyword = settings.Keyword;
            labelProfileViewPartsSettings.FilterKeyword = settings.FilterKey;

            // Both the command section and the general section are replaced before saving, because
            // the general settings object carried the keywords during selection.
            settingsCollection.ReplaceSettings(new Settings.SettingsBase[] { labelProfileViewPartsSettings, settings });

            Settings.GenSettingsFunctions.SaveSettings(appDataObject.appData, settingsCollection);
        }

        /// <summary>
        /// Command to match a network part to the family, size, style and rules of a reference part.
        /// </summary>
        [CommandMethod("MELMEVEX_MatchNetworkParts")]
        public static void MatchNetworkPartsCommand()
        {
            if (appDataObject == null)
            {
                appDataObject = new PipeNetworkToolsApp();
            }

            PromptStatus status = default;

            if (FlexAppProgram.GetLicense(ref appDataObject.appData) == true)
            {
                var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                var ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                var db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

                // Settings are read before any prompt; a null collection ends the command with the
                // same error as the labelling command.
                Settings.SettingsCollection settingsCollection = appDataObject.ReadSettings();
                if (settingsCollection == null)
                {
                    UiUtility.ShowMessageBoxError(appDataObject.appData.AppName, Translation.Error_ReadingSettings,
                        string.Format(Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName));
                    return;
                }

                var settings = (Settings.SettingsGeneral)settingsCollection.GetSettingsByType(typeof(Settings.SettingsGeneral));

                var matchNetworkPartsSettings =
                    (Settings.SettingsMatchNetworkParts)settingsCollection.GetSettingsByType(typeof(Settings.SettingsMatchNetworkParts));

                // A missing section gets defaults. The pipe branch reads its Keyword as the
                // default answer for the rules prompt.
                if (matchNetworkPartsSettings == null)
                {
                    matchNetworkPartsSettings = new Settings.SettingsMatchNetworkParts();

                    settingsCollection.ReplaceSettings(matchNetworkPartsSettings);
                }

                // Every early exit below calls Dispose without Commit. Disposing an uncommitted
                // AutoCAD transaction aborts it, so a family swap made before a cancelled rules
                // prompt is rolled back.
                using (Transaction t = doc.TransactionManager.StartTransaction())
                {
                    ObjectId selectedPipeStructId = GenSelectionPrompts.PromptPipeStructure(doc, Environment.NewLine + PromptStrings.PromptSelectRefPipeStructure + ": ", out status);

                    if (selectedPipeStructId != ObjectId.Null)
                    {
                        Autodesk.AutoCAD.DatabaseServices.Entity entity = selectedPipeStructId.GetObject(OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity;

                        // if a profile view part was selected get the corresponding plan view part
                        if (entity.GetType() == typeof(ProfileViewPart))
                        {
                            bool pickPointOnCurve = false;

                            // A picked profile view part is swapped for its plan view part, so the
                            // family, size and type checks below look at the real network part.
                            // pickPointOnCurve is not used afterwards.
                            selectedPipeStructId = GenPipeNetworkFunctions.GetPlanViewPartFromProfilePart(entity, ref pickPointOnCurve);
                        }
                        else
                        {
                            selectedPipeStructId = selectedPipeStructId;
                        }

                        // The reference's size and family names are later resolved to object ids
                        // in the target's network parts list.
                        string selectedPartSizeName = GenPipeNetworkFunctions.GetPartSizeName(selectedPipeStructId);
                        string selectedPartFamilyName = GenPipeNetworkFunctions.GetPartFamilyName(selectedPipeStructId);
                        string selectedPartDescription = null;
                        ObjectId selectedPartFamilyId = ObjectId.Null;
                        ObjectId selectedPartSizeId = ObjectId.Null;
                        ObjectId selectedPartDisplayStyle = ObjectId.Null;
                        ObjectId selectedPartLabelStyle = ObjectId.Null;
                        ObjectId selectedPartMaterial = ObjectId.Null;
                        string[] plossCoeffColl = null;
                        bool plossCoeffCollNotNull = false;

                        // The entity is reopened because the id may now point to the plan view
                        // part rather than the picked one.
                        entity = selectedPipeStructId.GetObject(OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity;

                        // Only structures and pipes are handled. Any other reference type changes
                        // nothing, and the transaction still commits and the settings are saved.
                        if (entity.GetType() == typeof(Autodesk.Civil.DatabaseServices.Structure))
                        {
                            ObjectId otherStructID = GenSelectionPrompts.PromptStructure(new PromptHelperData
                            {
                                doc = doc,
                                prmptStrg = Environment.NewLine + PromptStrings.PromptSelectStructureModify + ": ",
                                settings = true,
                                SettingsType = typeof(Settings.SettingsMatchNetworkParts),
                                settingsCollection = settingsCollection
                            });

                            if (otherStructID != ObjectId.Null)
                            {
                                Autodesk.AutoCAD.DatabaseServices.Entity otherStruc = otherStructID.GetObject(OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity;

                                // if a profile view part was selected get the corresponding plan view part
                                if (otherStruc.GetType() == typeof(ProfileViewPart))
                                {
                                    bool pickPointOnCurve = false;

                                    // The target gets the same mapping from a profile view part to
                                    // its plan view part as the reference.
                                    otherStructID = GenPipeNetworkFunctions.GetPlanViewPartFromProfilePart(otherStruc, ref pickPointOnCurve);
                                }
                                else
                                {
                                    otherStructID = otherStructID;
                                }
                            }
                            else
                            {
                                doc.Editor.WriteMessage(Environment.NewLine + StringResources.NoSelectionCancel + " ");
                                t.Dispose();
                                return;
                            }

                            Structure selectedStructure = entity as Structure;
                            Structure otherStructure = otherStructID.GetObject(OpenMode.ForWrite) as Structure;

                            // The lookup runs in the target's network, with the reference's names
                            // and a null description. The ids come back through the ref arguments,
                            // and plossCoeffCollNotNull decides whether the swap goes ahead.
                            GenPipeNetworkFunctions.GetStructPartObjIDs(otherStructure.NetworkId, selectedPartDescription, selectedPartSizeName,
                                selectedPartFamilyName, ref selectedPartFamilyId, ref selectedPartSizeId, ref selectedPartLabelStyle,
                                ref selectedPartDisplayStyle, ref selectedPartMaterial, ref plossCoeffColl, ref plossCoeffCollNotNull);

                            if (plossCoeffCollNotNull == true)
                            {
                                // The family and size ids found in the target's parts list are
                                // applied first; style, rules, references and material follow.
                                otherStructure.SwapPartFamilyAndSize(selectedPartFamilyId, selectedPartSizeId);

                                otherStructure.StyleId = selectedPartLabelStyle;

                                // The rule set, alignment and surface are copied straight from the
                                // reference part, not from the parts list lookup.
                                otherStructure.RuleSetStyleId = selectedStructure.RuleSetStyleId;
                                otherStructure.RefAlignmentId = selectedStructure.RefAlignmentId;
                                otherStructure.RefSurfaceId = selectedStructure.RefSurfaceId;

                                otherStructure.MaterialId = selectedPartMaterial;

                                // The rules prompt appears only when the reference has a rule set.
                                // For structures it has no default, and the answer is not
                                // remembered.
                                if (selectedStructure.RuleSetStyleId != ObjectId.Null)
                                {
                                    var proKeyOptions = new PromptKeywordOptions("");
                                    proKeyOptions.Message = Environment.NewLine + PromptStrings.PromptApplyRulesFromSource + " ";
                                    proKeyOptions.Keywords.Add(Keywords.KeywordYes);
                                    proKeyOptions.Keywords.Add(Keywords.KeywordNo);
                                    proKeyOptions.AllowNone = false;

                                    PromptResult proResult = doc.Editor.GetKeywords(proKeyOptions);

                                    // Any status other than OK, such as Esc, rolls back every
                                    // change made to the target. Answering No keeps the changes
                                    // without applying rules.
                                    if (proResult.Status == PromptStatus.OK)
                                    {
                                        if (proResult.StringResult == Keywords.KeywordYes)
                                        {
                                            otherStructure.ApplyRules();
                                        }
                                    }
                                    else
                                    {
                                        doc.Editor.WriteMessage(Environment.NewLine + StringResources.NoSelectionCancel + " ");
                                        t.Dispose();
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                // The target network's parts list has no matching size, so the
                                // message names the structure kind and the transaction is dropped
                                // without changes.
                                doc.Editor.WriteMessage(Environment.NewLine + string.Format(ErrorMessages.ErrorSelectedPartListMissingPartSize, Keywords.KeywordStructure) + " ");
                                t.Dispose();
                                return;
                            }
                        }
                        else if (entity.GetType() == typeof(Autodesk.Civil.DatabaseServices.Pipe))
                        {
                            ObjectId otherPipeID = GenSelectionPrompts.PromptPipe(new PromptHelperData
                            {
                                doc = doc,
                                prmptStrg = Environment.NewLine + PromptStrings.PromptSelectPipe + ": ",
                                profPartBool = true,
                                settingsCollection = settingsCollection
                            });

                            if (otherPipeID != ObjectId.Null)
                            {
                                Autodesk.AutoCAD.DatabaseServices.Entity otherPipeEntity = otherPipeID.GetObject(OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity;

                                // if a profile view part was selected get the corresponding plan view part
                                if (otherPipeEntity.GetType() == typeof(ProfileViewPart))
                                {
                                    bool pickPointOnCurve = false;

                                    // A picked pipe shown in a profile view is mapped to its plan
                                    // pipe before it is opened for write.
                                    otherPipeID = GenPipeNetworkFunctions.GetPlanViewPartFromProfilePart(otherPipeEntity, ref pickPointOnCurve);
                                }
                                else
                                {
                                    otherPipeID = otherPipeID;
                                }
                            }
                            else
                            {
                                doc.Editor.WriteMessage(Environment.NewLine + StringResources.NoSelectionCancel + " ");
                                t.Dispose();
                                return;
                            }

                            // The direct cast relies on the type check above, which already
                            // confirmed that the reference entity is a Pipe.
                            Pipe selectedPipe = (Pipe)entity;
                            Pipe otherPipe = otherPipeID.GetObject(OpenMode.ForWrite) as Pipe;

                            // The pipe lookup takes no description. Otherwise it fills the same
                            // ref ids and flag as the structure lookup.
                            GenPipeNetworkFunctions.GetPipePartObjIDs(otherPipe.NetworkId, selectedPartSizeName,
                                selectedPartFamilyName, ref selectedPartFamilyId, ref selectedPartSizeId, ref selectedPartLabelStyle,
                                ref selectedPartDisplayStyle, ref selectedPartMaterial, ref plossCoeffColl, ref plossCoeffCollNotNull);

                            if (plossCoeffCollNotNull == true)
                            {
                                otherPipe.SwapPartFamilyAndSize(selectedPartFamilyId, selectedPartSizeId);

                                otherPipe.StyleId = selectedPartLabelStyle;

                                otherPipe.RuleSetStyleId = selectedPipe.RuleSetStyleId;
                                otherPipe.RefAlignmentId = selectedPipe.RefAlignmentId;
                                otherPipe.RefSurfaceId = selectedPipe.RefSurfaceId;

                                otherPipe.MaterialId = selectedPartMaterial;

                                if (selectedPipe.RuleSetStyleId != ObjectId.Null)
                                {
                                    var proKeyOptions = new PromptKeywordOptions("");
                                    proKeyOptions.Message = Environment.NewLine + PromptStrings.PromptApplyRulesFromSource + " ";
                                    proKeyOptions.Keywords.Add(Keywords.KeywordYes);
                                    proKeyOptions.Keywords.Add(Keywords.KeywordNo);
                                    proKeyOptions.AllowNone = false;

                                    // The default answer is the last remembered answer when it is
                                    // one of the offered keywords. Otherwise it falls back to the
                                    // first keyword, which is the Yes keyword added first.
                                    if (GenSelectionPrompts.CheckKeyWordListForValue(proKeyOptions.Keywords, matchNetworkPartsSettings.Keyword))
                                    {
                                        proKeyOptions.Keywords.Default = matchNetworkPartsSettings.Keyword;
                                    }
                                    else
                                    {
                                        proKeyOptions.Keywords.Default = proKeyOptions.Keywords[0].DisplayName;
                                    }

                                    PromptResult proResult = doc.Editor.GetKeywords(proKeyOptions);

                                    if (proResult.Status == PromptStatus.OK)
                                    {
                                        if (proResult.StringResult == Keywords.KeywordYes)
                                        {
                                            otherPipe.ApplyRules();
                                        }

                                        // The answer is remembered only on OK, and it is written
                                        // out by the save after the commit.
                                        matchNetworkPartsSettings.Keyword = proResult.StringResult;
                                    }
                                    else
                                    {
                                        doc.Editor.WriteMessage(Environment.NewLine + StringResources.NoSelectionCancel);
                                        t.Dispose();
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                // No matching pipe size exists in the target network's parts list,
                                // so the transaction is dropped and nothing changes.
                                doc.Editor.WriteMessage(Environment.NewLine + string.Format(ErrorMessages.ErrorSelectedPartListMissingPartSize, Keywords.KeywordPipe) + " ");
                                t.Dispose();
                                return;
                            }
                        }
                    }
                    else
                    {
                        // No reference part was picked, so the command ends without saving
                        // settings.
                        doc.Editor.WriteMessage(Environment.NewLine + StringResources.CommandCancelled);
                        t.Dispose();
                        return;
                    }

                    // The commit keeps the target's changes. Only the pipe branch updates the
                    // remembered keyword, so a structure match saves the keyword unchanged.
                    t.Commit();

                    settingsCollection.ReplaceSettings(new Settings.SettingsBase[] { matchNetworkPartsSettings, settings });

                    Settings.GenSettingsFunctions.SaveSettings(appDataObject.appData, settingsCollection);
                }
            }
        }
    }
}
