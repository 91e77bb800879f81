/*
 * Carries the eight numbers a rule condition is tested against and formats them as a multi-line
 * debug string.
 */
using System;

namespace ZalteVia.ViewModels.Settings.RuleSets
{
    public class TestValues
    {
        public double Depth { get; set; }
        public double Length { get; set; }
        public double MinimumCover { get; set; }
        public double MaximumCover { get; set; }
        public double SurfaceElevation { get; set; }
        public double MainPipeCenterElevation { get; set; }
        public double ConflictAbove { get; set; }
        public double ConflictBelow { get; set; }

        public string ToDebugString()
        {
            // Each value is capped at this number before formatting, so 5e12 prints as
            // 123456789.000, while smaller and negative values pass unchanged.
            int maxValue = 123456789;
            // The first entry follows a newline, a tab and the heading, and each later entry
            // starts on its own line after two tabs. The "0.000" format uses the current culture,
            // so the decimal separator can vary.
            return "\n\tTest Values: " + string.Join("\n\t\t", new string[]{
                $"Depth {Math.Min(Depth, maxValue).ToString("0.000")}",
                $"SurfaceElevation {Math.Min(SurfaceElevation, maxValue).ToString("0.000")}",
                $"Length {Math.Min(Length, maxValue).ToString("0.000")}",
                $"MinimumCover {Math.Min(MinimumCover, maxValue).ToString("0.000")}",
                $"MaximumCover {Math.Min(MaximumCover, maxValue).ToString("0.000")}",
                $"SurfaceElevation {Math.Min(SurfaceElevation, maxValue).ToString("0.000")}",
                $"MainPipeCenterElevation {Math.Min(MainPipeCenterElevation, maxValue).ToString("0.000")}",
                $"ConflictAbove {Math.Min(ConflictAbove, maxValue).ToString("0.000")}",
                $"ConflictBelow {Math.Min(ConflictBelow, maxValue).ToString("0.000")}",
            });
        }
        
    }
}
