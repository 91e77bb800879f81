/*
 * Shared base and root object for the structure report settings, with file import and export.
 * Export serializes a SettingsStructureReport with ToXML and writes it where the user chooses in a
 * save dialog. Import reads the chosen file back with FromXML. Both show Windows Forms common
 * dialogs, so they need a UI thread in a single-threaded apartment.
 */
using Pipe_Network_Structure_Report_Settings.Extensions;

namespace Pipe_Network_Structure_Report_Settings
{
    public class SettingsSRBase : Settings.SettingsBase
    {
        /// <summary>
        /// This is static, so XmlSerializer does not write it into the settings XML. Changing it
        /// changes the default file name for every caller.
        /// </summary>
        public static string SettingFile = "PipeNetworkStructureReport.xml";
        public static void ExportSettings(SettingsStructureReport mBase, out string fullPath)
        {
            // fullPath is set before the dialog opens, so a cancelled export still hands back the
            // default temp path even though nothing was written.
            fullPath = GetSettingsFullPath(true);

            using (var sfd = new System.Windows.Forms.SaveFileDialog())
            {
                sfd.DefaultExt = ".xml";
                sfd.Filter = "Settings File|*.xml";
                sfd.AddExtension = true;
                sfd.OverwritePrompt = true;
                sfd.Title = "Export Settings File";
                sfd.InitialDirectory = System.IO.Path.GetDirectoryName(fullPath);
                sfd.FileName = System.IO.Path.GetFileName(fullPath) ?? "StructureReportSettings.xml";

                // Cancelling leaves the file system untouched.
                if (sfd.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
                fullPath = sfd.FileName;
                var serviceString = mBase.ToXML();
                // Overwrites the chosen file. The dialog has already asked the user to confirm
                // that.
                System.IO.File.WriteAllText(fullPath, serviceString);
            }
        }

        /// <summary>
        /// Returns null on cancel, on a missing file or on empty content. Malformed XML is not
        /// caught, so the exception from FromXML reaches the caller.
        /// </summary>
        public static SettingsStructureReport ImportSettings()
        {
            using (var ofd = new System.Windows.Forms.OpenFileDialog())
            {
                ofd.Filter = "Settings File|*.xml";
                ofd.Title = "Import Settings File";
                if (ofd.ShowDialog() != System.Windows.Forms.DialogResult.OK) return null;
                if (!System.IO.File.Exists(ofd.FileName)) return null;
                var serviceString = System.IO.File.ReadAllText(ofd.FileName);
                if (string.IsNullOrEmpty(serviceString)) return null;
                return serviceString.FromXML<SettingsStructureReport>();
            }
        }

        /// <summary>
        /// Builds the default path, for example
        /// &lt;temp&gt;\PipeNetworkToolsServiceConnections\PipeNetworkStructureReport.xml. The
        /// folder is created only when getSaveLocation is true, so a plain lookup can return a path
        /// whose folder does not exist.
        /// </summary>
        public static string GetSettingsFullPath(bool getSaveLocation = false)
        {
            var dirName = "PipeNetworkToolsServiceConnections";
            var tempPath = System.IO.Path.GetTempPath();
            var dirPath = System.IO.Path.Combine(tempPath, dirName);

            if (getSaveLocation)
            {
                if (!System.IO.Directory.Exists(dirPath))
                    System.IO.Directory.CreateDirectory(dirPath);
            }

            return System.IO.Path.Combine(dirPath, SettingFile);
        }

    }

    /// <summary>
    /// Root settings object that is serialized and deserialized as a whole. Each section starts as
    /// its own default instance.
    /// </summary>
    public class SettingsStructureReport : SettingsSRBase
    {
        public SettingsSRBlocks ReportBorder { get; set; } = new SettingsSRBlocks();
        public SettingsSRStructures Structures { get; set; } = new SettingsSRStructures();
        public SettingsSRPlacements Placements { get; set; } = new SettingsSRPlacements();
        public SettingsSRPipes Pipes { get; set; } = new SettingsSRPipes();
        public SettingsSRSheetSets SheetSets { get; set; } = new SettingsSRSheetSets();
        public bool NoteAcknowledged { get; set; } = false;
        public SettingsStructureReport() : base()
        {
            SetDefaults();
        }
        public override void SetDefaults()
        {
            base.SetDefaults();
        }
    }
}
