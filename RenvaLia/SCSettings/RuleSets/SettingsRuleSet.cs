/*
 * Named list of conditions; SetDefaults assigns a new random Id on each call, so a reset changes
 * identity, while deserialization overwrites it with the stored Id.
 */
using System;
using System.Collections.Generic;

namespace SCSettings.RuleSets
{
    public class SettingsRuleSet : SettingsSCBase
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public List<SettingsCondition> Conditions { get; set; }

        public SettingsRuleSet() => SetDefaults();

        public override void SetDefaults()
        {
            Id = Guid.NewGuid();
            Name = string.Empty;
            Conditions = new List<SettingsCondition>();
        }
    }
}
