using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using PipeNetworkTools.NetworkQuantityLabel;
using PipeNetworkTools.UI;
using PipeNetworkToolsCore;
using Settings;
using Settings.Enums;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace PipeNetworkTools.Tests
{
    // The network and part jobs, typed into the host harness on networks.xml (network.xml with a second network
    // "Sanitary": S4 161, S5 162, P3 163 of the 450 mm / 1500 mm sizes; surface FG 121, alignment Side 133).
    public class NetworkJobsTests
    {
        internal static T Open<T>(long handle) where T : DBObject
        {
            using (var tr = Host.Database.TransactionManager.StartTransaction())
                return (T)tr.GetObject(Host.Database.GetObjectId(false, new Handle(handle), 0), OpenMode.ForRead);
        }

        static object Call(string method, params object[] args) =>
            typeof(PipeNetworkToolsCommands).GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, args);

        static ObjectId Id(long handle) => Host.Database.GetObjectId(false, new Handle(handle), 0);

        // The commands below show a WPF dialog: under Mono they run their selection up to it and stop at the window (Dlg_Container).
        static void AssertStopsAtTheDialog(string output) => Assert.Matches(@"\s+Exception: [^\n]*'Presentation(Core|Framework),", output);

        // The descriptions come from the dialog and are written in the command itself: only its selection runs here.
        [Fact]
        public void ModifyPartDescriptionsRunsItsSelectionToTheDialog()
        {
            AssertStopsAtTheDialog(Host.Run("networks.xml", "MELMEVEX_ModifyPartDescriptions\nMultiple\n144 141\n\nNo\n"));
        }

        // Process (which the command calls after the dialog) cannot load under Mono (its error list dialog); each part goes through
        // ApplyToPartsList: with "apply by parts list" chosen, the pipe gets the style of its size in the network's parts list again.
        [Fact]
        public void ModifyPartStylesRulesMatsAppliesThePartsListStyle()
        {
            AssertStopsAtTheDialog(Host.Run("networks.xml", "MELMEVEX_ModifyPartStylesRulesMats\nMultiple\n144\n\nNo\n"));
            typeof(PipeNetworkToolsCommands).GetField("_settingsMpsrm", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new SettingsModifyPartStylesRulesMats { ApplyNetworkPartsList = true, ApplyStyle = true });
            using (var tr = Host.Database.TransactionManager.StartTransaction())
            {
                var pipe = (Pipe)tr.GetObject(Id(0x144), OpenMode.ForWrite);
                pipe.StyleId = Id(0x10C);
                pipe.DowngradeOpen();
                Call("ApplyToPartsList", pipe);
                Assert.Equal(0x101, pipe.StyleId.Handle.Value);
                tr.Commit();
            }
        }

        // The dialog hands on the texts and choices: "1" becomes "10" in the names of the selected pipes only (P1; S1 is a
        // structure, P2 has no "1").
        [Fact]
        public void FindReplacePartNameDescriptionsReplacesInTheChosenParts()
        {
            AssertStopsAtTheDialog(Host.Run("networks.xml", "MELMEVEX_FindReplacePartNameDescriptions\nMultiple\n144 145 141\n\nNo\n"));
            var settings = new SettingsFindReplaceNameDesc { FindString = "1", ReplaceString = "10", FindInDesc = false, FindInStructures = false };
            using (var tr = Host.Database.TransactionManager.StartTransaction())
            {
                Assert.Equal(1, Call("FindReplacePartNameDescriptions", new ObjectIdCollection(new[] { Id(0x144), Id(0x145), Id(0x141) }), settings));
                tr.Commit();
            }
            Assert.Equal(new[] { "P10", "P2", "S1" }, new[] { Open<Pipe>(0x144).Name, Open<Pipe>(0x145).Name, Open<Structure>(0x141).Name });
        }

        // A name in use (S3 to S2) is reported and skipped, as Rename Parts does; P3 (the other network) becomes P2 and alone is counted.
        [Fact]
        public void FindReplacePartNameDescriptionsSkipsANameInUse()
        {
            AssertStopsAtTheDialog(Host.Run("networks.xml", "MELMEVEX_FindReplacePartNameDescriptions\nMultiple\n143 163\n\nNo\n"));
            var settings = new SettingsFindReplaceNameDesc { FindString = "3", ReplaceString = "2", FindInDesc = false, FindInStructures = true };
            using (var tr = Host.Database.TransactionManager.StartTransaction())
            {
                Assert.Equal(1, Call("FindReplacePartNameDescriptions", new ObjectIdCollection(new[] { Id(0x143), Id(0x163) }), settings));
                tr.Commit();
            }
            Assert.Equal(new[] { "S3", "P2" }, new[] { Open<Structure>(0x143).Name, Open<Pipe>(0x163).Name });
        }

        // The dialog hands on the format; structures are named by it, the counter taking the next number.
        [Fact]
        public void RenamePartsNamesAStructureByTheFormat()
        {
            AssertStopsAtTheDialog(Host.Run("networks.xml", "MELMEVEX_RenameParts\nMultiple\n141\n\nNo\n"));
            var settings = new SettingsRenameParts { StructureFormat = "<[Network Name]>-<[Next Counter]>", StructureStartNumber = 4, StructureNumberFormat = "01, 02, 03... " };
            var args = new object[] { settings, null, 0, Id(0x141) };
            Assert.Equal("Storm-04", Call("ComposeStructureName", args));
            Assert.Equal(5, settings.StructureStartNumber);
        }

        // When no counter gives a free name (S2 and P2 are taken, and no other number may be tried), the part gets the error
        // name and the start numbers stay as they were.
        [Fact]
        public void RenamePartsKeepsTheStartNumbersWhenNoNameIsFree()
        {
            Host.Run("network.xml", "");
            var settings = new SettingsRenameParts { StructureFormat = "S<[Next Counter]>", StructureStartNumber = 2, PipeFormat = "P<[Next Counter]>", PipeStartNumber = 2 };
            Assert.Equal("ERROR - 100000", Call("ComposeStructureName", new object[] { settings, null, 0, Id(0x141) }));
            Assert.Equal("ERROR - 100000", Call("ComposePipeName", new object[] { settings, null, 0, Id(0x144) }));
            Assert.Equal(new[] { 2, 2 }, new[] { settings.StructureStartNumber, settings.PipeStartNumber });
        }

        // The structure part comes from the dialog; the command runs its profile view, pipe, station and match prompts to it,
        // then looks the size the dialog hands on up in the pipe's network (a later size of the family here).
        [Fact]
        public void SplitPipeWithStructureFindsTheDialogsSizeInTheNetwork()
        {
            AssertStopsAtTheDialog(Host.Run("networks.xml", "MELMEVEX_SplitPipeWithStructure\n132\n153\nStation\n30\nMatch\n141\n"));
            ObjectId family = ObjectId.Null, size = ObjectId.Null, style = ObjectId.Null, rules = ObjectId.Null, material = ObjectId.Null;
            string[] payItems = null;
            bool found = false;
            GenPipeNetworkFunctions.GetStructPartObjIDs(Id(0x140), "", "1500 mm Manhole", "Manhole", ref family, ref size, ref style, ref rules, ref material, ref payItems, ref found);
            Assert.True(found);
            Assert.Equal(0x116, size.Handle.Value);
        }

        // The swap keeps the level of the align mode the dialog hands on: the new, larger pipe holds the old invert, crown, centre, top or bottom.
        [Theory]
        [InlineData(AlignMode.Invert)]
        [InlineData(AlignMode.Crown)]
        [InlineData(AlignMode.Centerline)]
        [InlineData(AlignMode.Top)]
        [InlineData(AlignMode.Bottom)]
        public void SwapMultipleNetworkPartsHoldsTheChosenLevel(AlignMode mode)
        {
            Host.Run("networks.xml", "");
            using (var tr = Host.Database.TransactionManager.StartTransaction())
            {
                var pipe = (Pipe)tr.GetObject(Id(0x144), OpenMode.ForWrite);
                double start = GenPipeNetworkFunctions.GetPipeStartElevation(pipe, mode), end = GenPipeNetworkFunctions.GetPipeEndElevation(pipe, mode);
                pipe.SwapPartFamilyAndSize(Id(0x111), Id(0x115));
                Call("SetSwappedPipeElevations", pipe, mode, start, end);
                Assert.Equal(start, GenPipeNetworkFunctions.GetPipeStartElevation(pipe, mode), 6);
                Assert.Equal(end, GenPipeNetworkFunctions.GetPipeEndElevation(pipe, mode), 6);
            }
        }

        // The command runs its selection to the window; the swap loop takes the family and size picked
        // in the dialog's list of the network's parts list.
        [Fact]
        public void SwapMultipleNetworkPartsSwapsToTheSizePickedInTheDialog()
        {
            string output = Host.Run("networks.xml", "MELMEVEX_SwapMultipleNetworkParts\nMultiple\n144\n\nNo\n");
            Assert.Contains("1 object selected.", output);
            AssertStopsAtTheDialog(output);
            var settings = new SettingsSwapMultipleNetworkParts();
            var vm = new PipeNetworkTools.UI.ViewModels.VmSwapMultipleParts(ref settings, RaldaTia.Modules.Globals.AppData) { SelectedPartListId = GenPipeNetworkFunctions.GetPartsListId(Id(0x144)) };
            vm.PipePartsList.SelectedPipePartSize = vm.PipePartsList.PipePartsList.SelectMany(f => f.PartSizes).Single(z => z.PartSizeName == "450 mm Concrete Pipe");
            using (var tr = Host.Database.TransactionManager.StartTransaction())
            {
                var pipe = (Pipe)tr.GetObject(Id(0x144), OpenMode.ForWrite);
                pipe.SwapPartFamilyAndSize(vm.PipePartsList.SelectedPipePartSize.PartFamilyId, vm.PipePartsList.SelectedPipePartSize.PartSizeId);
                Assert.Equal("450 mm Concrete Pipe", pipe.PartSizeName);
            }
        }

        // The dialog quantifies the chosen networks into its label text; the command writes it as MText at the picked point.
        [Fact]
        public void PnptNetworkQuantityLblWritesTheQuantitiesAsMText()
        {
            Host.Run("network.xml", "");
            var settings = new SettingsNetworkQuantityLbl { Surface = "EG", PipeLengthType = PipeLengthType.Center2D, MeasurePipeDepth = AlignMode.Centerline };
            var network = new QuantifiedNetwork(Id(0x140), RaldaTia.Modules.Globals.AppData);
            foreach (long h in new long[] { 0x141, 0x142, 0x143, 0x144, 0x145 })
                network.Add(new QuantifiedPart(RaldaTia.Modules.Globals.AppData, Id(h)));
            network.QuantifyParts(settings);
            string text = NetworkQuantityLabel.NetworkQuantityLabel.FormatDataForOutput(new List<QuantifiedNetwork> { network }, settings, RaldaTia.Modules.Globals.AppData);
            ObjectId id = GenACADFunctions.CreateMTEXT(new Point3d(5, 5, 0), text, GenACADFunctions.GetTextStyleId(settings.LabelStyle), settings.LabelLayer, settings.LabelTextHeight);
            string contents = Open<MText>(id.Handle.Value).Contents;
            Assert.Contains("Storm", contents);
            Assert.Contains("1200 mm Manhole", contents);
        }

        // With no surface the pipe's whole length goes to the "No Surface" column, as to Total: 40 for the 40 m P1.
        [Fact]
        public void PnptNetworkQuantityLblPutsAWholeNumberLengthInNoSurface()
        {
            AssertStopsAtTheDialog(Host.Run("network.xml", "MELMEVEX_PnptNetworkQuantityLbl\nMultiple\n144\n\nNo\n"));
            var part = new QuantifiedPart(RaldaTia.Modules.Globals.AppData, Id(0x144));
            part.Quantify(new SettingsNetworkQuantityLbl { PipeLengthType = PipeLengthType.Center2D, MeasurePipeDepth = AlignMode.Centerline });
            Assert.Equal(40, part.DepthData.Last().Value, 6);
        }

        // The command runs its selection to the window; with "table" chosen the view model's
        // TabulateData is written: the network's name, then a structure block and a pipe block, a row per part with its depth bands and total.
        [Fact]
        public void PnptNetworkQuantityLblWritesTheQuantitiesAsATable()
        {
            string output = Host.Run("network.xml", "MELMEVEX_PnptNetworkQuantityLbl\nMultiple\n144 141\n\nNo\n");
            Assert.Contains("2 objects selected.", output);
            AssertStopsAtTheDialog(output);
            var settings = new SettingsNetworkQuantityLbl { Surface = "EG", PipeLengthType = PipeLengthType.Center2D, MeasurePipeDepth = AlignMode.Centerline, LabelOutputObject = "table" };
            var vm = new PipeNetworkTools.UI.ViewModels.VmPipeNetworkQuantities(settings, RaldaTia.Modules.Globals.AppData);
            var network = new QuantifiedNetwork(Id(0x140), RaldaTia.Modules.Globals.AppData);
            foreach (long h in new long[] { 0x141, 0x142, 0x143, 0x144, 0x145 })
                network.Add(new QuantifiedPart(RaldaTia.Modules.Globals.AppData, Id(h)));
            vm.QuantifiedNetworks.Add(network);
            foreach (QuantifiedPart part in network)
                part.Quantify(settings);
            Assert.True(vm.InsertAsTable);
            var table = Open<Table>(GenACADFunctions.CreateTable(new Point3d(5, 5, 0), vm.TabulateData(), GenACADFunctions.GetTableStyleID(vm.TableStyle), vm.TableLayer).Handle.Value);
            Assert.Equal(8, table.NumRows);
            Assert.Equal("Storm", table.Cells[0, 0].TextString);
            Assert.Equal(new[] { "1200 mm Manhole", "0", "1", "0", "0", "3.1" }, Enumerable.Range(1, 6).Select(c => table.Cells[2, c].TextString));
            Assert.Equal(new[] { "300 mm Concrete Pipe", "0", "2", "38", "0", "0", "0", "40" }, Enumerable.Range(1, 8).Select(c => table.Cells[6, c].TextString));
        }

        [Fact]
        public void MatchNetworkPartsGivesThePipeTheReferenceSizeStyleAndAlignment()
        {
            Host.Run("networks.xml", "MELMEVEX_MatchNetworkParts\n163\n144\nNo\n");
            var p1 = Open<Pipe>(0x144);
            Assert.Equal("450 mm Concrete Pipe", p1.PartSizeName);
            Assert.Equal(0x10C, p1.StyleId.Handle.Value);
            Assert.Equal(0x133, p1.RefAlignmentId.Handle.Value);
        }

        [Fact]
        public void ModifyPartReferencesSetsTheAlignmentOfTheChosenParts()
        {
            Host.Run("networks.xml", "MELMEVEX_ModifyPartReferences\nMultiple\n144 145\n\nNo\nAlignment\n133\n");
            Assert.Equal(0x133, Open<Pipe>(0x144).RefAlignmentId.Handle.Value);
            Assert.Equal(0x133, Open<Pipe>(0x145).RefAlignmentId.Handle.Value);
            Assert.Equal(0x130, Open<Structure>(0x141).RefAlignmentId.Handle.Value);
        }

        [Fact]
        public void PartSelectionHelperLeavesTheProfilePartsInThePickFirstSet()
        {
            Host.Run("network.xml", "MELMEVEX_PartSelectionHelper\nProfile\nMultiple\n144 145\n\nNo\n");
            var ids = Application.DocumentManager.MdiActiveDocument.Editor.SelectImplied().Value.GetObjectIds();
            Assert.Equal(new long[] { 0x153, 0x154 }, ids.Select(id => id.Handle.Value));
        }

        [Fact]
        public void SplitMergePartsMovesTheChosenPartsIntoThePickedNetwork()
        {
            string output = Host.Run("networks.xml", "MELMEVEX_SplitMergeParts\nMultiple\n145 143\n\nNo\n161\n");
            Assert.Contains("2 parts merged into Sanitary", output);
            Assert.Equal(0x160, Open<Pipe>(0x145).NetworkId.Handle.Value);
            Assert.Equal(0x160, Open<Structure>(0x143).NetworkId.Handle.Value);
            Assert.Equal(0x140, Open<Pipe>(0x144).NetworkId.Handle.Value);
        }

        // MergeNetworks takes the destination from a picked part and stops at the window listing the networks to merge;
        // a destination the list dialog hands on (Enter) is looked up by name.
        [Fact]
        public void MergeNetworksFindsTheNetworkTheListDialogHandsOn()
        {
            PipeNetworkToolsGlobals.selNetworkId = ObjectId.Null;
            AssertStopsAtTheDialog(Host.Run("networks.xml", "MELMEVEX_MergeNetworks\n161\n"));
            Assert.Equal(0x160, PipeNetworkToolsGlobals.selNetworkId.Handle.Value);
            Assert.Equal(new[] { "Sanitary", "Storm" }, GenPipeNetworkFunctions.GetPipeNetworkNamesInDwg(false).OrderBy(n => n));
            Assert.Equal(0x160, GenPipeNetworkFunctions.GetPipeNetworkIdByName("Sanitary").Handle.Value);
        }
    }
}
