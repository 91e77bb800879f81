/*
 * Abstract base for template parts: SetDefaults assigns a new random Id, an empty Name and
 * StructureIntermediate as PartType; Order is left for callers to set.
 */
using System;

using SCSettings.Enums;

namespace SCSettings.Templates
{
    public abstract class SettingsPart : SettingsSCBase
    {
        public Guid Id { get; set; }

        public int Order { get; set; }

        public string Name { get; set; }

        public ServiceConnectionPartType PartType { get; set; }

        public SettingsPart() => SetDefaults();

        public override void SetDefaults()
        {
            Id = Guid.NewGuid();
            Name = string.Empty;
            PartType = ServiceConnectionPartType.StructureIntermediate;
        }
    }
}
