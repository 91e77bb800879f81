using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using FlexLicense;
using PipeNetworkToolsCore.Objects;
using PipeNetworkToolsCore.Objects.Labels;
using Settings;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;

namespace PipeNetworkTools.UI
{
    public partial class GenPipeNetworkFunctions
    {
        /// <summary>
        /// True when any object in the collection is exactly of the given type.
        /// </summary>
        public static bool CollectionContainsPartType(ObjectIdCollection objIdColl, Type partType)
        {
            using (Transaction tr = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
            {
                return objIdColl.Cast<ObjectId>().Any(id => !id.IsNull && id.GetObject(OpenMode.ForRead).GetType() == partType);
            }
        }

        /// <summary>
        /// The style, rule set, material and pay items a part size gives its parts; found is set
        /// only when the id is a part size.
        /// </summary>
        public static void GetPartObjIDs(ObjectId partSizeId, ref ObjectId styleId, ref ObjectId ruleId, ref ObjectId materialId, ref string[] payItems, ref bool found)
        {
            using (Transaction tr = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
            {
                if (!partSizeId.IsNull && partSizeId.GetObject(OpenMode.ForRead) is PartSize partSize)
                {
                    styleId = partSize.PartStyleId;
                    ruleId = partSize.RulesStyleId;
                    materialId = partSize.MaterialStyleId;
                    payItems = partSize.PayItems;
                    found = true;
                }
            }
        }

        /// <summary>
        /// The network of a pipe or structure, or of the plan part of a profile view part;
        /// ObjectId.Null for anything else.
        /// </summary>
        public static ObjectId GetPartRefNetworkId(ObjectId partId)
        {
            using (Transaction tr = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
            {
                Entity ent = partId.IsNull ? null : partId.GetObject(OpenMode.ForRead) as Entity;
                if (ent is ProfileViewPart)
                {
                    bool found = false;
                    ent = GetPlanViewPartFromProfilePart(ent, ref found).GetObject(OpenMode.ForRead) as Entity;
                }
                return ent is Part part ? part.NetworkId : ObjectId.Null;
            }
        }

        /// <summary>
        /// The plan pipe or structure that a profile view part draws; found tells whether there
        /// was one. Any other entity gives ObjectId.Null.
        /// </summary>
        public static ObjectId GetPlanViewPartFromProfilePart(Entity ent, ref bool found)
        {
            ObjectId planId = (ent as ProfileViewPart)?.ModelPartId ?? ObjectId.Null;
            found = !planId.IsNull;
            return planId;
        }

        static readonly string[] hydraulicCsvHeader = { "Handle", "FlowRate", "JunctionLoss", "ReturnPeriod", "Manning", "HazenWilliams", "DarcyWeisbach", "Name" };
        static readonly PartContextType[] hydraulicCsvContexts = { PartContextType.FlowAnalysisManning, PartContextType.FlowAnalysisHazenWilliams, PartContextType.FlowAnalysisDarcyWeisbach };

        /// <summary>
        /// Writes one line per pipe of the collection: handle, flow rate, junction loss, return
        /// period, the Manning, Hazen-Williams and Darcy-Weisbach values, and last the name (so a
        /// comma in it does not shift the values). Numbers are written in the invariant culture.
        /// </summary>
        public static void WritePipeHydraulicPropertiesCsv(ObjectIdCollection objIdColl, string fileName)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            List<string> lines = new List<string> { string.Join(",", hydraulicCsvHeader) };
            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in objIdColl)
                {
                    if (id.GetObject(OpenMode.ForRead) is Pipe pipe)
                    {
                        IEnumerable<object> values = new object[] { pipe.Handle.ToString(), pipe.FlowRate, pipe.JunctionLoss, pipe.ReturnPeriod }
                            .Concat(hydraulicCsvContexts.Select(c => pipe.PartData.GetDataFieldBy(c).Value))
                            .Concat(new object[] { pipe.Name });
                        lines.Add(string.Join(",", values.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture))));
                    }
                }
            }
            File.WriteAllLines(fileName, lines);
            doc.Editor.WriteMessage(Environment.NewLine + fileName + " ");
        }

        /// <summary>
        /// Reads a file written by WritePipeHydraulicPropertiesCsv back onto the pipes of the
        /// collection, matching lines by handle; an empty or unreadable value leaves that property
        /// as it is.
        /// </summary>
        public static void ReadCsvPipeHydraulicPropertiesToPipe(ObjectIdCollection objIdColl, string fileName)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Dictionary<string, string[]> rows = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            foreach (string line in File.ReadAllLines(fileName).Skip(1))
            {
                string[] fields = line.Split(',');
                if (fields.Length >= hydraulicCsvHeader.Length - 1)
                {
                    rows[fields[0].Trim()] = fields;
                }
            }

            int cnt = 0;
            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in objIdColl)
                {
                    if (!(id.GetObject(OpenMode.ForRead) is Pipe) || !rows.TryGetValue(id.Handle.ToString(), out string[] fields))
                    {
                        continue;
                    }
                    Pipe pipe = id.GetObject(OpenMode.ForWrite) as Pipe;
                    double[] values = fields.Skip(1).Take(6).Select(f => double.TryParse(f, NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : double.NaN).ToArray();
                    if (!double.IsNaN(values[0])) pipe.FlowRate = values[0];
                    if (!double.IsNaN(values[1])) pipe.JunctionLoss = values[1];
                    if (!double.IsNaN(values[2])) pipe.ReturnPeriod = (int)values[2];
                    for (int i = 0; i < hydraulicCsvContexts.Length; i++)
                    {
                        if (!double.IsNaN(values[3 + i])) pipe.PartData.GetDataFieldBy(hydraulicCsvContexts[i]).Value = values[3 + i];
                    }
                    cnt++;
                }
                tr.Commit();
            }
            doc.Editor.WriteMessage(Environment.NewLine + string.Format(cnt == 1 ? RaldaTia.Localization.MessageStrings.MessagePipeUpdatedSingle : RaldaTia.Localization.MessageStrings.MessagePipesUpdatedMultiple, cnt) + " ");
        }

        /// <summary>
        /// Brings every service pipe of the collection (the pipes tagged as services of a main
        /// pipe) back onto its main: the connection end is set from the main pipe with the stored
        /// connection adjustment, then the stored service slope is applied from that end.
        /// </summary>
        public static void UpdateServices(ObjectIdCollection pipeIds, SettingsCollection settingsCollection, FlexAppData appData)
        {
            SettingsServiceConnections settings = settingsCollection.GetSettingsByType(typeof(SettingsServiceConnections)) as SettingsServiceConnections ?? new SettingsServiceConnections();
            SettingsGlobals settingsGlobals = settingsCollection.GetSettingsByType(typeof(SettingsGlobals)) as SettingsGlobals;
            Settings.Enums.AlignMode elevationMode = settings.AlignModeUseGlobals && settingsGlobals != null ? settingsGlobals.AlignPipesMode : settings.ElevationMode;
            int cnt = 0;

            foreach (ObjectId servicePipeId in pipeIds)
            {
                if (!CheckForXData(servicePipeId, false, true, false, false, false, appData))
                {
                    continue;
                }
                bool found = false;
                ObjectId mainPipeId = GetPipeIdByHandle(XDATAGetAssociatedPipe1Handle(servicePipeId, true, appData), ref found);
                if (!found)
                {
                    continue;
                }
                double.TryParse(XDATAGetAssociatedServiceConnAdj(servicePipeId, appData), out double connAdj);
                SetServiceConnectionElevation(mainPipeId, servicePipeId, elevationMode, connAdj);

                string slope = XDATAGetAssociatedPipeSlope(servicePipeId, appData);
                if (GenMath.IsNumeric(slope))
                {
                    SetServiceSlope(mainPipeId, servicePipeId, double.Parse(slope));
                }
                cnt++;
            }
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(Environment.NewLine + string.Format(cnt == 1 ?
                RaldaTia.Localization.MessageStrings.MessageServicePipeUpdatedToMainSingle :
                RaldaTia.Localization.MessageStrings.MessageServicePipeUpdatedToMainMultiple, cnt) + " ");
        }

        /// <summary>
        /// Turns the crossing label multileaders of older drawings (multileaders that carry the
        /// two pipe handles in their XData but belong to no crossing) into crossings of the
        /// drawing's crossing collection, one crossing per pair of pipes.
        /// </summary>
        public static void UpgradeToCrossingLabels(FlexAppData appData)
        {
            CrossingsCollection crossings = CysaVia.CysaVia.CrossingsCollection;
            HashSet<ObjectId> labelled = new HashSet<ObjectId>(crossings.OfType<PipeCrossing>().SelectMany(c => c.CrossingLabels).OfType<CrossingLabel>().Select(l => l.ObjectId));
            int added = 0;

            foreach (ObjectId leaderId in PipeCrossingLabels.GetAllCrossingLabels(appData, true).Keys)
            {
                if (leaderId.IsNull || labelled.Contains(leaderId))
                {
                    continue;
                }
                string pipe1 = XDATAGetAssociatedPipe1Handle(leaderId, false, appData);
                string pipe2 = XDATAGetAssociatedPipe2Handle(leaderId, appData);
                if (string.IsNullOrEmpty(pipe1) || string.IsNullOrEmpty(pipe2))
                {
                    continue;
                }
                long handle1 = Convert.ToInt64(pipe1, 16), handle2 = Convert.ToInt64(pipe2, 16);
                PipeCrossing crossing = crossings.OfType<PipeCrossing>().FirstOrDefault(c =>
                    (c.Pipe1Handle == handle1 && c.Pipe2Handle == handle2) || (c.Pipe1Handle == handle2 && c.Pipe2Handle == handle1));
                if (crossing == null)
                {
                    crossing = (PipeCrossing)crossings.NewCollectible(pipe1 + "-" + pipe2);
                    crossing.ID += added;
                    crossing.Pipe1Handle = handle1;
                    crossing.Pipe2Handle = handle2;
                }
                crossing.AddLabel(new CrossingLabel(crossing, leaderId));
                crossings.Update(crossing);
                added++;
            }
        }
    }
}
