/*
 * Base class for command settings that add a Keyword and a FilterKey, both initialized from
 * localized keyword strings. SetDefaults only clears Description, so both keep their initial
 * values.
 */
using System;
using RaldaTia.Localization;

namespace Settings
{
    [Serializable]
    public class SettingBaseKeywordAndFilterKey : SettingsBase
    {
        public SettingBaseKeywordAndFilterKey()
        {
            SetDefaults();
        }

        public override void SetDefaults()
        {
            Description = null;
        }

        public string Keyword { get; set; } = Keywords.KeywordNetwork;
       
        public string FilterKey { get; set; } = Keywords.KeywordYes;
    }
}
