/*
 * Holds one precast barrel size, kept both as entered (millimetres or inches) and as Height in
 * metres or feet, plus a Count that StructureInformation raises while fitting barrels and
 * GetReportString turns into an HTML line; the settings constructor and ApplySettings copy both
 * heights from a SettingsSRBarrel.
 */
using Pipe_Network_Structure_Report_Settings;
using PipeNetworkStructureReport.Utilities.UI.ViewModels;

namespace PipeNetworkStructureReport.PrecastBarrels
{
    public class Barrel : BaseViewModel<SettingsSRBarrel>
    {
        public double HeightMMorInch { get; set; }
        public double Height { get; set; }
        public int Count { get; set; }

        public Barrel(double heightMMorInch)
            : base(null)
        {
            HeightMMorInch = heightMMorInch;
            // Converts to the unit of structure heights: 48 in becomes 4.0 ft, 600 mm becomes 0.6
            // m.
            Height = heightMMorInch / (Utilities.ReportConverter.IsMetric ? 1000 : 12);
            Count = 0;
        }

        public Barrel(SettingsSRBarrel setting)
            : base(null)
        {
            Count = 0;
            ApplySettings(setting);
        }

        public string GetReportString()
        {
            if (Count == 0) { return ""; }
            else
                return Count.ToString() + " pieces of " + HeightMMorInch.ToString() + " " + (Utilities.ReportConverter.IsMetric ? " mm " : " in ") + "<BR>";
        }

        #region Settings

        public override SettingsSRBarrel ToSetting()
        {
            return new SettingsSRBarrel
            {
            };
        }

        public override void ApplySettings(SettingsSRBarrel setting)
        {
            if (setting is null) return;
            HeightMMorInch = setting.HeightMMorInch;
            Height = setting.Height;
        }
        #endregion
    }
}
