using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace MELMEVEX_AppCoreResources.PackageData
{
    /// <summary>
    /// The list of commands that are new or changed in this version (the package's VersionUpdates.xml).
    /// </summary>
    public class Commands
    {
        public List<Command> CommandList { get; set; } = new List<Command>();
    }

    public class Command
    {
        /// <summary>
        /// The command's global name, which is also the id of its ribbon button.
        /// </summary>
        public string Global { get; set; }

        public bool IsNew { get; set; }

        public bool IsUpdated { get; set; }

        public string Description { get; set; }

        public string UpdatesDescription { get; set; }
    }

    public static class Utilities
    {
        /// <summary>
        /// Reads a command list file; null when it cannot be read.
        /// </summary>
        public static Commands ReadFromFile(string path)
        {
            try
            {
                using (var reader = XmlReader.Create(path))
                {
                    return (Commands)new XmlSerializer(typeof(Commands)).Deserialize(reader);
                }
            }
            catch (System.Exception e) when (e is IOException || e is XmlException || e is System.InvalidOperationException || e is System.UnauthorizedAccessException)
            {
                return null;
            }
        }
    }
}
