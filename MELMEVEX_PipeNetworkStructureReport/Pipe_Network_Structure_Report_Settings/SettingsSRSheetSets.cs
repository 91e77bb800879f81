/*
 * Holds whether report sheets are added to a sheet set, off by default, and which sheet set to
 * use.
 */
namespace Pipe_Network_Structure_Report_Settings
{
    public class SettingsSRSheetSets : SettingsSRBase
    {
        public bool AddToSS { get; set; } = false;
        public SettingsSRSheetSet SheetSet { get; set; } = new SettingsSRSheetSet();

        public SettingsSRSheetSets() : base()
        {
            SetDefaults();
        }

        public override void SetDefaults()
        {
            base.SetDefaults();
        }
    }
}
