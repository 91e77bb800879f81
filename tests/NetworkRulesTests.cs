using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using PipeNetworkTools.NetworkQuantityLabel;
using PipeNetworkTools.UI;
using PipeNetworkTools.UI.ViewModels;
using RaldaTia.Localization;
using Settings.Enums;
using Xunit;

namespace PipeNetworkTools.Tests
{
    // The rules the network jobs rest on, on the drawings of Data/.
    public class NetworkRulesTests
    {
        static ObjectId Id(long handle) => Host.Database.GetObjectId(false, new Handle(handle), 0);

        // A size that is not the family's first is found by its full name (the name with the family cut out is only a second try).
        [Fact]
        public void PartSizeLookupFindsALaterSizeOfTheFamily()
        {
            Host.Run("networks.xml", "");
            ObjectId family = ObjectId.Null, size = ObjectId.Null, style = ObjectId.Null, rules = ObjectId.Null, material = ObjectId.Null;
            string[] payItems = null;
            bool found = false;
            GenPipeNetworkFunctions.GetPipePartObjIDs(Id(0x140), "450 mm Concrete Pipe", "Concrete Pipe", ref family, ref size, ref style, ref rules, ref material, ref payItems, ref found);
            Assert.True(found);
            Assert.Equal(0x115, size.Handle.Value);
            Assert.Equal(new[] { "P-450" }, payItems);
        }

        // The counter skips a number whose name another pipe of the network already has.
        [Fact]
        public void RenameCounterSkipsANameInUse()
        {
            Host.Run("network.xml", "");
            Assert.Equal(3, GenPipeNetworkFunctions.AttemptToRenamePipe(2, Id(0x144), "P<[Next Counter]>", 2, 1, "{0:0}"));
        }

        // A new network's name takes the counter after those in use, counted as numbers: (11) after (1) to (10).
        [Fact]
        public void NewNetworkNameTakesTheCounterAfterTheNamesInUse()
        {
            Host.Run("network.xml", "");
            using (var tr = Host.Database.TransactionManager.StartTransaction())
            {
                for (int i = 1; i <= 10; i++)
                {
                    string name = "Network - (" + i + ")";
                    Network.Create(Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument, ref name);
                }
                tr.Commit();
            }
            Assert.Equal("Network - (11)", NetworkJobsTests.Open<Network>(GenPipeNetworkFunctions.CreateNetwork("").Handle.Value).Name);
        }

        // Pipes are measured along their length in depth bands below the surface (centre to centre, or between the structures'
        // inside walls: 40 - 1.2 each); structures count once in the band of their height.
        [Theory]
        [InlineData(PipeLengthType.Center2D, 80)]
        [InlineData(PipeLengthType.InsideEdge2D, 77.6)]
        public void QuantifiedNetworkTotalsPipeLengthsAndStructureDepths(PipeLengthType lengthType, double length)
        {
            Host.Run("network.xml", "");
            var settings = new Settings.SettingsNetworkQuantityLbl { Surface = "EG", PipeLengthType = lengthType, MeasurePipeDepth = Settings.Enums.AlignMode.Centerline };
            var network = new QuantifiedNetwork(Id(0x140), RaldaTia.Modules.Globals.AppData);
            foreach (long h in new long[] { 0x141, 0x142, 0x143, 0x144, 0x145 })
                network.Add(new QuantifiedPart(RaldaTia.Modules.Globals.AppData, Id(h)));
            network.QuantifyParts(settings);
            Assert.Equal(3, network.Structures.Count);
            Assert.Equal(length, network.Pipes.Sum(p => p.Length), 6);
            Assert.Equal(length, network.Pipes.Sum(p => p.DepthData.Sum(d => d.Value)), 6);
            Assert.All(network.Structures, s => Assert.Equal(1, s.DepthData.Where(d => d.Key.Min == 3).Sum(d => d.Value)));
        }

        // A curved pipe below zero: P1 bent through (30,55) at -2 under the surface moved to 1.5 lies 3.5 deep all along.
        [Fact]
        public void ACurvedPipeBelowZeroIsMeasuredAlongItsOwnArc()
        {
            string drawing = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "network.xml"));
            drawing = Regex.Replace(drawing, @"<Point P=""(\d+),(\d+),\d+""", "<Point P=\"$1,$2,1.5\"").Replace("Start=\"10,50,98.15\" End=\"50,50,97.85\"", "Start=\"10,50,-2\" End=\"50,50,-2\" Mid=\"30,55,0\"");
            string path = Path.GetTempFileName();
            File.WriteAllText(path, drawing);
            Host.Run(path, "");
            var part = new QuantifiedPart(RaldaTia.Modules.Globals.AppData, Id(0x144));
            part.Quantify(new Settings.SettingsNetworkQuantityLbl { Surface = "EG", PipeLengthType = PipeLengthType.Center2D, MeasurePipeDepth = Settings.Enums.AlignMode.Centerline });
            Assert.Equal(part.Length, part.DepthData.Where(d => d.Key.IsWithinRange(3.5)).Sum(d => d.Value), 6);
        }

        // A pipe quantified against a surface that is not in the drawing keeps the error and is not marked quantified.
        [Fact]
        public void APipeThatCannotBeMeasuredIsNotMarkedQuantified()
        {
            Host.Run("network.xml", "");
            var part = new QuantifiedPart(RaldaTia.Modules.Globals.AppData, Id(0x144));
            part.Quantify(new Settings.SettingsNetworkQuantityLbl { Surface = "Gone", PipeLengthType = PipeLengthType.Center2D, MeasurePipeDepth = Settings.Enums.AlignMode.Centerline });
            Assert.False(part.IsQuantified);
            Assert.NotNull(part.QuantifyError);
        }

        static long[] Handles(ObjectIdCollection ids) => ids.Cast<ObjectId>().Select(id => id.Handle.Value).ToArray();

        // The part filter as the selection helper's dialog hands it on: by structure depth (to sump) against S2's own depth, each operator
        // its own branch; the structures' name is picked in the list.
        [Theory]
        [InlineData(PipeSizeOperator.GreaterThan, new long[] { 0x143 })]
        [InlineData(PipeSizeOperator.GreaterThanOrEqual, new long[] { 0x142, 0x143 })]
        [InlineData(PipeSizeOperator.LessThan, new long[] { 0x141 })]
        [InlineData(PipeSizeOperator.LessThanOrEqual, new long[] { 0x141, 0x142 })]
        [InlineData(PipeSizeOperator.EqualTo, new long[] { 0x142 })]
        public void PartFilterKeepsTheStructuresWhoseDepthPassesTheOperator(PipeSizeOperator op, long[] kept)
        {
            Host.Run("network.xml", "");
            var vm = new VmPartFilter(new ObjectIdCollection(new[] { Id(0x141), Id(0x142), Id(0x143) }), PartDescriptionMode.DescriptionOnly);
            vm.SelectedFilterOptions = vm.FilterOptions[1];
            vm.SelectedStructureMeasureLocation = ListStrings.MeasureStructureToSump;
            vm.SelectedFilterOperatorIndex = op;
            vm.SelectedFilterStructureDepth = GenPipeNetworkFunctions.GetStructureHeight(Id(0x142), ListStrings.MeasureStructureToSump);
            vm.SelectedStructurePartNames.Add(vm.FilteredStructurePartNames.Single());
            Assert.Equal(kept, Handles(vm.FilteredStructureCollection));
        }

        // By connected pipe outer size the wall is added on both sides: only S4's 450 mm pipe has the larger outer size offered.
        [Fact]
        public void PartFilterComparesTheConnectedPipesOuterSize()
        {
            Host.Run("networks.xml", "");
            var vm = new VmPartFilter(new ObjectIdCollection(new[] { Id(0x141), Id(0x161) }), PartDescriptionMode.DescriptionOnly);
            vm.SelectedFilterOptions = vm.FilterOptions[3];
            vm.SelectedFilterOperatorIndex = PipeSizeOperator.EqualTo;
            vm.SelectedFilterConnectedPipeSizes = vm.FilterConnectedPipeSizes.Max();
            Assert.Equal(0.57, vm.SelectedFilterConnectedPipeSizes, 6);
            vm.SelectedStructurePartNames.Add(vm.FilteredStructurePartNames.Single());
            Assert.Equal(new long[] { 0x161 }, Handles(vm.FilteredStructureCollection));
        }

        // Pipes are kept by the size name picked in the dialog's pipe list.
        [Fact]
        public void PartFilterKeepsThePipesOfThePickedName()
        {
            Host.Run("networks.xml", "");
            var vm = new VmPartFilter(new ObjectIdCollection(new[] { Id(0x144), Id(0x163), Id(0x145) }), PartDescriptionMode.DescriptionOnly);
            vm.SelectedPipePartNames.Add(vm.FilteredPipePartNames.Single(n => n.Text == "450 mm Concrete Pipe"));
            Assert.Equal(new long[] { 0x163 }, Handles(vm.FilteredPipeCollection));
        }
    }
}
