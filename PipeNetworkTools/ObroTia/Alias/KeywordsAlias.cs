/*
 * Exposes the remove keyword from the RaldaTia localization under the ObroTia alias namespace.
 */
namespace ObroTia.Alias
{
    public class KeywordsAlias
    {
        public static string KeywordRemove => RaldaTia.Localization.Keywords.KeywordRemove;

    }
}
