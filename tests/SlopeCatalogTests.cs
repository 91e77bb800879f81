/*
 * Each test drives the slope catalog palette's view model over its own folder of catalog files,
 * then checks the files on disk and the row IDs the view model lists. xUnit builds a new instance
 * for every test, so the constructor and Dispose run around each test. The constructor records the
 * app's settings file, because selecting a catalog rewrites it. Dispose then restores that file
 * and removes the folder. The tests expect IDs to run 0, 1, 2… in list order after every change,
 * whatever IDs the file held.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using PipeNetworkTools.UI.ViewModels;
using Xunit;

namespace PipeNetworkTools.Tests
{
    // The slope catalog palette's buttons, through its view model on a catalog folder of its own.
    // The palette itself is WPF: the import dialog and the rows grid cannot run under Mono, so those tests
    // take up the work after them (the copied file; the row ID the grid hands on).
    public class SlopeCatalogTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so each instance gets a fresh, empty
        /// catalog folder.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "catalogs-" + Guid.NewGuid().ToString("N"));
        readonly string settingsFile;
        readonly byte[] savedSettings;
        readonly VmPaletteStandardMinimumPipeSlopes vm;

        public SlopeCatalogTests()
        {
            Host.Run("network.xml", "");
            settingsFile = PipeNetworkToolsCommands.appDataObject.ReadSettings().FileName;
            // A null here tells Dispose to delete the settings file instead of writing it back.
            savedSettings = File.Exists(settingsFile) ? File.ReadAllBytes(settingsFile) : null;
            vm = new VmPaletteStandardMinimumPipeSlopes("Slopes", folder) { RootCatalogPath = folder };
            // Index 0 throws on an empty list, so the view model must list at least one catalog in
            // the new folder.
            vm.SelectedCatalog = vm.CatalogList[0];
        }

        // Selecting a catalog saves the settings; the settings file is put back for the other tests.
        public void Dispose()
        {
            // The exact bytes are written back, so later tests read the same settings file they
            // would have found.
            if (savedSettings != null) File.WriteAllBytes(settingsFile, savedSettings);
            else File.Delete(settingsFile);
            // The delete is recursive, so catalogs created, imported or emptied by the test go
            // too.
            Directory.Delete(folder, true);
        }

        int[] Ids() => vm.CatalogContents.Select(r => r.ID).ToArray();

        [Fact]
        public void CreateCatalogWritesAOneRowFileAndSelectsIt()
        {
            vm.NewCatalogName = "Mine";
            vm.CommandCreateCatalog.Execute(null);
            // The typed name gets ".xml" appended for both the file and the list entry.
            Assert.True(File.Exists(Path.Combine(folder, "Mine.xml")));
            Assert.Equal("Mine.xml", vm.SelectedCatalog);
            Assert.Equal(new[] { 0 }, Ids());
            Assert.False(vm.NewCatalogEnabled);
        }

        [Fact]
        public void ImportedCatalogIsListedWithItsRowsNumberedFromZero()
        {
            string source = Path.Combine(Path.GetTempPath(), "import-" + Guid.NewGuid().ToString("N") + ".xml");
            // Both rows carry ID 7, and their Catalog attribute doesn't match the file name. The
            // later checks show that loading ignores both.
            File.WriteAllText(source, "<Standards><Standard ID=\"7\" Catalog=\"x.xml\" PipeHeight=\"8\" PipeSlope=\"0.004\" /><Standard ID=\"7\" Catalog=\"x.xml\" PipeHeight=\"10\" PipeSlope=\"0.003\" /></Standards>");
            // This copy stands in for the import dialog, and the source is deleted so only the
            // folder copy remains.
            File.Copy(source, Path.Combine(folder, Path.GetFileName(source)), true);
            File.Delete(source);
            Assert.Contains(Path.GetFileName(source), vm.CatalogList);
            vm.SelectedCatalog = Path.GetFileName(source);
            Assert.Equal(new[] { 0, 1 }, Ids());
            Assert.Equal(new[] { 8, 10 }, vm.CatalogContents.Select(r => r.PipeHeight).ToArray());
        }

        [Fact]
        public void RemovingARowRenumbersTheRest()
        {
            int before = vm.CatalogContents.Count;
            int thirdHeight = vm.CatalogContents[2].PipeHeight;
            // The private method is reached by reflection with row ID 1, as the grid would pass
            // it. For example, rows 0 to 3 become 0 to 2, and the old row 2 moves to index 1. This
            // needs at least three rows in the first catalog.
            typeof(VmPaletteStandardMinimumPipeSlopes).GetMethod("RemovePipeDataRow", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, new object[] { 1 });
            Assert.Equal(Enumerable.Range(0, before - 1).ToArray(), Ids());
            Assert.Equal(thirdHeight, vm.CatalogContents[1].PipeHeight);
        }

        [Fact]
        public void AddItemAppendsARowAfterTheLastId()
        {
            int before = vm.CatalogContents.Count;
            vm.CommandAddItem.Execute(new object());
            Assert.Equal(Enumerable.Range(0, before + 1).ToArray(), Ids());
        }

        [Fact]
        public void AddItemGivesAnEmptyCatalogItsFirstRow()
        {
            // A catalog file with no rows.
            File.WriteAllText(Path.Combine(folder, "Empty.xml"), "<Standards />");
            vm.SelectedCatalog = "Empty.xml";
            vm.CommandAddItem.Execute(new object());
            Assert.Equal(new[] { 0 }, Ids());
        }

        [Fact]
        public void DeleteCatalogRemovesTheFileAndSelectsTheNextOne()
        {
            string deleted = vm.SelectedCatalog;
            vm.CommandDeleteCatalog.Execute(null);
            Assert.False(File.Exists(Path.Combine(folder, deleted)));
            Assert.Equal(vm.CatalogList[0], vm.SelectedCatalog);
            Assert.NotEqual(deleted, vm.SelectedCatalog);
        }
    }
}
