/*
 * Holds the layer, style, site and label set used when creating a Civil object, plus a flag for
 * using Civil's own settings, as one serialisable settings entry.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Settings
{
    [Serializable()]
    public class SettingsCreateCivilObject : SettingsBase
    {

        public SettingsCreateCivilObject()
        {
            // The field initialisers leave every string empty. SetDefaults then sets the layer to
            // "0" and the style to "Standard", while the site, label set and flag keep their
            // initial values. When the entry is read from XML, the values found there replace
            // these after construction.
            SetDefaults();
        }

        #region Accessors
        [XmlElement]
        public bool UseCivilSettings { get => _useCivilSettings; set => _useCivilSettings = value; }
        private bool _useCivilSettings = false;

        [XmlElement]
        public string ObjectLayer { get => _layer; set => _layer = value; }
        private string _layer = "";

        [XmlElement]
        public string ObjectStyle { get => _style; set => _style = value; }
        private string _style = "";

        [XmlElement]
        public string ObjectSite { get => _site; set => _site = value; }
        private string _site = "";

        [XmlElement]
        public string LabelSet { get => _labelSet; set => _labelSet = value; }
        private string _labelSet = "";

        #endregion

        /// <summary>
        /// Set Default Values for the Command
        /// </summary>
        public override void SetDefaults()
        {
            _layer = "0";
            _style = "Standard";
        }
    }
}
