/*
 * Reads the DefaultSettings text from the ObroTia resources.
 */
using System;
using System.Diagnostics;

namespace ObroTia.Alias
{
    public static class ResourcesAlias
    {
        /// <summary>
        /// This method gets default settings from Resources
        /// </summary>
        /// <returns></returns>
        public static string GetDefaultSettings()
        {
            // Resource access is wrapped so that a failure does not reach the caller.
            try
            {
                return ObroTia.Properties.Resources.DefaultSettings;
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
                // The exception message goes only to debug output, so callers must treat null as
                // missing settings.
                return null;
            }

        }
    }
}
