using System;
using System.IO;
using System.Reflection;
using Settings;
using Xunit;

namespace PipeNetworkTools.Tests
{
    // MELMEVEX_PnptSettings shows its tabs in a WPF dialog: the tests take the settings the command reads, change
    // them as the dialog's tabs would and save them as the command does after OK. The tabs' view models derive
    // from VmPNPTContainerBase, whose WPF Visibility field Mono cannot load, so they are not run here.
    public class SettingsTests
    {
        static PipeNetworkToolsApp App => PipeNetworkToolsCommands.appDataObject;

        static string NewFile()
        {
            string file = Path.Combine(Path.GetTempPath(), "settings-tests", Guid.NewGuid() + ".xml");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            return file;
        }

        static T Get<T>(SettingsCollection settings) where T : SettingsBase => (T)settings.GetSettingsByType(typeof(T));

        static void Save(SettingsCollection settings, bool storeInDrawing, int tab)
        {
            Get<SettingsPNTStartup>(settings).StoreInDrawing = storeInDrawing;
            Get<SettingsGeneral>(settings).CurrentTab = tab;
            Get<SettingsGlobals>(settings).UIDwgInit = true;
            GenSettingsFunctions.SaveSettings(App.appData, settings);
        }

        [Fact]
        public void SettingsStoredInTheDrawingAreReadBackAfterTheDrawingIsSavedAndOpened()
        {
            Host.Run("network.xml", "");
            string file = NewFile(), drawing = NewFile();
            Save(App.ReadSettings(false, file), true, 5);
            Host.Database.Save(drawing);

            Host.Run(drawing, "");
            var back = App.ReadSettings(false, file);
            Assert.Equal(5, Get<SettingsGeneral>(back).CurrentTab);
            Assert.True(Get<SettingsGlobals>(back).UIDwgInit);
            Assert.Equal(0, Get<SettingsGeneral>(new SettingsCollection(file)).CurrentTab);
        }

        [Fact]
        public void SettingsStoredInTheFileRemoveTheDrawingCopy()
        {
            Host.Run("network.xml", "");
            string file = NewFile();
            Save(App.ReadSettings(false, file), true, 5);
            Save(App.ReadSettings(false, file), false, 7);
            Assert.Null(GenSettingsFunctions.ReadSettingsFromDrawing(App.appData));
            Assert.Equal(7, Get<SettingsGeneral>(App.ReadSettings(false, file)).CurrentTab);
        }

        [Fact]
        public void TheDrawingCopyIsReadBeforeTheFileUnlessTheFileIsAsked()
        {
            Host.Run("network.xml", "");
            string file = NewFile();
            Save(App.ReadSettings(false, file), false, 7);
            Save(App.ReadSettings(false, file), true, 5);
            Assert.Equal(5, Get<SettingsGeneral>(App.ReadSettings(false, file)).CurrentTab);
            Assert.Equal(7, Get<SettingsGeneral>(App.ReadSettings(true, file)).CurrentTab);
        }

        [Fact]
        public void SettingsCollectionWritesAndReadsEveryCommandsSettings()
        {
            Host.Run("network.xml", "");
            string file = NewFile();
            var settings = App.ReadSettings(false, file);
            Get<SettingsCrossingPipeTable>(settings).TableHeading = "CROSSINGS";
            Get<SettingsRaiseLowerPipes>(settings).UseGlobals = true;
            Get<SettingsSplitMergeParts>(settings).UseGlobals = false;
            settings.WriteSettingsFile(file);

            var back = new SettingsCollection(file);
            Assert.Equal(settings.CommandSettings.ConvertAll(s => s.GetType()), back.CommandSettings.ConvertAll(s => s.GetType()));
            Assert.Equal("CROSSINGS", Get<SettingsCrossingPipeTable>(back).TableHeading);
            Assert.True(Get<SettingsRaiseLowerPipes>(back).UseGlobals);
            Assert.Null(Get<SettingsSplitMergeParts>(back).UseGlobals);
        }

        // The tab control builds one tab per displayed settings class from the view and view model it names,
        // and stops at the first that is missing.
        [Fact]
        public void EverySettingsTabNamesItsViewAndViewModel()
        {
            Host.Run("network.xml", "");
            Assembly plugIn = typeof(PipeNetworkToolsApp).Assembly;
            foreach (var settings in App.ReadSettings(false, NewFile()).CommandSettings)
                if (settings.DisplayOnSettings)
                {
                    Assert.True(plugIn.GetType(settings.ViewPath, false, true) != null, settings.ViewPath);
                    Assert.True(plugIn.GetType(settings.ViewModelPath, false, true) != null, settings.ViewModelPath);
                }
        }
    }
}
