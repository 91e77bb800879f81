/*
 * Shared base for the service connection settings classes, adding export and import of the root
 * SettingsServiceConnectionSettings object through WinForms dialogs. Export serializes with ToXML
 * and writes the text; import reads the chosen file and deserializes with FromXML.
 * GetSettingsFullPath supplies the default location inside a folder under the user's temp path.
 */
using Settings;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

using SCSettings.Extensions;

namespace SCSettings
{
    public class SettingsSCBase : SettingsBase
    {
        /// <summary>
        /// Static and writable, so changing it moves the path that every later GetSettingsFullPath
        /// call returns.
        /// </summary>
        public static string SettingFile = "PipeNetworkToolsServiceConnections.xml";

        public static void ExportSettings(SettingsServiceConnectionSettings mBase, string name, out string fullPath)
        {
            // Set before the dialog opens, with the folder created, so a cancelled export still
            // hands back the default temp path.
            fullPath = GetSettingsFullPath(true);

            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.DefaultExt = ".xml";
                sfd.Filter = "Settings File|*.xml";
                sfd.AddExtension = true;
                sfd.OverwritePrompt = true;
                sfd.Title = "Export Settings File";
                sfd.InitialDirectory = Path.GetDirectoryName(fullPath);
                // Invalid file name characters in name are stripped; with name "A/B" the suggested
                // file name ends in "_[AB].xml".
                sfd.FileName = ("PipeNetworkToolsServiceSettings_[" + name + "].xml").ToCleanFileName();

                if (sfd.ShowDialog() != DialogResult.OK) return;

                fullPath = sfd.FileName;

                var serializeXml = mBase.ToXML();
                File.WriteAllText(fullPath, serializeXml);
            }
        }

        public static SettingsServiceConnectionSettings ImportSettings()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = "Settings File|*.xml",
                Title = "Import Settings File"
            };

            // Null means cancelled, missing or empty file; malformed XML throws from FromXML
            // instead.
            if (openFileDialog.ShowDialog() != DialogResult.OK)
                return null;
            else if (!File.Exists(openFileDialog.FileName))
                return null;

            var fileContents = File.ReadAllText(openFileDialog.FileName);

            if (string.IsNullOrEmpty(fileContents)) return null;

            return fileContents.FromXML<SettingsServiceConnectionSettings>();
        }

        public static string GetSettingsFullPath(bool getSaveLocation = false)
        {
            var name = "PipeNetworkToolsServiceConnections";
            var tempDir = Path.GetTempPath();
            var settingFolder = Path.Combine(tempDir, name);

            if (getSaveLocation)
            {
                if (!Directory.Exists(settingFolder))
                    Directory.CreateDirectory(settingFolder);
            }

            return Path.Combine(settingFolder, SettingFile);
        }
    }
}
