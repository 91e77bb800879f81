/*
 * Provides the AutoCAD command entry points for renaming pipe network parts, toggling the ribbon
 * tab, showing update information, opening the extended settings palette, and assigning service
 * pipes to a main pipe. The license-gated commands share the static appDataObject, creating it
 * only if no earlier command has. They then read a settings collection, update the sections they
 * use, and save the whole collection back when they finish. In the rename command, a selection
 * prompt feeds a modal dialog, then a structure pass and a pipe pass that build each name from
 * template tokens through ComposeStructureName, ComposePipeName and GetPadding. RibUpdates reads
 * appCommon, which RibCommand assigns in this file.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using PipeNetworkTools.Objects;
using PipeNetworkTools.UI.ViewModels;
using PipeNetworkTools.UI.Views;
using PipeNetworkTools.UI;
using PipeNetworkToolsCore.Objects;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using PipeNetworkToolsCore.PaletteSets;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.UI;
using FenviLia;
using FenviLia.Enums;
using RaldaTia.Localization;
using RaldaTia.Modules;
using LorroRen.Interfaces;
using Settings;
using System;
using System.Linq;
using TranslationStrings = MELMEVEX_AppCoreResources.Localization.Translation;
using PipeNetworkToolsCore;

namespace PipeNetworkTools
{
    public partial class PipeNetworkToolsCommands : IExtensionApplication
    {
        // The CommandMethod attribute can be applied to any public  member 
        // function of any public class.
        // The function should take no arguments and return nothing.
        // If the method is an intance member then the enclosing class is 
        // intantiated for each document. If the member is a static member then
        // the enclosing class is NOT intantiated.
        //
        // NOTE: CommandMethod has overloads where you can provide helpid and
        // context menu.

        // Adding the CommandMethod attribute to the RenameParts ensures that
        // it can be called from the AutoCAD command-line 
        [CommandMethod("MELMEVEX_RenameParts")]
        public static void RenamePartsCommand()
        {
            //Ensures FlexApp Program is loaded.
            if (appDataObject == null)
            {
                // appDataObject is shared static state. It is created here only when no earlier
                // command has set it, so later commands reuse the same instance and its appData.
                appDataObject = new PipeNetworkToolsApp();
            }
            // GetLicense receives appData by ref and may update it. When it returns false the
            // command does nothing more, so no settings are read or saved.
            if (Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
                Database acadDatabase = Application.DocumentManager.MdiActiveDocument.Database;

                // A null collection means the settings could not be read. The error box names the
                // settings file, and nothing else in the command runs.
                SettingsCollection settingsCollection = appDataObject.ReadSettings(false);

                if (settingsCollection == null)
                {
                    UiUtility.ShowMessageBoxError(appDataObject.appData.AppName, TranslationStrings.Error_ReadingSettings, string.Format(TranslationStrings.Error_ReadingSettings_Resolution, appDataObject.settingsFileName));
                }
                else
                {
                    // Only the rename section gets a default below. The general and global
                    // sections are read from their fields without a null check, so the code
                    // requires both to be present in the collection.
                    SettingsGeneral settingsGeneral = (SettingsGeneral)settingsCollection.GetSettingsByType(typeof(SettingsGeneral));
                    SettingsRenameParts settingsParts = (SettingsRenameParts)settingsCollection.GetSettingsByType(typeof(SettingsRenameParts));
                    SettingsGlobals settingsGlobals = (SettingsGlobals)settingsCollection.GetSettingsByType(typeof(SettingsGlobals));

                    if (settingsParts == null)
                    {
                        // A missing rename section is created with defaults and put into the
                        // collection, so the save at the end of the command writes it out.
                        settingsParts = new SettingsRenameParts();
                        settingsCollection.ReplaceSettings(settingsParts);
                    }

                    // Copying this command's last keyword and filter into the general settings
                    // makes the selection prompt start from the rename command's own previous
                    // choice.
                    settingsGeneral.Keyword = settingsParts.Keyword;
                    settingsGeneral.FilterKey = settingsParts.FilterKey;

                    // An empty string means no stored choice. Keyword falls back to the global
                    // selection mode when PromptForSelectionMode is on, and to the network keyword
                    // otherwise. FilterKey becomes Yes only when filtering is prompted for and
                    // SelectionFiltering is Yes; every other case gives No.
                    if (settingsGeneral.Keyword == "" || settingsGeneral.FilterKey == "")
                    {
                        if (settingsGeneral.Keyword == "")
                        {
                            if (settingsGlobals.PromptForSelectionMode)
                            {
                                settingsGeneral.Keyword = settingsGlobals.PromptSelectionMode.ToString();
                            }
                            else
                            {
                                settingsGeneral.Keyword = Keywords.KeywordNetwork;
                            }
                        }
                        if (settingsGeneral.FilterKey == "")
                        {
                            if (settingsGlobals.PromptForSelectionFiltering)
                            {
                                if (settingsGlobals.SelectionFiltering == Settings.Enums.YesNo.Yes)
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

                    // One log gathers the composition errors and too-long names for the whole run.
                    // It is shown at the end only if it holds an Error-level entry.
                    LorroRen.Interfaces.ILog log = Globals.Logger.CreateLog();

                    // A single transaction spans every selection round and both rename passes.
                    // Ending through the abort at the empty-selection check discards it, and the
                    // return there also skips the settings save and the log display.
                    using (Transaction acTransNew = doc.TransactionManager.StartTransaction())
                    {
                        // The loop repeats only when the selection spans more than one network. A
                        // completed rename round, or a dialog that is cancelled or has both part
                        // types off, breaks out of it.
                        while (true)
                        {
                            // The data is rebuilt each round from the current Keyword and
                            // FilterKey, so a keyword or filter chosen at the previous prompt
                            // becomes the default for the next one.
                            SelectionHelperData data = new SelectionHelperData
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
                                SettingsType = typeof(SettingsRenameParts),
                                settingsCollection = settingsCollection,
                                inclAlignments = true,
                                inclMultiple = true,
                                inclFilter = settingsGlobals.PromptForSelectionFiltering
                            };
                            // data is passed by ref so the helper can hand back the keyword and
                            // filter the user picked. They are copied into the general settings
                            // right after the call.
                            ObjectIdCollection networkIds = SelectionHelper.PrimarySelectionHelper(ref data);

                            settingsGeneral.Keyword = data.kwordname;
                            settingsGeneral.FilterKey = data.fwordname;

                            // A null or empty result ends the command at once: the transaction is
                            // aborted and the method returns before the settings are saved.
                            if (networkIds == null || networkIds.Count == 0)
                            {
                                acTransNew.Abort();
                                return;
                            }

                            // The dialog works on settingsParts by ref, so format, start numbers
                            // and include flags changed there reach the passes below. Renaming
                            // runs only when the dialog returns true and pipes or structures are
                            // included; false, null, or both flags off lead to the else branch and
                            // end the loop.
                            bool? diagResult = RenamePartsInDialog(ref settingsParts, networkIds);

                            if (diagResult == true && (settingsParts.IncludePipe || settingsParts.IncludeStruct))
                            {
                                // Parts must come from a single network. Otherwise a warning is
                                // shown, the collection is disposed, and the loop prompts for a
                                // new selection.
                                if (GenPipeNetworkFunctions.SelectionIsFromSingleNetwork(networkIds))
                                {
                                    // Each counter counts only successful renames. Its value is
                                    // passed to the compose method as the number of parts done so
                                    // far, and at the end it picks the summary message.
                                    int structIncrement = 0;
                                    int pipeIncrement = 0;

                                    // Structures get a complete pass before any pipe is touched,
                                    // so every selected structure has already been renamed in this
                                    // transaction by the time pipe names are composed.
                                    foreach (ObjectId id in networkIds)
                                    {
                                        // The type test is an exact GetType match, so only objects
                                        // of exactly the Structure type are renamed here. Pipes
                                        // and other selected objects are skipped in this pass.
                                        Entity ent = id.GetObject(OpenMode.ForRead) as Entity;

                                        if (ent.GetType() == typeof(Autodesk.Civil.DatabaseServices.Structure) &&
                                            settingsParts.IncludeStruct)
                                        {
                                            string errorMessage = null;
                                            // settingsParts goes by ref because composing a name
                                            // with a counter moves StructureStartNumber forward.
                                            // That move happens even if the name is then rejected
                                            // as too long or fails to apply.
                                            string structName = ComposeStructureName(ref settingsParts, ref errorMessage, structIncrement, id);
                                            if (errorMessage != null)
                                            {
                                                log.Add(new LogData(errorMessage));
                                            }

                                            // Names over 128 characters are not applied. They are
                                            // logged as errors, and structIncrement does not rise.
                                            // For example, a 130-character name is only logged.
                                            if (structName.Length <= 128)
                                            {
                                                // The error sentinel from ComposeStructureName is
                                                // skipped silently: it is not logged and no message
                                                // is written.
                                                if (structName != "ERROR - 100000")
                                                {
                                                    try
                                                    {
                                                        Autodesk.Civil.DatabaseServices.Structure struc = (Autodesk.Civil.DatabaseServices.Structure)ent;
                                                        try
                                                        {
                                                            // UpgradeOpen switches the read-opened entity to
                                                            // write before Name is set. Any exception from the
                                                            // cast or the assignment is reported on the command
                                                            // line as a duplicate-name message, and
                                                            // structIncrement rises only after the name is set.
                                                            ent.UpgradeOpen();
                                                            struc.Name = structName;
                                                            structIncrement++;
                                                        }
                                                        catch (System.Exception)
                                                        {
                                                            ed.WriteMessage(System.Environment.NewLine + string.Format(ErrorMessages.ErrorRenameStructureDuplicateName, structName));
                                                        }
                                                    }
                                                    catch (System.Exception)
                                                    {
                                                        ed.WriteMessage(System.Environment.NewLine + string.Format(ErrorMessages.ErrorRenameStructureDuplicateName, structName));
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                log.Add(new LogData(string.Format(ErrorMessages.ErrorRenameStructureTooLong, structName)));
                                            }
                                        }
                                    }
                                    // The second pass repeats the same steps for objects of
                                    // exactly the Pipe type, using the pipe format, pipe counter
                                    // and pipe messages.
                                    foreach (ObjectId id in networkIds)
                                    {
                                        Entity ent = id.GetObject(OpenMode.ForRead) as Entity;

                                        if (ent.GetType() == typeof(Autodesk.Civil.DatabaseServices.Pipe) &&
                                            settingsParts.IncludePipe)
                                        {
                                            string errorMessage = null;
                                            // Like the structure call, this moves PipeStartNumber
                                            // forward through the by-ref settings whenever the
                                            // format holds the counter token.
                                            string pipeName = ComposePipeName(ref settingsParts, ref errorMessage, pipeIncrement, id);
                                            if (errorMessage != null)
                                            {
                                                log.Add(new LogData(errorMessage));
                                            }

                                            // The same 128-character limit applies to pipes.
                                            // Longer names are logged as errors and left
                                            // unapplied.
                                            if (pipeName.Length <= 128)
                                            {
                                                if (pipeName != "ERROR - 100000")
                                                {
                                                    try
                                                    {
                                                        Autodesk.Civil.DatabaseServices.Pipe pipe = (Autodesk.Civil.DatabaseServices.Pipe)ent;
                                                        try
                                                        {
                                                            // A failure here, or in the cast above, is reported
                                                            // as a duplicate pipe name, and that pipe does not
                                                            // count toward pipeIncrement.
                                                            ent.UpgradeOpen();
                                                            pipe.Name = pipeName;
                                                            pipeIncrement++;
                                                        }
                                                        catch (System.Exception)
                                                        {
                                                            ed.WriteMessage(System.Environment.NewLine + string.Format(ErrorMessages.ErrorRenamePipeDuplicateName, pipeName));
                                                        }
                                                    }
                                                    catch (System.Exception)
                                                    {
                                                        ed.WriteMessage(System.Environment.NewLine + string.Format(ErrorMessages.ErrorRenamePipeDuplicateName, pipeName));
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                log.Add(new LogData(string.Format(ErrorMessages.ErrorRenamePipeTooLong, pipeName)));
                                            }
                                        }
                                    }

                                    // The four checks cover only cases where both counts are at
                                    // least one. If either count is zero, for example 3 structures
                                    // and no pipes renamed, no summary is printed.
                                    if (structIncrement == 1 && pipeIncrement == 1)
                                    {
                                        //Just one struct/pipe has been renamed.
                                        ed.WriteMessage(System.Environment.NewLine + string.Format(MessageStrings.MessageRenamePipeStructureSingle, structIncrement, pipeIncrement));
                                    }
                                    if (structIncrement > 1 && pipeIncrement > 1)
                                    {
                                        //Many structs and many pipes renamed.
                                        ed.WriteMessage(System.Environment.NewLine + string.Format(MessageStrings.MessageRenamePipeStructureMultiple, structIncrement, pipeIncrement));
                                    }
                                    if (structIncrement == 1 && pipeIncrement > 1)
                                    {
                                        //Many pipes but one structure renamed.
                                        ed.WriteMessage(System.Environment.NewLine + string.Format(MessageStrings.MessageRenamePipeMultipleStructureSingle, structIncrement, pipeIncrement));
                                    }
                                    if (structIncrement > 1 && pipeIncrement == 1)
                                    {
                                        //Many structures but only one pipe renamed.
                                        ed.WriteMessage(System.Environment.NewLine + string.Format(MessageStrings.MessageRenamePipeSingleStructureMultiple, structIncrement, pipeIncrement));
                                    }
                                    // A finished rename round always leaves the loop here, so each
                                    // run renames at most one selection.
                                    break;
                                }
                                else
                                {
                                    // After the warning the ids are disposed, and the loop returns
                                    // to the selection prompt with the keyword and filter from
                                    // this round.
                                    UiUtility.ShowMessageBoxWarning(appDataObject.appData.AppName, StringResources.WarningSelectionCannotUseMultipleNetworks);
                                    networkIds.Dispose();
                                }
                            }
                            else
                            {
                                // Command has been cancelled or there are no network parts to rename
                                break;
                            }
                        }

                        // Highlighting left by the selection is cleared inside the same
                        // transaction before the commit, so the renames and the unhighlighting are
                        // committed together.
                        GenACADFunctions.UnhighlightAllEntities(acTransNew);
                        acTransNew.Commit();
                    }

                    // The keyword and filter used at the last prompt are stored back in the rename
                    // section, so the next run of this command offers them first.
                    settingsParts.Keyword = settingsGeneral.Keyword;
                    settingsParts.FilterKey = settingsGeneral.FilterKey;

                    settingsCollection.ReplaceSettings(settingsGeneral, settingsParts);
                    settingsCollection.ReplaceSettings(settingsParts, settingsGeneral);

                    // The whole collection is saved, including the start numbers moved forward
                    // while composing names, so numbering continues from there in the next run.
                    GenSettingsFunctions.SaveSettings(appDataObject.appData, settingsCollection);

                    // Check if any errors exist in the log
                    if (log.LogData.Any(l => l.LogLevel == LogLevel.Error))
                    {
                        // Warnings and other non-error entries alone do not open the log dialog.
                        DialogHelper.ShowErrorLog(log);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the rename view model over the settings and the selected ids, hides its menu, and
        /// places the user control inside a container dialog shown modally over the main window.
        /// The nullable result from ShowModalWindow is returned as it is, and the caller renames
        /// only on true.
        /// </summary>
        private static bool? RenamePartsInDialog(ref SettingsRenameParts settingsParts, ObjectIdCollection networkIds)
        {
            VmRenameParts viewModel = new VmRenameParts(ref settingsParts, appDataObject.appData, networkIds);
            ((VmContainerBase)viewModel).MenuVisibility = false;

            // container that is a custom windows dialog and houses the custom usercontrol.
            UcRenameParts ucParts = new UcRenameParts();
            // Binding the user control to the view model lets the edits made in the dialog reach
            // the settings object that was passed by ref.
            ucParts.DataContext = viewModel;

            // container that is a custom windows dialog and houses the custom usercontrol.
            Dlg_Container dialog = new Dlg_Container(ucParts);

            // Execution stops here until the modal dialog closes.
            return Application.ShowModalWindow(Application.MainWindow.Handle, dialog);
        }

        /// <summary>
        /// Fills the structure format by replacing each token at every place it appears, matching
        /// the exact token text only. Example: format "&lt;[Network Name]&gt;-S&lt;[Next
        /// Counter]&gt;" with network "Net1", label "001, 002, 003... " and a returned counter of 5
        /// gives "Net1-S005" and moves the start number to 6. A format without the counter token
        /// leaves the start number unchanged.
        /// </summary>
        private static string ComposeStructureName(ref SettingsRenameParts settings, ref string errorMessage, int totalStructures, ObjectId structureId)
        {
            string structName = settings.StructureFormat;
            int counter = 0;

            if (structName.Contains("<[Network Name]>"))
            {
                structName = structName.Replace("<[Network Name]>", GenPipeNetworkFunctions.GetPartNetworkName(structureId));
            }
            if (structName.Contains("<[Ref Surface Name]>"))
            {
                structName = structName.Replace("<[Ref Surface Name]>", GenPipeNetworkFunctions.GetPartRefSurfaceName(structureId));
            }
            if (structName.Contains("<[Ref Alignment Name]>"))
            {
                structName = structName.Replace("<[Ref Alignment Name]>", GenPipeNetworkFunctions.GetPartRefAlignmentName(structureId));
            }
            if (structName.Contains("<[Part Size Name]>"))
            {
                structName = structName.Replace("<[Part Size Name]>", GenPipeNetworkFunctions.GetPartSizeName(structureId));
            }
            // On success the counter is written into settings.StructureStartNumber plus one, so
            // the next structure starts after it. Example: start 5 gives "5" here, and the next
            // call starts at 6. The sentinel -100000 turns the name into "ERROR - 100000", which
            // the caller checks for and skips; the start number is then left as it was.
            if (structName.Contains("<[Next Counter]>"))
            {
                // The counter token is handled last, so the name passed here already has the other
                // tokens filled in while the counter token is still in place. The call also
                // receives the start number, increment, count so far and padding format.
                counter = GenPipeNetworkFunctions.AttemptToRenameStructure(totalStructures, structureId, structName, settings.StructureStartNumber, settings.StructureIncrement,
                    GetPadding(settings.StructureNumberFormat));
                if (counter != -100000)
                {
                    // The padding format controls the minimum number of digits only: "{0:000}"
                    // turns 7 into "007", and 1234 stays "1234".
                    structName = structName.Replace("<[Next Counter]>", string.Format(GetPadding(settings.StructureNumberFormat), counter));
                    settings.StructureStartNumber = counter += 1;
                }
                else
                {
                    structName = "ERROR - 100000";
                }
            }

            return structName;
        }

        /// <summary>
        /// Works like ComposeStructureName, with two extra tokens that take a structure name from
        /// the pipe: true asks for the upstream end and false for the downstream end. Tokens are
        /// matched only by the exact literal text checked below, so a format must use that same
        /// spelling.
        /// </summary>
        private static string ComposePipeName(ref SettingsRenameParts settings, ref string errorMessage, int totalPipes, ObjectId pipeId)
        {
            string pipeName = settings.PipeFormat;
            int counter = 0;

            if (pipeName.Contains("<[Network Name]>"))
            {
                pipeName = pipeName.Replace("<[Network Name]>", GenPipeNetworkFunctions.GetPartNetworkName(pipeId));
            }
            if (pipeName.Contains("<[Ref Surface Name]>"))
            {
                pipeName = pipeName.Replace("<[Ref Surface Name]>", GenPipeNetworkFunctions.GetPartRefSurfaceName(pipeId));
            }
            if (pipeName.Contains("<[Ref Alignment Name]>"))
            {
                pipeName = pipeName.Replace("<[Ref Alignment Name]>", GenPipeNetworkFunctions.GetPartRefAlignmentName(pipeId));
            }
            if (pipeName.Contains("<[Part Size Name]>"))
            {
                pipeName = pipeName.Replace("<[Part Size Name]>", GenPipeNetworkFunctions.GetPartSizeName(pipeId));
            }
            if (pipeName.Contains("<[Upsteam Structure Name]>"))
            {
                pipeName = pipeName.Replace("<[Upsteam Structure Name]>", GenPipeNetworkFunctions.GetPipeStructureName(pipeId, true));
            }
            if (pipeName.Contains("<[Downstream Structure Name]>"))
            {
                pipeName = pipeName.Replace("<[Downstream Structure Name]>", GenPipeNetworkFunctions.GetPipeStructureName(pipeId, false));
            }
            if (pipeName.Contains("<[Next Counter]>"))
            {
                // As with structures, the name passed here still holds the counter token and has
                // every other token already filled in.
                counter = GenPipeNetworkFunctions.AttemptToRenamePipe(totalPipes, pipeId, pipeName, settings.PipeStartNumber, settings.PipeIncrement,
                GetPadding(settings.PipeNumberFormat));
                // Same rule as for structures: PipeStartNumber moves to one past the counter used,
                // and stays as it was after the -100000 sentinel.
                if (counter != -100000)
                {
                    pipeName = pipeName.Replace("<[Next Counter]>", string.Format(GetPadding(settings.PipeNumberFormat), counter));
                    settings.PipeStartNumber = counter += 1;
                }
                else
                {
                    pipeName = "ERROR - 100000";
                }
            }

            return pipeName;
        }

        /// <summary>
        /// Maps a number-format label from the settings to a composite format string. Labels must
        /// match exactly, including the trailing space. Any other label, including null or an empty
        /// string, falls back to "{0:0}", which adds no padding. Example: "001, 002, 003... " gives
        /// "{0:000}", so 42 becomes "042".
        /// </summary>
        private static string GetPadding(string format)
        {
            switch (format)
            {
                case "1, 2, 3... ":
                    return "{0:0}";
                case "01, 02, 03... ":
                    return "{0:00}";
                case "001, 002, 003... ":
                    return "{0:000}";
                case "0001, 0002, 0003... ":
                    return "{0:0000}";
                case "00001, 00002, 00003... ":
                    return "{0:00000}";
                default:
                    return "{0:0}";
            }
        }

        // Adding the CommandMethod attribute to RibCommand ensures that
        // it can be called from the AutoCAD command-line 
        [CommandMethod("MELMEVEX_PnptRibbon")]
        public void RibCommand()
        {
            // Initializes all document 
            Document doc = Application.DocumentManager.MdiActiveDocument;
            // This instance command replaces appDataObject and appCommon on every run, unlike the
            // static commands, which create appDataObject only when it is null.
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            Database acadDatabase = Application.DocumentManager.MdiActiveDocument.Database;

            appDataObject = new PipeNetworkToolsApp();
            appCommon = new Objects.AppCommon(appDataObject.appData);

            // The collection is kept in a field rather than a local, so it stays available after
            // this command ends.
            settingsCollection = appDataObject.ReadSettings(true);

            if (settingsCollection == null)
            {
                UiUtility.ShowMessageBoxError(appDataObject.appData.AppName, TranslationStrings.Error_ReadingSettings, string.Format(TranslationStrings.Error_ReadingSettings_Resolution, appDataObject.settingsFileName));
            }
            else
            {
                // The as-cast turns a missing section or one of another type into null, which is
                // then replaced by a default section in the collection.
                settingsRibbon = settingsCollection.GetSettingsByType(typeof(SettingsPNTStartup)) as SettingsPNTStartup;

                if (settingsRibbon == null)
                {
                    settingsRibbon = new SettingsPNTStartup();
                    settingsCollection.ReplaceSettings(settingsRibbon);
                }

                // Each run flips the tab's visibility, so the same command both shows and hides
                // it. The flip happens only when the settings were read.
                if (melmevexRibbonTab.IsVisible)
                {
                    melmevexRibbonTab.IsVisible = false;
                }
                else
                {
                    melmevexRibbonTab.IsVisible = true;
                }
            }
        }

        [CommandMethod("MELMEVEX_PnptUpdates")]
        public void RibUpdates()
        {
            // appCommon is dereferenced directly here, and its only assignment in this file is in
            // RibCommand. The update flag decides which description the dialog shows: the outdated
            // text, or the current text formatted with the long title.
            if (appCommon.software.Updates.UpdateAvailable)
            {
                UiUtility.ShowUpdates(appCommon.software, RaldaTia.Localization.Commands.Btn_Updates_DescriptionOutdated);
            }
            else
            {
                UiUtility.ShowUpdates(appCommon.software, string.Format(RaldaTia.Localization.Commands.Btn_Updates_DescriptionCurrent, appCommon.software.LongTitle));
            }
        }

        [CommandMethod("MELMEVEX_PnptToggleUpdateIdentifier")]
        public void RibToggleUpdateIdentifier()
        {
            // Passes false to the ribbon toggle, which is defined elsewhere in the class.
            RibbonToggleVersionUpdates(false);
        }

        // Adding the CommandMethod attribute to the ExtendedSettingsManagerCommand ensures that
        // it can be called from the AutoCAD command-line 
        [CommandMethod("MELMEVEX_PnptExtendedSettingsManager", CommandFlags.NoUndoMarker)]
        public static void SAPExtendedSettingsManagerCommand()
        {

            //Ensures FlexApp Program is loaded.
            if (appDataObject == null)
            {
                // Created only when no earlier command has set it. The NoUndoMarker flag on this
                // command tells AutoCAD not to add an undo marker for it.
                appDataObject = new PipeNetworkToolsApp();
            }
            if (Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                // The palette below opens only when this read succeeds, so a settings file that
                // cannot be read stops the command with an error box.
                SettingsCollection settingsCollection = appDataObject.ReadSettings(false);

                if (settingsCollection == null)
                {
                    UiUtility.ShowMessageBoxError(appDataObject.appData.AppName, TranslationStrings.Error_ReadingSettings, string.Format(TranslationStrings.Error_ReadingSettings_Resolution, appDataObject.settingsFileName));
                }
                else
                {

                    // The palette receives the slope catalog path, and the slope assignment part
                    // is then made visible. The order shows the palette before changing what it
                    // displays.
                    PaletteSetPipeNetworkTools.ShowPNTPalette(appDataObject.SlopeCatalogPath);
                    PaletteSetPipeNetworkTools.ChangeSlopeAssignmentVisibility(true);
                }
            }
        }

        // Adding the CommandMethod attribute to the ServiceConnectionElevCommand ensures that
        // it can be called from the AutoCAD command-line 
        [CommandMethod("MELMEVEX_ServiceConnectionElev")]
        public static void ServiceConnectionElevCommand()
        {
            //Ensures FlexApp Program is loaded.
            if (appDataObject == null)
            {
                appDataObject = new PipeNetworkToolsApp();
            }
            if (Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
                Database acadDatabase = Application.DocumentManager.MdiActiveDocument.Database;

                SettingsCollection settingsCollection = appDataObject.ReadSettings(false, "");

                if (settingsCollection == null)
                {
                    UiUtility.ShowMessageBoxError(appDataObject.appData.AppName, TranslationStrings.Error_ReadingSettings, string.Format(TranslationStrings.Error_ReadingSettings_Resolution, appDataObject.settingsFileName));
                }
                else
                {
                    // The general and global sections are read without a null check, so the
                    // command requires both in the collection. Only the service connection section
                    // gets a default when it is missing.
                    SettingsGeneral settingsGeneral = (SettingsGeneral)settingsCollection.GetSettingsByType(typeof(SettingsGeneral));
                    SettingsServiceConnections settingsServiceConnections = (SettingsServiceConnections)settingsCollection.GetSettingsByType(typeof(SettingsServiceConnections));
                    SettingsGlobals settingsGlobals = (SettingsGlobals)settingsCollection.GetSettingsByType(typeof(SettingsGlobals));

                    if (settingsServiceConnections == null)
                    {
                        settingsServiceConnections = new SettingsServiceConnections();
                        settingsCollection.ReplaceSettings(settingsServiceConnections);
                    }

                    // Without pipe networks only a message is written, but the service connection
                    // section is still put back and saved at the end.
                    if (GenPipeNetworkFunctions.CheckForPipeNetworks())
                    {
                        // The document lock covers both XData upgrade calls and the whole
                        // transaction that follows.
                        using (doc.LockDocument())
                        {
                            GenPipeNetworkFunctions.UpgradeXDATAMainApp(appDataObject.appData);
                            GenPipeNetworkFunctions.UpgradeToServiceXData(appDataObject.appData);
                            //Make sure the service connection slope catalogue is selected before running this command.
                            int connectionsAssigned = 0;
                            // This call only checks the slope catalog and warns; the command goes
                            // on whatever the result.
                            GenPipeNetworkFunctions.CheckAndWarnOnSlopeCatalog(settingsCollection);
                            // Collects the start and end structures of every service pipe
                            // processed, so UpdateStructures runs once after the loop. A structure
                            // shared by two service pipes is added twice.
                            ObjectIdCollection updateList = new ObjectIdCollection();
                            using (Transaction acTransNew = doc.TransactionManager.StartTransaction())
                            {
                                // A null id means no main pipe was chosen. The else branch then
                                // writes the cancel message, and the empty transaction is still
                                // committed.
                                ObjectId pipeId = GenSelectionPrompts.PromptPipe(new PromptHelperData
                                {
                                    doc = doc,
                                    prmptStrg = System.Environment.NewLine + PromptStrings.PromptSelectMainPipe + ": ",
                                    profPartBool = false,
                                    settings = true,
                                    SettingsType = typeof(SettingsServiceConnections),
                                    settingsCollection = settingsCollection
                                });

                                if (pipeId != ObjectId.Null)
                                {
                                    Autodesk.Civil.DatabaseServices.Entity pipeEntity = pipeId.GetObject(OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Entity;

                                    // Service pipes are read from PipeNetworkToolsGlobals.acSSet
                                    // below, so this pick must run before that read.
                                    SelectionHelper.PickServiceConnOnly();

                                    double connectionElevAdjustment = GenSelectionPrompts.PromptForElevationAdjustment(doc, System.Environment.NewLine + PromptStrings.PromptConnectionPipeElevAdjustment + ": ", settingsServiceConnections.ConnectionElevDefault);
                                    // The command treats this returned value as a cancel: it
                                    // writes a message, aborts the transaction and returns, so no
                                    // settings are saved.
                                    if (connectionElevAdjustment == -999999999.0)
                                    {
                                        ed.WriteMessage(System.Environment.NewLine + StringResources.CommandCancelled);
                                        acTransNew.Abort();
                                        return;
                                    }
                                    // The accepted adjustment becomes the default offered next
                                    // time, and the same value is applied to every service
                                    // connection in this run.
                                    settingsServiceConnections.ConnectionElevDefault = connectionElevAdjustment;
                                    double pipeSlope = 0.0;
                                    // NaN is passed when stored defaults are off, so the prompt
                                    // gets no numeric default. Otherwise the prompt offers the
                                    // last saved service slope.
                                    if (settingsServiceConnections.UsePipeSlopeDefault == false)
                                    {
                                        pipeSlope = double.NaN;
                                    }
                                    else
                                    {
                                        pipeSlope = settingsServiceConnections.ServicePipeSlopeDefault;
                                    }
                                    // The slope mode comes from the global settings when
                                    // SlopeModeUseGlobals is set, and from this command's own
                                    // section otherwise.
                                    string slopeAnswer = GenSelectionPrompts.PromptForSlope(doc, PromptStrings.PromptEnterTypicalServiceSlope + ": ",
                                        settingsServiceConnections.SlopeModeUseGlobals ? settingsGlobals.SlopeMode : settingsServiceConnections.SlopeMode, true, pipeSlope,
                                        settingsServiceConnections.UsePipeSlopeDefault);
                                    if (slopeAnswer != Keywords.KeywordIgnore)
                                    {
                                        settingsServiceConnections.ServicePipeSlopeDefault = Convert.ToDouble(slopeAnswer);
                                    }
                                    double svcPipeSlope = 0.0;
                                    // The ignore keyword does not parse, so stored defaults are
                                    // turned off and svcPipeSlope stays 0. An answer of "0.02"
                                    // parses to 0.02, which is then used for each connection.
                                    if (double.TryParse(slopeAnswer, out svcPipeSlope) == false)
                                    {
                                        settingsServiceConnections.UsePipeSlopeDefault = false;
                                    }

                                    // A null set is treated as a cancel: a message is written, the
                                    // transaction is aborted, and the command returns before
                                    // anything is saved.
                                    if (PipeNetworkToolsGlobals.acSSet != null)
                                    {
                                        ObjectIdCollection objColl = new ObjectIdCollection(PipeNetworkToolsGlobals.acSSet.GetObjectIds());
                                        foreach (ObjectId svcPipeId in objColl)
                                        {
                                            // The main pipe is skipped if it is in the set too. Of
                                            // the other objects, only ones of exactly the Pipe
                                            // type are connected.
                                            if (svcPipeId != pipeId)
                                            {
                                                Entity ent = svcPipeId.GetObject(OpenMode.ForRead) as Entity;

                                                if (ent.GetType() == typeof(Autodesk.Civil.DatabaseServices.Pipe))
                                                {
                                                    // The service pipe is opened again for write, and
                                                    // its end structures are recorded before the
                                                    // connection is created.
                                                    Autodesk.Civil.DatabaseServices.Pipe svcPipe = svcPipeId.GetObject(OpenMode.ForWrite) as Autodesk.Civil.DatabaseServices.Pipe;

                                                    if (svcPipe.StartStructureId != ObjectId.Null)
                                                    {
                                                        updateList.Add(svcPipe.StartStructureId);
                                                    }
                                                    if (svcPipe.EndStructureId != ObjectId.Null)
                                                    {
                                                        updateList.Add(svcPipe.EndStructureId);
                                                    }

                                                    // Each connection links the main pipe to one service
                                                    // pipe and shares the settings and appData. It is
                                                    // added to the class's ServiceConnections collection
                                                    // with either the ignore-slope flag or the parsed
                                                    // slope.
                                                    ServiceConnection connectSvc = new ServiceConnection(pipeId, svcPipeId, settingsCollection, appDataObject.appData);

                                                    if (slopeAnswer == Keywords.KeywordIgnore)
                                                    {
                                                        connectSvc.IgnoreSlope = true;
                                                    }
                                                    else
                                                    {
                                                        connectSvc.IgnoreSlope = false;
                                                        connectSvc.SetServiceSlope = svcPipeSlope;
                                                    }
                                                    connectSvc.ConnectionAdjustment = connectionElevAdjustment;
                                                    ServiceConnections.Add(connectSvc);
                                                    // Only pipes that actually got a connection are
                                                    // counted, so ids skipped above do not change the
                                                    // message.
                                                    connectionsAssigned++;
                                                }
                                            }
                                        }

                                        // The recorded structures are updated only after every
                                        // connection has been created.
                                        GenPipeNetworkFunctions.UpdateStructures(updateList);

                                        // A count of exactly one picks the single message; any
                                        // other count, zero included, uses the multiple form.
                                        ed.WriteMessage(System.Environment.NewLine + string.Format(connectionsAssigned == 1 ? MessageStrings.MessageServicePipeUpdatedToMainSingle : MessageStrings.MessageServicePipeUpdatedToMainMultiple, connectionsAssigned));
                                    }
                                    else
                                    {
                                        //No service pipes where found.
                                        ed.WriteMessage(System.Environment.NewLine + StringResources.CommandCancelled);
                                        acTransNew.Abort();
                                        return;
                                    }
                                }
                                else
                                {
                                    // There are no structure or pipes in the drawing
                                    ed.WriteMessage(System.Environment.NewLine + StringResources.CommandCancelled);
                                }

                                // The transaction is committed both after a completed run and when
                                // no main pipe was picked.
                                acTransNew.Commit();
                            }
                        }
                    }
                    else
                    {
                        //No pipe networks in the drawing.
                        ed.WriteMessage(System.Environment.NewLine + StringResources.NoPipeNetworksInDrawing);
                    }

                    // The service connection section goes back into the collection with the new
                    // elevation and slope defaults, even when the drawing had no pipe networks.
                    settingsCollection.ReplaceSettings(settingsServiceConnections, settingsGeneral);

                    // Saving the whole collection keeps these defaults for the next run of this
                    // command.
                    GenSettingsFunctions.SaveSettings(appDataObject.appData, settingsCollection);
                }
            }
        }
    }
}
