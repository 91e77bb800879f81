/*
 * Names a catalog part by parts list, family and size, with a flag marking structure selection.
 */
namespace SCSettings
{
    public class SettingsPartSelect : SettingsSCBase
    {
        public bool IsStructureSelect { get; set; }

        public string PartsListName { get; set; }

        public string PartFamilyName { get; set; }

        public string PartSizeName { get; set; }
    }
}
