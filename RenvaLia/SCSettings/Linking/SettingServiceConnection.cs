/*
 * Internal subclass of SettingsSCBase that declares no members of its own.
 */
using SCSettings.Enums;
using SCSettings.RuleSets;
using SCSettings.Templates;

namespace SCSettings.Linking
{
    class SettingServiceConnection : SettingsSCBase
    {
       
    }
}
