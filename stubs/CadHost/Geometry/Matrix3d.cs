// Stand-in for the CAD host's geometry API (Autodesk.AutoCAD.Geometry): 4x4 affine transformation matrix.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>
    /// No equality is defined, so Equals falls back to the default struct comparison, which
    /// compares the element arrays by reference: two separately computed equal matrices differ.
    /// AutoCAD compares elements and defines ==.
    /// </summary>
    public struct Matrix3d
    {
        readonly double[] m; // row-major 4x4, null = identity
        Matrix3d(double[] v) { m = v; }
        double this[int r, int c] => m == null ? (r == c ? 1 : 0) : m[r * 4 + c];

        public static Matrix3d Identity => new Matrix3d(null);

        static Matrix3d FromAxes(Point3d o, Vector3d x, Vector3d y, Vector3d z) => new Matrix3d(new[]
        {
            x.X, y.X, z.X, o.X,
            x.Y, y.Y, z.Y, o.Y,
            x.Z, y.Z, z.Z, o.Z,
            0, 0, 0, 1.0
        });

        public static Matrix3d Displacement(Vector3d v) => FromAxes(new Point3d(v.X, v.Y, v.Z), Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);

        public static Matrix3d Scaling(double s, Point3d c) =>
            Displacement(c.GetAsVector()) * FromAxes(Point3d.Origin, Vector3d.XAxis * s, Vector3d.YAxis * s, Vector3d.ZAxis * s) * Displacement(-c.GetAsVector());

        internal static Matrix3d Scaling(double sx, double sy, double sz) => FromAxes(Point3d.Origin, Vector3d.XAxis * sx, Vector3d.YAxis * sy, Vector3d.ZAxis * sz);

        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d c)
        {
            var u = axis.GetNormal();
            double cs = Math.Cos(angle), sn = Math.Sin(angle), t = 1 - cs;
            var r = new Matrix3d(new[]
            {
                t * u.X * u.X + cs, t * u.X * u.Y - sn * u.Z, t * u.X * u.Z + sn * u.Y, 0,
                t * u.X * u.Y + sn * u.Z, t * u.Y * u.Y + cs, t * u.Y * u.Z - sn * u.X, 0,
                t * u.X * u.Z - sn * u.Y, t * u.Y * u.Z + sn * u.X, t * u.Z * u.Z + cs, 0,
                0, 0, 0, 1.0
            });
            return Displacement(c.GetAsVector()) * r * Displacement(-c.GetAsVector());
        }

        /// Maps the plane's coordinate system (origin, arbitrary-axis X/Y, normal as Z) to the world.
        public static Matrix3d PlaneToWorld(Vector3d normal) => PlaneToWorld(new Plane(Point3d.Origin, normal));
        static Matrix3d PlaneToWorld(Plane plane) => FromAxes(plane.Origin, plane.XAxis, plane.YAxis, plane.Normal);

        public static Matrix3d AlignCoordinateSystem(Point3d fromOrigin, Vector3d fromX, Vector3d fromY, Vector3d fromZ,
            Point3d toOrigin, Vector3d toX, Vector3d toY, Vector3d toZ) =>
            FromAxes(toOrigin, toX, toY, toZ) * FromAxes(fromOrigin, fromX, fromY, fromZ).Inverse();

        public CoordinateSystem3d CoordinateSystem3d =>
            new CoordinateSystem3d(new Point3d(this[0, 3], this[1, 3], this[2, 3]), new Vector3d(this[0, 0], this[1, 0], this[2, 0]), new Vector3d(this[0, 1], this[1, 1], this[2, 1]));

        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            var r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    double s = 0;
                    for (int k = 0; k < 4; k++) s += a[i, k] * b[k, j];
                    r[i * 4 + j] = s;
                }
            return new Matrix3d(r);
        }

        public Matrix3d Inverse()
        {
            var a = new double[4, 8];
            for (int i = 0; i < 4; i++) { for (int j = 0; j < 4; j++) a[i, j] = this[i, j]; a[i, 4 + i] = 1; }
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int r = c + 1; r < 4; r++) if (Math.Abs(a[r, c]) > Math.Abs(a[p, c])) p = r;
                if (Math.Abs(a[p, c]) < 1e-300) throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "singular matrix");
                for (int j = 0; j < 8; j++) { var t = a[c, j]; a[c, j] = a[p, j]; a[p, j] = t; }
                var d = a[c, c];
                for (int j = 0; j < 8; j++) a[c, j] /= d;
                for (int r = 0; r < 4; r++)
                    if (r != c && a[r, c] != 0) { var f = a[r, c]; for (int j = 0; j < 8; j++) a[r, j] -= f * a[c, j]; }
            }
            var v = new double[16];
            for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) v[i * 4 + j] = a[i, 4 + j];
            return new Matrix3d(v);
        }

        internal Point3d Apply(Point3d p) => new Point3d(
            this[0, 0] * p.X + this[0, 1] * p.Y + this[0, 2] * p.Z + this[0, 3],
            this[1, 0] * p.X + this[1, 1] * p.Y + this[1, 2] * p.Z + this[1, 3],
            this[2, 0] * p.X + this[2, 1] * p.Y + this[2, 2] * p.Z + this[2, 3]);

        internal Vector3d Apply(Vector3d v) => new Vector3d(
            this[0, 0] * v.X + this[0, 1] * v.Y + this[0, 2] * v.Z,
            this[1, 0] * v.X + this[1, 1] * v.Y + this[1, 2] * v.Z,
            this[2, 0] * v.X + this[2, 1] * v.Y + this[2, 2] * v.Z);

        /// Uniform scale factor of the matrix (length of the transformed X axis).
        internal double Scale => Apply(Vector3d.XAxis).Length;
    }
}
