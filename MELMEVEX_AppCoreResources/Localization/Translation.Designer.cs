using System.Globalization;
using System.Resources;

namespace MELMEVEX_AppCoreResources.Localization
{
    /// <summary>
    /// The texts of Translation.resx.
    /// </summary>
    public class Translation
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager =>
            resourceManager ?? (resourceManager = new ResourceManager("MELMEVEX_AppCoreResources.Localization.Translation", typeof(Translation).Assembly));

        public static CultureInfo Culture { get; set; }

        public static string Error_CannotFindRibbonTab => ResourceManager.GetString("Error_CannotFindRibbonTab", Culture);

        public static string Error_OpeningLink => ResourceManager.GetString("Error_OpeningLink", Culture);

        public static string Error_ReadingSettings => ResourceManager.GetString("Error_ReadingSettings", Culture);

        public static string Error_ReadingSettings_Resolution => ResourceManager.GetString("Error_ReadingSettings_Resolution", Culture);

        public static string Error_ReadingVersionUpdates => ResourceManager.GetString("Error_ReadingVersionUpdates", Culture);

        public static string Label_Apply => ResourceManager.GetString("Label_Apply", Culture);

        public static string Label_Cancel => ResourceManager.GetString("Label_Cancel", Culture);

        public static string Label_MenuExportSettings => ResourceManager.GetString("Label_MenuExportSettings", Culture);

        public static string Label_MenuImportSettingsDwg => ResourceManager.GetString("Label_MenuImportSettingsDwg", Culture);

        public static string Label_MenuImportSettingsXml => ResourceManager.GetString("Label_MenuImportSettingsXml", Culture);

        public static string Label_Ok => ResourceManager.GetString("Label_Ok", Culture);
    }
}
