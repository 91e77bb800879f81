using System;
using System.Globalization;
using System.IO;

namespace MELMEVEX_AppCoreResources.Core
{
    public static class Utility
    {
        /// <summary>
        /// Adds the user's language to a web link, e.g. "https://a.example/help" becomes
        /// "https://a.example/help?lang=en".
        /// </summary>
        public static string AddLanguageArgument(string url)
        {
            if (string.IsNullOrEmpty(url)) return url;
            return url + (url.Contains("?") ? "&" : "?") + "lang=" + CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        }

        /// <summary>
        /// True when a file can be created in the folder, or in the folder of the given file path.
        /// </summary>
        public static bool IsDirectoryWritable(string path)
        {
            try
            {
                string folder = Directory.Exists(path) ? path : Path.GetDirectoryName(Path.GetFullPath(path));
                using (File.Create(Path.Combine(folder, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose))
                {
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
