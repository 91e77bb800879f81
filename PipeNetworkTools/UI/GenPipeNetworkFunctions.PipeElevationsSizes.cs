/*
 * Reads, converts and edits the elevations and sizes of Civil 3D pipe network parts. The
 * conversion helpers move between a pipe's centerline Z and a reference elevation (inner crown or
 * invert, or either one offset by the wall thickness), picked by an AlignMode and measured with
 * InnerDiameterOrWidth for circular pipes and InnerHeight for every other shape. The editing
 * methods write new endpoint Z values inside a transaction and then pass the connected structures
 * to UpdateStructures, whose own transaction nests inside the caller's. The lookups taking an
 * ObjectId open a short read transaction and return NaN, an empty string or null when the object
 * is not exactly a Pipe.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.ApplicationServices;
using System.Windows.Threading;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Point = System.Windows.Point;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;
using Surface = Autodesk.Civil.DatabaseServices.Surface;
using AlignMode = Settings.Enums.AlignMode;
using RaldaTia.Localization;
using Autodesk.AutoCAD.Internal;
using Settings;

namespace PipeNetworkTools.UI
{
    public partial class GenPipeNetworkFunctions
    {
        /// <summary>
        /// Update Structure Depths
        /// </summary>
        /// <param name="objIdColl"></param>
        /// <param name="type"></param>
        /// <param name="depthElev"></param>
        public static void ModifyStructureSumpDepths(ObjectIdCollection objIdColl, string type, double depthElev)
        {
            // Use this helper function to make a call to an editing function
            Document pipeDoc = Application.DocumentManager.MdiActiveDocument;
            Database pipeDb = Application.DocumentManager.MdiActiveDocument.Database;
            CivilDocument civilDoc = CivilApplication.ActiveDocument;
            int count = 0;

            // Use this for a database transaction 
            using (Transaction pipeTrans = pipeDb.TransactionManager.StartTransaction())
            {
                //Loop through selection and find items
                foreach (ObjectId partId in objIdColl)
                {
                    //Get object
                    Entity ent = partId.GetObject(OpenMode.ForWrite) as Entity;
                    // The exact type is compared, so subclasses of Structure and non-structure ids
                    // in the collection are skipped without a message.
                    if (ent.GetType() == typeof(Structure))
                    {
                        Structure cpart = (Structure)ent;

                        // String.Compare is case-sensitive here, so only the exact words "Depth"
                        // and "Elevation" select a mode; any other text changes no sump value.
                        if (String.Compare(type, "Depth") == 0) //Update by Depth
                        {
                            // Sets which sump property controls the structure before its value is
                            // written.
                            cpart.ControlSumpBy = StructureControlSumpType.SumpDepth;
                            // In Depth mode, depthElev is the sump depth below the structure's
                            // lowest pipe invert, so repeated runs give the same result.
                            cpart.SumpDepth = depthElev;
                            // count holds the number of structures given a new sump value in
                            // either mode, and it feeds the summary message.
                            count++;

                        }

                        if (String.Compare(type, "Elevation") == 0)
                        {
                            cpart.ControlSumpBy = StructureControlSumpType.SumpElevation;
                            cpart.SumpElevation = depthElev;
                            count++;
                        }

                        // Runs for every Structure in the selection, even when the type string
                        // matched neither mode.
                        cpart.ResizeByPipeDepths();
                    }
                }

                // The message is written inside the transaction, before the commit, so it reports
                // what is about to be saved.
                pipeDoc.Editor.WriteMessage(Environment.NewLine + string.Format(MessageStrings.MessageSumpDepthUpdates, count) + " ");

                //Commit the changes and dispose of the transaction
                pipeTrans.Commit();
            }
        }

        /// <summary>
        /// Converts a centerline elevation on the main pipe into the elevation for a connecting
        /// pipe, using the same align mode for both. The main pipe's reference elevation is
        /// returned through mainPipeElev, and the connecting pipe's elevation is the return value.
        /// The settings' section parts map onto Sewer (Top, Crown: crowns meet), Utility (Invert,
        /// Bottom: inverts meet) and Centerline (NetworkCenterAlignment).
        /// </summary>
        public static double CalculateConnPipeElevation(Pipe mainPipe, Pipe connpipe, double centerlineElev, AlignMode alignmode, ref double mainPipeElev)
        {
            // Folds the alias modes onto the three this method handles: Top and Crown become
            // Sewer, Invert and Bottom become Utility, and NetworkCenterAlignment becomes
            // Centerline. Any other mode keeps its value and reaches neither branch below.
            alignmode = alignmode == AlignMode.Top || alignmode == AlignMode.Crown ? AlignMode.Sewer : alignmode == AlignMode.Invert || alignmode == AlignMode.Bottom ? AlignMode.Utility : alignmode == AlignMode.NetworkCenterAlignment ? AlignMode.Centerline : alignmode;
            //Calculate main pipe invert elevation  
            if (mainPipe.CrossSectionalShape == SweptShapeType.Circular) //Circular pipe
            {
                // Step one lifts the centerline to the main pipe's reference level. For example, a
                // circular main of diameter 0.6 at centerline 100.0 gives 100.3 in Sewer and 99.7
                // in Utility.
                if (alignmode == AlignMode.Centerline)
                {
                    mainPipeElev = centerlineElev;
                }

                if (alignmode == AlignMode.Sewer)
                {
                    mainPipeElev = centerlineElev + mainPipe.InnerDiameterOrWidth / 2;
                }

                if (alignmode == AlignMode.Utility)
                {
                    mainPipeElev = centerlineElev - mainPipe.InnerDiameterOrWidth / 2;
                }
            }

            else //Rectangular pipe
            {
                if (alignmode == AlignMode.Centerline)
                {
                    mainPipeElev = centerlineElev;
                }

                if (alignmode == AlignMode.Sewer)
                {
                    mainPipeElev = centerlineElev + mainPipe.InnerHeight / 2;
                }

                if (alignmode == AlignMode.Utility)
                {
                    mainPipeElev = centerlineElev - mainPipe.InnerHeight / 2;
                }

            }

            //Calculate pipe elevation
            double pipeElev = 0;
            //Circular pipe

            if (connpipe.CrossSectionalShape == SweptShapeType.Circular) //Circular pipe
            {
                // Step two converts the shared reference level back to the connecting pipe's
                // centerline. Continuing the example with a connecting diameter of 0.3: Sewer
                // gives 100.3 - 0.15 = 100.15, and Utility gives 99.7 + 0.15 = 99.85.
                if (alignmode == AlignMode.Centerline)
                {
                    pipeElev = mainPipeElev;
                }

                if (alignmode == AlignMode.Sewer)
                {
                    pipeElev = mainPipeElev - connpipe.InnerDiameterOrWidth / 2;
                }

                if (alignmode == AlignMode.Utility)
                {
                    pipeElev = mainPipeElev + connpipe.InnerDiameterOrWidth / 2;
                }
            }

            else //Rectangular pipe
            {
                if (alignmode == AlignMode.Centerline)
                {
                    pipeElev = mainPipeElev;
                }

                if (alignmode == AlignMode.Sewer)
                {
                    pipeElev = mainPipeElev - connpipe.InnerHeight / 2;
                }

                if (alignmode == AlignMode.Utility)
                {
                    pipeElev = mainPipeElev + connpipe.InnerHeight / 2;
                }
            }

            // For modes left unmapped by the first line, the return value is 0 and mainPipeElev
            // keeps whatever the caller passed in.
            return pipeElev;
        }

        /// <summary>
        /// Returns the elevation given an x,y point on a simple straight pipe
        /// </summary>
        /// <param name="mainPipe"></param>
        /// <param name="pt"></param>
        /// <returns></returns>
        public static double GetElevOnMainAtPoint(Pipe mainPipe, Point2d pt)
        {
            double returnElev = 0;
            //Calculate the elevation of the main at he connect pipe/inlet point
            Point2d startPoint = new Point2d(mainPipe.StartPoint.X, mainPipe.StartPoint.Y);
            Point2d endPoint = new Point2d(mainPipe.EndPoint.X, mainPipe.EndPoint.Y);

            // The straight plan distance from pt to the nearer end is used; pt is not projected
            // onto the pipe. Equal distances take the end-point branch.
            if (pt.GetDistanceTo(startPoint) < pt.GetDistanceTo(endPoint)) //Start point is closer
            {
                //Get the z or elevation
                double startZ = mainPipe.StartPoint.Z;

                // Z rises from the nearer end toward the higher end by distance times |Slope|. For
                // example, start Z 100, end Z 101, Slope 0.01 and pt 10 units from the start give
                // 100 + 0.1 = 100.1. Equal end elevations take the subtracting branch.
                if (mainPipe.StartPoint.Z < mainPipe.EndPoint.Z)
                {
                    returnElev = startZ + (pt.GetDistanceTo(startPoint) * Math.Abs(mainPipe.Slope));
                }
                else
                {
                    returnElev = startZ - (pt.GetDistanceTo(startPoint) * Math.Abs(mainPipe.Slope));
                }
            }
            else // end point is closer
            {
                //Get the z or elevation
                double endZ = mainPipe.EndPoint.Z;

                // Mirror of the start case, measured from the end point. For example, end Z 99,
                // start Z 100, Slope 0.02 and pt 5 units from the end give 99 + 0.1 = 99.1.
                if (mainPipe.EndPoint.Z < mainPipe.StartPoint.Z)
                {
                    returnElev = endZ + (pt.GetDistanceTo(endPoint) * Math.Abs(mainPipe.Slope));
                }
                else
                {
                    returnElev = endZ - (pt.GetDistanceTo(endPoint) * Math.Abs(mainPipe.Slope));
                }
            }

            return returnElev;
        }


        /// <summary>
        /// Turns a surface elevation plus an offset into the centerline Z a pipe end must have so
        /// that its reference part (inner crown or invert, or the outside face when inclWall is
        /// set) sits at surfElev + adj. The offsets are the inverse of those in
        /// GetPipeStartElevation.
        /// </summary>
        public static double CalculatePipeInputElevationForSurface(Pipe pipe, double surfElev, double adj, bool inclWall, AlignMode alignmode)
        {
            // Only Centerline, Sewer and Utility are handled, and no aliases are remapped. Any
            // other mode, including Crown or Invert, returns 0.
            double inputElevForSurface = 0;

            

            if (pipe.CrossSectionalShape == SweptShapeType.Circular) //Circular pipe
            {
                if (alignmode == AlignMode.Centerline)
                {
                    inputElevForSurface = surfElev + adj;
                }

                if (alignmode == AlignMode.Sewer)
                {
                    // Sewer puts the crown at the target level. For example, a diameter of 0.6,
                    // wall 0.05, surface 100 and adj -1.5 with the wall included give 98.5 - 0.35
                    // = 98.15; without the wall they give 98.5 - 0.3 = 98.2.
                    if (inclWall)
                    {
                        inputElevForSurface = surfElev + adj - ((pipe.InnerDiameterOrWidth / 2) + pipe.WallThickness);
                    }
                    else
                    {
                        inputElevForSurface = surfElev + adj - pipe.InnerDiameterOrWidth / 2;
                    }
                }

                // Utility puts the invert at the target level, so the half height is added. With
                // the same numbers and the wall included, this gives 98.5 + 0.35 = 98.85.
                if (alignmode == AlignMode.Utility)
                {
                    if (inclWall)
                    {
                        inputElevForSurface = surfElev + adj + ((pipe.InnerDiameterOrWidth / 2) + pipe.WallThickness);
                    }
                    else
                    {
                        inputElevForSurface = surfElev + adj + pipe.InnerDiameterOrWidth / 2;
                    }
                }
            }
            else //Rectangular pipe
            {
                // Every non-circular shape uses InnerHeight for the vertical half size.
                if (alignmode == AlignMode.Centerline)
                {
                    inputElevForSurface = surfElev + adj;
                }

                if (alignmode == AlignMode.Sewer)
                {
                    if (inclWall)
                    {
                        inputElevForSurface = surfElev + adj - (pipe.InnerHeight / 2 + pipe.WallThickness);
                    }
                    else
                    {
                        inputElevForSurface = surfElev + adj - pipe.InnerHeight / 2;
                    }
                }

                if (alignmode == AlignMode.Utility)
                {
                    if (inclWall)
                    {
                        inputElevForSurface = surfElev + adj + (pipe.InnerHeight / 2 + pipe.WallThickness);
                    }
                    else
                    {
                        inputElevForSurface = surfElev + adj + pipe.InnerHeight / 2;
                    }
                }

            }

            return inputElevForSurface;
        }


        /// <summary>
        /// Adjust the pipe to the surface
        /// </summary>
        /// <param name="pipeId"></param>
        /// <param name="surfId"></param>
        /// <param name="adjstart"></param>
        /// <param name="adjend"></param>
        /// <returns></returns>
        public static int AdjustPipeToSurface(Document doc, ObjectId pipeId, ObjectId surfId, bool inclWall, double adjStart, double adjEnd, AlignMode alignmode) //method 1
        {
            // count ends up as 0, 1 or 2, one for each pipe end that was moved onto the surface.
            int count = 0; //Number of pipes updates

            using (Transaction pipeTrans = doc.TransactionManager.StartTransaction())
            {
                // The pipe is opened for write because both endpoints are reassigned. The surface
                // is only sampled.
                Pipe pipe = pipeId.GetObject(OpenMode.ForWrite) as Pipe;
                Surface surf = surfId.GetObject(OpenMode.ForRead) as Surface;

                double surfElevStart = 0;
                double surfElevEnd = 0;

                ObjectIdCollection connstructlist = new ObjectIdCollection(); //Collection containing connected structures
                
                //Start Point Elevation
                try
                {
                    // FindElevationAtXY throws when the XY point lies outside the surface. Each
                    // end has its own try block, so a miss at one end still lets the other end
                    // move.
                    surfElevStart = surf.FindElevationAtXY(pipe.StartPoint.X, pipe.StartPoint.Y);

                    //Calculate input elevation
                    double inputElevForSurface = CalculatePipeInputElevationForSurface(pipe, surfElevStart, adjStart, inclWall, alignmode);

                    //Update Elevation
                    Point3d pipeStartPoint = new Point3d(pipe.StartPoint.X, pipe.StartPoint.Y, inputElevForSurface);
                    // Only Z changes; X and Y are copied from the current start point, so the pipe
                    // keeps its plan position.
                    pipe.StartPoint = pipeStartPoint;

                    count++;


                }
                catch (System.Exception)
                {
                    // The failure is reported on the command line and not rethrown, so the
                    // transaction still commits whatever end did succeed.
                    doc.Editor.WriteMessage(Environment.NewLine + string.Format(ErrorMessages.ErrorPipeStartNotOnSurface, pipe.Name) + " ");
                }

                //End Point Elevation
                try
                {
                    surfElevEnd = surf.FindElevationAtXY(pipe.EndPoint.X, pipe.EndPoint.Y);

                    //Calculate input elevation
                    double inputElevForSurface = CalculatePipeInputElevationForSurface(pipe, surfElevEnd, adjEnd, inclWall, alignmode);

                    //Update Elevation
                    Point3d pipeEndPoint = new Point3d(pipe.EndPoint.X, pipe.EndPoint.Y, inputElevForSurface);
                    pipe.EndPoint = pipeEndPoint;

                    count++;

                }
                catch (System.Exception)
                {
                    doc.Editor.WriteMessage(Environment.NewLine + string.Format(ErrorMessages.ErrorPipeEndNotOnSurface, pipe.Name) + " ");
                }

                // Structures are gathered only when the pipe has connections. Null ids are
                // filtered before being added.
                if (pipe.ConnectedPartCount > 0)
                {
                    ObjectId startstructId = pipe.StartStructureId;
                    ObjectId endstructId = pipe.EndStructureId;

                    // A pipe can connect to a structure at just one end, so each id is checked on
                    // its own.
                    if (startstructId != ObjectId.Null)
                    {
                        connstructlist.Add(startstructId);
                    }

                    if (endstructId != ObjectId.Null)
                    {
                        connstructlist.Add(endstructId);
                    }

                    //Update stucture sizes
                    UpdateStructures(connstructlist);
                }


                //Commit the changes and dispose of the transaction
                pipeTrans.Commit();

            }

            return count;

        }

        
        /// <summary>
        /// Raise lower pipe by a fixed amount
        /// </summary>
        /// <returns></returns>
        public static int RaiseLowerPipe(Document doc, ObjectId pipeId, double adj) //method 1
        {
            // The count is 2 whenever both endpoint assignments complete.
            int count = 0; //Number of pipes updates
            using (Transaction pipeTrans = doc.TransactionManager.StartTransaction())
            {
                Pipe pipe = pipeId.GetObject(OpenMode.ForWrite) as Pipe;

                double centerStart = pipe.StartPoint.Z;
                double centerEnd = pipe.EndPoint.Z;

                ObjectIdCollection connstructlist = new ObjectIdCollection();
                //Calculate input elevation
                double inputElevStart = centerStart + adj;

                //Update Elevation
                Point3d pipeStartPoint = new Point3d(pipe.StartPoint.X, pipe.StartPoint.Y, inputElevStart);
                // Both ends shift by the same adj, so the slope is unchanged. For example, Z
                // values 100 and 99 with adj 0.5 become 100.5 and 99.5.
                pipe.StartPoint = pipeStartPoint;
                count++;
  
                //Calculate input elevation
                double inputElevEnd = centerEnd + adj;

                //Update Elevation
                Point3d pipeEndPoint = new Point3d(pipe.EndPoint.X, pipe.EndPoint.Y, inputElevEnd);
                pipe.EndPoint = pipeEndPoint;
                count++;
               
                // UpdateStructures runs before pipeTrans commits, in a nested transaction, so the
                // structures resize against the pipe's new but still uncommitted elevations.
                if (pipe.ConnectedPartCount > 0)
                {
                    ObjectId startstructId = pipe.StartStructureId; ;
                    // These ids are added even when one is ObjectId.Null; UpdateStructures skips
                    // null ids.
                    connstructlist.Add(startstructId);

                    ObjectId endstructId = pipe.EndStructureId; ;
                    connstructlist.Add(endstructId);

                    //Update stucture sizes
                    UpdateStructures(connstructlist);
                }

                //Commit the changes and dispose of the transaction
                pipeTrans.Commit();

            }

            return count;

        }

        /// <summary>
        /// Returns the chosen reference elevation at the pipe start, derived from the centerline Z.
        /// It is 0 for any mode that is not listed. Example with a circular pipe of diameter 0.6,
        /// wall 0.05 and Z 100.0: InvertToInvert (Top) 100.35, Sewer (Crown) 100.3, Utility (Invert)
        /// 99.7, OutsideCrown (Bottom) 99.65.
        /// </summary>
        public static double GetPipeStartElevation(Pipe pipe, AlignMode alignmode)
        {
            // The alias mapping differs from CalculateConnPipeElevation: Top maps to
            // InvertToInvert and Bottom to OutsideCrown, which carry the wall offset, while Crown
            // maps to Sewer and Invert to Utility.
            alignmode = alignmode == AlignMode.Top ? AlignMode.InvertToInvert : alignmode == AlignMode.Crown ? AlignMode.Sewer : alignmode == AlignMode.Invert ? AlignMode.Utility : alignmode == AlignMode.Bottom ? AlignMode.OutsideCrown : alignmode;
            double returnElev = 0;

            if (pipe.CrossSectionalShape == SweptShapeType.Circular) //Circular pipe
            {
                if (alignmode == AlignMode.Centerline)
                {
                    returnElev = pipe.StartPoint.Z;
                }

                // Uses the names as they stand: InvertToInvert adds the half height and the wall,
                // giving the outer top.
                if (alignmode == AlignMode.InvertToInvert)
                {
                    returnElev = pipe.StartPoint.Z + pipe.InnerDiameterOrWidth / 2 + pipe.WallThickness;
                }

                if (alignmode == AlignMode.Sewer)
                {
                    returnElev = pipe.StartPoint.Z + pipe.InnerDiameterOrWidth / 2;
                }

                if (alignmode == AlignMode.Utility)
                {
                    returnElev = pipe.StartPoint.Z - pipe.InnerDiameterOrWidth / 2; ;
                }

                if (alignmode == AlignMode.OutsideCrown)
                {
                    returnElev = pipe.StartPoint.Z - pipe.InnerDiameterOrWidth / 2 - pipe.WallThickness;
                }

            }
            else //Rectangular pipe
            {
                if (alignmode == AlignMode.Centerline)
                {
                    returnElev = pipe.StartPoint.Z;
                }

                if (alignmode == AlignMode.InvertToInvert)
                {
                    returnElev = pipe.StartPoint.Z + pipe.InnerHeight / 2 + pipe.WallThickness;
                }

                if (alignmode == AlignMode.Sewer)
                {
                    returnElev = pipe.StartPoint.Z + pipe.InnerHeight / 2;
                }

                if (alignmode == AlignMode.Utility)
                {
                    returnElev = pipe.StartPoint.Z - pipe.InnerHeight / 2;
                }

                if (alignmode == AlignMode.OutsideCrown)
                {
                    returnElev = pipe.StartPoint.Z - pipe.InnerHeight / 2 - pipe.WallThickness;
                }
            }


            return returnElev;
        }

        /// <summary>
        /// Same mapping and offsets as GetPipeStartElevation, applied to EndPoint.Z. For example, a
        /// rectangular pipe with InnerHeight 1.2, wall 0.1 and end Z 50 gives InvertToInvert 50.7,
        /// Sewer 50.6, Utility 49.4 and OutsideCrown 49.3; unlisted modes give 0.
        /// </summary>
        public static double GetPipeEndElevation(Pipe pipe, AlignMode alignmode)
        {
            alignmode = alignmode == AlignMode.Top ? AlignMode.InvertToInvert : alignmode == AlignMode.Crown ? AlignMode.Sewer : alignmode == AlignMode.Invert ? AlignMode.Utility : alignmode == AlignMode.Bottom ? AlignMode.OutsideCrown : alignmode;
            double returnElev = 0;
            if (pipe.CrossSectionalShape == SweptShapeType.Circular) //Circular pipe
            {
                if (alignmode == AlignMode.Centerline)
                {
                    returnElev = pipe.EndPoint.Z;
                }

                if (alignmode == AlignMode.InvertToInvert)
                {
                    returnElev = pipe.EndPoint.Z + pipe.InnerDiameterOrWidth / 2 + pipe.WallThickness;
                }

                if (alignmode == AlignMode.Sewer)
                {
                    returnElev = pipe.EndPoint.Z + pipe.InnerDiameterOrWidth / 2;
                }

                if (alignmode == AlignMode.Utility)
                {
                    returnElev = pipe.EndPoint.Z - pipe.InnerDiameterOrWidth / 2; ;
                }

                if (alignmode == AlignMode.OutsideCrown)
                {
                    returnElev = pipe.EndPoint.Z - pipe.InnerDiameterOrWidth / 2 - pipe.WallThickness;
                }

            }
            else //Rectangular pipe
            {
                if (alignmode == AlignMode.Centerline)
                {
                    returnElev = pipe.EndPoint.Z;
                }

                if (alignmode == AlignMode.InvertToInvert)
                {
                    returnElev = pipe.EndPoint.Z + pipe.InnerHeight / 2 + pipe.WallThickness;
                }

                if (alignmode == AlignMode.Sewer)
                {
                    returnElev = pipe.EndPoint.Z + pipe.InnerHeight / 2;
                }

                if (alignmode == AlignMode.Utility)
                {
                    returnElev = pipe.EndPoint.Z - pipe.InnerHeight / 2;
                }

                if (alignmode == AlignMode.OutsideCrown)
                {
                    returnElev = pipe.EndPoint.Z - pipe.InnerHeight / 2 - pipe.WallThickness;
                }
            }

            return returnElev;

        }

        /// <summary>
        /// Returns half the start structure's InnerDiameterOrWidth, for example 0.6 for a 1.2 wide
        /// structure, and 0 when the pipe has no start structure. The read transaction is never
        /// committed, since nothing is modified.
        /// </summary>
        public static double GetPipeStartStructureWidth(Document doc, ObjectId pipeId)
        {
            double returnWidth = 0;

            //Initialize 
            using (Transaction pipeTrans = doc.TransactionManager.StartTransaction())
            {
                Pipe pipe = pipeId.GetObject(OpenMode.ForRead) as Pipe;
                // Both conditions are checked before opening, so a pipe that is connected only at
                // its end still returns 0 here.
                if (pipe.ConnectedPartCount > 0 && pipe.StartStructureId != ObjectId.Null)
                {
                    ObjectId startstructId = pipe.StartStructureId;
                    Structure struc = startstructId.GetObject(OpenMode.ForRead) as Structure;
                    returnWidth = struc.InnerDiameterOrWidth / 2;
                }
            }

            return returnWidth;

        }

        /// <summary>
        /// End-structure counterpart of GetPipeStartStructureWidth, with the same halving and the
        /// same 0 result when there is no structure.
        /// </summary>
        public static double GetPipeEndStructureWidth(Document doc, ObjectId pipeId)
        {
            double returnWidth = 0;

            //Initialize 
            using (Transaction pipeTrans = doc.TransactionManager.StartTransaction())
            {
                Pipe pipe = pipeId.GetObject(OpenMode.ForRead) as Pipe;
                if (pipe.ConnectedPartCount > 0 && pipe.EndStructureId != ObjectId.Null)
                {
                    ObjectId endstructId = pipe.EndStructureId; ;
                    Structure struc = endstructId.GetObject(OpenMode.ForRead) as Structure;
                    returnWidth = struc.InnerDiameterOrWidth / 2;
                }
            }

            return returnWidth;
        }


        /// <summary>
        /// Return the size of the pipe
        /// </summary>
        /// <param name="pipe"></param>
        /// <returns></returns>
        public static string GetPipeSize(Pipe pipe)
        {
            return pipe.PartSizeName;
        }


        /// <summary>
        /// Return the size of the pipe based on the ObjectId
        /// </summary>
        /// <param name="partId"></param>
        /// <returns></returns>
        public static string GetPipeSize(ObjectId pipeId)
        {
            // Resolves the id to a pipe and delegates to the Pipe overload. Anything that is not
            // exactly a Pipe returns an empty string.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = Application.DocumentManager.MdiActiveDocument.Database;

            // Use this for a database transaction 
            using (Transaction pipeTrans = doc.TransactionManager.StartTransaction())
            {
                Pipe pipe;
                //Get object
                Entity ent = (pipeId.GetObject(OpenMode.ForRead) as Entity);

                if (ent.GetType() == typeof(Pipe))//Pipe
                {
                    pipe = (Pipe)ent;
                    return GetPipeSize(pipe);
                }
            }

            return "";

        }

        /// <summary>
        /// Wraps the Pipe overload for callers holding only an id, and returns NaN when the id is
        /// not exactly a Pipe. The NaN propagates through any arithmetic, so callers should test
        /// for it with double.IsNaN.
        /// </summary>
        public static double ConvertPipeElevationByMode(ObjectId pipeId, double elevation, AlignMode alignmode, bool includeWall = false)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = Application.DocumentManager.MdiActiveDocument.Database;

            // Use this for a database transaction 
            using (Transaction pipeTrans = doc.TransactionManager.StartTransaction())
            {
                Pipe pipe;
                //Get object
                Entity ent = (pipeId.GetObject(OpenMode.ForRead) as Entity);

                if (ent.GetType() == typeof(Pipe))//Pipe
                {
                    pipe = (Pipe)ent;
                    return ConvertPipeElevationByMode(pipe, elevation, alignmode, includeWall);
                }
            }

            return Double.NaN;

        }

        /// <summary>
        /// Given the pipe, alignment type and elevation (UPO) and return the elevation by the align mode
        /// (i.e. Centerline is equivalent to the passed elevation, IO will be the passed elevation -InnerHeight/2 etc.
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="elevation"></param>
        /// <param name="alignmode"></param>
        /// <returns></returns>
        public static double ConvertPipeElevationByMode(Pipe pipe, double elevation, AlignMode alignmode, bool includeWall = false)
        {
            // Modes without an offset here (the settings' defaults NetworkCenterAlignment, Both) keep the centerline.
            double returnElev = elevation;

            // The offsets match GetPipeStartElevation with the given elevation in place of
            // StartPoint.Z. For example, a diameter of 0.6, wall 0.05 and elevation 10 give
            // OutsideCrown 9.65. No aliases are mapped here, so Crown, Invert and similar modes
            // return the elevation unchanged.
            if (pipe.CrossSectionalShape == SweptShapeType.Circular) //Circular pipe
            {
                if (alignmode == AlignMode.Centerline)
                {
                    returnElev = elevation;
                }

                if (alignmode == AlignMode.InvertToInvert)
                {
                    returnElev = elevation + pipe.InnerDiameterOrWidth / 2 + pipe.WallThickness;
                }

                if (alignmode == AlignMode.Sewer)
                {
                    returnElev = elevation + pipe.InnerDiameterOrWidth / 2;
                }

                if (alignmode == AlignMode.Utility)
                {
                    returnElev = elevation - pipe.InnerDiameterOrWidth / 2; ;
                }

                if (alignmode == AlignMode.OutsideCrown)
                {
                    returnElev = elevation - pipe.InnerDiameterOrWidth / 2 - pipe.WallThickness;
                }

            }
            else //Rectangular pipe
            {
                if (alignmode == AlignMode.Centerline)
                {
                    returnElev = elevation;
                }

                if (alignmode == AlignMode.InvertToInvert)
                {
                    returnElev = elevation + pipe.InnerHeight / 2 + pipe.WallThickness;
                }

                if (alignmode == AlignMode.Sewer)
                {
                    returnElev = elevation + pipe.InnerHeight / 2;
                }

                if (alignmode == AlignMode.Utility)
                {
                    returnElev = elevation - pipe.InnerHeight / 2;
                }

                if (alignmode == AlignMode.OutsideCrown)
                {
                    returnElev = elevation - pipe.InnerHeight / 2 - pipe.WallThickness;
                }
            }

            return returnElev;
        }

        /// <summary>
        /// Returns the inner vertical size: InnerDiameterOrWidth for circular pipes and InnerHeight
        /// for any other shape.
        /// </summary>
        public static double GetPipeHeight(Pipe pipe)
        {
            double returnWidth = 0;

            if (pipe.CrossSectionalShape == SweptShapeType.Circular) //Circular pipe
            {
                returnWidth = pipe.InnerDiameterOrWidth;
            }
            else //Rectangular pipe
            {
                returnWidth = pipe.InnerHeight;
            }

            return returnWidth;
        }


        /// <summary>
        /// Return the height of the pipe 
        /// </summary>
        /// <param name="partId"></param>
        /// <returns></returns>
        public static double GetPipeHeight(ObjectId pipeId)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = Application.DocumentManager.MdiActiveDocument.Database;

            // Use this for a database transaction 
            using (Transaction pipeTrans = doc.TransactionManager.StartTransaction())
            {
                Pipe pipe;
                //Get object
                Entity ent = (pipeId.GetObject(OpenMode.ForRead) as Entity);

                if (ent.GetType() == typeof(Pipe))//Pipe
                {
                    pipe = (Pipe)ent;
                    return GetPipeHeight(pipe);
                }
            }

            return Double.NaN;

        }

        /// <summary>
        /// InnerDiameterOrWidth is returned for every shape, so for a circular pipe the width
        /// equals the height.
        /// </summary>
        public static double GetPipeWidth(Pipe pipe)
        {

            return pipe.InnerDiameterOrWidth;
        }


        /// <summary>
        /// Return the width of the pipe 
        /// </summary>
        /// <param name="partId"></param>
        /// <returns></returns>
        public static double GetPipeWidth(ObjectId pipeId)
        {
            // Returns NaN, not 0, when the id is not exactly a Pipe, so a missing pipe cannot be
            // mistaken for a zero width.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = Application.DocumentManager.MdiActiveDocument.Database;

            // Use this for a database transaction 
            using (Transaction pipeTrans = doc.TransactionManager.StartTransaction())
            {
                Pipe pipe;
                //Get object
                Entity ent = (pipeId.GetObject(OpenMode.ForRead) as Entity);

                if (ent.GetType() == typeof(Pipe))//Pipe
                {
                    pipe = (Pipe)ent;
                    return GetPipeWidth(pipe);
                }
            }

            return Double.NaN;

        }

        /// <summary>
        /// Return the wall thickness of the pipe 
        /// </summary>
        /// <param name="partId"></param>
        /// <returns></returns>
        public static double GetPipeWallThickness(ObjectId pipeId)
        {
            // Same lookup pattern as the other id helpers, with NaN returned when the object is
            // not exactly a Pipe.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = Application.DocumentManager.MdiActiveDocument.Database;

            // Use this for a database transaction 
            using (Transaction pipeTrans = doc.TransactionManager.StartTransaction())
            {
                Pipe pipe;
                //Get object
                Entity ent = (pipeId.GetObject(OpenMode.ForRead) as Entity);

                if (ent.GetType() == typeof(Pipe))//Pipe
                {
                    pipe = (Pipe)ent;
                    return pipe.WallThickness;
                }
            }

            return Double.NaN;

        }

        /// <summary>
        /// Return the slope of the pipe 
        /// </summary>
        /// <param name="partId"></param>
        /// <returns></returns>
        public static double GetPipeSlope(ObjectId pipeId)
        {
            // Returns Slope as stored, with its sign, unlike GetElevOnMainAtPoint, which uses its
            // absolute value.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = Application.DocumentManager.MdiActiveDocument.Database;

            // Use this for a database transaction 
            using (Transaction pipeTrans = doc.TransactionManager.StartTransaction())
            {
                Pipe pipe;
                //Get object
                Entity ent = (pipeId.GetObject(OpenMode.ForRead) as Entity);

                if (ent.GetType() == typeof(Pipe))//Pipe
                {
                    pipe = (Pipe)ent;
                    return pipe.Slope;
                }
            }

            return Double.NaN;

        }

        /// <summary>
        /// Get the pipe from the Document
        /// </summary>
        /// <param name="pipeId"></param>
        /// <returns></returns>
        public static Pipe GetPipe(ObjectId pipeId)
        {
            // pipeDoc is not used; the object is opened through ObjectId.GetObject, which relies
            // on a transaction already active in the caller.
            Document pipeDoc = Application.DocumentManager.MdiActiveDocument;
            // Every exception is swallowed. A non-Entity object also lands here, because ent is
            // then null and GetType throws; in both cases null is returned.
            try
            {
                //Get object, in the caller's transaction so that the pipe returned stays open
                Entity ent = (pipeId.GetObject(OpenMode.ForRead) as Entity);

                // The exact type must match, so subclasses of Pipe and other entities return null.
                if (ent.GetType() == typeof(Pipe))//Pipe
                {
                    return (Pipe)ent;
                }
            }

            catch (System.Exception)
            {
            }

            return null;

        }

        /// <summary>
        /// Return the name of a pipe or structure
        /// </summary>
        /// <param name="pipeStructId"></param>
        public static string GetObjectName(ObjectId pipeStructId)

        {
            // objectname stays null unless the object is exactly a Pipe or a Structure, so callers
            // must handle a null name.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            string objectname = null;

            //Initialize 
            using (Transaction pipeTrans = doc.TransactionManager.StartTransaction())
            {
                //Get object
                Entity ent = (pipeStructId.GetObject(OpenMode.ForRead) as Entity);

                // The two checks are independent; at most one can match, since the exact type is
                // compared.
                if (ent.GetType() == typeof(Pipe))//Pipe
                {
                    Pipe pipe = (Pipe)ent;
                    objectname = pipe.Name;
                }
                if (ent.GetType() == typeof(Structure))//Structure
                {
                    Structure struc = (Structure)ent;
                    objectname = struc.Name;
                }
            }

            return objectname;
        }

        /// <summary>
        /// Update all the structures included in ObjectIdCollection
        /// </summary>
        /// <param name="partIDColl"></param>
        public static int UpdateStructures(ObjectIdCollection partIDColl)
        {
            // Resizes each structure in the collection to fit its connected pipes and returns how
            // many were resized. When called inside another transaction, its changes become final
            // only when that outer transaction commits.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            int count = 0;
            //Initialize 
            using (Transaction pipeTrans = doc.TransactionManager.StartTransaction())
            {
                foreach (ObjectId partId in partIDColl)
                {
                    // Null ids are skipped, and the type is checked with a read open before any
                    // write open, so pipe ids in the collection are ignored without error.
                    if (partId != ObjectId.Null && (pipeTrans.GetObject(partId, OpenMode.ForRead) as Entity).GetType() == typeof(Structure))
                    {
                        // The object already read in this transaction is reopened for write, which
                        // upgrades the same open object.
                        Structure struc = (Structure)partId.GetObject(OpenMode.ForWrite);
                        struc.ResizeByPipeDepths();
                        // A structure listed twice is resized twice and counted twice.
                        count++;
                    }
                }



                //Commit the changes and dispose of the transaction
                pipeTrans.Commit();

            }

            return count;

        }


        /// <summary>
        /// Calculate distance along the pipe from a point to the pipe start
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="pt"></param>
        /// <returns></returns>
        public static double GetDistanceFromPointToPipeStart(Pipe pipe, Point2d pt)
        {
            // Measures the straight plan distance from the pipe start to pt. This equals the
            // distance along the pipe only when pt lies on the pipe's plan line. A null pipe
            // returns 0.
            if (pipe != null)
            {
                Point2d startPoint = new Point2d(pipe.StartPoint.X, pipe.StartPoint.Y);
                Point2d ipPoint = new Point2d(pt.X, pt.Y);
                return startPoint.GetDistanceTo(ipPoint);
            }

            return 0;
        }

        public static double GetDistanceFromPointToPipeEnd(Pipe pipe, Point2d pt)
        {
            // Same plan measurement as the start version, taken from the end point; Z is ignored
            // at both points.
            Point2d endPoint = new Point2d(pipe.EndPoint.X, pipe.EndPoint.Y);
            Point2d ipPoint = new Point2d(pt.X, pt.Y);
            return endPoint.GetDistanceTo(ipPoint);
        }
    }
}
