/*
 * A named, ordered expression that may refer to a template by Guid and records an EvaluatorStatus;
 * SetDefaults only resets Expression to empty.
 */
using System;

using SCSettings.Enums;

namespace SCSettings.RuleSets
{
    public class SettingsCondition : SettingsSCBase
    {
        public string Expression { get; set; }

        public Guid? TemplateId { get; set; }

        public string Name { get; set; }

        public int Order { get; set; }

        public EvaluatorStatus Status { get; set; }

        public SettingsCondition() => SetDefaults();

        public override void SetDefaults()
        {
            Expression = string.Empty;
        }
    }
}
