using System.IO;
using System.Linq;
using System.Xml.Linq;
using Settings;
using Xunit;

namespace PipeNetworkTools.Tests
{
    public class StartupTests
    {
        static PipeNetworkToolsApp App => PipeNetworkToolsCommands.appDataObject;

        static string TempFile(string name)
        {
            string path = Path.Combine(Path.GetTempPath(), "startup-" + name);
            File.Delete(path);
            return path;
        }

        // The settings files say utf-16 but are written as UTF-8, as the plug-in's own reader takes them.
        static XDocument Xml(string file) => XDocument.Parse(File.ReadAllText(file));

        static int CurrentTab(SettingsCollection settings) => ((SettingsGeneral)settings.GetSettingsByType(typeof(SettingsGeneral))).CurrentTab;

        // Initialize creates Settings.xml and StartupSettings.xml on the first start; the next start reads
        // Settings.xml and its Terminate writes the ribbon entry read there into StartupSettings.xml.
        [Fact]
        public void FirstStartCreatesTheSettingsFilesAndTheNextStartReadsThem()
        {
            // DefaultSettings sits one level above the output bin folder.
            string folder = Path.GetFullPath(Path.Combine(ConsoleHost.OutBin, "..", "DefaultSettings"));
            string kept = folder + ".kept";
            // Any existing folder is moved aside so that the first start finds no settings at all.
            if (Directory.Exists(folder)) Directory.Move(folder, kept);
            try
            {
                // An empty command string runs only the plug-in's load and unload.
                ConsoleHost.Run("");
                string settings = Path.Combine(folder, "Settings.xml"), startup = Path.Combine(folder, "StartupSettings.xml");
                Assert.True(File.Exists(settings));
                Assert.Equal(new[] { "SettingsPNTStartup" }, Xml(startup).Root.Elements().Select(e => e.Name.LocalName));

                // If that exact text is not in Settings.xml, the file stays unchanged and the
                // check on ShowRibbon below fails.
                File.WriteAllText(settings, File.ReadAllText(settings).Replace("<ShowRibbon>true</ShowRibbon>", "<ShowRibbon>false</ShowRibbon>"));
                ConsoleHost.Run("");
                Assert.Equal("false", (string)Xml(startup).Root.Element("SettingsPNTStartup").Element("ShowRibbon"));
            }
            finally
            {
                // The folder is restored only when one was moved aside. A folder created by a run
                // that started without one is left in place.
                if (Directory.Exists(kept))
                {
                    Directory.Delete(folder, true);
                    Directory.Move(kept, folder);
                }
            }
        }

        // The host opens a drawing after the plug-in is loaded, so its DocumentCreated handler collects the drawing's
        // service connections (when none are held, as at a fresh start), which updating a services table looks up.
        [Fact]
        public void OpeningADrawingCollectsItsServiceConnections()
        {
            string file = TempFile("services-table.xml");
            // The connections list is static and shared across tests, so it is cleared before and
            // after the first run. The reopened drawing then starts with none held.
            PipeNetworkToolsCore.Objects.ServiceConnections.Connections.Clear();
            // SAVEAS writes the drawing with its new services table to the temp file, which the
            // next run opens.
            Host.Run("services.xml", "MELMEVEX_ServicesTable\nCreate\nAll\n0,-10\nSAVEAS " + file + "\n");
            PipeNetworkToolsCore.Objects.ServiceConnections.Connections.Clear();

            string output = Host.Run(file, "MELMEVEX_UpdateServiceConnectionElev\n");

            Assert.Contains("1 service table updated.", output);
            // Compared to 4 decimal places.
            Assert.Equal(99.40003 + 0.1, NetworkJobsTests.Open<Autodesk.Civil.DatabaseServices.Pipe>(0x146).StartPoint.Z, 4);
        }

        [Fact]
        public void SettingsStoredInTheDrawingComeBeforeTheFile()
        {
            Host.Run("network.xml", "");
            string file = TempFile("drawing-first.xml");
            // This gives the file a collection whose CurrentTab the last check expects to be 0.
            App.CreateNewSettingsCollection(true, file);
            var stored = App.CreateNewSettingsCollection();
            ((SettingsGeneral)stored.GetSettingsByType(typeof(SettingsGeneral))).CurrentTab = 4;
            // The collection with CurrentTab 4 goes into the drawing, not the file.
            GenSettingsFunctions.SaveSettings(App.appData, stored);

            // With false the drawing copy wins (4); with true the file is read (0).
            Assert.Equal(4, CurrentTab(App.ReadSettings(false, file)));
            Assert.Equal(0, CurrentTab(App.ReadSettings(true, file)));
        }

        [Fact]
        public void MissingSettingsFileIsCreatedWithTheDefaults()
        {
            Host.Run("network.xml", "");
            string file = TempFile("missing.xml");

            // Reading a path with no file behind it writes one with the defaults.
            App.ReadSettings(false, file);

            Assert.Equal("2.0", (string)Xml(file).Root.Attribute("Version"));
            Assert.NotNull(new SettingsCollection(file).GetSettingsByType(typeof(SettingsRaiseLowerPipes)));
        }

        [Fact]
        public void OldKeyValueSettingsFileIsTranslatedAndRewritten()
        {
            Host.Run("network.xml", "");
            string file = TempFile("old.xml");
            // This is the older key/value layout, where gen_currtab holds the current tab.
            File.WriteAllText(file, "<Settings><add key=\"gen_currtab\" value=\"3\" /></Settings>");

            var settings = App.ReadSettings(false, file);

            Assert.Equal(3, CurrentTab(settings));
            // Reading the file directly gives 3 as well, so the file was rewritten in the new
            // layout.
            Assert.Equal(3, CurrentTab(new SettingsCollection(file)));
        }
    }
}
