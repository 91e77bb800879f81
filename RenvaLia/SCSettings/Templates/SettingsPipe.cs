/*
 * Pipe part in a custom template, referring to start and end structures by optional Guid ids and
 * naming its catalog part through PipePartSelect.
 */
using System;

using SCSettings.Enums;

namespace SCSettings.Templates
{
    public class SettingsPipe : SettingsPart
    {
        public SettingsPartSelect PipePartSelect { get; set; }

        public Guid? StartStructureId { get; set; }

        public Guid? EndStructureId { get; set; }

        public SettingsPipe() => SetDefaults();

        public override void SetDefaults()
        {
            
        }
    }
}
