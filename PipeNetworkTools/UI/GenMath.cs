using System;
using System.Linq;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Civil = Autodesk.Civil.ApplicationServices;

namespace PipeNetworkTools.UI
{
    /// <summary>
    /// Static geometry and number helpers. Angles are in radians, as Math.Sin and Math.Cos expect.
    /// </summary>
    public class GenMath
    {
        /// <summary>
        /// Determines if a number is inbetween two given so-called ValueNumbers.
        /// </summary>
        /// <remarks>Comparison excludes ValueNumber1 and ValueNumber2 in determining if the number is between then.
        /// For Example value 1001 is not between 990 and 1000, and neither is value 1000.
        /// </remarks>
        /// <param name="selNum">The number to select.</param>
        /// <param name="value1">First Value Number</param>
        /// <param name="value2">Second Value Number</param>
        /// <returns>Returns a boolean value depending on if the number is between the two ValueNumbers.</returns>
        public static bool CheckIfNumberIsBetweenTwoNumbers(double selNum, double value1, double value2)
        {
            // The bounds may come in either order, so the smaller one is found first. Both bounds
            // are excluded: 5 is between 10 and 0, but 10 is not.
            if (value1 < value2)
            {
                if (value1 < selNum && selNum < value2)
                    return true;
                return false;
            }
            else
            {
                // Equal bounds also land here, and then no number counts as between them.
                if (value2 < selNum && selNum < value1)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Transforms a two dimensional point to polar.
        /// </summary>
        /// <param name="pPt">Point to convert</param>
        /// <param name="dAng">Angle</param>
        /// <param name="dDist">Modifier Distance</param>
        public static Point2d PolarPoints2D(Point2d pPt, double dAng, double dDist)
        {
            // The angle is measured from the +X axis, counterclockwise. For example, (0,0) with
            // angle π/2 and distance 5 gives (0,5).
            return new Point2d(pPt.X + dDist * Math.Cos(dAng), pPt.Y + dDist * Math.Sin(dAng));
        }

        /// <summary>
        /// Transforms a three dimensional point to polar.
        /// </summary>
        /// <param name="pPt">Point to convert</param>
        /// <param name="dAng">Angle</param>
        /// <param name="dDist">Modifier Distance</param>
        public static Point3d PolarPoints3D(Point3d pPt, double dAng, double dDist)
        {
            // Only X and Y move, and Z is carried over unchanged, so the new point stays at the
            // base point's elevation.
            return new Point3d(pPt.X + dDist * Math.Cos(dAng), pPt.Y + dDist * Math.Sin(dAng), pPt.Z);
        }

        /// <summary>
        /// Determines if a value is a numeric number.
        /// </summary>
        /// <param name="input">A Value</param>
        /// <returns>True or False depending on if the value can be converted into a number</returns>
        public static bool IsNumeric(string input)
        {
            // Parses with the current culture, so whether "1,5" counts as numeric depends on it.
            // Null or empty input returns false.
            return double.TryParse(input, out double num);
        }

        /// <summary>
        /// Converts a decimal number to a slope value depending on the settings.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <param name="slopeMode">SlopeMode to Use while converting.</param>
        /// <returns>Computed Slope value for set settings.</returns>
        public static double ConvertDecimalToSlope(double value, Settings.Enums.SlopeMode slopeMode)
        {
            // Any mode other than Percentage returns the value unchanged. For example, 0.02
            // becomes 2 in Percentage mode.
            double computedValue = value;

            if (slopeMode == Settings.Enums.SlopeMode.Percentage)
                computedValue = value * 100;

            return computedValue;
        }

        /// <summary>
        /// Converts a slope number to a decimal value depending on the settings.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <param name="slopeMode">SlopeMode to Use while converting.</param>
        /// <returns>Decimal Value of the supplied Slope Number depending on the settings</returns>
        public static double ConvertSlopeToDecimal(double value, Settings.Enums.SlopeMode slopeMode)
        {
            double computedValue = value;

            // This reverses ConvertDecimalToSlope. For example, 2 in Percentage mode becomes 0.02.
            if (slopeMode == Settings.Enums.SlopeMode.Percentage)
                computedValue = value / 100;

            return computedValue;
        }

        /// <summary>
        /// Converts A Base Point With Angle And Distance To A New Point.
        /// </summary>
        /// <param name="BasePoint">The Base Point</param>
        /// <param name="angle">The Angle to use.</param>
        /// <param name="distance">The Distance to use to create the new point.</param>
        /// <returns>A converted point from supplied base point.</returns>
        public static Point2d PolarPoint(Point2d BasePoint, double angle, double distance)
        {
            // Unlike PolarPoints2D, the angle is measured from the +Y axis, counterclockwise. Sin
            // gives the X offset and Cos the Y offset.
            double x_Convert = distance * Math.Sin(angle);
            // For example, base (0,0) with angle 0 and distance 10 gives (0,10). With angle π/2 it
            // gives (-10,0), because X is subtracted.
            double y_Convert = distance * Math.Cos(angle);

            //Convert Base Point to Radial Point
            return new Point2d(BasePoint.X - x_Convert, BasePoint.Y + y_Convert);
        }

        /// <summary>
        /// Finds the points where a pipe crosses the outline of a structure.
        /// </summary>
        /// <param name="pipeId">ID of the pipe to use for simulation.</param>
        /// <param name="structId">ID of the structure to use for simulation.</param>
        /// <returns>The intersection points between pipe and structure, or null if they cannot be determined.</returns>
        public static Point3dCollection GetPipeIntersectionsOfStructure(ObjectId pipeId, ObjectId structId)
        {
            // This stays empty when the shapes don't meet, or when the structure is missing or is
            // a round riser. Null is returned only for pipe or shape kinds that aren't handled.
            Point3dCollection IntersectionPoints = new Point3dCollection();

            // Get the current document and database, and start a transaction
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = Application.DocumentManager.MdiActiveDocument.Database;
            // Helper entities are appended to model space inside this transaction only so
            // IntersectWith can work on database-resident objects. The transaction is never
            // committed, so they are discarded afterwards.
            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                // Open the Block table for read
                BlockTable acBlkTbl;
                acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId,
                                                OpenMode.ForRead) as BlockTable;

                // Open the Block table record Model space for write
                BlockTableRecord acBlkTblRec;
                acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                                                OpenMode.ForWrite) as BlockTableRecord;

                // Get the structure
                Autodesk.Civil.DatabaseServices.Structure structure = null;
                Autodesk.Civil.DatabaseServices.Pipe pipe = null;
                if (structId != ObjectId.Null)
                {
                    Autodesk.Civil.DatabaseServices.Entity entity = acTrans.GetObject(structId, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Entity;
                    // An exact type match is required, so subclasses of Structure are not
                    // accepted.
                    if (entity.GetType() == typeof(Autodesk.Civil.DatabaseServices.Structure))
                    {
                        structure = entity as Autodesk.Civil.DatabaseServices.Structure;
                    }
                }
                if (pipeId != ObjectId.Null)
                {
                    Autodesk.Civil.DatabaseServices.Entity entity = acTrans.GetObject(pipeId, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Entity;
                    if (entity.GetType() == typeof(Autodesk.Civil.DatabaseServices.Pipe))
                    {
                        pipe = entity as Autodesk.Civil.DatabaseServices.Pipe;


                    }

                }

                // Without a pipe there is nothing to intersect, so the result is null rather than
                // an empty collection.
                if (pipe != null)
                {
                    Autodesk.AutoCAD.DatabaseServices.Entity pipeLine = null;
                    // The pipe's base curve projected to Z 0 is used for Raw, and a flattened start-to-end line
                    // for Information. Any other sub-entity type gives null.
                    if (pipe.SubEntityType == Autodesk.Civil.DatabaseServices.stylePartSubEntityType.Raw)
                    {
                        Autodesk.AutoCAD.DatabaseServices.Curve pipecurve = pipe.BaseCurve.GetOrthoProjectedCurve(new Plane(Point3d.Origin, Vector3d.ZAxis));
                        acBlkTblRec.AppendEntity(pipecurve);
                        acTrans.AddNewlyCreatedDBObject(pipecurve, true);
                        pipeLine = pipecurve;
                    }
                    else if (pipe.SubEntityType == Autodesk.Civil.DatabaseServices.stylePartSubEntityType.Information)
                    {
                        // Z is forced to 0 so the line lies in the same plane as the outline
                        // shapes, which are also built at Z 0.
                        Autodesk.AutoCAD.DatabaseServices.Line line = new Autodesk.AutoCAD.DatabaseServices.Line(
                       new Point3d(pipe.StartPoint.X, pipe.StartPoint.Y, 0),
                       new Point3d(pipe.EndPoint.X, pipe.EndPoint.Y, 0)
                       );
                        acBlkTblRec.AppendEntity(line);
                        acTrans.AddNewlyCreatedDBObject(line, true);
                        pipeLine = line;
                    }
                    else
                    {
                        return null;
                    }

                    // With no structure the collection is returned empty, not null.
                    if (structure != null)
                    {
                        if (structure.BoundingShape == Autodesk.Civil.DatabaseServices.BoundingShapeType.Rectangular)
                        {
                            using (Polyline pline = new Polyline())
                            {
                                double structDia = structure.InnerDiameterOrWidth;
                                // A zero width would collapse the rectangle into a line, so a tiny
                                // width keeps the outline a closed area. The same applies to the
                                // length below.
                                if (structDia == 0)
                                    structDia = 0.001;
                                double structLength = structure.InnerLength;
                                if (structLength == 0)
                                    structLength = 0.001;
                                // The rectangle is centred on the structure location: width along
                                // X, length along Y. It is built axis-aligned first, then rotated.
                                pline.AddVertexAt(0, new Point2d(structure.Location.X - structDia / 2, structure.Location.Y + structLength / 2), 0, 0, 0);
                                pline.AddVertexAt(0, new Point2d(structure.Location.X + structDia / 2, structure.Location.Y + structLength / 2), 0, 0, 0);
                                pline.AddVertexAt(0, new Point2d(structure.Location.X + structDia / 2, structure.Location.Y - structLength / 2), 0, 0, 0);
                                pline.AddVertexAt(0, new Point2d(structure.Location.X - structDia / 2, structure.Location.Y - structLength / 2), 0, 0, 0);
                                pline.Closed = true;

                                // Rotate the Polyline
                                Matrix3d userCoordSys = acDoc.Editor.CurrentUserCoordinateSystem;
                                CoordinateSystem3d cs = userCoordSys.CoordinateSystem3d;
                                // The structure's rotation is applied about its location, using
                                // the Z axis of the current UCS. This must happen before
                                // intersecting, or the outline would be unrotated.
                                pline.TransformBy(Matrix3d.Rotation(structure.Rotation, cs.Zaxis, new Point3d(structure.Location.X, structure.Location.Y, 0)));
                                acBlkTblRec.AppendEntity(pline);
                                acTrans.AddNewlyCreatedDBObject(pline, true);

                                // OnBothOperands keeps only points that lie on both the outline
                                // and the pipe segment, not on their extensions. Points are added
                                // to IntersectionPoints.
                                pline.IntersectWith(pipeLine, Intersect.OnBothOperands, IntersectionPoints, new IntPtr(), new IntPtr());

                            }

                        }
                        else if (structure.BoundingShape == Autodesk.Civil.DatabaseServices.BoundingShapeType.Round)
                        {
                            // Risers get no outline, so the result stays empty for them.
                            if (structure.PartType != Autodesk.Civil.DatabaseServices.PartType.Riser)
                            {

                                Autodesk.AutoCAD.DatabaseServices.Circle circle = new Autodesk.AutoCAD.DatabaseServices.Circle();
                                circle.Center = new Point3d(structure.Location.X, structure.Location.Y, 0);
                                // The radius is half the inner diameter, so a 1.2 inner diameter
                                // gives a 0.6 radius. A zero diameter gets the same tiny width as
                                // the rectangular case.
                                double circleDia = structure.InnerDiameterOrWidth;
                                if (circleDia == 0)
                                    circleDia = 0.001;
                                circle.Radius = circleDia / 2;
                                acBlkTblRec.AppendEntity(circle);
                                acTrans.AddNewlyCreatedDBObject(circle, true);
                                circle.IntersectWith(pipeLine, Intersect.OnBothOperands, IntersectionPoints, new IntPtr(), new IntPtr());
                            }
                        }
                        else
                        {
                            // Only Rectangular and Round bounding shapes are handled.
                            return null;
                        }

                    }

                }
                else
                {
                    return null;
                }
                // Aborting rolls back every helper entity added above. The intersection points are
                // plain values and stay valid after this.
                acTrans.Abort();

            }

            return IntersectionPoints;

        }
    }
}
