/*
 * Startup settings entry covering ribbon visibility, whether settings are stored in the drawing or
 * in a file, update notices and the last ribbon version seen.
 */
using Settings;
using System;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace Settings
{
    public class SettingsStartup : SettingsBase
    {
        public SettingsStartup()
        {
            // SetDefaults overrides the false initialiser of _showRibbon, so a new instance shows
            // the ribbon. StoreInDrawing stays true, which makes the drawing the default store in
            // SaveSettings.
            SetDefaults();
        }

        #region Accessors
        /// <summary>
        /// Show the Ribbon
        /// </summary>
        [XmlElement]
        public bool ShowRibbon { get => _showRibbon; set => _showRibbon = value; }
        private bool _showRibbon = false;

        /// <summary>
        /// Is the primary setting store drawing or file.
        /// </summary>
        [XmlElement]
        public bool StoreInDrawing { get => _storeIndrawing; set => _storeIndrawing = value; }
        private bool _storeIndrawing = true;

        [XmlElement]
        public bool ShowCommandUpdates { get; set; }

        [XmlElement]
        public string RibbonSavedVersion { get; set; }
        [XmlElement]
        public DateTime NewUpdatesFirstSeen { get; set; }

        #endregion

        public override void SetDefaults()
        {
            Description = "Ribbon Settings";
            _showRibbon = true;
            ShowCommandUpdates = true;
            // Both the version of the assembly holding this class and today's date are taken at
            // construction time.
            RibbonSavedVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            NewUpdatesFirstSeen = DateTime.Today;
        }
    }
}
