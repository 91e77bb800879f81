namespace ZalteVia {
    using ZalteVia.Preview;
    using System;
    using RCR = ObroTia.Alias.UIStringsAlias;

    /// <summary>
    /// Clase estática utilitaria para generar primitivas utilitarias.
    /// </summary>
    public static class UtilsUI {
        /// <summary>
        /// Calculates the distance given two displacements, DeltaX and DeltaY, using the Pythagorean theorem.
        /// </summary>
        /// <param name="deltaX">The horizontal displacement.</param>
        /// <param name="deltaY">The vertical displacement.</param>
        /// <returns>Distance.</returns>
        public static double GetDistance(double deltaX, double deltaY) {
            // Math.Pow with exponent 2 squares each delta, so the sign of either displacement does
            // not matter; for example, deltas 3 and -4 give 5.
            return Math.Sqrt(Math.Pow(deltaX, 2) + Math.Pow(deltaY, 2));
        }

        /// <summary>
        /// Obtains the percentage slope of the line that connects the two given displacements.
        /// </summary>
        /// <param name="deltaX">The horizontal displacement.</param>
        /// <param name="deltaY">The vertical displacement.</param>
        /// <returns>Percentage slope.</returns>
        public static double GetSlope(double deltaX, double deltaY) {
            // The rise is divided by the run and scaled to percent, so deltaX 50 and deltaY 1 give
            // 2. A zero deltaX makes this an infinity or NaN rather than throwing, and
            // GetIntersectionPoint treats an infinite slope as a vertical line.
            return 100.0 * deltaY / deltaX;
        }

        /// <summary>
        /// Calculates the coordinates of the point of intersection of the lines defined by the given slopes and located at the specified points.
        /// </summary>
        /// <param name="location1">Location of line 1.</param>
        /// <param name="slope1">Slope of line 1.</param>
        /// <param name="location2">Location of line 2.</param>
        /// <param name="slope2">Slope of line 2.</param>
        /// <param name="error">Linear function error.</param>
        /// <returns>Resulting 2d point.</returns>
        public static VmPoint2d GetIntersectionPoint(VmPoint2d location1, double slope1, VmPoint2d location2, double slope2, out string error) {
            // Equal slopes have no single crossing point, so the origin is returned only as a
            // placeholder and callers must check error first. Two infinite slopes of either sign
            // are also taken as parallel, so two vertical lines end up in this branch.
            if (slope1 == slope2 || (double.IsInfinity(slope1) && double.IsInfinity(slope2))) {
                error = RCR.ErrorSlopesAreParallel;
                return new VmPoint2d(0, 0);
            } else {
                // An empty error string is how callers can tell that the returned point is real.
                error = string.Empty;
                if (double.IsInfinity(slope1)) {
                    // A vertical first line fixes x at its own location, and y is then read off
                    // the second line at that x.
                    var x = location1.X;
                    var y = ((slope2 * (x - location2.X)) + location2.Y);
                    return new VmPoint2d(x, y);
                } else if (double.IsInfinity(slope2)) {
                    var x = location2.X;
                    var y = ((slope1 * (x - location1.X)) + location1.Y);
                    return new VmPoint2d(x, y);
                } else {
                    // This comes from setting slope1*(x-x1)+y1 equal to slope2*(x-x2)+y2 and
                    // solving for x. For example, slope 1 through (0,0) and slope -1 through (2,0)
                    // meet at x = (0 + 2 + 0) / 2 = 1, y = 1.
                    var x = ((slope1 * location1.X) - (slope2 * location2.X) + (location2.Y - location1.Y)) / (slope1 - slope2);
                    var y = (slope1 * (x - location1.X)) + location1.Y;
                    return new VmPoint2d(x, y);
                }
            }
        }

        /// <summary>
        /// Calculates the angle that a line with the given slope forms.
        /// </summary>
        /// <param name="deltaX">The horizontal displacement.</param>
        /// <param name="deltaY">The vertical displacement.</param>
        /// <returns>The angle.</returns>
        public static double GetAngle(double deltaX, double deltaY) {
            // Atan2 takes the quadrant into account and accepts a deltaX of 0, so the result runs
            // from -180 to 180 degrees. For example, deltaX -1 and deltaY 0 give 180.
            return Math.Atan2(deltaY, deltaX) * 180.0 / Math.PI;
        }

        /// <summary>
        /// Calculates the middle point between both specified coordinates.
        /// </summary>
        /// <param name="x">Coordinate X of the first point.</param>
        /// <param name="y">Coordinate Y of the first point.</param>
        /// <param name="x2">Coordinate X of the second point.</param>
        /// <param name="y2">Coordinate Y of the second point.</param>
        /// <returns>The middle point between the both points.</returns>
        public static (double x, double y) GetMidPoint(double x, double y, double x2, double y2) {
            // Each axis is averaged on its own, so (0,0) and (4,2) give (2,1).
            var midX = (x + x2) / 2;
            var midY = (y + y2) / 2;
            return (midX, midY);
        }
    }
}
