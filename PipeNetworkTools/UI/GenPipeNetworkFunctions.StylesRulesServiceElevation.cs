using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using System;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;

namespace PipeNetworkTools.UI
{
    public partial class GenPipeNetworkFunctions
    {
        /// <summary>
        /// Retrieves the ruleset style object ID using the name of the ruleset and the PartType
        /// </summary>
        /// <param name="ruleName">The ruleset name</param>
        /// <param name="partType">The PartType (pipe/structure)</param>
        /// <returns>The ruleset style object ID</returns>
        public static ObjectId GetRulesSetStyleIdByNameAndType(string ruleName, Autodesk.Civil.DatabaseServices.PartType partType)
        {
            // Get the current document and identify if we are in a Civil3D drawing
            Database db = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
            // Only the style collections of the Civil document are searched; a drawing without
            // Civil data is not handled separately here.
            CivilDocument cDoc = CivilDocument.GetCivilDocument(db);

            // The transaction only reads styles and is aborted at the end, so nothing found here
            // is ever changed.
            using (var transaction = db.TransactionManager.StartTransaction())
            {
                // Only pipe and structure part types are searched; any other part type falls
                // through to ObjectId.Null.
                if (partType == PartType.Pipe)
                {
                    foreach (ObjectId objStyle in cDoc.Styles.PipeRuleSetStyles)
                    {
                        try
                        {
                            // A failure to open or cast one style is swallowed so the search moves
                            // on to the next style.
                            PipeRuleSetStyle style = objStyle.GetObject(OpenMode.ForRead) as PipeRuleSetStyle;
                            // Compare the rule name to the style name
                            if (ruleName == style.Name) return objStyle;
                        }
                        catch (Exception) { }
                    }
                }

                if (partType == PartType.Structure)
                {
                    foreach (ObjectId objStyle in cDoc.Styles.StructureRuleSetStyles)
                    {
                        try
                        {
                            StructureRuleSetStyle style = objStyle.GetObject(OpenMode.ForRead) as StructureRuleSetStyle;
                            // Compare the rule name to the style name
                            if (ruleName == style.Name) return objStyle;
                        }
                        catch (Exception) { }
                    }
                }
                // An early return from inside the loop leaves the using block, which disposes the
                // transaction without committing it.
                transaction.Abort();
            }
            // ObjectId.Null means no style of that type has exactly this name; the comparison is
            // ordinal and case-sensitive.
            return ObjectId.Null;
        }

        /// <summary>
        /// Retrieves a list of pipe style names or structure style names depending on the Civil3D part type
        /// </summary>
        /// <param name="partType">The Civil3D part type (pipe/structure)</param>
        /// <returns>A list of string style names</returns>
        public static System.Collections.Generic.List<string> GetStyleNamesByPartType(Autodesk.Civil.DatabaseServices.PartType partType)
        {
            // Get the current document and identify if we are in a Civil3D drawing
            Database db = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
            CivilDocument cDoc = CivilDocument.GetCivilDocument(db);
            // The list keeps the collection's order and is not sorted, unlike the site and surface
            // name lists.
            System.Collections.Generic.List<string> ssNames = new System.Collections.Generic.List<string>();

            using (var transaction = db.TransactionManager.StartTransaction())
            {
                if (partType == PartType.Pipe)
                {
                    // Get the names of all pipe styles
                    foreach (ObjectId objStyle in cDoc.Styles.PipeStyles)
                    {
                        try
                        {
                            // A style that fails to open is skipped, so the list can be shorter
                            // than the style collection.
                            PipeStyle style = objStyle.GetObject(OpenMode.ForRead) as PipeStyle;
                            ssNames.Add(style.Name);
                        }
                        catch (Exception) { }
                    }
                }

                if (partType == PartType.Structure)
                {
                    // Get the names of all structure styles
                    foreach (ObjectId objStyle in cDoc.Styles.StructureStyles)
                    {
                        try
                        {
                            StructureStyle style = objStyle.GetObject(OpenMode.ForRead) as StructureStyle;
                            ssNames.Add(style.Name);
                        }
                        catch (Exception) { }
                    }
                }
                // Read-only lookup, so the transaction is aborted and not committed.
                transaction.Abort();
            }
            // For any part type other than pipe or structure the list comes back empty.
            return ssNames;
        }

        /// <summary>
        /// Retrieves the object ID of a Civil3D style by providing the style name and Civil3D part type
        /// </summary>
        /// <param name="styleName">The style name</param>
        /// <param name="partType">The Civil3D part type (pipe/structure)</param>
        /// <returns>An object ID</returns>
        public static ObjectId GetStyleIdByNameAndType(string styleName, Autodesk.Civil.DatabaseServices.PartType partType)
        {
            //Get the current document and identify if we are in a Civil3D drawing
            Database db = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
            CivilDocument cDoc = CivilDocument.GetCivilDocument(db);

            using (var transaction = db.TransactionManager.StartTransaction())
            {
                // The first style whose name matches exactly wins; later duplicates are never
                // reached.
                if (partType == PartType.Pipe)
                {
                    foreach (ObjectId objStyle in cDoc.Styles.PipeStyles)
                    {
                        try
                        {
                            if ((objStyle.GetObject(OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Styles.PipeStyle).Name ==
                                styleName)
                            {
                                return objStyle;
                            }
                        }
                        catch (Exception) { }
                    }
                }

                if (partType == PartType.Structure)
                {
                    foreach (ObjectId objStyle in cDoc.Styles.StructureStyles)
                    {
                        try
                        {
                            if ((objStyle.GetObject(OpenMode.ForRead) as StructureStyle).Name ==
                                styleName)
                            {
                                return objStyle;
                            }
                        }
                        catch (Exception) { }
                    }
                }

                // Reached only when no name matched, so the caller gets ObjectId.Null.
                transaction.Abort();
            }
            return ObjectId.Null;
        }

        /// <summary>
        /// Moves the service pipe end nearest the main pipe to the elevation worked out from the
        /// main, plus connectionElevationAdjustment, and returns that new Z. It returns 0 when
        /// nothing was changed.
        /// </summary>
        public static double SetServiceConnectionElevation(ObjectId mainPipeId, ObjectId servicePipeId, Settings.Enums.AlignMode elevationMode, double connectionElevationAdjustment)
        {
            //Get the current document and identify if we are in a Civil3D drawing
            Database db = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;

            double newElev = 0;

            // The early exit runs only when both ids are null; a single null id still reaches
            // GetObject below.
            if (mainPipeId == ObjectId.Null && servicePipeId == ObjectId.Null) return newElev;   // Create Elevation will be 0 

            // Open-close transaction: objects are opened and closed directly, and Commit writes
            // the point change.
            using (var trans = db.TransactionManager.StartOpenCloseTransaction())
            {
                Entity servicePipe = trans.GetObject(servicePipeId, OpenMode.ForRead) as Entity;
                Entity ent = trans.GetObject(mainPipeId, OpenMode.ForRead) as Entity;

                // An exact type check: any main that is not exactly a gravity Pipe ends the call
                // with 0.
                if (ent.GetType() != typeof(Pipe)) return 0;

                Pipe mPipe = ent as Pipe;
                ObjectIdCollection structuresToUpdate = new ObjectIdCollection();
                //Set up an if statement in case a Pressure Pipe selected

                if (servicePipe.GetType() == typeof(Pipe))
                {
                    //Promote the pipe to Write so the START and END points can be updated
                    Pipe cPipe = trans.GetObject(servicePipeId, OpenMode.ForWrite) as Pipe;

                    //add any attached structures to the structures to update list
                    if (cPipe.StartStructureId != ObjectId.Null) structuresToUpdate.Add(cPipe.StartStructureId);
                    // The structures at both ends are noted before the move so their rims can be
                    // updated once the pipe has moved.
                    if (cPipe.EndStructureId != ObjectId.Null) structuresToUpdate.Add(cPipe.EndStructureId);

                    // Whichever service end lies closer to the main pipe line is treated as the
                    // connection end. For example, start 0.4 and end 12.0 away means the start
                    // point is moved.
                    double startDist = GenACADFunctions.DistanceToLine(mPipe.StartPoint, mPipe.EndPoint, cPipe.StartPoint);
                    double endDist = GenACADFunctions.DistanceToLine(mPipe.StartPoint, mPipe.EndPoint, cPipe.EndPoint);

                    // On equal distances the end point is moved.
                    if (startDist < endDist)
                    {
                        // The main pipe elevation is sampled at the XY of the connection end, so
                        // the service pipe keeps its plan position.
                        double getMainDinvert = GetElevOnMainAtPoint(mPipe, new Point2d(cPipe.StartPoint.X, cPipe.StartPoint.Y));

                        // The same variable is passed both by value and by ref, so the helper can
                        // overwrite it.
                        double adjustedElevation = CalculateConnPipeElevation(mPipe, cPipe, getMainDinvert, elevationMode, ref getMainDinvert);

                        // The adjustment is added after the mode calculation. For example, 101.20
                        // + 0.15 gives 101.35.
                        Point3d newPoint = new Point3d(cPipe.StartPoint.X, cPipe.StartPoint.Y, (connectionElevationAdjustment + adjustedElevation));
                        cPipe.StartPoint = newPoint;
                        newElev = newPoint.Z;
                    }
                    else
                    {
                        double getMainDinvert = GetElevOnMainAtPoint(mPipe, new Point2d(cPipe.EndPoint.X, cPipe.EndPoint.Y));

                        double adjustedElevation = CalculateConnPipeElevation(mPipe, cPipe, getMainDinvert, elevationMode, ref getMainDinvert);

                        Point3d newPoint = new Point3d(cPipe.EndPoint.X, cPipe.EndPoint.Y, (connectionElevationAdjustment + adjustedElevation));
                        cPipe.EndPoint = newPoint;
                        newElev = newPoint.Z;
                    }

                    //Some code to update the structure rim values.
                    UpdateStructures(structuresToUpdate);
                }

                // Commit is needed for the new end point to be kept.
                trans.Commit();
            }

            return newElev;
        }

        /// <summary>
        /// Sets the grade of the service pipe and keeps fixed the end nearest the main pipe, so the
        /// connection elevation does not change.
        /// </summary>
        public static void SetServiceSlope(ObjectId mainPipeId, ObjectId servicePipeId, double newPipeGrade)
        {
            //Get the current document and identify if we are in a Civil3D drawing
            Database db = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;

            // As with the elevation routine, only the case where both ids are null returns early.
            if (mainPipeId == ObjectId.Null && servicePipeId == ObjectId.Null) return;

            using (var trans = db.TransactionManager.StartOpenCloseTransaction())
            {
                Entity servicePipe = trans.GetObject(servicePipeId, OpenMode.ForRead) as Entity;
                Entity ent = trans.GetObject(mainPipeId, OpenMode.ForRead) as Entity;

                // A main that is not exactly a gravity Pipe ends the call without a change.
                if (ent.GetType() != typeof(Pipe)) return;

                Pipe mPipe = ent as Pipe;
                ObjectIdCollection structuresToUpdate = new ObjectIdCollection();

                if (servicePipe.GetType() == typeof(Pipe))
                {
                    //Promote the pipe to Write so the START and END points can be updated
                    Pipe cPipe = trans.GetObject(servicePipeId, OpenMode.ForWrite) as Pipe;

                    //add any attached structures to the structures to update list
                    if (cPipe.StartStructureId != ObjectId.Null) structuresToUpdate.Add(cPipe.StartStructureId);
                    if (cPipe.EndStructureId != ObjectId.Null) structuresToUpdate.Add(cPipe.EndStructureId);

                    // Distances to the main pipe line decide which end stays fixed; on a tie the
                    // end point is held.
                    double startDist = GenACADFunctions.DistanceToLine(mPipe.StartPoint, mPipe.EndPoint, cPipe.StartPoint);
                    double endDist = GenACADFunctions.DistanceToLine(mPipe.StartPoint, mPipe.EndPoint, cPipe.EndPoint);

                    if (startDist < endDist)
                    {
                        // Hold start keeps the connection at the start and moves the far end to
                        // match the new grade.
                        cPipe.SetSlopeHoldStart(newPipeGrade);
                    }
                    else
                    {
                        cPipe.SetSlopeHoldEnd(newPipeGrade);
                    }

                    //Some code to update the structure rim values.
                    UpdateStructures(structuresToUpdate);
                }

                // Commit is needed for the new slope to be kept.
                trans.Commit();
            }
        }
    }
}
