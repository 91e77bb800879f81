/*
 * Template built from an explicit list of parts; the MStructure and MPipe element names let the
 * list hold both part kinds through serialization. SetDefaults adds a new Id and an empty list,
 * while Canvas stays null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;


namespace SCSettings.Templates
{
    public class SettingsTemplateCustom : SettingsTemplateBase
    {
        [XmlElement("MStructure", typeof(SettingsStructure))]
        [XmlElement("MPipe", typeof(SettingsPipe))]
        public List<SettingsPart> Parts { get; set; }

        public SettingsCanvas Canvas { get; set; }

        public SettingsTemplateCustom() => SetDefaults();

        public override void SetDefaults()
        {
            base.SetDefaults();
            
            Id = Guid.NewGuid();

            Parts = new List<SettingsPart>();
        }
    }
}
