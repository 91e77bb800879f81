/*
 * Converts pipe elevations between a chosen reference line (centerline, crown, top, invert or
 * bottom) and the centerline. It also gathers plan and profile part ids from a selection and
 * creates a pipe network under the first free numbered name. Part family, size, style, rule,
 * material and pay items are found by name in a network's parts list. Hydraulic values (flow rate,
 * junction loss, return period, Manning, Hazen-Williams, Darcy-Weisbach) are written onto every
 * Pipe in a selection. Each database method opens its own transaction on the active document, and
 * only the modifying methods and CreateNetwork commit.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using RaldaTia.Localization;
using System.Collections.Generic;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;

namespace PipeNetworkTools.UI
{
    public partial class GenPipeNetworkFunctions
    {
        /// <summary>
        /// Takes inputElev as the elevation of the chosen reference line and returns the matching
        /// centerline elevation. Crown and invert are half the inner height away from the
        /// centerline, and top and bottom add the wall thickness to that.
        /// </summary>
        public static double CalculatePipeInputElevation(Pipe pipe, double inputElev, Settings.Enums.AlignMode alignmode)
        {
        // Stays 0.0 and is returned as is if alignmode matches none of the five modes below.
        double elev = 0.0;
        // Calculate Profile Inlet elevation from elevation alignment 
        if (pipe.CrossSectionalShape == SweptShapeType.Circular)
        {
        if (alignmode == Settings.Enums.AlignMode.Centerline) // Centerline
        {
            elev = inputElev;
        }
        if (alignmode == Settings.Enums.AlignMode.Crown) // Crown
        {
            // Example, circular pipe with inner diameter 0.6 and wall 0.05, inputElev 100:
            // Crown gives 99.7, Top 99.65, Invert 100.3, Bottom 100.35.
            elev = inputElev - (pipe.InnerDiameterOrWidth / 2);
        }
        if (alignmode == Settings.Enums.AlignMode.Top) // Top
        {
            // The top is the outer surface, so the wall thickness is taken off on top of the half
            // diameter.
            elev = inputElev - (pipe.InnerDiameterOrWidth / 2) -pipe.WallThickness;
        }
        if (alignmode == Settings.Enums.AlignMode.Invert) // Invert
        {
            elev = inputElev + (pipe.InnerDiameterOrWidth / 2);
        }
        if (alignmode == Settings.Enums.AlignMode.Bottom) // Bottom
        {
            elev = inputElev + (pipe.InnerDiameterOrWidth / 2) + pipe.WallThickness;
        }
        }
        else
        {
        // Example, non-circular pipe with inner height 1.2, wall 0.1 and inputElev 50: Top gives
        // 49.3, Crown 49.4, Invert 50.6 and Bottom 50.7.
        if (alignmode == Settings.Enums.AlignMode.Centerline) // Centerline
        {
            elev = inputElev;
        }
        if (alignmode == Settings.Enums.AlignMode.Top) // Top
        {
            elev = inputElev - (pipe.InnerHeight / 2) - pipe.WallThickness;
        }
        if (alignmode == Settings.Enums.AlignMode.Crown) // Crown
        {
            elev = inputElev - (pipe.InnerHeight / 2);
        }
        if (alignmode == Settings.Enums.AlignMode.Invert) // Invert
        {
            elev = inputElev + (pipe.InnerHeight / 2);
        }
        if (alignmode == Settings.Enums.AlignMode.Bottom) // Bottom
        {
            elev = inputElev + (pipe.InnerHeight / 2) + pipe.WallThickness;
        }
        }
        return elev;
    }

    /// <summary>
    /// Same modes as the inlet version with the signs reversed. With inner diameter 0.6, wall 0.05
    /// and outputElev 100, Crown gives 100.3 and Bottom 99.65.
    /// </summary>
    public static double CalculatePipeOutputElevation(Pipe pipe, double outputElev, Settings.Enums.AlignMode alignmode)
        {
            // The modes are tested with separate ifs rather than else-ifs, but they are exclusive,
            // so at most one assignment happens. An unmatched mode returns 0.0.
            double elev = 0.0;
            // Calculate Profile Outlet elevation from elevation alignment 
            if (pipe.CrossSectionalShape == SweptShapeType.Circular)
            {
                if (alignmode == Settings.Enums.AlignMode.Centerline) // Centerline
                {
                    elev = outputElev;
                }
                if (alignmode == Settings.Enums.AlignMode.Top) // Top
                {
                    elev = outputElev + (pipe.InnerDiameterOrWidth / 2) + pipe.WallThickness;
                }
                if (alignmode == Settings.Enums.AlignMode.Crown) // Crown
                {
                    elev = outputElev +(pipe.InnerDiameterOrWidth / 2);
                }
                if (alignmode == Settings.Enums.AlignMode.Invert) // Invert
                {
                    elev = outputElev - (pipe.InnerDiameterOrWidth / 2);
                }
                if (alignmode == Settings.Enums.AlignMode.Bottom) // Bottom
                {
                    elev = outputElev - (pipe.InnerDiameterOrWidth / 2) - pipe.WallThickness;
                }
            }
            else
            {
                // Example, non-circular pipe with inner height 1.2, wall 0.1 and outputElev 50:
                // Top gives 50.7, Crown 50.6, Invert 49.4 and Bottom 49.3.
                if (alignmode == Settings.Enums.AlignMode.Centerline) // Centerline
                {
                    elev = outputElev;
                }
                if (alignmode == Settings.Enums.AlignMode.Top) // Top
                {
                    elev = outputElev + (pipe.InnerHeight / 2) + pipe.WallThickness;
                }
                if (alignmode == Settings.Enums.AlignMode.Crown) // Crown
                {
                    elev = outputElev + (pipe.InnerHeight / 2);
                }
                if (alignmode == Settings.Enums.AlignMode.Invert) // Invert
                {
                    elev = outputElev - (pipe.InnerHeight / 2);
                }
                if (alignmode == Settings.Enums.AlignMode.Bottom) // Bottom
                {
                    elev = outputElev - (pipe.InnerHeight / 2) - pipe.WallThickness;
                }
            }
            return elev;
        }
        public static double GetStructureRuleDropValue(ObjectId partID)
        {
            double dropVal = 0.0;

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                Structure structure = partID.GetObject(OpenMode.ForRead) as Structure;
                ObjectId ruleId = structure.RuleSetStyleId;
                RuleSetStyle ruleSet = ruleId.GetObject(OpenMode.ForRead) as RuleSetStyle;
            }   
            return dropVal;
        }
        /// <summary>
        /// Returns plan and profile ids together. Each Structure or Pipe adds itself and then its
        /// ProfileViewPartId. Each ProfileViewPart adds its plan part, found by
        /// GetPlanViewPartFromProfilePart, and then itself. Ids of any other entity type are
        /// dropped. Nothing is written, so the transaction is only used for reading and is not
        /// committed.
        /// </summary>
        public static ObjectIdCollection GetPartIDs(ObjectIdCollection objColl)
        {
            ObjectIdCollection partColl = new ObjectIdCollection();
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction trans = doc.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in objColl)
                {
                    var ent = id.GetObject(OpenMode.ForRead) as Entity;
                    // GetType() is compared exactly, so a subclass of Structure or Pipe would not
                    // match these branches.
                    if (ent.GetType() == typeof(Structure))
                    {
                        // The entity is reopened as a Structure to reach ProfileViewPartId. Inside
                        // the transaction this is the same database object already read above.
                        Structure structure = id.GetObject(OpenMode.ForRead) as Structure;
                        partColl.Add(id);
                        ObjectId plpId = structure.ProfileViewPartId;
                        partColl.Add(plpId);
                    }
                    if (ent.GetType() == typeof(Pipe))
                    {
                        Pipe pipe = id.GetObject(OpenMode.ForRead) as Pipe;
                        partColl.Add(id);
                        var plpId = pipe.ProfileViewPartId;
                        partColl.Add(plpId);
                    }
                    if (ent.GetType() == typeof(ProfileViewPart))
                    {
                        bool found = false;
                        // The plan part is added before the profile part, so the output keeps the
                        // same plan-then-profile pair order as the Structure and Pipe branches.
                        partColl.Add(GetPlanViewPartFromProfilePart(ent, ref found));
                        partColl.Add(id);
                    }
                }
            }
            return partColl;
        }
        /// <summary>
        /// Structures and pipes add only their own id, but a ProfileViewPart still adds both its
        /// plan part and itself. As a result, the collection holds plan ids plus any profile parts
        /// that were in the selection.
        /// </summary>
        public static ObjectIdCollection GetPlanPartIDs(ObjectIdCollection objColl)
        {
            ObjectIdCollection partColl = new ObjectIdCollection();
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction trans = doc.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in objColl)
                {
                    var ent = id.GetObject(OpenMode.ForRead) as Entity;
                    if (ent.GetType() == typeof(Structure))
                    {
                        partColl.Add(id);
                    }
                    if (ent.GetType() == typeof(Pipe))
                    {
                        partColl.Add(id);
                    }
                    if (ent.GetType() == typeof(ProfileViewPart))
                    {
                        bool found = false;
                        partColl.Add(GetPlanViewPartFromProfilePart(ent, ref found));
                        partColl.Add(id);
                    }
                }
            }
            return partColl;
        }
        /// <summary>
        /// Maps each structure or pipe to its profile view part and passes profile parts through
        /// unchanged. Plan ids themselves are never added.
        /// </summary>
        public static ObjectIdCollection GetProfilePartIDs(ObjectIdCollection objColl)
        {
            ObjectIdCollection partColl = new ObjectIdCollection();
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction trans = doc.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in objColl)
                {
                    var ent = id.GetObject(OpenMode.ForRead) as Entity;
                    if (ent.GetType() == typeof(Structure))
                    {
                        Structure structure = id.GetObject(OpenMode.ForRead) as Structure;
                        ObjectId plpId = structure.ProfileViewPartId;
                        partColl.Add(plpId);
                    }
                    if (ent.GetType() == typeof(Pipe))
                    {
                        Pipe pipe = id.GetObject(OpenMode.ForRead) as Pipe;
                        var plpId = pipe.ProfileViewPartId;
                        partColl.Add(plpId);
                    }
                    if (ent.GetType() == typeof(ProfileViewPart))
                    {
                        partColl.Add(id);
                    }
                }
            }
            return partColl;
        }
        /// <summary>
        /// Builds a name from netNameFormat by putting a counter at each cntr token. It raises the
        /// counter past every existing network with the same name, then creates the network. The
        /// returned id is ObjectId.Null if creation threw.
        /// </summary>
        public static ObjectId CreateNetwork(string netNameFormat, string cntr = "<cnt>")
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            CivilDocument civDoc = CivilApplication.ActiveDocument;
            int num = 1;
            // An empty format falls back to a default that contains the default token.
            if (netNameFormat.Length == 0)
            {
                netNameFormat = "Network - (<cnt>)";
            }
            string netName;
            // Replace substitutes every occurrence of the token, so a format with the token twice
            // gets the number in both places.
            if (netNameFormat.Contains(cntr))
            {
                netName = netNameFormat.Replace(cntr, num.ToString());                    
            }
            else
            {
                // A format without the token gets it appended, so "Storm" becomes "Storm -
                // (<cnt>)" and the first candidate is "Storm - (1)".
                netNameFormat = netNameFormat + " - (" + cntr + ")";
                netName = netNameFormat.Replace(cntr, num.ToString());
            }
            ObjectId newNetworkId = ObjectId.Null;
             using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                List<string> allExistingNetworkNames = new List<string>();
                // Names of all existing networks are collected so that the candidate name can be
                // checked against them.
                ObjectIdCollection networkIds = civDoc.GetPipeNetworkIds();
                foreach (ObjectId networkId in networkIds)
                {
                    Network network = trans.GetObject(networkId, OpenMode.ForRead) as Network;
                    allExistingNetworkNames.Add(network.Name);
                }
                // Shorter names sort first, so the counters run in number order: (2) before (10).
                allExistingNetworkNames.Sort((x, y) => x.Length != y.Length ? x.Length.CompareTo(y.Length) : string.CompareOrdinal(x, y));
                // A single pass over the sorted names finds the first free number when the
                // existing counters run without gaps. With "Other", "Storm - (1)" and "Storm -
                // (2)", the candidate moves from (1) to (2) to (3). If only "Storm - (2)" exists,
                // (1) never matches and stays the result.
                foreach (string nwName in allExistingNetworkNames)
                {
                    if (nwName == netName)
                    {
                        num = num + 1;
                    }
                    netName = netNameFormat.Replace(cntr, num.ToString());
                }   
                try
                {
                    // The name is passed by ref, so netName holds whatever name Create ends up
                    // using. Any exception is swallowed and newNetworkId stays ObjectId.Null.
                    newNetworkId = Network.Create(civDoc, ref netName);
                }
                catch (Exception)
                {
                }
                // The commit comes after Network.Create, so a created network is kept. It runs
                // even when creation threw, in which case nothing was added.
                trans.Commit();
            }
            return newNetworkId;
        }
        /// <summary>
        /// Searches the network's parts list for a pipe family named parentName. Inside that family
        /// it looks for a size named partSizeName, or named partSizeName with parentName removed.
        /// On a match it fills the family, size, style, rule and material ids and the pay items,
        /// and sets found. The ref values are left untouched when nothing matches, and found is
        /// only ever set to true, so the caller must start it as false.
        /// </summary>
        public static void GetPipePartObjIDs(ObjectId networkId, 
                                            string partSizeName,
                                            string parentName,
                                            ref ObjectId prtFmlyId, 
                                            ref ObjectId prtSizId,
                                            ref ObjectId pipeStyleId,
                                            ref ObjectId ruleId,
                                            ref ObjectId materialId,
                                            ref string[] payItems,
                                            ref bool found)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            CivilDocument civDoc = CivilApplication.ActiveDocument;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Network ntwk = networkId.GetObject(OpenMode.ForRead) as Network;
                ObjectId listId = ntwk.PartsListId;
                PartsList partsList = listId.GetObject(OpenMode.ForRead) as PartsList;
                // Only pipe-domain families are listed here, and the domain is checked again below
                // together with the family name.
                var partsIds = partsList.GetPartFamilyIdsByDomain(DomainType.Pipe);
                foreach (ObjectId id in partsIds)
                {
                    PartFamily partFamily = id.GetObject(OpenMode.ForRead) as PartFamily;
                    if (partFamily.Domain == DomainType.Pipe && partFamily.Name == parentName)
                    {
                        // Sizes are read by index from 0 to PartSizeCount - 1, and each index
                        // gives the ObjectId of one PartSize.
                        for (int i = 0; i <= partFamily.PartSizeCount - 1; i++)
                        {
                            PartSize partSize = partFamily[i].GetObject(OpenMode.ForRead) as PartSize;
                            // The exact name is tried first for each size, before the variant with
                            // the family name stripped.
                            if (partSize.Name == partSizeName)
                            {
                                prtFmlyId = partFamily.ObjectId;
                                prtSizId = partFamily[i];
                                pipeStyleId = partSize.PartStyleId;
                                ruleId = partSize.RulesStyleId;
                                materialId = partSize.MaterialStyleId;
                                payItems = partSize.PayItems;
                                found = true;
                                // The break leaves only the size loop. Another family with the
                                // same name further on is still searched and can overwrite the
                                // results.
                                break;
                            }
                            else if (partSizeName.Contains(parentName))
                            {
                                if (partSize.Name == partSizeName.Replace(parentName, ""))
                                {
                                    prtFmlyId = partFamily.ObjectId;
                                    prtSizId = partFamily[i];
                                    pipeStyleId = partSize.PartStyleId;
                                    ruleId = partSize.RulesStyleId;
                                    materialId = partSize.MaterialStyleId;
                                    payItems = partSize.PayItems;
                                    found = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Works like GetPipePartObjIDs for structure families. It also accepts a size whose name
        /// equals partSizeDesc, so either the name or the description can identify the size.
        /// </summary>
        public static void GetStructPartObjIDs(ObjectId networkId, 
                                               string partSizeDesc, 
                                               string partSizeName , 
                                               string parentName,
                                               ref ObjectId prtFmlyId, 
                                               ref ObjectId prtSizId,
                                               ref ObjectId structStyleId,
                                               ref ObjectId ruleId,
                                               ref ObjectId materialId,
                                               ref string[] payItems,
                                               ref bool found)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            CivilDocument civDoc = CivilApplication.ActiveDocument;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Network ntwk = networkId.GetObject(OpenMode.ForRead) as Network;
                ObjectId listId = ntwk.PartsListId;
                PartsList partsList = listId.GetObject(OpenMode.ForRead) as PartsList;
                var partsIds = partsList.GetPartFamilyIdsByDomain(DomainType.Structure);
                foreach (ObjectId id in partsIds)
                {
                    PartFamily partFamily = id.GetObject(OpenMode.ForRead) as PartFamily;
                    if (partFamily.Domain == DomainType.Structure && partFamily.Name == parentName)
                    {
                        for (int i = 0; i <= partFamily.PartSizeCount - 1; i++)
                        {
                            PartSize partSize = partFamily[i].GetObject(OpenMode.ForRead) as PartSize;
                            // partSizeDesc is compared against the size's Name, the same property
                            // that partSizeName is compared with.
                            if (partSize.Name == partSizeName || partSize.Name == partSizeDesc)
                            {
                                prtFmlyId = partFamily.ObjectId;
                                prtSizId = partFamily[i];
                                structStyleId = partSize.PartStyleId;
                                ruleId = partSize.RulesStyleId;
                                materialId = partSize.MaterialStyleId;
                                payItems = partSize.PayItems;
                                found = true;
                                break;
                            }
                            else if (partSizeName.Contains(parentName))
                            {
                                if (partSize.Name == partSizeName.Replace(parentName, "") || partSize.Name == partSizeDesc)
                                {
                                    prtFmlyId = partFamily.ObjectId;
                                    prtSizId = partFamily[i];
                                    structStyleId = partSize.PartStyleId;
                                    ruleId = partSize.RulesStyleId;
                                    materialId = partSize.MaterialStyleId;
                                    payItems = partSize.PayItems;
                                    found = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        public static ObjectId CheckIfMaterialIdIsNull(ObjectId matId)
        {
            return matId;
        }
        /// <summary>
        /// Cuts value to at most maxLength characters, so "Network" with 3 gives "Net". Null or
        /// empty input is returned unchanged. A negative maxLength with non-empty input makes
        /// Substring throw ArgumentOutOfRangeException.
        /// </summary>
        public static string Truncate(string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value)) return value;
            return value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }
        /// <summary>
        /// Sets FlowRate on every Pipe in the collection, reports how many were changed, and
        /// commits. All the hydraulic modifiers below share this pattern and differ only in the
        /// property they set.
        /// </summary>
        public static void ModifyFlowRate(ObjectIdCollection objIdColl, double flowRate)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            CivilDocument civDoc = CivilApplication.ActiveDocument;
            int cnt = 0;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in objIdColl)
                {
                    // Each entity is opened for write before its type is known, so structures and
                    // other entities in the collection are opened for write too but left
                    // unchanged.
                    var ent = id.GetObject(OpenMode.ForWrite) as Entity;
                    // Only exact Pipe objects are changed and counted, so cnt is the number of
                    // pipes touched, not the size of the collection.
                    if (ent.GetType() == typeof(Pipe))
                    {
                        (ent as Pipe).FlowRate = flowRate;
                        cnt++;
                    }
                }
                // The count is put into a localized message string through string.Format, with a
                // trailing space after it.
                doc.Editor.WriteMessage(Environment.NewLine + 
                                        string.Format(MessageStrings.MessageFlowRateUpdates, cnt) + " ");
                // Changes persist only through this commit. An exception earlier in the loop
                // leaves the using block without committing, so none of the pipes keep the new
                // value.
                tr.Commit();
            }
        }
        /// <summary>
        /// Sets JunctionLoss on every Pipe in the collection and reports the count, in the same way
        /// as ModifyFlowRate.
        /// </summary>
        public static void ModifyJunctionLoss(ObjectIdCollection objIdColl, double junctionLoss)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            CivilDocument civDoc = CivilApplication.ActiveDocument;
            int cnt = 0;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in objIdColl)
                {
                    var ent = id.GetObject(OpenMode.ForWrite) as Entity;
                    if (ent.GetType() == typeof(Pipe))
                    {
                        (ent as Pipe).JunctionLoss = junctionLoss;
                        cnt++;
                    }
                }
                doc.Editor.WriteMessage(Environment.NewLine + 
                                        string.Format(MessageStrings.MessageJunctionLossUpdates, cnt) + " ");
                tr.Commit();
            }
        }
        /// <summary>
        /// Sets the integer ReturnPeriod on every Pipe in the collection and reports the count, in
        /// the same way as ModifyFlowRate.
        /// </summary>
        public static void ModifyReturnPeriod(ObjectIdCollection objIdColl, int returnPeriod)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            CivilDocument civDoc = CivilApplication.ActiveDocument;
            int cnt = 0;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in objIdColl)
                {
                    var ent = id.GetObject(OpenMode.ForWrite) as Entity;
                    if (ent.GetType() == typeof(Pipe))
                    {
                        (ent as Pipe).ReturnPeriod = returnPeriod;
                        cnt++;
                    }
                }
                doc.Editor.WriteMessage(Environment.NewLine + 
                                        string.Format(MessageStrings.MessageReturnPeriodUpdates, cnt) + " ");
                tr.Commit();
            }
        }
        /// <summary>
        /// Writes selValue into each pipe's part data field for the Manning flow-analysis context,
        /// and counts the pipes changed.
        /// </summary>
        public static void ModifyManning(ObjectIdCollection objIdColl, int selValue)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            CivilDocument civDoc = CivilApplication.ActiveDocument;
            int cnt = 0;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in objIdColl)
                {
                    var ent = id.GetObject(OpenMode.ForWrite) as Entity;
                    // The value goes through PartData.GetDataFieldBy rather than a Pipe property,
                    // because the coefficient is looked up by its PartContextType.
                    if (ent.GetType() == typeof(Pipe))
                    {
                        (ent as Pipe).PartData.GetDataFieldBy(PartContextType.FlowAnalysisManning).Value = selValue;
                        cnt++;
                    }
                }
                doc.Editor.WriteMessage(Environment.NewLine + 
                                        string.Format(MessageStrings.MessageManningUpdates, cnt) + " ");
                tr.Commit();
            }
        }
        /// <summary>
        /// Writes selValue into each pipe's part data field for the Hazen-Williams flow-analysis
        /// context, and reports the count.
        /// </summary>
        public static void ModifyHazenWilliams(ObjectIdCollection objIdColl, int selValue)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            CivilDocument civDoc = CivilApplication.ActiveDocument;
            int cnt = 0;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in objIdColl)
                {
                    var ent = id.GetObject(OpenMode.ForWrite) as Entity;
                    if (ent.GetType() == typeof(Pipe))
                    {
                        (ent as Pipe).PartData.GetDataFieldBy(PartContextType.FlowAnalysisHazenWilliams).Value = selValue;
                        cnt++;
                    }
                }
                doc.Editor.WriteMessage(Environment.NewLine + 
                                        string.Format(MessageStrings.MessageHazenWilliamsUpdates, cnt) + " ");
                tr.Commit();
            }
        }
        /// <summary>
        /// Writes selValue into each pipe's part data field for the Darcy-Weisbach flow-analysis
        /// context, and reports the count.
        /// </summary>
        public static void ModifyDarcyWeisbach(ObjectIdCollection objIdColl, int selValue)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            CivilDocument civDoc = CivilApplication.ActiveDocument;
            int cnt = 0;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in objIdColl)
                {
                    var ent = id.GetObject(OpenMode.ForWrite) as Entity;
                    if (ent.GetType() == typeof(Pipe))
                    {
                        (ent as Pipe).PartData.GetDataFieldBy(PartContextType.FlowAnalysisDarcyWeisbach).Value = selValue;
                        cnt++;
                    }
                }
                doc.Editor.WriteMessage(Environment.NewLine + 
                                        string.Format(MessageStrings.MessageDarcyUpdates, cnt) + " ");
                tr.Commit();
            }
        }
    }
}
