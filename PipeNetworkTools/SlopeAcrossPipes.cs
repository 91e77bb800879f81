using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using FlexLicense;
using PipeNetworkTools.UI;
using PipeNetworkToolsCore;
using PipeNetworkToolsCore.Enums;
using RaldaTia.Localization;
using Settings;
using Settings.Enums;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace PipeNetworkTools
{
    /// <summary>
    /// Slopes pipes from a held pipe end outwards. Each pipe falls (or rises) by its slope away
    /// from the part before it; at each structure the next pipes start one structure drop lower
    /// (or higher) than the pipe that reached it, matched by the align mode. The drop is the
    /// structure's own drop value, else the drop typed for the run; structures marked to skip get
    /// no drop, and null structures get one only when the settings ask for it. When slopes follow
    /// the rules, a pipe takes its assigned slope instead of the typed one and never less than the
    /// catalog slope of its size.
    /// </summary>
    public static class SlopeAcrossPipes
    {
        /// <summary>
        /// The last slope entered (as a decimal), offered as the default of the next slope prompt.
        /// </summary>
        public static double slopeValue;

        /// <summary>
        /// Set when the last run ended at a cancelled or empty prompt.
        /// </summary>
        public static bool promptCancel;

        static double jumpValue;
        static FlexAppData runAppData;
        static SettingsCollection runSettings;
        static string runCatalogPath;

        /// <summary>
        /// Slopes the run between two picked parts: the elevation of the held run end, the slope
        /// and the drop are asked for.
        /// </summary>
        public static void PipeSlopeWithProfileBySlope(AlignMode elevationMode, SlopeMode slopeMode, FlexAppData appData, SettingsCollection settingsCollection, string slopeCatalogPath)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                List<ObjectId> run = SelectRun(doc, appData, settingsCollection, slopeCatalogPath);
                if (run == null)
                {
                    return;
                }

                PromptKeywordOptions holdOpts = new PromptKeywordOptions(Environment.NewLine + PromptStrings.PromptSelectPipeEndForHold + ": ");
                holdOpts.Keywords.Add(Keywords.KeywordStart);
                holdOpts.Keywords.Add(Keywords.KeywordEnd);
                holdOpts.Keywords.Default = Keywords.KeywordStart;
                PromptResult holdRes = doc.Editor.GetKeywords(holdOpts);
                if (holdRes.Status != PromptStatus.OK)
                {
                    promptCancel = true;
                    GenACADFunctions.UnhighlightAllEntities(tr);
                    return;
                }
                // Holding the end walks the run backwards, rising away from the end.
                bool rising = holdRes.StringResult == Keywords.KeywordEnd;
                if (rising)
                {
                    run.Reverse();
                }

                Pipe firstPipe = FirstPipe(run, out bool heldAtStart);
                double heldElev = PromptForElevation(doc, firstPipe, heldAtStart, elevationMode);
                double slope = PromptForSlope(doc, slopeMode);
                if (promptCancel || !PromptForDrop(doc))
                {
                    GenACADFunctions.UnhighlightAllEntities(tr);
                    return;
                }

                SlopeFromHeldEnd(firstPipe.ObjectId, heldAtStart, heldElev, slope, rising, true, elevationMode, new HashSet<ObjectId>(run));
                GenACADFunctions.UnhighlightAllEntities(tr);
                tr.Commit();
            }
            doc.Editor.WriteMessage(Environment.NewLine + MessageStrings.MessagePipeSlopeAndStructuresUpdated + " ");
        }

        /// <summary>
        /// Slopes the run between two picked parts to the elevations typed for both run ends: one
        /// slope for every pipe, worked out from the fall left after the structure drops.
        /// </summary>
        public static void PipeSlopeWithProfileByElevation(AlignMode elevationMode, SlopeMode slopeMode, FlexAppData appData, SettingsCollection settingsCollection, string slopeCatalogPath)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                List<ObjectId> run = SelectRun(doc, appData, settingsCollection, slopeCatalogPath);
                if (run == null)
                {
                    return;
                }

                Pipe firstPipe = FirstPipe(run, out bool heldAtStart);
                List<ObjectId> reversed = Enumerable.Reverse(run).ToList();
                Pipe lastPipe = FirstPipe(reversed, out bool lastAtStart);
                double startElev = PromptForElevation(doc, firstPipe, heldAtStart, elevationMode);
                double endElev = promptCancel ? 0 : PromptForElevation(doc, lastPipe, lastAtStart, elevationMode);
                if (promptCancel || !PromptForDrop(doc))
                {
                    GenACADFunctions.UnhighlightAllEntities(tr);
                    return;
                }

                // The drops of the structures between the pipes take their share of the fall first.
                double drops = run.Skip(1).Take(run.Count - 2).Where(id => id.GetObject(OpenMode.ForRead) is Structure).Sum(id => GetStructureDrop(id));
                double length = run.Select(id => id.GetObject(OpenMode.ForRead)).OfType<Pipe>().Sum(p => p.Length2D);
                bool rising = endElev > startElev;
                double slope = length > 0 ? (Math.Abs(endElev - startElev) - drops) / length : 0;
                slopeValue = slope;

                SlopeFromHeldEnd(firstPipe.ObjectId, heldAtStart, startElev, slope, rising, false, elevationMode, new HashSet<ObjectId>(run));
                GenACADFunctions.UnhighlightAllEntities(tr);
                tr.Commit();
            }
            doc.Editor.WriteMessage(Environment.NewLine + MessageStrings.MessagePipeSlopeAndStructuresUpdated + " ");
        }

        /// <summary>
        /// Slopes one run after another, by slope or by elevations as the command's keyword says,
        /// until a prompt is cancelled or left empty.
        /// </summary>
        public static void MultiplePrompt(SettingsCollection settingsCollection, FlexAppData appData, string slopeCatalogPath)
        {
            SettingsPipeSlopeSingleMultiple settingsCommand = settingsCollection.GetSettingsByType(typeof(SettingsPipeSlopeSingleMultiple)) as SettingsPipeSlopeSingleMultiple
                ?? new SettingsPipeSlopeSingleMultiple();
            do
            {
                if (settingsCommand.Multi_kWord == Keywords.KeywordElevations)
                {
                    PipeSlopeWithProfileByElevation(settingsCommand.ElevationMode, settingsCommand.SlopeMode, appData, settingsCollection, slopeCatalogPath);
                }
                else
                {
                    PipeSlopeWithProfileBySlope(settingsCommand.ElevationMode, settingsCommand.SlopeMode, appData, settingsCollection, slopeCatalogPath);
                }
            }
            while (!promptCancel);
        }

        /// <summary>
        /// Slopes a whole branching system upwards from its low point: the pipe picked near the
        /// end to hold, then every pipe connected to it, branch by branch.
        /// </summary>
        public static void SelectApplyFromLowPoint(FlexAppData appData, SettingsCollection settingsCollection, SettingsGlobals settingsGlobals, SettingsPipeSlopeSingleMultiple settingsCommand, LowPartSystemMode lowSysMode)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            AlignMode elevationMode = settingsCommand.AlignModeUseGlobals ? settingsGlobals.AlignPipesMode : settingsCommand.ElevationMode;
            SlopeMode slopeMode = settingsCommand.SlopeModeUseGlobals ? settingsGlobals.SlopeMode : settingsCommand.SlopeMode;
            Begin(appData, settingsCollection, PipeNetworkToolsCommands.appDataObject?.SlopeCatalogPath);

            PromptEntityOptions entOpts = new PromptEntityOptions(Environment.NewLine + PromptStrings.PromptSelectPipeByDesiredHoldSlopeEnd + ": ");
            entOpts.SetRejectMessage(Environment.NewLine + MessageStrings.MessageSelectedObjectNotPipe);
            entOpts.AddAllowedClass(typeof(Pipe), true);
            PromptEntityResult entRes = doc.Editor.GetEntity(entOpts);
            if (entRes.Status != PromptStatus.OK)
            {
                promptCancel = true;
                return;
            }

            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                Pipe pipe = entRes.ObjectId.GetObject(OpenMode.ForRead) as Pipe;
                bool heldAtStart = GenPipeNetworkFunctions.HoldStart(new Point2d(entRes.PickedPoint.X, entRes.PickedPoint.Y),
                    new Point2d(pipe.StartPoint.X, pipe.StartPoint.Y), new Point2d(pipe.EndPoint.X, pipe.EndPoint.Y));
                double heldElev = PromptForElevation(doc, pipe, heldAtStart, elevationMode);
                double slope = PromptForSlope(doc, slopeMode);
                if (promptCancel || !PromptForDrop(doc))
                {
                    return;
                }

                // OneSystem: the walk reaches only the parts connected to the low point.
                SlopeFromHeldEnd(pipe.ObjectId, heldAtStart, heldElev, slope, true, true, elevationMode, null);
                tr.Commit();
            }
            doc.Editor.WriteMessage(Environment.NewLine + MessageStrings.MessagePipeSlopeAndStructuresUpdated + " ");
        }

        static void Begin(FlexAppData appData, SettingsCollection settingsCollection, string slopeCatalogPath)
        {
            promptCancel = false;
            runAppData = appData;
            runSettings = settingsCollection;
            runCatalogPath = slopeCatalogPath;
        }

        /// <summary>
        /// The parts of a run picked by its start and end part, in order; null (and promptCancel)
        /// when the selection was cancelled.
        /// </summary>
        static List<ObjectId> SelectRun(Document doc, FlexAppData appData, SettingsCollection settingsCollection, string slopeCatalogPath)
        {
            Begin(appData, settingsCollection, slopeCatalogPath);
            SelectionHelperData sd = new SelectionHelperData
            {
                myDwg = doc,
                myEd = doc.Editor,
                kwordname = Keywords.KeywordPath,
                pipeOnly = false,
                structureOnly = false,
                pipeOrStructure = true,
                inclSettings = true,
                inclNetworkKeyword = false,
                singleNetworkSelection = true,
                inclMultiple = false,
                inclAlignments = false,
                inclFilter = false,
                SettingsType = typeof(SettingsPipeSlopeSingleMultiple),
                settingsCollection = settingsCollection
            };
            ObjectIdCollection partIds = SelectionHelper.PrimarySelectionHelper(ref sd);
            List<ObjectId> run = partIds?.Cast<ObjectId>().ToList();
            if (run == null || !run.Any(id => id.GetObject(OpenMode.ForRead) is Pipe))
            {
                promptCancel = true;
                return null;
            }
            return run;
        }

        /// <summary>
        /// The first pipe of a run and whether its start is the end at the run's beginning.
        /// </summary>
        static Pipe FirstPipe(List<ObjectId> run, out bool atStart)
        {
            int index = run.FindIndex(id => id.GetObject(OpenMode.ForRead) is Pipe);
            Pipe pipe = run[index].GetObject(OpenMode.ForRead) as Pipe;
            atStart = index > 0 ? pipe.StartStructureId == run[index - 1] : run.Count == 1 || pipe.StartStructureId != run[1];
            return pipe;
        }

        /// <summary>
        /// The elevation (in the align mode) for the given end of the pipe, its present one being
        /// the default.
        /// </summary>
        static double PromptForElevation(Document doc, Pipe pipe, bool atStart, AlignMode elevationMode)
        {
            double present = GenPipeNetworkFunctions.ConvertPipeElevationByMode(pipe, atStart ? pipe.StartPoint.Z : pipe.EndPoint.Z, elevationMode);
            double elev = GenSelectionPrompts.PromptForElevation(doc, pipe.Name, present, elevationMode);
            promptCancel = elev == -100000;
            return elev;
        }

        /// <summary>
        /// The slope as a decimal; the last one is the default.
        /// </summary>
        static double PromptForSlope(Document doc, SlopeMode slopeMode)
        {
            if (promptCancel)
            {
                return 0;
            }
            string slope = GenSelectionPrompts.PromptForSlope(doc, Environment.NewLine + PromptStrings.PromptEnterSlope + " (" + slopeMode + "): ",
                slopeMode, false, GenMath.ConvertDecimalToSlope(slopeValue, slopeMode), true);
            promptCancel = slope == null;
            if (!promptCancel)
            {
                slopeValue = GenMath.ConvertSlopeToDecimal(Convert.ToDouble(slope), slopeMode);
            }
            return slopeValue;
        }

        /// <summary>
        /// The drop for structures without their own drop value; the last one is the default.
        /// </summary>
        static bool PromptForDrop(Document doc)
        {
            jumpValue = GenSelectionPrompts.PromptForElevationAdjustment(doc, Environment.NewLine + PromptStrings.PromptEnterStructureDrop + ": ", PipeNetworkToolsGlobals.lastSetElevAdj);
            promptCancel = jumpValue == -999999999;
            if (!promptCancel)
            {
                PipeNetworkToolsGlobals.lastSetElevAdj = jumpValue;
            }
            return !promptCancel;
        }

        /// <summary>
        /// Walks outward from the held end of the first pipe, setting each pipe and carrying the
        /// elevation on through the structures; allowed limits the walk to a run, null lets it
        /// branch through every connected pipe. The structures reached are resized to their
        /// pipes. Returns the number of pipes sloped.
        /// </summary>
        static int SlopeFromHeldEnd(ObjectId firstPipeId, bool heldAtStart, double heldElev, double slope, bool rising, bool useRules, AlignMode elevationMode, HashSet<ObjectId> allowed)
        {
            HashSet<ObjectId> visited = new HashSet<ObjectId> { firstPipeId };
            ObjectIdCollection structureIds = new ObjectIdCollection();
            Queue<Tuple<ObjectId, bool, double>> queue = new Queue<Tuple<ObjectId, bool, double>>();
            queue.Enqueue(Tuple.Create(firstPipeId, heldAtStart, heldElev));

            // The pipes at a structure start one drop beyond the elevation that reached it.
            void Next(ObjectId structureId, double elev)
            {
                if (structureId.IsNull || !visited.Add(structureId))
                {
                    return;
                }
                structureIds.Add(structureId);
                double drop = GetStructureDrop(structureId);
                double nextElev = rising ? elev + drop : elev - drop;
                foreach (ObjectId pipeId in GenPipeNetworkFunctions.GetConnectedPipes(structureId))
                {
                    if ((allowed == null || allowed.Contains(pipeId)) && visited.Add(pipeId))
                    {
                        queue.Enqueue(Tuple.Create(pipeId, ((Pipe)pipeId.GetObject(OpenMode.ForRead)).StartStructureId == structureId, nextElev));
                    }
                }
            }

            int count = 0;
            while (queue.Count > 0)
            {
                var item = queue.Dequeue();
                Pipe pipe = item.Item1.GetObject(OpenMode.ForWrite) as Pipe;
                double offset = GenPipeNetworkFunctions.ConvertPipeElevationByMode(pipe, 0, elevationMode);
                double pipeSlope = useRules ? RuleSlope(pipe, slope) : slope;
                // The slope of the walk: the rise per length from the near end to the far end.
                double walkSlope = rising ? pipeSlope : -pipeSlope;
                ObjectId nearId, farId;
                double farElev;
                if (item.Item2)
                {
                    pipe.StartPoint = new Point3d(pipe.StartPoint.X, pipe.StartPoint.Y, item.Item3 - offset);
                    pipe.SetSlopeHoldStart(walkSlope);
                    farElev = pipe.EndPoint.Z + offset;
                    nearId = pipe.StartStructureId;
                    farId = pipe.EndStructureId;
                }
                else
                {
                    pipe.EndPoint = new Point3d(pipe.EndPoint.X, pipe.EndPoint.Y, item.Item3 - offset);
                    pipe.SetSlopeHoldEnd(-walkSlope);
                    farElev = pipe.StartPoint.Z + offset;
                    nearId = pipe.EndStructureId;
                    farId = pipe.StartStructureId;
                }
                count++;
                // The structure at the held end is passed only by a branching walk.
                if (count == 1 && allowed == null)
                {
                    Next(nearId, item.Item3);
                }
                else if (count == 1 && !nearId.IsNull)
                {
                    visited.Add(nearId);
                    structureIds.Add(nearId);
                }
                Next(farId, farElev);
            }

            GenPipeNetworkFunctions.UpdateStructures(structureIds);
            return count;
        }

        /// <summary>
        /// The pipe's assigned slope when it has one, else the given slope; with the catalog in
        /// use, at least the catalog slope of the pipe's size.
        /// </summary>
        static double RuleSlope(Pipe pipe, double slope)
        {
            string assigned = GenPipeNetworkFunctions.XDATAGetAssociatedPipeSlope(pipe.ObjectId, runAppData);
            if (GenMath.IsNumeric(assigned))
            {
                slope = double.Parse(assigned);
            }
            if (runSettings?.GetSettingsByType(typeof(SettingsPipeSlopeSingleMultiple)) is SettingsPipeSlopeSingleMultiple settings && settings.UseCatalog)
            {
                string catalog = GenPipeNetworkFunctions.GetPipeSlopeByCatalogSize(pipe.ObjectId, runSettings, runAppData, runCatalogPath);
                if (GenMath.IsNumeric(catalog))
                {
                    slope = Math.Max(slope, double.Parse(catalog));
                }
            }
            return slope;
        }

        /// <summary>
        /// The drop at a structure: none when it is marked to skip, none at a null structure
        /// unless the settings perform drops there, else its own drop value or the typed drop.
        /// </summary>
        static double GetStructureDrop(ObjectId structureId)
        {
            bool nullJump = (runSettings?.GetSettingsByType(typeof(SettingsPipeSlopeSingleMultiple)) as SettingsPipeSlopeSingleMultiple)?.NullJump ?? false;
            if (GenPipeNetworkFunctions.CheckForSkipXData(structureId, runAppData)
                || (!nullJump && structureId.GetObject(OpenMode.ForRead) is Structure structure && structure.PartType == PartType.StructNull))
            {
                return 0;
            }
            double drop = Convert.ToDouble(GenPipeNetworkFunctions.XDATAGetStructureDrop(structureId, runAppData));
            return drop == 0 ? jumpValue : drop;
        }
    }
}
