/*
 * Converts an arc into the bulge value used by polyline arc segments, mirrored for clockwise
 * travel; any other curve gives 0.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace PipeNetworkStructureReport.Extensions
{
  public static class CurveExtensions
  {
    public static double GetBulge(this Curve cv, bool clockwise)
    {
      var bulge = 0.0;
      if (!(cv is Arc arc))
      {
        return bulge;
      }

      // 8·atan(1) is 2π, so an arc that crosses angle zero gets an unwrapped start. For example,
      // start 3π/2 and end π/2 become −π/2 to π/2, a sweep of π, which gives bulge tan(π/4) = 1.
      var startAngle = arc.StartAngle > arc.EndAngle ? arc.StartAngle - 8 * Math.Atan(1) : arc.StartAngle;
      bulge = Math.Tan((arc.EndAngle - startAngle) / 4);
      if (clockwise)
      {
        bulge = -bulge;
      }

      return bulge;
    }
  }
}
