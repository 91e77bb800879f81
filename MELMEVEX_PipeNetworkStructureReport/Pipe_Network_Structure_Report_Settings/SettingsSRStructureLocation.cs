/*
 * One structure slot on a report page, given as an order number and X and Y offsets.
 */
namespace Pipe_Network_Structure_Report_Settings
{
    public class SettingsSRStructureLocation : SettingsSRBase
    {
        public int Order { get; set; }
        public double XOffset { get; set; }
        public double YOffset { get; set; }

        public SettingsSRStructureLocation() : base()
        {
            SetDefaults();
        }

        /// <summary>
        /// This constructor assigns all three fields directly and does not call SetDefaults or the
        /// base SetDefaults. The default placement list in SettingsSRPlacements uses it.
        /// </summary>
        public SettingsSRStructureLocation(int order, double xOffset, double yOffset)  : base()
        {
            Order = order;
            XOffset = xOffset;
            YOffset = yOffset;
        }

        public override void SetDefaults()
        {
            base.SetDefaults();
            Order = 0;
            XOffset = 0;
            YOffset = 0;
        }
    }
}
