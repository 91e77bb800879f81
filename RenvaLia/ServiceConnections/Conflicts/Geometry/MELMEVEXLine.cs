/*
 * Keeps a line's end points, plus its length, direction and other properties, copied from an
 * AutoCAD Line.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace RenvaLia.ServiceConnections.Conflicts.Geometry
{
    public class MELMEVEXLine : MELMEVEXCurve
    {
        public double Length { get; set; }

        public double Angle { get; set; }

        public Vector3d Delta { get; set; }

        public Vector3d Normal { get; set; }

        public double Thickness { get; set; }

        public MELMEVEXLine(Line line) : base(line)
        {
            Length = line.Length;
            Delta = line.Delta;
            Angle = line.Angle;
            Normal = line.Normal;
            Thickness = line.Thickness;
        }

        public override Curve GetCurve()
        {
            // The rebuilt line takes only the two end points inherited from the base curve.
            return new Line(StartPoint, EndPoint);
        }
    }
}
