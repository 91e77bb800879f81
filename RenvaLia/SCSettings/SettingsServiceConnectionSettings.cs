/*
 * Root object that export writes and import returns: a list of service connection settings plus
 * one canvas display settings object, both recreated by SetDefaults. Key is a fixed string
 * constant.
 */
using System.Collections.Generic;

namespace SCSettings
{
    public class SettingsServiceConnectionSettings : SettingsSCBase
    {
        public const string Key = "SettingsServiceConnectionSettingsKey";

        public List<SettingsServiceConnectionSetting> Settings { get; set; }

        public Templates.SettingsCanvasDisplaySettings CanvasDisplaySettings { get; set; }

        public SettingsServiceConnectionSettings() => SetDefaults();

        public override void SetDefaults()
        {
            Settings = new List<SettingsServiceConnectionSetting>();
            CanvasDisplaySettings = new Templates.SettingsCanvasDisplaySettings();
        }
    }
}
