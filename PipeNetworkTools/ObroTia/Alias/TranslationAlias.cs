/*
 * Takes the OK and Cancel labels from the shared localization, while Save is a fixed English
 * string.
 */
namespace ObroTia.Alias
{
    public class TranslationAlias
    {
        public static string Label_Ok => MELMEVEX_AppCoreResources.Localization.Translation.Label_Ok;
        public static string Label_Cancel => MELMEVEX_AppCoreResources.Localization.Translation.Label_Cancel;
        public static string Label_Save => "Save";

    }
}
