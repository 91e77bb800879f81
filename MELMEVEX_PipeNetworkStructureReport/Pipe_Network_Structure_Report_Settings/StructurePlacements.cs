/*
 * A page count with a list of per-structure positions, each giving an order and X and Y
 * coordinates. The two classes mirror StructureLocations in SettingsSRPlacements but use X and Y
 * in place of offsets.
 */
using System;

namespace Pipe_Network_Structure_Report_Settings
{
    public class SettingsSRStructurePlacements : SettingsSRBase
    {
        public int StructuresPerReportPage { get; set; }
        public SettingsSRStructurePlacement[] Placements { get; set; } = Array.Empty<SettingsSRStructurePlacement>();
        public int MyProperty { get; set; }

        public SettingsSRStructurePlacements() : base()
        {
            SetDefaults();
        }

        /// <summary>
        /// Only calls the base method, so StructuresPerReportPage and MyProperty stay 0 and
        /// Placements stays empty.
        /// </summary>
        public override void SetDefaults()
        {
            base.SetDefaults();
        }
    }

    public class SettingsSRStructurePlacement : SettingsSRBase
    {
        public int Order { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public SettingsSRStructurePlacement() : base()
        {
            SetDefaults();
        }

        /// <summary>
        /// A new placement starts at order 0 at the origin.
        /// </summary>
        public override void SetDefaults()
        {
            base.SetDefaults();
            Order = 0;
            X = 0.0;
            Y = 0.0;
        }
    }
}
