/*
 * Implements three Civil 3D pipe network commands; each creates the shared app data object if
 * needed, checks the license, reads settings and then works inside one database transaction. The
 * merge command finds a destination network by picking a pipe, structure or profile view part, or
 * by name in a list dialog. It then moves the structures and pipes of each chosen non-reference
 * source network into that destination and erases the emptied source. The other two commands share
 * one selection flow: command settings seed the shared keyword and filter, a selection helper
 * returns the parts, and the final keyword and filter are saved back. One then sets pipe and
 * structure descriptions from a dialog; the other points the parts at a chosen alignment or
 * surface.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using System.Collections.Generic;
using Core = Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Windows.Controls;
using System;
using CadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;
using System.Linq;
using System.Diagnostics;
using FenviLia;
using Autodesk.AutoCAD.Colors;
using System.Windows;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.UI;
using static RaldaTia.Modules.Globals;
using Settings.Enums;
using RaldaTia.Localization;
using PipeNetworkTools.UI.Views;
using PipeNetworkTools.UI.ViewModels;
using PipeNetworkTools.UI;
using Settings;
using PipeNetworkToolsCore;

namespace PipeNetworkTools
{
    /// <summary> A pipe network tools commands. </summary>
    public partial class PipeNetworkToolsCommands : IExtensionApplication
    {

        //########################################################
        //#####  Merge Networks                              #####
        //########################################################

        /// <summary> Command for merging pipe networks. </summary>
        [CommandMethod("MELMEVEX_MergeNetworks")]
        public static void MergeNetworksCommand()
        {

            // Set the app data object
            PromptStatus promptStatus = new PromptStatus();
            // appDataObject is a static field, so the first command run in the session creates it
            // and later runs of any of these commands reuse it.
            if (appDataObject == null) { appDataObject = new PipeNetworkToolsApp(); }
            // GetLicense takes appData by ref; when it returns false the whole command body is
            // skipped and nothing is written to the drawing.
            if (FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                // The document, its editor and its Civil document all come from the active MDI
                // document, so the command always works on the drawing that has focus.
                Document doc = Core.Application.DocumentManager.MdiActiveDocument;
                Editor ed = Core.Application.DocumentManager.MdiActiveDocument.Editor;

                // The Civil document is used here only to count the pipe networks in the drawing
                // before anything is prompted.
                CivilDocument cDoc = CivilDocument.GetCivilDocument(Core.Application.DocumentManager.MdiActiveDocument.Database);

                // Pipe Network All Ids
                var pplNetworksCount = cDoc.GetPipeNetworkIds().Count;

                // Validate that Network count is at least 2
                if (pplNetworksCount < 2)
                {
                    // A merge needs one destination and at least one source, so a drawing with
                    // zero or one network stops here with a message and no prompt.
                    ed.WriteMessage(Environment.NewLine + ErrorMessages.ErrorNeedMoreThanTwoNetworks);
                    return;
                }
                // A null result means the settings file could not be read; the user sees an error
                // box naming the settings file and the command ends before any transaction starts.
                SettingsCollection tmpSettings = appDataObject.ReadSettings(false);

                if (tmpSettings == null)
                {
                    // The resolution text is formatted with the settings file name so the message
                    // box can point the user at the file that failed.
                    UiUtility.ShowMessageBoxError(appDataObject.appData.AppName, MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings, String.Format(MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName), null);
                    return;
                };

                // Destination selection, source selection and the merge all run in this
                // transaction; a return inside the using block disposes it without Commit, so
                // nothing done so far is kept.
                using (Transaction tx = doc.TransactionManager.StartTransaction())
                {
                    // Create list of Pipe Network Names
                    List<string> plNetNameList = GenPipeNetworkFunctions.GetPipeNetworkNamesInDwg(false);
                    // Prepare the selector
                    VmEntitySelector vm = new VmEntitySelector(appDataObject.appData.AppName, Commands.Btn_NetworkMerge_Text, PromptStrings.PromptSelectDestinationNetwork, plNetNameList, false, Graphics.Icons.PipeNetwork)
                    {
                        WindowIconPath = Graphics.Commands.MergeNetworks,
                        CommandIconPath = Graphics.Commands.MergeNetworks,
                        MenuVisibility = false
                    };

                    // Stays null during the selection loop and is only set once a destination
                    // network id has been confirmed below.
                    Network dwgNewNet;

                    // Holds the part picked in the drawing; ObjectId.Null means nothing was picked
                    // and promptStatus says why.
                    ObjectId primaryObjId;
                    // Records that the destination came from the dialog, so its name is later
                    // taken from vm.SelectedEntityName instead of the picked part.
                    bool selectedFromDialog = false;
                    // Select Pipe Network to merge others into, but if selected item can't be converted, then use dialog
                    while (true)
                    {
                        // Reset at the top of each pass of the loop, which repeats only after a
                        // dialog pass that gave no usable network name.
                        dwgNewNet = null;
                        // Enter at this prompt gives a null id with PromptStatus.None, which opens
                        // the list dialog; Escape gives Cancel and ends the command.
                        primaryObjId = GenSelectionPrompts.PromptPipeStructure(doc, Environment.NewLine + PromptStrings.PromptSelectInDestinationNetwork + " <" + PromptStrings.PromptEnterForDialog + ">: ", out promptStatus);

                        if (primaryObjId != ObjectId.Null)
                        {
                            // The picked part's type decides how its network id is found; only
                            // exact Pipe, Structure and ProfileViewPart types set selNetworkId.
                            var dwgEnt = primaryObjId.GetObject(OpenMode.ForRead) as Entity;
                            // A profile view part is mapped back to its plan view pipe or
                            // structure, because the network id is read from the plan part.
                            if (dwgEnt.GetType() == typeof(ProfileViewPart))
                            {
                                bool isBasePoint = false;
                                // isBasePoint is passed by ref as the helper requires, but its
                                // value is not read afterwards.
                                ObjectId planObjId = GenPipeNetworkFunctions.GetPlanViewPartFromProfilePart(dwgEnt, ref isBasePoint);
                                var objEnt = planObjId.GetObject(OpenMode.ForRead) as Entity;
                                if (objEnt.GetType() == typeof(Pipe)) { PipeNetworkToolsGlobals.selNetworkId = ((Pipe)objEnt).NetworkId; }
                                if (objEnt.GetType() == typeof(Structure)) { PipeNetworkToolsGlobals.selNetworkId = ((Structure)objEnt).NetworkId; }
                            }
                            if (dwgEnt.GetType() == typeof(Pipe)) { PipeNetworkToolsGlobals.selNetworkId = ((Pipe)dwgEnt).NetworkId; }
                            if (dwgEnt.GetType() == typeof(Structure)) { PipeNetworkToolsGlobals.selNetworkId = ((Structure)dwgEnt).NetworkId; }
                            // The destination's name is dropped from the list so it cannot also be
                            // offered as a source in the second dialog.
                            plNetNameList.Remove(GenPipeNetworkFunctions.GetNetworkName(PipeNetworkToolsGlobals.selNetworkId));
                            break;
                        }
                        else if (promptStatus == PromptStatus.None)
                        {
                            // Enter pressed, show the dialog
                            MergeNetworksDestinationInDialog(vm);
                            // If reading the dialog result throws, the loop ends with whatever
                            // selNetworkId already holds, and the null check after the loop
                            // decides whether the command goes on.
                            try
                            {
                                // An empty name means the dialog gave no choice; the loop then
                                // goes round and prompts in the drawing again.
                                if (vm.SelectedEntityName != "")
                                {
                                    // A name that matches no network in the drawing gives
                                    // ObjectId.Null; an error is printed and the loop prompts
                                    // again.
                                    PipeNetworkToolsGlobals.selNetworkId = GenPipeNetworkFunctions.GetPipeNetworkIdByName(vm.SelectedEntityName);
                                    if (PipeNetworkToolsGlobals.selNetworkId == ObjectId.Null)
                                    {
                                        ed.WriteMessage(Environment.NewLine + String.Format(ErrorMessages.ErrorSelectingPipeNetwork, vm.SelectedEntityName));
                                    }
                                    else
                                    {
                                        // Marks the destination as chosen by name so that name is
                                        // removed from the source list after the loop.
                                        selectedFromDialog = true;
                                        break;
                                    }
                                }
                            }
                            catch (System.Exception)
                            {
                                // The exception path is flagged like a dialog choice, so
                                // vm.SelectedEntityName is removed from the source list below.
                                selectedFromDialog = true;
                                break;
                            }
                        }
                        else if (promptStatus == PromptStatus.Cancel)
                        {
                            // Escape at the drawing prompt ends the command at once; the
                            // transaction is disposed without being committed.
                            ed.WriteMessage(Environment.NewLine + StringResources.CommandCancelled);
                            return;
                        }
                        else
                        {
                            // Any other prompt status clears selNetworkId and leaves the loop, so
                            // the command ends below.
                            PipeNetworkToolsGlobals.selNetworkId = ObjectId.Null;
                            break;
                        }
                    }

                    // Remove the selected one from entity names
                    if (selectedFromDialog)
                    {
                        plNetNameList.Remove(vm.SelectedEntityName);
                    }

                    // Cancel command
                    if (PipeNetworkToolsGlobals.selNetworkId == ObjectId.Null)
                    {
                        // Reached when the loop ended through the other-status branch or the
                        // exception path without a network id; nothing has been changed yet.
                        ed.WriteMessage(Environment.NewLine + StringResources.CommandCancelled);
                        return;
                    }

                    // The destination is only opened for reading, because MoveParts is called on
                    // the source network and is given just the destination's id.
                    dwgNewNet = PipeNetworkToolsGlobals.selNetworkId.GetObject(OpenMode.ForRead) as Network;
                    // Prepare the selector
                    VmEntitySelector vmName = new VmEntitySelector(appDataObject.appData.AppName, Commands.Btn_NetworkMerge_Text, PromptStrings.PromptSelectNetworksToMerge, plNetNameList, false, Graphics.Icons.PipeNetwork)
                    {
                        WindowIconPath = Graphics.Commands.MergeNetworks,
                        CommandIconPath = Graphics.Commands.MergeNetworks,
                        MenuVisibility = false
                    };
                    // The sources dialog uses the list with the destination removed and, unlike
                    // the destination dialog, allows several names to be selected.
                    MergeNetworksSourcesInDialog(vmName);
                    _ = vmName.SelectedItems;
                    // With no sources chosen nothing is merged and no count message is printed,
                    // but the transaction is still committed and the settings saved.
                    if (vmName.SelectedEntityNames.Count > 0)
                    {
                        // Counts only sources whose parts were moved and that were erased;
                        // reference sources and sources that failed are left out.
                        int count = 0;
                        foreach (string name in vmName.SelectedEntityNames)
                        {
                            // Each source is opened for write because its parts are moved out of
                            // it and it is then erased.
                            Network network = GenPipeNetworkFunctions.GetPipeNetworkIdByName(name).GetObject(OpenMode.ForWrite) as Network;
                            // A source that is a reference object is skipped with a message naming
                            // both networks, and it is not counted.
                            if (!network.IsReferenceObject)
                            {
                                // Structures are added before pipes, and every id goes into one
                                // collection so that a single MoveParts call moves them all.
                                ObjectIdCollection networkParts = new ObjectIdCollection();
                                foreach (ObjectId stId in network.GetStructureIds())
                                {
                                    networkParts.Add(stId);
                                }
                                foreach (ObjectId plId in network.GetPipeIds())
                                {
                                    networkParts.Add(plId);
                                }
                                try
                                {
                                    // The source is erased only after MoveParts returns; if
                                    // MoveParts throws InvalidOperationException, the source is
                                    // kept, the message is printed and the loop goes on to the
                                    // next source.
                                    network.MoveParts(networkParts, dwgNewNet.ObjectId);
                                    network.Erase();
                                    count++;
                                }
                                catch (InvalidOperationException ex)
                                {
                                    ed.WriteMessage(Environment.NewLine + ex.Message);
                                }
                            }
                            else
                            {
                                ed.WriteMessage(Environment.NewLine + String.Format(MessageStrings.MessageNetworkRefCannotMerge, network.Name, dwgNewNet.Name));
                            }
                        }

                        // The singular message is used only when exactly one network was merged.
                        // For example, three sources with one reference and one failure give count
                        // 1 and the single form, while zero merged sources give the multiple form.
                        if (count == 1)
                        {
                            ed.WriteMessage(Environment.NewLine + String.Format(MessageStrings.MessageNetworkMergedSingle, count, dwgNewNet.Name));
                        }
                        else
                        {
                            ed.WriteMessage(Environment.NewLine + String.Format(MessageStrings.MessageNetworkMergedMultiple, count, dwgNewNet.Name));
                        }
                    }

                    // Moves and erases become permanent only here, once all chosen sources have
                    // been handled.
                    tx.Commit();
                    // Settings are saved after the commit, still inside the using block.
                    Settings.GenSettingsFunctions.SaveSettings(appDataObject.appData, tmpSettings);
                } // closes transaction
            }
        }

        /// <summary>
        /// The dialog is modal, so the caller reads vm.SelectedEntityName only after the user has
        /// closed it.
        /// </summary>
        private static void MergeNetworksDestinationInDialog(VmEntitySelector vm)
        {
            // The list box view and the view model are passed together to the shared container
            // dialog, which shows the view model's names.
            Dlg_Container myDlg = new Dlg_Container(new UC_ObjectListBox(),vm);
            Core.Application.ShowModalWindow(Core.Application.MainWindow.Handle, myDlg, true);
        }

        private static void MergeNetworksSourcesInDialog(VmEntitySelector vmName)
        {
            // Same container and list box as the destination dialog, but fed the source list.
            Dlg_Container myDlgName = new Dlg_Container(new UC_ObjectListBox(),vmName);
            // Extended selection mode is set on the view model before the dialog is shown, so the
            // user can pick several source networks at once.
            vmName.MultipleSelection = System.Windows.Controls.SelectionMode.Extended;
            Core.Application.ShowModalWindow(Core.Application.MainWindow.Handle, myDlgName, true);
        }
        
        //########################################################
        //#####  Modify Part Description                     #####
        //########################################################

        /// <summary> Command to modify pipe or structure descriptions. </summary>
        [CommandMethod("MELMEVEX_ModifyPartDescriptions")]
        public static void ModifyPartDescriptionsCommand()
        {
            // Set the app data object
            if (appDataObject == null) { appDataObject = new PipeNetworkToolsApp(); }
            // As in the merge command, a failed license check skips the command body and nothing
            // is changed.
            if (FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                Document doc = Core.Application.DocumentManager.MdiActiveDocument;
                Editor ed = Core.Application.DocumentManager.MdiActiveDocument.Editor;
                // db is assigned here but not read later in this method.
                Database db = doc.Database;

                // Get Settings
                SettingsCollection tmpSettings = appDataObject.ReadSettings(false);

                // A null settings collection ends the command with an error box that names the
                // settings file, before any selection is made.
                if (tmpSettings == null)
                {
                    // Same error text and resolution format as the merge command, built from the
                    // app name and the settings file name.
                    UiUtility.ShowMessageBoxError(appDataObject.appData.AppName, MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings, string.Format(MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName), null);
                    return;
                };

                // Get Settings Object Instances
                SettingsGeneral settingsGeneral = (SettingsGeneral)tmpSettings.GetSettingsByType(typeof(SettingsGeneral));
                // These settings may be missing from the collection; that case is handled just
                // below.
                SettingsModifyPartDescriptions myInputs = (SettingsModifyPartDescriptions)tmpSettings.GetSettingsByType(typeof(SettingsModifyPartDescriptions));
                // The global settings give the fallback selection mode and filtering when the
                // command's own keyword or filter is empty.
                SettingsGlobals settingsGlobals = (SettingsGlobals)tmpSettings.GetSettingsByType(typeof(SettingsGlobals));

                // Check the settings provided and pipe description
                if (myInputs == null)
                {
                    // Missing command settings are replaced by new defaults and put into the
                    // collection, so the save at the end writes them out.
                    myInputs = new SettingsModifyPartDescriptions();
                    tmpSettings.ReplaceSettings(myInputs);
                }

                // Prepare General Settings
                settingsGeneral.Keyword = myInputs.Keyword;
                // The shared general settings are seeded from this command's last keyword and
                // filter before the defaults below fill any empty value.
                settingsGeneral.FilterKey = myInputs.FilterKey;
                // Only empty values are replaced; a non-empty stored keyword or filter key is
                // passed to the selection helper as it is.
                if (settingsGeneral.Keyword == "" || settingsGeneral.FilterKey == "")
                {
                    // Check the keyword for subsequent operations
                    if (settingsGeneral.Keyword == "")
                    {
                        // An empty keyword becomes the global prompt selection mode when
                        // PromptForSelectionMode is on, and the network keyword when it is off.
                        if (settingsGlobals.PromptForSelectionMode)
                        {
                            settingsGeneral.Keyword = settingsGlobals.PromptSelectionMode.ToString();
                        }
                        else
                        {
                            settingsGeneral.Keyword = Keywords.KeywordNetwork;
                        }
                    }

                    // Check the filtering for subsequent operations
                    if (settingsGeneral.FilterKey == "")
                    {
                        // The filter key becomes Yes only when PromptForSelectionFiltering is on
                        // and SelectionFiltering is YesNo.Yes; every other case gives No.
                        if (settingsGlobals.PromptForSelectionFiltering)
                        {
                            if (settingsGlobals.SelectionFiltering == YesNo.Yes)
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

                // The selection, any description changes and the unhighlighting all run in this
                // transaction.
                using (Transaction tx = doc.TransactionManager.StartTransaction())
                {
                    // Passed by ref, so the selection helper can write back the keyword and filter
                    // key the user finally chose; pipeOrStructure lets both pipes and structures
                    // be picked.
                    SelectionHelperData selData = new SelectionHelperData()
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
                        settingsCollection = tmpSettings,
                        SettingsType = typeof(SettingsModifyPartDescriptions),
                        inclFilter = settingsGlobals.PromptForSelectionFiltering,
                        inclAlignments = true,
                        inclMultiple = true
                    };
                    // Run Selection Helper Function
                    ObjectIdCollection dwgObjIds = SelectionHelper.PrimarySelectionHelper(ref selData);
                    // Update settings objects
                    settingsGeneral.FilterKey = selData.fwordname;
                    // The chosen keyword and filter are copied into the general settings at once,
                    // so they are the values stored in myInputs at the end.
                    settingsGeneral.Keyword = selData.kwordname;

                    // A null collection ends the command with the transaction aborted; the return
                    // skips the save below, so the keyword and filter chosen in this run are not
                    // stored.
                    if (dwgObjIds == null)
                    {
                        // Abort is called explicitly because the early return would otherwise
                        // leave the transaction open until it is disposed.
                        tx.Abort();
                        return;
                    }

                    // Check if pipe or structure are included in the collection
                    myInputs.IncludePipe = GenPipeNetworkFunctions.CollectionContainsPartType(dwgObjIds, typeof(Pipe));
                    // Both flags are set from what was actually selected before the dialog opens,
                    // and the dialog can change them through myInputs.
                    myInputs.IncludeStructure = GenPipeNetworkFunctions.CollectionContainsPartType(dwgObjIds, typeof(Structure));

                    // Process required iterations if the user pressed OK
                    if (ModifyPartDescriptionsInDialog(ref myInputs) == true)
                    {
                        int partCountPipe = 0;
                        int partCountStructure = 0;
                        // If the dialog cleared both flags, no part is opened and no count message
                        // is printed.
                        if (myInputs.IncludeStructure || myInputs.IncludePipe)
                        {
                            foreach (ObjectId objid in dwgObjIds)
                            {
                                // Parts are opened for read and upgraded to write only when they
                                // are changed, so parts of other types are never opened for write.
                                Entity objEnt = (Entity)objid.GetObject(OpenMode.ForRead);

                                // The exact type is compared, so only parts whose runtime type is
                                // Pipe get the pipe description.
                                if (myInputs.IncludePipe == true && objEnt.GetType() == typeof(Pipe))
                                { 
                                    Pipe pl = (Pipe)objEnt;
                                    // UpgradeOpen is required before the Description of a part
                                    // opened for read can be set.
                                    pl.UpgradeOpen();
                                    pl.Description = myInputs.PipeDescription;
                                    partCountPipe++;
                                }

                                // Uses the same exact-type check, applied to Structure, for the
                                // structure description.
                                if (myInputs.IncludeStructure == true && objEnt.GetType() == typeof(Structure))
                                {
                                    Structure st = (Structure)objEnt;
                                    st.UpgradeOpen();
                                    st.Description = myInputs.StructureDescription;
                                    partCountStructure++;
                                }
                            }
                        }
                        // The message is chosen by the pipe flag, not the count, so a selection
                        // with no pipes still reports 0 if the flag stayed on, using the multiple
                        // form.
                        if (myInputs.IncludePipe)
                        {
                            ed.WriteMessage(Environment.NewLine + string.Format(
                                partCountPipe == 1 ? MessageStrings.MessagePipeDescUpdatedSingle : MessageStrings.MessagePipeDescUpdatedMultiple,
                                partCountPipe
                                ));
                        }
                        // The structure message follows the same rule, using the structure count
                        // and the structure flag.
                        if (myInputs.IncludeStructure)
                        {
                            ed.WriteMessage(Environment.NewLine + string.Format(
                                partCountStructure == 1 ? MessageStrings.MessageStructureDescUpdatedSingle : MessageStrings.MessageStructureDescUpdatedMultiple,
                                partCountStructure
                                ));
                        }
                    }

                    // Runs with the open transaction before Commit, and on both the OK and the
                    // non-OK dialog paths.
                    GenACADFunctions.UnhighlightAllEntities(tx);
                    // The description changes are kept only when this commit runs; the early null
                    // return above skips it.
                    tx.Commit();
                }

                // Set the persistent values back to their original state when they were collected at the beginning of the command
                myInputs.Keyword = settingsGeneral.Keyword;
                // Storing the keyword and filter in this command's own settings lets the next run
                // start from the same selection mode.
                myInputs.FilterKey = settingsGeneral.FilterKey;

                // Save the App Settings
                tmpSettings.ReplaceSettings(myInputs, settingsGeneral);
                // Both settings objects are replaced in the collection first, then the whole
                // collection is saved for this app.
                Settings.GenSettingsFunctions.SaveSettings(appDataObject.appData, tmpSettings);
            } // close the License verification
        }
        
        /// <summary>
        /// Returns the container dialog's DialogResult once the modal window closes, and the caller
        /// reads the edited values from myInputs.
        /// </summary>
        private static bool? ModifyPartDescriptionsInDialog(ref SettingsModifyPartDescriptions myInputs)
        {
            // Prepare and load the UI
            VmModifyPartDescriptions pnDescVm = new VmModifyPartDescriptions(ref myInputs, appDataObject.appData);
            UserControl pnDescView = new UcModifyPartDescription(pnDescVm);
            Dlg_Container pnDescDlg = new Dlg_Container(pnDescView,pnDescVm);
            // The container dialog's menu is hidden, as in the merge dialogs.
            pnDescVm.MenuVisibility = false;
            Core.Application.ShowModalWindow(Core.Application.MainWindow.Handle, pnDescDlg, true);
            return pnDescDlg.DialogResult;
        }

        //########################################################
        //#####  Modify Reference References                 #####
        //########################################################
        
        /// <summary> Command to modify the referenced features for Pipes and Structures. </summary>
        [CommandMethod("MELMEVEX_ModifyPartReferences")]
        public static void ModifyPartReferencesCommand()
        {
            // Set the app data object
            if (appDataObject == null) { appDataObject = new PipeNetworkToolsApp(); }
            // A failed license check skips the command body, as in the other commands.
            if (FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                Document doc = Core.Application.DocumentManager.MdiActiveDocument;
                Editor ed = Core.Application.DocumentManager.MdiActiveDocument.Editor;
                // db is assigned but not read later in this method.
                Database db = doc.Database;

                // Get Settings
                SettingsCollection tmpSettings = appDataObject.ReadSettings(false);

                // A null settings collection shows an error box and ends the command before any
                // selection is made.
                if (tmpSettings == null)
                {
                    UiUtility.ShowMessageBoxError(appDataObject.appData.AppName, MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings, string.Format(MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName), null);
                    return;
                };

                // Get Settings Object Instances
                SettingsGeneral settingsGeneral = (SettingsGeneral)tmpSettings.GetSettingsByType(typeof(SettingsGeneral));
                // These settings may be missing from the collection; that case is handled just
                // below.
                SettingsModifyPartReference myInputs = (SettingsModifyPartReference)tmpSettings.GetSettingsByType(typeof(SettingsModifyPartReference));
                SettingsGlobals settingsGlobals = (SettingsGlobals)tmpSettings.GetSettingsByType(typeof(SettingsGlobals));

                // Check the settings provided and pipe description
                if (myInputs == null)
                {
                    // Missing command settings get new defaults and are added to the collection,
                    // so the final save writes them out.
                    myInputs = new SettingsModifyPartReference();
                    tmpSettings.ReplaceSettings(myInputs);
                }

                // Prepare General Settings
                settingsGeneral.Keyword = myInputs.Keyword;
                // The general keyword and filter are seeded from this command's last values, and
                // empty ones are filled by the same global rules as the descriptions command.
                settingsGeneral.FilterKey = myInputs.FilterKey;
                if (settingsGeneral.Keyword == "" || settingsGeneral.FilterKey == "")
                {
                    // Check the keyword for subsequent operations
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
                    
                    // Check the filtering for subsequent operations
                    if (settingsGeneral.FilterKey == "")
                    {
                        if (settingsGlobals.PromptForSelectionFiltering)
                        {
                            if (settingsGlobals.SelectionFiltering == YesNo.Yes)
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

                using (Transaction tx = doc.TransactionManager.StartTransaction())
                {
                    // The same selection setup as the descriptions command, but SettingsType
                    // points the helper at this command's settings type.
                    SelectionHelperData selData = new SelectionHelperData()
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
                        SettingsType = typeof(SettingsModifyPartReference),
                        settingsCollection = tmpSettings,
                        inclFilter = settingsGlobals.PromptForSelectionFiltering,
                        inclAlignments = true,
                        inclMultiple = true
                    };
                    // Run Selection Helper Function
                    ObjectIdCollection dwgObjIds = SelectionHelper.PrimarySelectionHelper(ref selData);
                    // Update settings objects
                    settingsGeneral.Keyword = selData.kwordname;
                    // The user's final keyword and filter are copied back at once, so they are the
                    // values stored at the end.
                    settingsGeneral.FilterKey = selData.fwordname;

                    // A null selection aborts the transaction and returns before the save, so
                    // nothing from this run is persisted.
                    if (dwgObjIds == null)
                    {
                        tx.Abort();
                        return;
                    }

                    // Prompt for Alignment or Surface
                    PromptKeywordOptions keyworddialoghelp = new PromptKeywordOptions(string.Empty);
                    // The user must choose alignment or surface as the reference to change; Enter
                    // takes the default.
                    keyworddialoghelp.Message = Environment.NewLine + PromptStrings.PromptChooseRefObjToModify + ": ";
                    keyworddialoghelp.Keywords.Add(Keywords.KeywordAlignment);
                    keyworddialoghelp.Keywords.Add(Keywords.KeywordSurface);
                    // The last used type becomes the default when it is one of the two keywords;
                    // otherwise the first keyword, alignment, is the default.
                    if (GenSelectionPrompts.CheckKeyWordListForValue(keyworddialoghelp.Keywords, myInputs.TypeKeyword))
                    {
                        keyworddialoghelp.Keywords.Default = myInputs.TypeKeyword;
                    }
                    else
                    {
                        keyworddialoghelp.Keywords.Default = keyworddialoghelp.Keywords[0].DisplayName;
                    }
                    // AllowNone is false, so the prompt ends only with a keyword or with a cancel.
                    keyworddialoghelp.AllowNone = false;
                    PromptResult kywRslt;
                    kywRslt = doc.Editor.GetKeywords(keyworddialoghelp);

                    // A cancelled prompt matches neither keyword and falls through to the else
                    // branch, which aborts.
                    if (kywRslt.StringResult == Keywords.KeywordAlignment)
                    {
                        // The chosen type is remembered only when a branch runs, so the next
                        // prompt defaults to it.
                        myInputs.TypeKeyword = kywRslt.StringResult;
                        // Prompt For Alignment 
                        PromptHelperData promptHelperData = new PromptHelperData()
                        {
                            doc = doc,
                            prmptStrg = PromptStrings.PromptSelectAlignment + ": ",
                            allowNone = true,
                            settingsCollection = tmpSettings
                        };
                        // allowNone is true, so this id may be ObjectId.Null; it is passed on to
                        // ModifyReferenceObjects as it is.
                        ObjectId alignId = GenSelectionPrompts.PromptAlignment(promptHelperData);
                        // The keyword tells ModifyReferenceObjects which reference to change on
                        // the selected parts.
                        GenPipeNetworkFunctions.ModifyReferenceObjects(dwgObjIds, alignId, kywRslt.StringResult);

                        // Update the Structures to make sure they are recalculated
                        GenPipeNetworkFunctions.UpdateStructures(dwgObjIds);

                        // The count is the size of the whole selection, not the number of parts
                        // ModifyReferenceObjects changed; the singular text is used only for
                        // exactly one id.
                        ed.WriteMessage(Environment.NewLine + string.Format(dwgObjIds.Count == 1 ? MessageStrings.MessagePartRefUpdatedSingle : MessageStrings.MessagePartRefUpdatedMultiple, dwgObjIds.Count) + " ");
                    }
                    else if (kywRslt.StringResult == Keywords.KeywordSurface)
                    {
                        // Remembers surface as the default type for the next run.
                        myInputs.TypeKeyword = kywRslt.StringResult;

                        // Prompt For Surface
                        PromptHelperData promptHelperData = new PromptHelperData()
                        {
                            doc = doc,
                            prmptStrg = PromptStrings.PromptSelectSurfaceOrSurfProf + ": ",
                            allowNone = true,
                            allowProfileSelection = true,
                            settingsCollection = tmpSettings
                        };
                        // The variable named alignId holds the surface id here;
                        // allowProfileSelection lets the prompt also accept a surface profile.
                        ObjectId alignId = GenSelectionPrompts.PromptSurface(promptHelperData);
                        // The surface keyword selects the surface reference in
                        // ModifyReferenceObjects, with the same call shape as the alignment
                        // branch.
                        GenPipeNetworkFunctions.ModifyReferenceObjects(dwgObjIds, alignId, kywRslt.StringResult);

                        // Update the Structures to make sure they are recalculated
                        GenPipeNetworkFunctions.UpdateStructures(dwgObjIds);

                        // Reports the selection size the same way as the alignment branch.
                        ed.WriteMessage(Environment.NewLine + string.Format(dwgObjIds.Count == 1 ? MessageStrings.MessagePartRefUpdatedSingle : MessageStrings.MessagePartRefUpdatedMultiple, dwgObjIds.Count) + " ");
                    }
                    else
                    {
                        // The cancel message ends with a space, as the success messages do, and
                        // the abort discards nothing here because no reference change has been
                        // made yet.
                        ed.WriteMessage(Environment.NewLine + StringResources.CommandCancelled + " ");
                        // Aborting before return also skips the settings save, so the keyword,
                        // filter and type keyword from this run are not stored.
                        tx.Abort();
                        return;
                    }

                    // Unhighlight entities
                    GenACADFunctions.UnhighlightAllEntities(tx);
                    // The reference changes and structure updates are kept only when this commit
                    // runs.
                    tx.Commit();
                }

                // Set the persistent values back to their original state when they were collected at the beginning of the command
                myInputs.Keyword = settingsGeneral.Keyword;
                // The final keyword and filter go into this command's settings so the next run
                // starts from them.
                myInputs.FilterKey = settingsGeneral.FilterKey;

                // Save the App Settings
                tmpSettings.ReplaceSettings(myInputs, settingsGeneral);
                // Saves the collection after both settings objects are replaced, as the
                // descriptions command does.
                Settings.GenSettingsFunctions.SaveSettings(appDataObject.appData, tmpSettings);
            }
        }
    }
}
