/*
 * Structure part of a custom template: its catalog selections, placement values, optional links to
 * other parts by Guid, and end-elevation options. SetDefaults first runs the SettingsPart reset,
 * then sets DeltaXAndDeltaY as the geometry type; the placement and end values are left untouched
 * by it.
 */
using System;

using SCSettings.Enums;

namespace SCSettings.Templates
{
    public class SettingsStructure : SettingsPart
    {
        public SettingsPartSelect StructurePartSelect { get; set; }

        public SettingsPartSelect PipePartSelect { get; set; }

        public StructureGeometryType GeometryType { get; set; }

        /// <summary>
        /// Holds another part's Id as a nullable Guid, the same form SettingsPipe uses for
        /// StartStructureId and EndStructureId.
        /// </summary>
        public Guid? ConnectionStructureId { get; set; }

        public double DeltaX { get; set; }
        public double DeltaY { get; set; }
        public double Angle { get; set; }
        public double Distance { get; set; }
        public double Slope { get; set; }

        public bool AddPipe { get; set; }

        public bool OmitStructure { get; set; }

        public Guid? ConnectionStructureIntersectionPointId { get; set; }

        public double SlopeIntersection { get; set; }

        public bool IsSlopeIntersectionVertical { get; set; }

        public EndStructureElevationMode EndStructureElevationMode { get; set; }

        public double EndCover { get; set; }

        public double EndSlope { get; set; }

        public double EndElevation { get; set; }

        public double EndOtherCover { get; set; }

        public SettingsStructure() => SetDefaults();

        public override void SetDefaults()
        {
            base.SetDefaults();

            GeometryType = StructureGeometryType.DeltaXAndDeltaY;
        }
    }
}
