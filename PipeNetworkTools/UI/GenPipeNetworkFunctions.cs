/*
 * Static helpers that read and change Civil 3D pipe networks in the active drawing. They set or
 * check a structure's rim settings, list networks by name or id, and gather pipes and structures,
 * either all of them or only those near chosen alignments. They also find a part by name and split
 * a selection into pipes and structures. Every method fetches the active document from the AutoCAD
 * document manager and opens its own transaction, so they share no state and can be called in any
 * order, but a drawing must be open. The collectors return null after writing a message when
 * IsLayerLocked reports a lock, so callers must test for null.
 */
using System.ComponentModel;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using RaldaTia.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil;
using System.Security.Policy;
using Settings;

namespace PipeNetworkTools.UI
{
    public partial class GenPipeNetworkFunctions
    {
        public static void setStructureSurfAdj(ObjectId structId, bool adj)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database dwg = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // The structId.GetObject call below resolves through this top transaction, so the new
            // flag persists only once Commit runs. If the id does not open as a Structure, `as`
            // yields null and the assignment throws before Commit, and disposing the transaction
            // rolls back the write.
            using (Transaction t = doc.TransactionManager.StartTransaction())
            {
                // Opened ForWrite because the property is changed; opening ForRead would make the
                // assignment fail.
                Structure str = (structId.GetObject(OpenMode.ForWrite) as Structure);
                // Both branches store adj itself, so the property ends up equal to the argument
                // whichever value is passed.
                if (adj) { str.AutomaticRimSurfaceAdjustment = adj; }
                else { str.AutomaticRimSurfaceAdjustment = adj; }

                t.Commit();
            }
        }

        /// <summary>
        /// Writes adjValue into the structure's SurfaceAdjustmentValue inside a committed
        /// transaction. No range check is made here, so any double, negative or zero included, goes
        /// straight to Civil 3D and is rejected only if Civil 3D throws.
        /// </summary>
        public static void setStructureSurfAdjValue(ObjectId structId, double adjValue)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database dwg = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            using (Transaction t = doc.TransactionManager.StartTransaction())
            {
                Structure str = (structId.GetObject(OpenMode.ForWrite) as Structure);
                // An exception from this setter leaves Commit unreached, so the structure keeps
                // its old value.
                str.SurfaceAdjustmentValue = adjValue;

                t.Commit();
            }
        }

        /// <summary>
        /// Sets the rim elevation directly to rimElev and commits. Whether Civil 3D later moves it
        /// again depends on the structure's own surface-adjustment settings, which this method does
        /// not touch.
        /// </summary>
        public static void setStructureRimElev(ObjectId structId, double rimElev)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database dwg = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            using (Transaction t = doc.TransactionManager.StartTransaction())
            {
                Structure str = (structId.GetObject(OpenMode.ForWrite) as Structure);
                str.RimElevation = rimElev;
                t.Commit();
            }
        }

        /// <summary>
        /// Reads the structure's rim elevation and compares it to rimElev. It returns true on a
        /// match and leaves refVal as the caller passed it. Otherwise it writes the stored
        /// elevation into refVal and returns false, so the caller can report the real value. The
        /// transaction is only read from and is disposed uncommitted at the end of the using block.
        /// </summary>
        public static bool verifyStructureRimElev(ObjectId structId, double rimElev, ref double refVal)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database dwg = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            bool verify = false;
            using (Transaction t = doc.TransactionManager.StartTransaction())
            {
                Structure str = (structId.GetObject(OpenMode.ForRead) as Structure);
                // Exact double equality with no tolerance: asking for 102.5 when the stored value
                // is 102.5000001 returns false and sets refVal to 102.5000001.
                if (str.RimElevation == rimElev)
                {
                    verify = true;
                }
                else
                {
                    refVal = str.RimElevation;
                    verify = false;
                }
            }

            return verify;
        }
        /// <summary>
        /// Returns true when the active Civil document has at least one pipe network id and false
        /// for none. The transaction opens no objects, because GetPipeNetworkIds needs none.
        /// </summary>
        public static bool CheckForPipeNetworks()
        {
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            CivilDocument civdoc = CivilApplication.ActiveDocument;
            using (Transaction t = db.TransactionManager.StartTransaction())
            {
                if (civdoc.GetPipeNetworkIds().Count == 0)
                {
                    t.Dispose();
                    return false;
                }
                t.Dispose();
                return true;
            }

        }
        /// <summary>
        /// Builds the list of network names in the order GetPipeNetworkIds returns them. With
        /// excludeReferences true, networks whose IsReferenceObject is true are skipped, so only
        /// networks owned by this drawing are listed. A drawing with no networks gives an empty
        /// list, never null. Names are added as they are, so two networks with the same name give
        /// the same name twice.
        /// </summary>
        public static List<String> GetPipeNetworkNamesInDwg(bool excludeReferences = false)
        {
            List<String> pipeNetNames = new List<string>();
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            CivilDocument civdoc = CivilDocument.GetCivilDocument(db);
            // The id collection is read before the transaction starts; the transaction is needed
            // only to open each Network below.
            ObjectIdCollection collection = civdoc.GetPipeNetworkIds();
            using (Transaction t = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in collection)
                {
                    // Every id from GetPipeNetworkIds is assumed to open as a Network; a null here
                    // would throw on the Name or IsReferenceObject read.
                    Network pn = (id.GetObject(OpenMode.ForRead) as Network);
                    if (excludeReferences)
                    {
                        if (!pn.IsReferenceObject)
                        {
                            pipeNetNames.Add(pn.Name);
                        }
                    }
                    else
                    {
                        pipeNetNames.Add(pn.Name);
                    }
                }
            }
            return pipeNetNames;
        }
        /// <summary>
        /// Same walk and filter as GetPipeNetworkNamesInDwg but returns ids, so index i of both
        /// lists names the same network when both are called with the same flag and the drawing has
        /// not changed in between.
        /// </summary>
        public static List<ObjectId> GetPipeNetworkIdsInDwg(bool excludeReferences = false)
        {
            List<ObjectId> pipeNetworkIDs = new List<ObjectId>();

            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            CivilDocument civdoc = CivilDocument.GetCivilDocument(db);
            ObjectIdCollection collection = civdoc.GetPipeNetworkIds();
            using (Transaction t = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in collection)
                {

                    Network pn = (id.GetObject(OpenMode.ForRead) as Network);
                    if (excludeReferences)
                    {
                        if (!pn.IsReferenceObject)
                        {
                            // pn.ObjectId is the same id that was opened, read back from the
                            // object.
                            pipeNetworkIDs.Add(pn.ObjectId);
                        }
                    }
                    else
                    {
                        pipeNetworkIDs.Add(pn.ObjectId);
                    }
                }
            }
            return pipeNetworkIDs;
        }

        /// <summary>
        /// Returns the id of the first network whose Name equals name by ordinal, case-sensitive
        /// string comparison, or ObjectId.Null when none matches. A caller must test for
        /// ObjectId.Null before opening the result.
        /// </summary>
        public static ObjectId GetPipeNetworkIdByName(string name)
        {
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            CivilDocument civdoc = CivilDocument.GetCivilDocument(db);
            ObjectIdCollection collection = civdoc.GetPipeNetworkIds();
            using (Transaction t = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in collection)
                {

                    Network pn = (id.GetObject(OpenMode.ForRead) as Network);
                    if (pn.Name == name)
                    {
                        // Returning inside the using block still disposes the transaction; nothing
                        // was changed, so nothing is lost by not committing.
                        return pn.ObjectId;
                    }
                }
                return ObjectId.Null;
            }

        }
        /// <summary>
        /// Flattens the pipe ids of every network in the drawing into one collection, then passes
        /// the whole set to IsLayerLocked. If any of them is reported locked, it writes
        /// ErrorNetworkOnLockedLayer and returns null instead of a partial set. With no networks,
        /// an empty collection still goes through the lock check.
        /// </summary>
        public static ObjectIdCollection CollectAllPipes()
        {
            ObjectIdCollection pipeCollection = new ObjectIdCollection();

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            CivilDocument civdoc = CivilApplication.ActiveDocument;

            using (Transaction t = db.TransactionManager.StartTransaction())
            {
                //open all networks
                foreach (ObjectId id in civdoc.GetPipeNetworkIds())
                {
                    Network pn = (id.GetObject(OpenMode.ForRead) as Network);

                    //collect the pipes of every network
                    foreach (ObjectId pipeId in pn.GetPipeIds())
                    {
                        // Ids are only collected here, not opened, so the pipes themselves are not
                        // read in this loop.
                        pipeCollection.Add(pipeId);
                    }
                }

                //Condition on locked layers
                if (GenACADFunctions.IsLayerLocked(doc, pipeCollection) == true)
                {
                    doc.Editor.WriteMessage(Environment.NewLine + ErrorMessages.ErrorNetworkOnLockedLayer);
                    t.Dispose();
                    // null rather than an empty collection, so callers can tell a lock failure
                    // from a drawing without pipes.
                    return null;
                }


            }
            return pipeCollection;
        }
        /// <summary>
        /// Structure counterpart of CollectAllPipes: gathers every structure id of every network,
        /// and returns null with the same message when IsLayerLocked reports a lock on any of them.
        /// </summary>
        public static ObjectIdCollection CollectAllStructures()
        {
            ObjectIdCollection structCollection = new ObjectIdCollection();

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            CivilDocument civdoc = CivilApplication.ActiveDocument;

            using (Transaction t = db.TransactionManager.StartTransaction())
            {
                //open all networks
                foreach (ObjectId id in civdoc.GetPipeNetworkIds())
                {
                    Network pn = (id.GetObject(OpenMode.ForRead) as Network);

                    //collect the structures of every network
                    foreach (ObjectId structId in pn.GetStructureIds())
                    {
                        structCollection.Add(structId);
                    }
                }

                //Condition on locked layers
                if (GenACADFunctions.IsLayerLocked(doc, structCollection) == true)
                {
                    doc.Editor.WriteMessage(Environment.NewLine + ErrorMessages.ErrorNetworkOnLockedLayer);
                    t.Dispose();
                    return null;
                }


            }
            return structCollection;
        }
        /// <summary>
        /// Picks the pipes and, if enabled, the structures of the selected networks that lie in a
        /// band around each selected alignment. For every alignment and network pair, each pipe can
        /// pass a coordinate test on its end points, a crossing test against the alignment, or
        /// both. Structures pass by their location alone. Any CivilException from the station
        /// lookup is swallowed, so a point that cannot be placed simply fails. The combined set
        /// goes through the same locked-layer check as CollectAllPipes and becomes null on a lock.
        /// </summary>
        public static ObjectIdCollection CollectAllPipesAndStructuresAlongAlignment(SettingsAlignmentSelectionPrompts settingsASP)
        {
            ObjectIdCollection partCollection = new ObjectIdCollection();
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            CivilDocument civdoc = CivilApplication.ActiveDocument;
            using (Transaction t = db.TransactionManager.StartTransaction())
            {
                // Every id in SelectedAlignmentIds must open as an Alignment and every id in
                // SelectedNetworkIds as a Network; a null from `as` throws in the calls below.
                foreach (ObjectId alignmentId in settingsASP.SelectedAlignmentIds)
                {
                    // Nothing here checks partCollection for an id added on an earlier alignment,
                    // so a part near two selected alignments is added once for each.
                    Alignment al = (alignmentId.GetObject(OpenMode.ForRead) as Alignment);
                    foreach (ObjectId netId in settingsASP.SelectedNetworkIds)
                    {
                        Network netw = (netId.GetObject(OpenMode.ForRead) as Network);

                        foreach (ObjectId pipeId in netw.GetPipeIds())
                        {
                            Pipe pp = (pipeId.GetObject(OpenMode.ForRead) as Pipe);
                            #region LocateCoordinates
                            // Coordinate test: each pipe end is placed on the alignment as a
                            // station and an offset. Negative offsets are compared with
                            // OffsetLeft, and zero or positive ones with OffsetRight.
                            if (settingsASP.PipeLocateCoords)
                            {
                                double stationStart = 0;
                                double offsetStart = 0;
                                // Set when the start point meets the band while
                                // PipeLocateCoordsInsideConstraints is on. The end-point block
                                // reads it to require both ends inside.
                                bool insideConstraintsDummyStart = false;
                                try
                                {
                                    Boolean insideConstraint1 = true;
                                    // StationOffsetAcceptOutOfRange fills station and offset by
                                    // ref even for a point before or past the alignment, which
                                    // lets the extended range below be tested. The checks use only
                                    // those two values.
                                    al.StationOffsetAcceptOutOfRange(pp.StartPoint.X, pp.StartPoint.Y, ref stationStart, ref offsetStart, ref insideConstraint1);
                                    // First case: the station lies within the alignment's own
                                    // StartingStation to EndingStation.
                                    if (stationStart >= al.StartingStation && stationStart <= al.EndingStation)
                                    {
                                        // Example with OffsetLeft 5 and OffsetRight 3: an offset
                                        // of −4 passes because 4 ≤ 5, and an offset of +4 fails
                                        // because 4 > 3.
                                        if (offsetStart < 0)
                                        {
                                            if (Math.Abs(offsetStart) <= settingsASP.OffsetLeft)
                                            {
                                                if (settingsASP.PipeLocateCoordsInsideConstraints)
                                                {
                                                    insideConstraintsDummyStart = true;
                                                }
                                                else
                                                {
                                                    // Without the inside-constraints option one
                                                    // qualifying end is enough, so the pipe is added at
                                                    // once.
                                                    partCollection.Add(pipeId);
                                                    // continue moves to the next pipe, skipping the
                                                    // end-point test and the crossing test, so an added
                                                    // pipe is not added again for this alignment.
                                                    continue;
                                                }

                                            }
                                        }
                                        else
                                        {
                                            if (Math.Abs(offsetStart) <= settingsASP.OffsetRight)
                                            {
                                                if (settingsASP.PipeLocateCoordsInsideConstraints)
                                                {
                                                    insideConstraintsDummyStart = true;
                                                }
                                                else
                                                {
                                                    partCollection.Add(pipeId);
                                                    continue;
                                                }
                                            }
                                        }
                                    }
                                    else if (stationStart >= al.StartingStation - settingsASP.OffsetStart && stationStart <= al.EndingStation + settingsASP.OffsetEnd)
                                    {
                                        // Reached only when the station lies outside the alignment
                                        // but no more than OffsetStart before its start or
                                        // OffsetEnd past its end. Example: stations 0 to 500 and
                                        // OffsetStart 10 accept a start station of −8 and reject
                                        // −12. The lateral test is the same as above.
                                        if (offsetStart < 0)
                                        {
                                            if (Math.Abs(offsetStart) <= settingsASP.OffsetLeft)
                                            {
                                                if (settingsASP.PipeLocateCoordsInsideConstraints)
                                                {
                                                    insideConstraintsDummyStart = true;
                                                }
                                                else
                                                {
                                                    partCollection.Add(pipeId);
                                                    continue;
                                                }

                                            }
                                        }
                                        else
                                        {
                                            if (Math.Abs(offsetStart) <= settingsASP.OffsetRight)
                                            {
                                                if (settingsASP.PipeLocateCoordsInsideConstraints)
                                                {
                                                    insideConstraintsDummyStart = true;
                                                }
                                                else
                                                {
                                                    partCollection.Add(pipeId);
                                                    continue;
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Autodesk.Civil.CivilException)
                                {

                                }

                                // The end point is tested in a separate try, so a CivilException
                                // from the start point does not stop this test.
                                try
                                {
                                    double stationEnd = 0;
                                    double offsetEnd = 0;
                                    Boolean insideConstraint2 = true;
                                    al.StationOffsetAcceptOutOfRange(pp.EndPoint.X, pp.EndPoint.Y, ref stationEnd, ref offsetEnd, ref insideConstraint2);
                                    if (stationEnd >= al.StartingStation && stationEnd <= al.EndingStation)
                                    {
                                        if (offsetEnd < 0)
                                        {
                                            if (Math.Abs(offsetEnd) <= settingsASP.OffsetLeft)
                                            {
                                                // With the option off, the end point alone suffices.
                                                // With it on, the pipe is added only if the start
                                                // set insideConstraintsDummyStart, so both ends must
                                                // be in the band.
                                                if (!settingsASP.PipeLocateCoordsInsideConstraints)
                                                {
                                                    partCollection.Add(pipeId);
                                                    continue;
                                                }
                                                else if (insideConstraintsDummyStart)
                                                {
                                                    // Example with OffsetLeft 5: start at offset −3 sets
                                                    // the flag, end at offset −4 adds the pipe, and end
                                                    // at offset −6 does not, although the crossing test
                                                    // may still add it.
                                                    partCollection.Add(pipeId);
                                                    continue;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (Math.Abs(offsetEnd) <= settingsASP.OffsetRight)
                                            {
                                                if (!settingsASP.PipeLocateCoordsInsideConstraints)
                                                {
                                                    partCollection.Add(pipeId);
                                                    continue;
                                                }
                                                else if (insideConstraintsDummyStart)
                                                {
                                                    partCollection.Add(pipeId);
                                                    continue;
                                                }
                                            }
                                        }
                                    }
                                    else if (stationEnd >= al.StartingStation - settingsASP.OffsetStart && stationEnd <= al.EndingStation + settingsASP.OffsetEnd)
                                    {
                                        // The extended-station case for the end point, with the
                                        // same rule that both ends are needed when the
                                        // inside-constraints option is on.
                                        if (offsetEnd < 0)
                                        {
                                            if (Math.Abs(offsetEnd) <= settingsASP.OffsetLeft)
                                            {
                                                if (!settingsASP.PipeLocateCoordsInsideConstraints)
                                                {
                                                    partCollection.Add(pipeId);
                                                    continue;
                                                }
                                                else if (insideConstraintsDummyStart)
                                                {
                                                    partCollection.Add(pipeId);
                                                    continue;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (Math.Abs(offsetEnd) <= settingsASP.OffsetRight)
                                            {
                                                if (!settingsASP.PipeLocateCoordsInsideConstraints)
                                                {
                                                    partCollection.Add(pipeId);
                                                    continue;
                                                }
                                                else if (insideConstraintsDummyStart)
                                                {
                                                    partCollection.Add(pipeId);
                                                    continue;
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Autodesk.Civil.CivilException)
                                {

                                }


                            }
                            #endregion
                            #region LocateCross
                            // Crossing test, run for pipes the coordinate test did not add (or for
                            // all pipes when it is off). It adds a pipe whose plan segment from
                            // start point to end point meets the alignment.
                            if (settingsASP.PipeLocateCross)
                            {
                                Point3dCollection intPts = new Point3dCollection();
                                // Both ends are dropped to z = 0, so the test works in plan on the
                                // straight chord between the pipe's end points. The Line is a
                                // temporary entity not added to the database, so it must be
                                // disposed here.
                                Line line = new Line(new Point3d(pp.StartPoint.X, pp.StartPoint.Y, 0), new Point3d(pp.EndPoint.X, pp.EndPoint.Y, 0));
                                try
                                {
                                    // Intersect.OnBothOperands counts only points on both the
                                    // alignment and the segment itself, not on their extensions.
                                    // One point is enough to add the pipe.
                                    al.IntersectWith(line, Intersect.OnBothOperands, intPts, System.IntPtr.Zero, System.IntPtr.Zero);
                                    if (intPts.Count > 0)
                                    {
                                        partCollection.Add(pipeId);
                                    }
                                    line.Dispose();
                                }
                                catch (Exception)
                                {
                                    // Any exception from IntersectWith leaves the pipe out; the
                                    // temporary Line is still disposed.
                                    line.Dispose();
                                }

                            }
                            #endregion
                        }
                        // Structure test, run once per alignment and network pair. It uses the
                        // structure's Location with the same station range and left/right offsets,
                        // but has no both-ends rule.
                        if (settingsASP.LocateStructures)
                        {
                            foreach (ObjectId structId in netw.GetStructureIds())
                            {
                                Structure str = (structId.GetObject(OpenMode.ForRead) as Structure);
                                double stationStr = 0;
                                double offset = 0;
                                try
                                {
                                    Boolean insideConstraint3 = true;
                                    // A CivilException here skips only this structure; the loop
                                    // goes on with the next one.
                                    al.StationOffsetAcceptOutOfRange(str.Location.X, str.Location.Y, ref stationStr, ref offset, ref insideConstraint3);
                                    if (stationStr >= al.StartingStation && stationStr <= al.EndingStation)
                                    {
                                        if (offset < 0)
                                        {
                                            if (Math.Abs(offset) <= settingsASP.OffsetLeft)
                                            {
                                                partCollection.Add(structId);
                                                continue;
                                            }
                                        }
                                        else
                                        {
                                            if (Math.Abs(offset) <= settingsASP.OffsetRight)
                                            {
                                                partCollection.Add(structId);
                                                continue;
                                            }
                                        }
                                    }
                                    else if (stationStr >= al.StartingStation - settingsASP.OffsetStart && stationStr <= al.EndingStation + settingsASP.OffsetEnd)
                                    {
                                        if (offset < 0)
                                        {
                                            if (Math.Abs(offset) <= settingsASP.OffsetLeft)
                                            {
                                                partCollection.Add(structId);
                                                continue;
                                            }
                                        }
                                        else
                                        {
                                            if (Math.Abs(offset) <= settingsASP.OffsetRight)
                                            {
                                                partCollection.Add(structId);
                                            }
                                        }
                                    }
                                }
                                catch (Autodesk.Civil.CivilException)
                                {
                                }
                            }
                        }
                    }
                }

                //Condition on locked layers
                if (GenACADFunctions.IsLayerLocked(doc, partCollection) == true)
                {
                    // The lock check covers pipes and structures together, so one locked part
                    // discards the whole result.
                    doc.Editor.WriteMessage(Environment.NewLine + ErrorMessages.ErrorNetworkOnLockedLayer);
                    t.Dispose();
                    return null;
                }
            }

            return partCollection;
        }
        /// <summary>
        /// Looks for a part named partName in the given network, scanning structures first and then
        /// pipes. The loops do not stop at a match, so the last match wins, and a pipe with the
        /// name replaces a structure with the same name. ObjectId.Null means no part matched. Names
        /// are compared by ordinal, case-sensitive equality.
        /// </summary>
        public static ObjectId GetPipeOrStructureID(ObjectId networkID, string partName)
        {
            ObjectId partID = ObjectId.Null;
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database dwg = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction t = doc.TransactionManager.StartTransaction())
            {
                Network pn = (networkID.GetObject(OpenMode.ForRead) as Network);
                foreach (ObjectId structId in pn.GetStructureIds())
                {
                    Structure str = (structId.GetObject(OpenMode.ForRead) as Structure);
                    if (str.Name == partName)
                    {
                        partID = structId;
                    }

                }
                foreach (ObjectId pipeId in pn.GetPipeIds())
                {
                    Pipe pp = (pipeId.GetObject(OpenMode.ForRead) as Pipe);
                    if (pp.Name == partName)
                    {
                        partID = pipeId;
                    }

                }
                // The transaction only reads, so Commit changes nothing in the drawing.
                t.Commit();
            }
            return partID;
        }
        /// <summary>
        /// Lists every structure id of the network followed by every pipe id, so callers that rely
        /// on order see all structures before all pipes. An empty network gives an empty list.
        /// </summary>
        public static List<ObjectId> GetPartIDs(ObjectId networkID)
        {
            List<ObjectId> partIDs = new List<ObjectId>();
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database dwg = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction t = doc.TransactionManager.StartTransaction())
            {
                Network pn = (networkID.GetObject(OpenMode.ForRead) as Network);
                foreach (ObjectId structId in pn.GetStructureIds())
                {
                    partIDs.Add(structId);

                }
                foreach (ObjectId pipeId in pn.GetPipeIds())
                {
                    partIDs.Add(pipeId);

                }
                t.Commit();
            }
            return partIDs;
        }
        /// <summary>
        /// Returns true only when the id opens as an object whose runtime type is exactly Pipe; a
        /// subclass would not count. A null id, a non-Part object (where `as` yields null and
        /// GetType throws), or any other exception is caught and yields false.
        /// </summary>
        public static bool IsPipe(ObjectId partId)
        {
            bool isPipe = false;
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database dwg = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction trans = doc.TransactionManager.StartTransaction())
            {
                try
                {
                    if ((partId.GetObject(OpenMode.ForRead) as Part).GetType() == typeof(Pipe))
                    {
                        isPipe = true;
                    }
                }
                catch (Exception)
                {

                }
            }
            return isPipe;
        }
        /// <summary>
        /// Splits objIdColl into pipe ids and structure ids by exact runtime type and ignores any
        /// other entity. It also collects the distinct network names of those parts. With
        /// singleNetworkSelection the split is valid only when exactly one network name was seen;
        /// otherwise it is always valid. The two ref collections are replaced only when valid and
        /// left as passed when not. A null objIdColl gives zero names: invalid when a single
        /// network is required, otherwise valid with two empty collections.
        /// </summary>
        public static bool SeparateCollectionAndPassToDialog(ObjectIdCollection objIdColl, bool singleNetworkSelection, bool swapParts, bool modDesc, bool filterParts, bool styles, ref ObjectIdCollection pipeObjIdColl, ref ObjectIdCollection structObjIdColl)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            CivilDocument civDoc = CivilApplication.ActiveDocument;
            ObjectIdCollection pipeObjectCollectionInternal = new ObjectIdCollection();
            ObjectIdCollection structObjectCollectionInternal = new ObjectIdCollection();
            List<string> networkNames = new List<string>();

            ObjectId objectsPartsStyleId = ObjectId.Null;
            bool validObjIdCollection = false;
            using (Transaction t = db.TransactionManager.StartTransaction())
            {
                if (objIdColl != null)
                {

                    // Each id must open as an Entity; `as` gives null for any other object and
                    // GetType would then throw.
                    foreach (ObjectId entId in objIdColl)
                    {
                        Autodesk.AutoCAD.DatabaseServices.Entity ent = (entId.GetObject(OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity);
                        if (ent.GetType() == typeof(Pipe))
                        {
                            pipeObjectCollectionInternal.Add(entId);
                            Pipe pp = (Pipe)ent;
                            bool networkAlreadyInCollection = false;
                            // A linear scan of the distinct names seen so far; a name is added
                            // once, however many parts share it.
                            foreach (String name in networkNames)
                            {
                                if (name == pp.NetworkName)
                                {
                                    networkAlreadyInCollection = true;
                                    break;
                                }
                            }
                            if (!networkAlreadyInCollection)
                            {
                                networkNames.Add(pp.NetworkName);
                                // The network id is recorded each time a new network name first
                                // appears, so it holds the id of the last new network seen.
                                objectsPartsStyleId = pp.NetworkId;
                            }

                        }
                        else if (ent.GetType() == typeof(Structure))
                        {
                            structObjectCollectionInternal.Add(entId);
                            Structure ss = (Structure)ent;
                            bool networkAlreadyInCollection = false;
                            foreach (String name in networkNames)
                            {
                                if (name == ss.NetworkName)
                                {
                                    networkAlreadyInCollection = true;
                                    break;
                                }
                            }
                            if (!networkAlreadyInCollection)
                            {
                                networkNames.Add(ss.NetworkName);
                                objectsPartsStyleId = ss.NetworkId;
                            }
                        }
                    }
                }
                // Example: two pipes in "Storm" and one structure in "Sewer" give two names, so
                // with singleNetworkSelection the result is false and the ref collections stay
                // unchanged.
                if (singleNetworkSelection)
                {
                    if (networkNames.Count == 1)
                    {
                        validObjIdCollection = true;
                    }
                    else
                    {
                        validObjIdCollection = false;
                    }
                }
                else
                {
                    validObjIdCollection = true;
                }
                //Pass the separated pipes and structures back to the caller
                if (validObjIdCollection)
                {
                    // The internal collections are handed over as they are, so the caller receives
                    // the new objects built here.
                    pipeObjIdColl = pipeObjectCollectionInternal;
                    structObjIdColl = structObjectCollectionInternal;
                }
                t.Commit();
            }
            return validObjIdCollection;
        }
        /// <summary>
        /// Returns true only when the pipes and structures in objIdColl belong to exactly one
        /// network, compared by NetworkName. Non-part entities are ignored, so a selection with no
        /// pipes or structures gives zero names and false. objIdColl must not be null, since the
        /// foreach needs a collection to walk.
        /// </summary>
        public static bool SelectionIsFromSingleNetwork(ObjectIdCollection objIdColl)
        {
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            List<string> networkNames = new List<string>();
            bool validObjIdCollection = false;
            using (Transaction t = db.TransactionManager.StartTransaction())
            {

                foreach (ObjectId entId in objIdColl)
                {
                    Autodesk.AutoCAD.DatabaseServices.Entity ent = (entId.GetObject(OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity);
                    if (ent.GetType() == typeof(Pipe))
                    {
                        Pipe pp = (Pipe)ent;
                        // List.Contains keeps each network name once, so the count below is the
                        // number of distinct networks.
                        if (!networkNames.Contains(pp.NetworkName))
                        {
                            networkNames.Add(pp.NetworkName);
                        }

                    }
                    else if (ent.GetType() == typeof(Structure))
                    {
                        Structure ss = (Structure)ent;
                        if (!networkNames.Contains(ss.NetworkName))
                        {
                            networkNames.Add(ss.NetworkName);
                        }
                    }
                }

                // More than one name, such as a selection mixing two networks, also gives false.
                if (networkNames.Count == 1)
                {
                    validObjIdCollection = true;
                }
                else
                {
                    validObjIdCollection = false;
                }

                t.Commit();
            }
            return validObjIdCollection;
        }
    }
}
