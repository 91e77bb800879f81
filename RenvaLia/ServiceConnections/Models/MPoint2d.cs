/*
 * Holds a 2D point's X and Y, copied from a VmPoint2d or an AutoCAD Point2d and turned back into a
 * VmPoint2d.
 */
#region Using Directives

using Autodesk.AutoCAD.Geometry;

using ZalteVia.Preview;

#endregion

namespace RenvaLia.ServiceConnections.Models
{
    public class MPoint2d
    {
        public double X { get; set; }
        public double Y { get; set; }

        /// <summary>
        /// Leaves X and Y at 0 until they are set.
        /// </summary>
        public MPoint2d()
        { }

        public MPoint2d(VmPoint2d vmPoint2D)
        {
            X = vmPoint2D.X;
            Y = vmPoint2D.Y;
        }

        public MPoint2d(Point2d point2D)
        {
            X = point2D.X;
            Y = point2D.Y;
        }

        public VmPoint2d ToVmPoint2d()
        {
            return new VmPoint2d(X, Y);
        }


    }
}
