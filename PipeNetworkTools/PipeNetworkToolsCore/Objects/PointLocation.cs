/*
 * A mutable point with an Is3d flag fixed at construction; distance and grade are worked out
 * directly from X, Y and Z.
 */
using LorroRen.Interfaces;
using System;

namespace PipeNetworkToolsCore.Objects
{
    public class PointLocation : IPoint
    {
        public PointLocation(double x, double y, double z, bool is3d)
        {
            X = x;
            Y = y;
            Z = z;
            Is3d = is3d;
        }

        public bool Is3d { get; }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }

        /// <summary>
        /// Rise over horizontal run to the other point; 0 when the two lie on one vertical.
        /// </summary>
        public double GetGradeToPoint(IPoint otherPoint)
        {
            // The run is the plan distance. From (0,0,10) to (3,4,12) the run is 5 and the grade
            // is 2 / 5 = 0.4.
            double run = GetDistanceToPoint(otherPoint, true);
            return run == 0 ? 0 : (otherPoint.Z - Z) / run;
        }

        public double GetDistanceToPoint(IPoint otherPoint, bool horizontal = false)
        {
            // Horizontal drops the Z difference. From (0,0,0) to (3,4,12) this gives 5
            // horizontally and 13 in full.
            double dz = horizontal ? 0 : otherPoint.Z - Z;
            return Math.Sqrt(Math.Pow(otherPoint.X - X, 2) + Math.Pow(otherPoint.Y - Y, 2) + dz * dz);
        }
    }
}
