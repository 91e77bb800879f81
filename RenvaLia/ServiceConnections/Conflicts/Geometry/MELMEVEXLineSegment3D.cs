/*
 * Stores a line segment's length and midpoint; the segment itself is rebuilt from the end points
 * kept by the base class.
 */
using Autodesk.AutoCAD.Geometry;

namespace RenvaLia.ServiceConnections.Conflicts.Geometry
{
    public class MELMEVEXLineSegment3d : MELMEVEXCurve3d
    {
        public double Length { get; set; }

        public Point3d MidPoint { get; set; }

        public MELMEVEXLineSegment3d(LineSegment3d lineSeg3d) : base(lineSeg3d)
        {
            Length = lineSeg3d.Length;
            MidPoint = lineSeg3d.MidPoint;
        }

        public override Curve3d GetCurve3d()
        {
            return new LineSegment3d(StartPoint, EndPoint);
        }
    }
}
