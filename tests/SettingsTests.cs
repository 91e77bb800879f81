using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using PipeNetworkTools.UI.ViewModels;
using Settings;
using Xunit;

namespace PipeNetworkTools.Tests
{
    // MELMEVEX_PnptSettings shows its tabs in a WPF dialog: the tests take the settings the command reads, change
    // them as the dialog's tabs would and save them as the command does after OK; the tabs' view models are run
    // with the settings the tab control hands them.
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

        // A settings class the serializer cannot write (a dictionary).
        public class SettingsNotWritable : SettingsBase { public Dictionary<string, string> Values { get; set; } }

        // A write that fails leaves the settings file as it was and says so; a file that is not well-formed reaches
        // the import error message (a WPF message box, which stops the read here).
        [Fact]
        public void AFailedWriteKeepsTheFileAndAMalformedFileReachesTheErrorMessage()
        {
            string file = NewFile();
            var settings = new SettingsCollection { FileName = file };
            settings.ReplaceSettings(new SettingsGlobals());
            Assert.True(settings.WriteSettingsFile());
            string written = File.ReadAllText(file);
            settings.ReplaceSettings(new SettingsNotWritable());
            Assert.False(settings.WriteSettingsFile());
            Assert.Equal(written, File.ReadAllText(file));

            File.WriteAllText(file, written.Substring(0, written.Length / 2));
            Assert.Contains("PresentationFramework", Record.Exception(() => new SettingsCollection(file)).Message);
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

        // The tab control makes each tab's view model with its parameterless constructor and hands it the settings through
        // Settings; the tab's check boxes, numbers and lists then write through to that settings object, which OK saves.
        // Every such value must come back through a new view model once the settings are written and read again (text
        // from a list of names is taken only when the list holds it).
        // Left out: the crossing label tab (its own test below) and properties that hold view state only.
        static readonly string[] ViewOnly = { "ConvertTableStyles", "ProfileName", "SelectedStyleInListBox", "SelectedExpressionInListBox" };

        static object Changed(object value) => value is bool b ? !b : value is int i ? i + 3 : value is double d ? d + 2.5 : value is string s ? s + "X"
            : Enum.GetValues(value.GetType()).Cast<object>().FirstOrDefault(v => !v.Equals(value)) ?? value;

        static object TabViewModel(SettingsBase settings)
        {
            object vm = Activator.CreateInstance(typeof(PipeNetworkToolsApp).Assembly.GetType(settings.ViewModelPath, true));
            vm.GetType().GetProperty("Settings").SetValue(vm, settings);
            return vm;
        }

        static IEnumerable<PropertyInfo> TabValues(object vm) => vm.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
            .Where(p => p.CanRead && p.CanWrite && !ViewOnly.Contains(p.Name) && (p.PropertyType.IsEnum || new[] { typeof(bool), typeof(int), typeof(double), typeof(string) }.Contains(p.PropertyType)));

        [Fact]
        public void EverySettingsTabWritesItsValuesToItsSettings()
        {
            Host.Run("network.xml", "");
            string file = NewFile();
            var settings = App.ReadSettings(false, file);
            var tabs = settings.CommandSettings.Where(s => s.DisplayOnSettings && !(s is SettingsCrossingPipeLabel)).Select(TabViewModel).ToList();
            foreach (var vm in tabs)
                foreach (var p in TabValues(vm))
                {
                    object value = Changed(p.GetValue(vm) ?? "");
                    p.SetValue(vm, value);
                    Assert.True(value is string || value.Equals(p.GetValue(vm)), vm.GetType().Name + "." + p.Name);
                }
            settings.WriteSettingsFile(file);

            var back = new SettingsCollection(file).CommandSettings.Where(s => s.DisplayOnSettings && !(s is SettingsCrossingPipeLabel)).Select(TabViewModel).ToList();
            for (int i = 0; i < tabs.Count; i++)
                foreach (var p in TabValues(tabs[i]))
                    Assert.True(Equals(p.GetValue(tabs[i]), p.GetValue(back[i])), tabs[i].GetType().Name + "." + p.Name);
        }

        // The crossing label tab keeps the separation dimension and the conflict and proximity styles in the view model;
        // OK hands them to the settings through SaveStyleData.
        [Fact]
        public void CrossingLabelTabHandsItsStylesToItsSettingsOnOk()
        {
            Host.Run("network.xml", "");
            var settings = Get<SettingsCrossingPipeLabel>(App.ReadSettings(false, NewFile()));
            var vm = (VmSettingsCrossingPipeLabel)TabViewModel(settings);
            vm.DimensionProfileSeparation = true;
            vm.AdjustDimensionProfileSeparation = true;
            vm.DimensionProfileSeparationStyle = "Annotative";
            vm.SelectedConflictStyle = "Clash";
            vm.SelectedProximityStyle = "Near";
            vm.SaveStyleData();
            Assert.True(settings.AddDimInProfile && settings.AdjustDimForVertScale);
            Assert.Equal(new[] { "Annotative", "Clash", "Near" }, new[] { settings.ProfileDimStyle, settings.ConflictStyleName, settings.ProximityStyleName });
        }

        // The crossing table tab's style editor keeps a descending sort when the sort column is picked.
        [Fact]
        public void TableStyleEditorKeepsADescendingSort()
        {
            Host.Run("network.xml", "");
            var style = new BelteRix.TableStyle { SortDataByColumnNumber = -2 };
            new VmTableStyleEditor(style).SortOrderIndex = 3;
            Assert.Equal(-3, style.SortDataByColumnNumber);
        }

        // The Create Profile tab (and the Create Profile window, which shows the same view) picks its layer from the drawing's.
        [Fact]
        public void CreateProfileTabListsTheDrawingsLayers()
        {
            Host.Run("network.xml", "");
            var vm = (VmSettingsCreateProfileOfPipes)TabViewModel(Get<SettingsCreateProfileOfPipes>(App.ReadSettings(false, NewFile())));
            Assert.Equal(new[] { "0" }, vm.LayerList);
        }

        // The tab control builds one tab per displayed settings class from the view and view model it names,
        // and skips one that is missing.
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
