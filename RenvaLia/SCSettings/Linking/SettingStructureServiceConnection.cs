/*
 * Public SettingsSCBase subclass with an empty body; nothing is added.
 */
namespace SCSettings.Linking
{
    public class SettingStructureServiceConnection : SettingsSCBase
    {
        
    }
}
