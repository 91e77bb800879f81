/*
 * Runs the interactive selection of network parts. PrimarySelectionHelper builds the offered modes
 * from flags in data and asks for one. The Settings keyword or a rejected multi-network selection
 * sends it back to that question. SelectParts then sends each mode to its own helper, and every
 * helper returns null on cancel. The result is cut down to pipes and structures, each kept once,
 * and can be narrowed further in the part filter dialog. Picks made in a profile view are turned
 * into plan parts by ToPlanPart. The user's last mode, filter answer and profile picks are written
 * back into data for later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Civil.DatabaseServices;
using MELMEVEX_AppCoreResources.UI;
using PipeNetworkTools.Objects;
using PipeNetworkTools.UI;
using PipeNetworkTools.UI.ViewModels;
using PipeNetworkTools.UI.Views;
using RaldaTia.Localization;
using Settings;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;
using SelectionMode = Settings.Enums.SelectionMode;

namespace PipeNetworkTools
{
    /// <summary>
    /// Selection of network parts: one by one, whole networks, the run between two parts, every
    /// network, or the parts along alignments, optionally narrowed by the part filter.
    /// </summary>
    public static class SelectionHelper
    {
        /// <summary>
        /// Asks for the selection mode, then for the parts, and highlights them. Returns the plan
        /// pipes and structures, or null when the selection was cancelled or came out empty. The
        /// chosen mode keyword and filter key are written back to data.
        /// </summary>
        public static ObjectIdCollection PrimarySelectionHelper(ref SelectionHelperData data)
        {
            // Stops before any prompt when the drawing has no pipe networks.
            if (!GenPipeNetworkFunctions.CheckForPipeNetworks())
            {
                data.myEd.WriteMessage(Environment.NewLine + StringResources.NoPipeNetworksInDrawing);
                return null;
            }

            // The order added here is the order of the keywords; Path is always offered.
            List<SelectionMode> modes = new List<SelectionMode>();
            if (data.inclNetworkKeyword) modes.Add(SelectionMode.Network);
            if (data.inclMultiple) modes.Add(SelectionMode.Multiple);
            modes.Add(SelectionMode.Path);
            if (data.allNetworks) modes.Add(SelectionMode.All);
            if (data.inclAlignments) modes.Add(SelectionMode.Alignment);

            // Loops only after Settings or a multi-network rejection; every other path returns.
            while (true)
            {
                // The options are rebuilt on each pass, so changed settings show on the next
                // prompt.
                PromptKeywordOptions modeOptions = new PromptKeywordOptions(Environment.NewLine + PromptStrings.PromptChooseSelectionMode + ": ");
                foreach (SelectionMode mode in modes)
                {
                    modeOptions.Keywords.Add(Formatting.ConvertMode(mode));
                }
                if (data.inclSettings)
                {
                    modeOptions.Keywords.Add(Keywords.KeywordSettings);
                }
                // The last mode used is the default if it is still offered; otherwise the first
                // keyword is. For example, a remembered alignment mode with inclAlignments off
                // falls back to the first keyword.
                modeOptions.Keywords.Default = GenSelectionPrompts.CheckKeyWordListForValue(modeOptions.Keywords, data.kwordname) ?
                    data.kwordname : modeOptions.Keywords[0].DisplayName;
                modeOptions.AllowNone = false;
                PromptResult modeResult = data.myEd.GetKeywords(modeOptions);
                // Escape or any other non-OK status ends the whole selection with null.
                if (modeResult.Status != PromptStatus.OK)
                {
                    return null;
                }
                if (modeResult.StringResult == Keywords.KeywordSettings)
                {
                    DialogHelper.ShowSettings(data.settingsCollection, data.SettingsType);
                    continue;
                }
                string keyword = modeResult.StringResult;
                // Remembered even if the part selection that follows is cancelled.
                data.kwordname = keyword;
                // The mode is found again by comparing its formatted keyword text.
                SelectionMode selectionMode = modes.First(m => Formatting.ConvertMode(m) == keyword);

                // Null here means the user cancelled inside the mode's helper.
                ObjectIdCollection partIds = SelectParts(data, selectionMode);
                if (partIds == null)
                {
                    return null;
                }

                // Only the part types the command works on are kept, each once.
                ObjectIdCollection selectedIds = new ObjectIdCollection();
                foreach (ObjectId partId in partIds)
                {
                    Entity entity = partId.GetObject(OpenMode.ForRead) as Entity;
                    // Profile view parts were already mapped to plan parts, so only Pipe and
                    // Structure objects are tested here.
                    if (!selectedIds.Contains(partId) && ((entity is Pipe && !data.structureOnly) || (entity is Structure && !data.pipeOnly)))
                    {
                        selectedIds.Add(partId);
                    }
                }
                if (selectedIds.Count == 0)
                {
                    data.myEd.WriteMessage(Environment.NewLine + StringResources.NoSelectionCancel);
                    return null;
                }
                // A selection spanning several networks sends the user back to the mode prompt,
                // not to a new pick.
                if (data.singleNetworkSelection && !GenPipeNetworkFunctions.SelectionIsFromSingleNetwork(selectedIds))
                {
                    data.myEd.WriteMessage(Environment.NewLine + StringResources.WarningSelectionCannotUseMultipleNetworks);
                    continue;
                }

                if (data.inclFilter)
                {
                    // The filter may hand back the same collection unchanged.
                    selectedIds = FilterParts(data, selectedIds);
                }

                // Network and All are both reported as AllNetworks; the other modes pass through
                // as they are.
                data.selectionMode = selectionMode == SelectionMode.Network || selectionMode == SelectionMode.All ? SelectionMode.AllNetworks : selectionMode;
                data.myEd.WriteMessage(Environment.NewLine + string.Format(selectedIds.Count == 1 ?
                    MessageStrings.MessageObjectSelectedCountSingle : MessageStrings.MessageObjectSelectedCountMultiple, selectedIds.Count));
                GenACADFunctions.HighlightSelectedEntities(selectedIds);
                return selectedIds;
            }
        }

        /// <summary>
        /// Asks for the service pipes of a connection and keeps them in PipeNetworkToolsGlobals.acSSet,
        /// which stays null when none were picked.
        /// </summary>
        public static void PickServiceConnOnly()
        {
            // Uses the active document's editor rather than any editor passed in.
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptSelectionOptions options = new PromptSelectionOptions();
            options.MessageForAdding = Environment.NewLine + PromptStrings.PromptSelectServicePipes + ": ";
            // Only objects whose DXF name is that of a pipe can be picked.
            SelectionFilter filter = new SelectionFilter(new[] { new TypedValue((int)DxfCode.Start, Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Pipe)).DxfName) });
            PromptSelectionResult result = ed.GetSelection(options, filter);
            // Any non-OK result clears the previous set to null.
            PipeNetworkToolsCore.PipeNetworkToolsGlobals.acSSet = result.Status == PromptStatus.OK ? result.Value : null;
        }

        /// <summary>
        /// The parts of the chosen mode, or null when the user cancelled.
        /// </summary>
        private static ObjectIdCollection SelectParts(SelectionHelperData data, SelectionMode selectionMode)
        {
            // Filled only by the Network and All cases.
            ObjectIdCollection partIds = new ObjectIdCollection();
            switch (selectionMode)
            {
                case SelectionMode.Network:
                    ObjectIdCollection pickedIds = SelectPlanParts(data, PromptStrings.PromptSelectPartInNetwork);
                    if (pickedIds == null)
                    {
                        return null;
                    }
                    // Distinct network ids: five picked parts from two networks give 2, and every
                    // part of both networks is then added.
                    List<ObjectId> networkIds = pickedIds.Cast<ObjectId>().Select(id => ((Part)id.GetObject(OpenMode.ForRead)).NetworkId).Distinct().ToList();
                    data.myEd.WriteMessage(Environment.NewLine + string.Format(networkIds.Count == 1 ?
                        MessageStrings.MessageSelectedPipeNetworkCountSingle : MessageStrings.MessageSelectedPipeNetworkCountMultiple, networkIds.Count));
                    foreach (ObjectId networkId in networkIds)
                    {
                        GenPipeNetworkFunctions.GetPartIDs(networkId).ForEach(id => partIds.Add(id));
                    }
                    return partIds;

                case SelectionMode.Multiple:
                    return SelectPlanParts(data, data.pipeOnly ? PromptStrings.PromptSelectPipes :
                        data.structureOnly ? PromptStrings.PromptSelectStructures : PromptStrings.PromptSelectPipeOrStructureMultiple);

                case SelectionMode.Path:
                    return SelectPath(data);

                case SelectionMode.All:
                    // A null result from either collector is treated like a cancel.
                    ObjectIdCollection pipeIds = GenPipeNetworkFunctions.CollectAllPipes();
                    ObjectIdCollection structureIds = GenPipeNetworkFunctions.CollectAllStructures();
                    if (pipeIds == null || structureIds == null)
                    {
                        return null;
                    }
                    foreach (ObjectId id in pipeIds) partIds.Add(id);
                    foreach (ObjectId id in structureIds) partIds.Add(id);
                    return partIds;

                default:
                    // Reached by Alignment and by any mode not handled above.
                    return SelectAlongAlignments(data);
            }
        }

        /// <summary>
        /// The parts along the alignments chosen in the dialog; apart from SelectParts so that the
        /// other modes run where the dialog's WPF types cannot load.
        /// </summary>
        private static ObjectIdCollection SelectAlongAlignments(SelectionHelperData data)
        {
            // The settings object is passed by ref to the view model, and the collector below
            // reads it after the dialog has edited it.
            SettingsAlignmentSelectionPrompts settingsASP = data.settingsCollection?.GetSettingsByType(typeof(SettingsAlignmentSelectionPrompts)) as SettingsAlignmentSelectionPrompts
                ?? new SettingsAlignmentSelectionPrompts();
            VmSelectPartsAlongAlignments vm = new VmSelectPartsAlongAlignments(ref settingsASP);
            Dlg_Container dialog = new Dlg_Container(new UcSelectPartsAlongAlignments(), vm);
            // A dialog result other than true means cancel.
            if (Application.ShowModalWindow(Application.MainWindow.Handle, dialog, true) != true)
            {
                return null;
            }
            return GenPipeNetworkFunctions.CollectAllPipesAndStructuresAlongAlignment(settingsASP);
        }

        /// <summary>
        /// Selected pipes and structures, with picked profile view parts replaced by their plan
        /// parts and kept in retProfObjIdColl. Null when nothing was selected.
        /// </summary>
        private static ObjectIdCollection SelectPlanParts(SelectionHelperData data, string prompt)
        {
            PromptSelectionOptions options = new PromptSelectionOptions();
            options.MessageForAdding = Environment.NewLine + prompt + ": ";
            // The three DXF names are joined with commas, which a selection filter reads as "any
            // of these".
            string dxfNames = string.Join(",", new[] { typeof(Pipe), typeof(Structure), typeof(ProfileViewPart) }.Select(type => Autodesk.AutoCAD.Runtime.RXObject.GetClass(type).DxfName));
            PromptSelectionResult result = data.myEd.GetSelection(options, new SelectionFilter(new[] { new TypedValue((int)DxfCode.Start, dxfNames) }));
            if (result.Status != PromptStatus.OK)
            {
                return null;
            }
            ObjectIdCollection partIds = new ObjectIdCollection();
            // Reset on each call, so it holds only the profile picks of the latest selection.
            data.retProfObjIdColl = new ObjectIdCollection();
            foreach (ObjectId id in result.Value.GetObjectIds())
            {
                ObjectId planId = ToPlanPart(id);
                // A different id means the pick was a profile view part.
                if (planId != id)
                {
                    data.retProfObjIdColl.Add(id);
                }
                // A profile part with no plan part found is dropped.
                if (!planId.IsNull)
                {
                    partIds.Add(planId);
                }
            }
            return partIds;
        }

        /// <summary>
        /// The parts of the run from a start part to an end part of the same network, in order.
        /// </summary>
        private static ObjectIdCollection SelectPath(SelectionHelperData data)
        {
            // The start part is asked once; only the end part is asked again on a bad choice.
            ObjectId startId = ToPlanPart(GenSelectionPrompts.PromptPipeStructure(data.myDwg, Environment.NewLine + PromptStrings.PromptSelectStartPipeStructure + ": ", out PromptStatus status));
            if (startId.IsNull)
            {
                data.myEd.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSelectingStartPart);
                return null;
            }
            ObjectId endId;
            while (true)
            {
                endId = ToPlanPart(GenSelectionPrompts.PromptPipeStructure(data.myDwg, Environment.NewLine + PromptStrings.PromptSelectEndPipeStructure + ": ", out status));
                if (endId.IsNull)
                {
                    data.myEd.WriteMessage(Environment.NewLine + ErrorMessages.ErrorSelectingEndPart);
                    return null;
                }
                // The same part or a part from another network prints a message and asks for the
                // end part again.
                if (endId == startId)
                {
                    data.myEd.WriteMessage(Environment.NewLine + ErrorMessages.ErrorEndPartSameAsStartPartReselect);
                }
                else if (((Part)endId.GetObject(OpenMode.ForRead)).NetworkId != ((Part)startId.GetObject(OpenMode.ForRead)).NetworkId)
                {
                    data.myEd.WriteMessage(Environment.NewLine + ErrorMessages.ErrorEndPartNotInSameNetworkAsStartReselect);
                }
                else
                {
                    break;
                }
            }

            // Breadth-first search over the connections: a pipe leads to its end structures, a
            // structure to its connected pipes. cameFrom links each reached part to the one before.
            Dictionary<ObjectId, ObjectId> cameFrom = new Dictionary<ObjectId, ObjectId> { { startId, ObjectId.Null } };
            Queue<ObjectId> queue = new Queue<ObjectId>();
            queue.Enqueue(startId);
            // Stops as soon as the end part is reached, so the path has the fewest parts of any
            // run between the two.
            while (queue.Count > 0 && !cameFrom.ContainsKey(endId))
            {
                ObjectId partId = queue.Dequeue();
                List<ObjectId> nextIds = new List<ObjectId>();
                if (partId.GetObject(OpenMode.ForRead) is Pipe pipe)
                {
                    nextIds.Add(pipe.StartStructureId);
                    nextIds.Add(pipe.EndStructureId);
                }
                else
                {
                    nextIds.AddRange(GenPipeNetworkFunctions.GetConnectedPipes(partId).Cast<ObjectId>());
                }
                // Null ids, such as a pipe end with no structure, and parts already reached are
                // skipped, so loops in the network end the search.
                foreach (ObjectId nextId in nextIds.Where(id => !id.IsNull && !cameFrom.ContainsKey(id)))
                {
                    cameFrom.Add(nextId, partId);
                    queue.Enqueue(nextId);
                }
            }
            // An emptied queue without reaching the end means the two parts are not connected.
            if (!cameFrom.ContainsKey(endId))
            {
                data.myEd.WriteMessage(Environment.NewLine + ErrorMessages.ErrorGapInPipeRun);
                return null;
            }
            List<ObjectId> path = new List<ObjectId>();
            // Walks back from the end to the start's Null marker; inserting at the front turns the
            // walk into start-to-end order. For P1 to S2 to P2: P2, S2, P1 becomes P1, S2, P2.
            for (ObjectId id = endId; !id.IsNull; id = cameFrom[id])
            {
                path.Insert(0, id);
            }
            return new ObjectIdCollection(path.ToArray());
        }

        /// <summary>
        /// Asks whether to filter by part and, on Yes, narrows the parts in the part filter dialog.
        /// </summary>
        private static ObjectIdCollection FilterParts(SelectionHelperData data, ObjectIdCollection partIds)
        {
            PromptKeywordOptions filterOptions = new PromptKeywordOptions(Environment.NewLine + PromptStrings.PromptFilterSSbyPart + ": ");
            filterOptions.Keywords.Add(Keywords.KeywordYes);
            filterOptions.Keywords.Add(Keywords.KeywordNo);
            // Yes is the default only if the last answer was Yes.
            filterOptions.Keywords.Default = data.fwordname == Keywords.KeywordYes ? Keywords.KeywordYes : Keywords.KeywordNo;
            filterOptions.AllowNone = false;
            PromptResult filterResult = data.myEd.GetKeywords(filterOptions);
            // Cancelling this question keeps all the parts; it does not cancel the selection.
            if (filterResult.Status != PromptStatus.OK)
            {
                return partIds;
            }
            // The answer is remembered as the next default.
            data.fwordname = filterResult.StringResult;
            if (data.fwordname != Keywords.KeywordYes)
            {
                return partIds;
            }
            return FilterPartsInDialog(data, partIds);
        }

        // Apart from FilterParts, so that answering No runs where the dialog's WPF types cannot load.
        private static ObjectIdCollection FilterPartsInDialog(SelectionHelperData data, ObjectIdCollection partIds)
        {
            // Falls back to default global settings for the part description mode.
            SettingsGlobals settingsGlobals = data.settingsCollection?.GetSettingsByType(typeof(SettingsGlobals)) as SettingsGlobals ?? new SettingsGlobals();
            VmPartFilter vm = new VmPartFilter(partIds, settingsGlobals.FilterPartDescriptionMode);
            Dlg_Container dialog = new Dlg_Container(new UcFilterPartSelection(), vm);
            // Closing the dialog without confirming keeps the parts unfiltered.
            if (Application.ShowModalWindow(Application.MainWindow.Handle, dialog, true) != true)
            {
                return partIds;
            }
            ObjectIdCollection filteredIds = new ObjectIdCollection();
            // Pipes come first, then structures, whatever the input order was.
            foreach (ObjectId id in vm.FilteredPipeCollection) filteredIds.Add(id);
            foreach (ObjectId id in vm.FilteredStructureCollection) filteredIds.Add(id);
            return filteredIds;
        }

        /// <summary>
        /// The plan part of a profile view part; any other id is returned as it is.
        /// </summary>
        private static ObjectId ToPlanPart(ObjectId id)
        {
            // Null ids and ids of other types pass through unchanged.
            if (!id.IsNull && id.GetObject(OpenMode.ForRead) is ProfileViewPart profileViewPart)
            {
                bool found = false;
                // The found flag is not read; SelectPlanParts checks the returned id for null
                // instead.
                return GenPipeNetworkFunctions.GetPlanViewPartFromProfilePart(profileViewPart, ref found);
            }
            return id;
        }
    }
}
