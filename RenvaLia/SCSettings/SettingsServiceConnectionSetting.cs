/*
 * One named service connection setting bundling its templates, rule sets, three name formats and
 * tolerances. SetDefaults gives every list and child object a fresh instance but leaves Id
 * unassigned.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using SCSettings.RuleSets;
using SCSettings.Templates;

namespace SCSettings
{
    public class SettingsServiceConnectionSetting : SettingsSCBase
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Each concrete template class is mapped to its own element name so XmlSerializer can
        /// write and read the mixed list; a template subclass not listed here cannot be serialized
        /// as part of it.
        /// </summary>
        [XmlElement("SettingsTemplateSlope", typeof(SettingsTemplateSlope))]
        [XmlElement("SettingsTemplateElevation", typeof(SettingsTemplateElevation))]
        [XmlElement("SettingsTemplateCustom", typeof(SettingsTemplateCustom))] 
        public List<SettingsTemplateBase> Templates { get; set; }

        public List<SettingsRuleSet> RuleSets { get; set; }

        public SettingsServiceConnectionNameFormat NameFormatServices { get; set; }

        public SettingsServiceConnectionNameFormat NameFormatStructures { get; set; }

        public SettingsServiceConnectionNameFormat NameFormatPipes { get; set; }

        public SettingsServiceConnectionTolerances Tolerances { get; set; }

        public SettingsServiceConnectionSetting() => SetDefaults();

        public override void SetDefaults()
        {
            Name = string.Empty;
            Templates = new List<SettingsTemplateBase>();
            RuleSets = new List<SettingsRuleSet>();
            
            NameFormatServices = new SettingsServiceConnectionNameFormat
            {
                NameFormat = ObroTia.Alias.UIStringsAlias.ServiceConnectionNameFormat
            };

            NameFormatStructures = new SettingsServiceConnectionNameFormat();
            // The result is "Structure - (<[Next Counter]>) - RefSurf[<[Ref Surface Name]>]";
            // pipes follow the same pattern with a "Pipe" prefix.
            NameFormatStructures.NameFormat = "Structure - (" + SettingsServiceConnectionNameFormat.NameFormatNext + ") - RefSurf[" + SettingsServiceConnectionNameFormat.NameFormatRefSurfaceName + "]" ;

            NameFormatPipes = new SettingsServiceConnectionNameFormat();
            NameFormatPipes.NameFormat = "Pipe - (" + SettingsServiceConnectionNameFormat.NameFormatNext + ") - RefSurf[" + SettingsServiceConnectionNameFormat.NameFormatRefSurfaceName + "]";

            // Its defaults depend on the static IsMetric value at the moment this runs.
            Tolerances = new SettingsServiceConnectionTolerances();
        }
    }

}
