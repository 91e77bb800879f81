/*
 * Implements an AutoCAD command that reassigns the style, rule set and material of selected pipe
 * network pipes and structures, taking them either from the matching part size in each part's
 * network parts list or from values picked in a dialog. The command reads the saved settings,
 * fills any missing selection keywords from the global defaults, runs the shared selection helper
 * inside one transaction, then shows the dialog and, only when it returns true, calls Process and
 * commits. Process sends each selected part to the parts-list branch or the manual branch, and
 * these update shared static counters and no-match lists. Results are reported as counts on the
 * command line and, when any part could not be updated, in a list dialog with an export option.
 * The helpers read static fields that the command sets first (selPartIdColl, _settingsMpsrm, vm,
 * ed), so they only work after selection and the dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.Civil;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using Microsoft.Win32.SafeHandles;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.UI;
using RaldaTia.Localization;
using static RaldaTia.Modules.Globals;
using PipeNetworkTools.UI.Views;
using PipeNetworkTools.UI.ViewModels;
using PipeNetworkTools.UI;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;

namespace PipeNetworkTools
{
    using Settings;

    public partial class PipeNetworkToolsCommands : IExtensionApplication
    {
        /// <summary>
        /// Entry point for the command. It stops silently if the license check fails and stops
        /// after an error box if the settings file cannot be read.
        /// </summary>
        [CommandMethod("MELMEVEX_ModifyPartStylesRulesMats")]
        public static void ModifyPartStylesRulesMatsCommand()
        {
            // The app data object is created lazily because the license check and the settings
            // reader both need it.
            if (appDataObject == null) appDataObject = new PipeNetworkToolsApp();
            if (!FlexAppProgram.GetLicense(ref appDataObject.appData)) return;
            // The document, editor and database go into shared static fields that later helpers,
            // such as Process, use for output.
            doc = Application.DocumentManager.MdiActiveDocument;
            ed = Application.DocumentManager.MdiActiveDocument.Editor;
            db = Application.DocumentManager.MdiActiveDocument.Database;
            SettingsCollection settingsCollection1 = appDataObject.ReadSettings();
            if (settingsCollection1 == null)
            {
                MELMEVEX_AppCoreResources.Core.UiUtility.ShowMessageBoxError(
                    appDataObject.appData.AppName,
                    MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings,
                    string.Format(MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings_Resolution,
                        appDataObject.settingsFileName), null);
                return;
            }
            // The general settings hold the keyword and filter that the selection helper works
            // with, while this command's own settings keep the last values between runs.
            var settingsGeneral = (SettingsGeneral)settingsCollection1.GetSettingsByType(typeof(SettingsGeneral));
            _settingsMpsrm = (SettingsModifyPartStylesRulesMats)settingsCollection1.GetSettingsByType(typeof(SettingsModifyPartStylesRulesMats));
            var mgset = (SettingsGlobals)settingsCollection1.GetSettingsByType(typeof(SettingsGlobals));
            // On a first run there is no entry for this command, so defaults are created and put
            // into the collection to be saved later.
            if (_settingsMpsrm == null)
            {
                _settingsMpsrm = new SettingsModifyPartStylesRulesMats();
                settingsCollection1.ReplaceSettings(_settingsMpsrm);
            }
            settingsGeneral.Keyword = _settingsMpsrm.Keyword;
            settingsGeneral.FilterKey = _settingsMpsrm.FilterKey;
            // Only empty values are replaced. A keyword or filter remembered from an earlier run
            // is kept, so the user is offered their last choice again.
            if (settingsGeneral.Keyword == "" || settingsGeneral.FilterKey == "")
            {
                if (settingsGeneral.Keyword == "")
                {
                    // When the global settings prompt for a selection mode, that mode becomes the
                    // default. Otherwise selection starts at the network level.
                    if (mgset.PromptForSelectionMode)
                        settingsGeneral.Keyword = mgset.PromptSelectionMode.ToString();
                    else
                        settingsGeneral.Keyword = Keywords.KeywordNetwork;
                }

                // Filtering defaults to No unless the globals both prompt for filtering and have
                // it set to Yes.
                if (settingsGeneral.FilterKey == "")
                {
                    if (mgset.PromptForSelectionFiltering)
                        if (mgset.SelectionFiltering == Settings.Enums.YesNo.Yes)
                            settingsGeneral.FilterKey = Keywords.KeywordYes;
                        else
                            settingsGeneral.FilterKey = Keywords.KeywordNo;
                    else
                        settingsGeneral.FilterKey = Keywords.KeywordNo;
                }
            }

            // Selection, the dialog and every property change happen in this one transaction, so a
            // cancel at any step discards all edits.
            using (Transaction trans = doc.TransactionManager.StartTransaction())
            {
                // Pipes and structures are both allowed, and the filter prompt follows the global
                // setting.
                var selData = new SelectionHelperData
                {
                    myDwg = doc,
                    myEd = ed,
                    kwordname = settingsGeneral.Keyword,
                    fwordname = settingsGeneral.FilterKey,
                    pipeOnly = false,
                    structureOnly = false,
                    pipeOrStructure = true,
                    inclSettings = false,
                    settingsTab = 0,
                    inclNetworkKeyword = true,
                    singleNetworkSelection = false,
                    inclAlignments = true,
                    inclMultiple = true,
                    SettingsType = typeof(SettingsModifyPartStylesRulesMats),
                    settingsCollection = settingsCollection1,
                    inclFilter = mgset.PromptForSelectionFiltering
                };
                // selData is passed by reference because the helper can change the keyword and
                // filter the user picked. A null result means the selection was cancelled or
                // empty.
                selPartIdColl = SelectionHelper.PrimarySelectionHelper(ref selData);
                // The keywords are read back so the user's latest choice is the one saved on
                // success.
                settingsGeneral.Keyword = selData.kwordname;
                settingsGeneral.FilterKey = selData.fwordname;
                if (selPartIdColl == null)
                {
                    trans.Abort();
                    return;
                }

                // The dialog returns a nullable result, and only an explicit true counts as
                // confirmation. Closing the window, which gives null, is handled the same as
                // Cancel.
                bool? dialogResult = ModifyPartStylesRulesMatsInDialog();
                // Highlighting left by the selection is cleared before branching, so it is removed
                // whether the changes are kept or discarded.
                GenACADFunctions.UnhighlightAllEntities(trans);
                if (dialogResult == true)
                {
                    Process();
                    trans.Commit();
                    // The keyword and filter are written back and saved only after a successful
                    // commit, so a cancelled run leaves the saved settings unchanged.
                    _settingsMpsrm.Keyword = settingsGeneral.Keyword;
                    _settingsMpsrm.FilterKey = settingsGeneral.FilterKey;
                    settingsCollection1.ReplaceSettings(settingsGeneral, _settingsMpsrm);
                    GenSettingsFunctions.SaveSettings(appDataObject.appData, settingsCollection1);
                }
                else
                {
                    trans.Abort();
                }
            }
        }

        private static bool? ModifyPartStylesRulesMatsInDialog()
        {
            // The view model is kept in the static vm field because the manual branch later reads
            // the style, rule and material names chosen in it. The settings are passed by
            // reference so choices made in the dialog land in _settingsMpsrm.
            vm = new VmModifyPartStyleRuleMaterials(ref _settingsMpsrm, appDataObject.appData)
            {
                NetworkPartsListName = GenPipeNetworkFunctions.GetPartsListName(selPartIdColl),
                MenuVisibility = false

            };
            var dlg = new Dlg_Container(new UcModifyPartStyleRuleMaterials { DataContext = vm }, vm);
            Application.ShowModalWindow(Application.MainWindow.Handle, dlg, true);
            // DialogResult is read after the modal window closes. It stays null if the window was
            // closed without a button setting it.
            return dlg.DialogResult;
        }

        /// <summary>
        /// Resets the counters and the no-match lists, applies the chosen mode to every selected
        /// part, then reports the results.
        /// </summary>
        private static void Process()
        {
            modPipeCnt = 0;
            modStrctCnt = 0;
            pipeMatch = 0;
            structMatch = 0;
            pipeNoMatch = new List<string>();
            structNoMatch = new List<string>();
            // Parts-list mode takes precedence. When neither mode flag is set, every part is
            // skipped and both counts stay zero.
            foreach (ObjectId partId in selPartIdColl)
            {
                var entity = (Entity)partId.GetObject(OpenMode.ForRead);
                if (_settingsMpsrm.ApplyNetworkPartsList) ApplyToPartsList(entity);
                else if (_settingsMpsrm.ApplyManual) ApplyManually(entity);
            }
            // A count of exactly 1 picks the singular message and any other value, zero included,
            // picks the plural form.
            ed.WriteMessage($"{Environment.NewLine}" + string.Format(
                (modPipeCnt == 1 ? MessageStrings.MessagePipeUpdatedSingle : MessageStrings.MessagePipesUpdatedMultiple), modPipeCnt));
            ed.WriteMessage($"{Environment.NewLine}" + string.Format(
                (modStrctCnt == 1 ? MessageStrings.MessageStructureUpdatedSingle : MessageStrings.MessageStructuresUpdatedMultiple), modStrctCnt));
            // Duplicates are removed within the pipe list and within the structure list separately
            // before the two are merged and sorted. For example, two identical pipe entries
            // collapse to one.
            errorItems = new List<string>();
            errorItems.AddRange(pipeNoMatch.Distinct());
            errorItems.AddRange(structNoMatch.Distinct());
            errorItems.Sort();
            // The error dialog has only an OK button, plus a menu button that exports the list.
            if (errorItems.Count > 0)
            {
                var vm = new VmEntitySelector(appDataObject.appData.AppName, UIStrings.TitleErrorReporting, errorItems,
                    Graphics.Icons.ErrorComment)
                {
                    WindowIconPath = Graphics.Ui.AppLogo,
                    CommandIconPath = Graphics.Ui.AppLogo,
                    HideButtonCancel = true,
                    ButtonApplyText = MELMEVEX_AppCoreResources.Localization.Translation.Label_Ok,
                    MenuVisibility = true,
                    MenuButton1Text = Keywords.KeywordExport,
                    MenuButton1Click = MenuExportClick,
                    MenuButton2Text = "",
                    MenuButton2Click = null,
                    MenuButton3Text = "",
                    MenuButton3Click = null
                };
                var dlg = new Dlg_Container(new UC_ObjectListBox(), vm);
                Application.ShowModalWindow(Application.MainWindow.Handle, dlg, true);
            }
        }

        /// <summary>
        /// Finds the part's network and that network's parts list, then hands the part to the pipe
        /// or structure matcher.
        /// </summary>
        private static void ApplyToPartsList(Entity entity)
        {
            // The type checks are exact, so an entity whose runtime type is neither Pipe nor
            // Structure leaves the id as ObjectId.Null.
            ObjectId networkId = ObjectId.Null;
            if (entity.GetType() == typeof(Pipe)) networkId = ((Pipe)entity).NetworkId;
            if (entity.GetType() == typeof(Structure)) networkId = ((Structure)entity).NetworkId;
            var network = (Network)networkId.GetObject(OpenMode.ForRead);
            var partsList = (Autodesk.Civil.DatabaseServices.Styles.PartsList)network.PartsListId.GetObject(OpenMode.ForRead);
            if (entity.GetType() == typeof(Pipe)) PipesApplyByPartsList(partsList, entity);
            if (entity.GetType() == typeof(Structure))StructureApplyByPartsList(partsList, entity);
            // The displayed counts copy the running match totals after each part instead of being
            // incremented here. For example, after three matched pipes pipeMatch is 3 and so is
            // modPipeCnt.
            modPipeCnt = pipeMatch;
            modStrctCnt = structMatch;
        }

        /// <summary>
        /// Manual mode counts inside the pipe and structure helpers, so nothing is updated here.
        /// </summary>
        private static void ApplyManually(Entity entity)
        {
            if (entity.GetType() == typeof(Pipe)) PipesApplyManually(entity);
            if (entity.GetType() == typeof(Structure))StructureApplyManually(entity);
        }

        /// <summary>
        /// Searches the pipe part families of the parts list for a size whose name equals the
        /// pipe's part size name, then copies that size's style, rule set and material to the pipe
        /// according to the settings flags.
        /// </summary>
        private static void PipesApplyByPartsList(Autodesk.Civil.DatabaseServices.Styles.PartsList partsList, Entity entity)
        {
            // Despite its name, this flag becomes true once the pipe is either matched or has had
            // an error recorded. Either case suppresses the generic no-match entry at the end.
            bool isNoMatch = false;
            var pipe = (Pipe)entity;
            foreach (ObjectId partFamilyId in partsList.GetPartFamilyIdsByDomain(DomainType.Pipe))
            {
                var partFamily = partFamilyId.GetObject(OpenMode.ForRead) as PartFamily;
                if (partFamily.Domain == DomainType.Pipe)
                {
                    for (var psn = 0; psn < partFamily.PartSizeCount; psn++)
                    {
                        try
                        {
                            var partSize = partFamily[psn].GetObject(OpenMode.ForRead) as PartSize;
                            // Matching is by exact, case-sensitive size name only, and the first
                            // match found in a family is used.
                            if (partSize != null && partSize.Name == pipe.PartSizeName)
                            {
                                // The pipe was opened for read, so it is upgraded before any
                                // property is written.
                                pipe.UpgradeOpen();
                                if (_settingsMpsrm.ApplyStyle) pipe.StyleId = partSize.PartStyleId;
                                if (_settingsMpsrm.ApplyRule) pipe.RuleSetStyleId = partSize.RulesStyleId;
                                // The material id goes through a helper because the part size's
                                // material can be unset.
                                if (_settingsMpsrm.ApplyMaterial) pipe.MaterialId = GenPipeNetworkFunctions.CheckIfMaterialIdIsNull(partSize.MaterialStyleId);
                                pipeMatch++;
                                isNoMatch = true;
                                // The break leaves only the size loop. The remaining part families
                                // are still scanned.
                                break;
                            }
                        }
                        catch (CivilException e)
                        {
                            // A CivilException while reading a size records an entry built from
                            // the pipe's description, name and the exception message, and it also
                            // counts as handled for the final check.
                            isNoMatch = true;
                            pipeNoMatch.Add(string.Format(MessageStrings.MessagePartSizeNoMatch, pipe.PartDescription) + " | " + pipe.Name + " | " + e.Message);
                        }
                    }
                }
            }
            // Reached when no size matched and no exception occurred. The entry names the pipe's
            // part size, and if reading it throws, the description is used instead.
            if (!isNoMatch)
            {
                try
                {
                    pipeNoMatch.Add(string.Format(MessageStrings.MessagePartSizeNoMatch, pipe.PartSizeName) + " | " + pipe.Name);
                }
                catch (CivilException e)
                {
                    pipeNoMatch.Add(string.Format(MessageStrings.MessagePartSizeNoMatch, pipe.PartDescription) + " | " + pipe.Name + " | " + e.Message);
                }
            }
        }

        /// <summary>
        /// Works like the pipe matcher but searches structure part families. It adds a fallback for
        /// null structures when a size lookup throws.
        /// </summary>
        private static void StructureApplyByPartsList(Autodesk.Civil.DatabaseServices.Styles.PartsList partsList, Entity entity)
        {
            var structure = (Structure)entity;
            bool isNoMatch = false;
            foreach (ObjectId partFamilyId in partsList.GetPartFamilyIdsByDomain(DomainType.Structure))
            {
                var partFamily = partFamilyId.GetObject(OpenMode.ForRead) as PartFamily;
                if (partFamily.Domain == DomainType.Structure)
                {
                    for (var psn = 0; psn < partFamily.PartSizeCount; psn++)
                    {
                        try
                        {
                            var partSize = partFamily[psn].GetObject(OpenMode.ForRead) as PartSize;
                            if (partSize != null && partSize.Name == structure.PartSizeName)
                            {
                                structure.UpgradeOpen();
                                if (_settingsMpsrm.ApplyStyle) structure.StyleId = partSize.PartStyleId;
                                if (_settingsMpsrm.ApplyRule) structure.RuleSetStyleId = partSize.RulesStyleId;
                                if (_settingsMpsrm.ApplyMaterial) structure.MaterialId = GenPipeNetworkFunctions.CheckIfMaterialIdIsNull(partSize.MaterialStyleId);
                                structMatch++;
                                isNoMatch = true;
                                break;
                            }
                        }
                        catch (CivilException e)
                        {
                            // When the failing part is a null structure, the family is rescanned
                            // for a size named exactly "Null Structure", and that size's settings
                            // are applied instead of recording an error.
                            if (structure.PartType == PartType.StructNull)
                                for (var nullPsn = 0; nullPsn < partFamily.PartSizeCount; nullPsn++)
                                {
                                    var partSize = partFamily[nullPsn].GetObject(OpenMode.ForRead) as PartSize;
                                    if (partSize.Name == "Null Structure")
                                    {
                                        structure.UpgradeOpen();
                                        if (_settingsMpsrm.ApplyStyle) structure.StyleId = partSize.PartStyleId;
                                        if (_settingsMpsrm.ApplyRule) structure.RuleSetStyleId = partSize.RulesStyleId;
                                        if (_settingsMpsrm.ApplyMaterial) structure.MaterialId = GenPipeNetworkFunctions.CheckIfMaterialIdIsNull(partSize.MaterialStyleId);
                                        structMatch++;
                                        isNoMatch = true;
                                        break;
                                    }
                                }
                            else
                            {
                                isNoMatch = true;
                                structNoMatch.Add(string.Format(MessageStrings.MessagePartSizeNoMatch, structure.PartDescription) + " | " + structure.Name + " | " + e.Message);
                            }
                        }
                    }
                }
            }
            // As with pipes, an entry is added only if nothing matched and no exception was
            // recorded.
            if (!isNoMatch)
            {
                try
                {
                    structNoMatch.Add(string.Format(MessageStrings.MessagePartSizeNoMatch, structure.PartSizeName) + " | " + structure.Name);
                }
                catch (CivilException e)
                {
                    structNoMatch.Add(string.Format(MessageStrings.MessagePartSizeNoMatch, structure.PartDescription) + " | " + structure.Name + " | " + e.Message);
                }
            }
        }

        /// <summary>
        /// Applies the style, rule set and material names chosen in the dialog, each only when its
        /// flag is on and a value was chosen.
        /// </summary>
        private static void PipesApplyManually(Entity entity)
        {
            var appliedTypesCnt = 0;
            var pipe = (Pipe)entity;
            // The pipe is upgraded before any flag is checked, so it is opened for write even if
            // nothing changes.
            pipe.UpgradeOpen();
            if (_settingsMpsrm.ApplyStyle)
            {
                if (vm.SelectedPipeStyle != null)
                {
                    // The style id is looked up by name within the pipe part type, so a structure
                    // style with the same name is not picked.
                    pipe.StyleId = GenPipeNetworkFunctions.GetStyleIdByNameAndType(vm.SelectedPipeStyle, PartType.Pipe);
                    appliedTypesCnt++;
                }
            }
            if (_settingsMpsrm.ApplyRule)
            {
                if (vm.SelectedPipeRule != null)
                {
                    pipe.RuleSetStyleId = GenPipeNetworkFunctions.GetRulesSetStyleIdByNameAndType(vm.SelectedPipeRule, PartType.Pipe);
                    appliedTypesCnt++;
                }
            }

            if (_settingsMpsrm.ApplyMaterial)
            {
                if (vm.SelectedPipeMaterial != null)
                {
                    pipe.MaterialId = GenACADFunctions.GetMaterialIdByName(vm.SelectedPipeMaterial);
                    appliedTypesCnt++;
                }
            }

            // A pipe counts once however many properties changed. For example, style and material
            // applied gives appliedTypesCnt 2 but adds 1 to modPipeCnt.
            if (appliedTypesCnt > 0)
            {
                modPipeCnt++;
                return;
            }

            // An error entry is recorded only when at least one option was enabled but no value
            // was chosen for any of them. With every option off, the pipe is neither counted nor
            // reported.
            if (appliedTypesCnt == 0)
                if (_settingsMpsrm.ApplyStyle || _settingsMpsrm.ApplyRule || _settingsMpsrm.ApplyMaterial)
                    pipeNoMatch.Add(string.Format(ErrorMessages.ErrorApplyingChangesToPart, pipe.PartSizeName)
                                    + " | " + pipe.Name + " | " + pipe.Description);
        }

        /// <summary>
        /// The structure counterpart of the manual pipe update, using the structure selections from
        /// the dialog and the structure part type for name lookups.
        /// </summary>
        private static void StructureApplyManually(Entity entity)
        {
            var appliedTypesCnt = 0;
            var structure = (Structure)entity;
            structure.UpgradeOpen();
            if (_settingsMpsrm.ApplyStyle)
            {
                if (vm.SelectedStructureStyle != null)
                {
                    structure.StyleId = GenPipeNetworkFunctions.GetStyleIdByNameAndType(vm.SelectedStructureStyle, PartType.Structure);
                    appliedTypesCnt++;
                }
            }
            if (_settingsMpsrm.ApplyRule)
            {
                if (vm.SelectedStructureRule != null)
                {
                    structure.RuleSetStyleId = GenPipeNetworkFunctions.GetRulesSetStyleIdByNameAndType(vm.SelectedStructureRule, PartType.Structure);
                    appliedTypesCnt++;
                }
            }

            if (_settingsMpsrm.ApplyMaterial)
            {
                if (vm.SelectedStructureMaterial != null)
                {
                    structure.MaterialId = GenACADFunctions.GetMaterialIdByName(vm.SelectedStructureMaterial);
                    appliedTypesCnt++;
                }
            }

            // Each structure adds at most one to modStrctCnt, regardless of how many of its
            // properties changed.
            if (appliedTypesCnt > 0)
            {
                modStrctCnt++;
                return;
            }

            // As with pipes, a structure is reported only if some option was enabled but none had
            // a value chosen.
            if (appliedTypesCnt == 0)
                if (_settingsMpsrm.ApplyStyle || _settingsMpsrm.ApplyRule || _settingsMpsrm.ApplyMaterial)
                    structNoMatch.Add(string.Format(ErrorMessages.ErrorApplyingChangesToPart, structure.PartSizeName)
                                      + " | " + structure.Name + " | " + structure.Description);
        }
    }
}
