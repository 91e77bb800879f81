/*
 * Holds a 3D point's X, Y and Z, copied from a VmPoint3d or an AutoCAD Point3d and turned back
 * into a VmPoint3d.
 */
#region Using Directives

using Autodesk.AutoCAD.Geometry;

using ZalteVia.ViewModels.Linking;

#endregion

namespace RenvaLia.ServiceConnections.Models
{
    public class MPoint3d
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        /// <summary>
        /// Leaves all three coordinates at 0 until they are set.
        /// </summary>
        public MPoint3d()
        { }

        public MPoint3d(VmPoint3d vmPoint3D)
        {
            X = vmPoint3D.X;
            Y = vmPoint3D.Y;
            Z = vmPoint3D.Z;
        }

        public MPoint3d(Point3d point3D)
        {
            X = point3D.X;
            Y = point3D.Y;
            Z = point3D.Z;
        }

        /// <summary>
        /// Builds a new VmPoint3d each call, so changes to it do not touch this point.
        /// </summary>
        public VmPoint3d ToVmPoint3d()
        {
            return new VmPoint3d(X, Y, Z);
        }


    }
}
