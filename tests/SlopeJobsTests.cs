using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using PipeNetworkTools.UI;
using PipeNetworkToolsCore.Enums;
using Settings;
using Settings.Enums;
using Xunit;

namespace PipeNetworkTools.Tests
{
    // Prompt-only commands and the slope, flow direction, feature line and hydraulic jobs.
    // network.xml: S1 141, S2 142, S3 143, P1 144, P2 145. slopes.xml (feet): S1..S5 141..145, P1..P4 151..154,
    // S2 with its own drop 0.1, S3 marked to skip drops.
    public class SlopeJobsTests
    {
        static ObjectId Id(long handle) => Host.Database.GetObjectId(false, new Handle(handle), 0);

        static T Get<T>(long handle) where T : DBObject
        {
            using (var tr = Host.Database.TransactionManager.StartTransaction())
                return (T)tr.GetObject(Id(handle), OpenMode.ForRead);
        }

        static double[] Ends(params long[] pipes) => pipes.SelectMany(h => new[] { Get<Pipe>(h).StartPoint.Z, Get<Pipe>(h).EndPoint.Z }).ToArray();

        static void Equal(double[] expected, double[] actual)
        {
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++) Assert.Equal(expected[i], actual[i], 6);
        }

        // Runs a function that the command would call next, answering its prompts from input, in the drawing Host.Run opened last.
        internal static string Type(string input, Action action)
        {
            var output = new StringWriter();
            var old = Console.Out;
            Console.SetOut(output);
            Console.SetIn(new StringReader(input));
            try { action(); }
            finally { Console.SetOut(old); }
            return output.ToString();
        }

        static SettingsCollection ReadSettings() => PipeNetworkToolsCommands.appDataObject.ReadSettings(false, "");

        [Fact]
        public void RaiseLowerPipesMovesThePipesByTheTypedDistance()
        {
            Host.Run("network.xml", "MELMEVEX_RaiseLowerPipes\nNetwork\n144\n\nNo\n0.5\n");
            Equal(new[] { 98.65, 98.35, 98.35, 98.05 }, Ends(0x144, 0x145));
        }

        [Fact]
        public void SetSumpDepthsGivesThePickedStructuresTheDepth()
        {
            Host.Run("network.xml", "MELMEVEX_SetSumpDepths\nMultiple\n141 142\n\nNo\n0.75\n");
            foreach (long h in new long[] { 0x141, 0x142 })
            {
                Assert.Equal(StructureControlSumpType.Depth, Get<Structure>(h).ControlSumpBy);
                Assert.Equal(0.75, Get<Structure>(h).SumpDepth, 6);
            }
            Assert.Equal(StructureControlSumpType.SumpElevation, Get<Structure>(0x143).ControlSumpBy);
        }

        [Fact]
        public void RemoveXDataStripsTheAppsXDataFromThePickedEntity()
        {
            Host.Run("slopes.xml", "MELMEVEX_RemoveXData\n142\n");
            Assert.Null(Get<Structure>(0x142).GetXDataForApplication("Pipe Network Tools-StructureDrop"));
            Assert.NotNull(Get<Structure>(0x143).GetXDataForApplication("Pipe Network Tools-StructureSkip"));
        }

        [Fact]
        public void PipeSlopeSingleSlopesTheRunFromTheHeldStartWithTheDrop()
        {
            Host.Run("network.xml", "MELMEVEX_PnptPipeSlopeSingleExt\nSlope\nPath\n141\n143\nStart\n98\n0.01\n0.05\n");
            Equal(new[] { 98.0, 97.6, 97.55, 97.15 }, Ends(0x144, 0x145));
        }

        // The multiple and branching commands build a new app object, which re-checks the licence (the stand-in refuses):
        // they are tested from the function each calls after its own prompts.
        [Fact]
        public void PipeSlopeMultipleSlopesRunAfterRunUntilCancelled()
        {
            Host.Run("network.xml", "");
            var settings = ReadSettings();
            Type("Path\n141\n142\nStart\n98\n0.01\n0.05\nPath\n142\n143\nStart\n97\n0.02\n0.05\n*Cancel*\n",
                () => SlopeAcrossPipes.MultiplePrompt(settings, PipeNetworkToolsCommands.appDataObject.appData, PipeNetworkToolsCommands.appDataObject.SlopeCatalogPath));
            Equal(new[] { 98.0, 97.6, 97.0, 96.2 }, Ends(0x144, 0x145));
        }

        [Fact]
        public void BranchingPipeSlopesRiseFromTheLowPointThroughTheConnectedPipes()
        {
            Host.Run("network.xml", "");
            var settings = ReadSettings();
            Type("145 90,50\n97\n0.01\n0.05\n", () => SlopeAcrossPipes.SelectApplyFromLowPoint(PipeNetworkToolsCommands.appDataObject.appData, settings,
                (SettingsGlobals)settings.GetSettingsByType(typeof(SettingsGlobals)), new SettingsPipeSlopeSingleMultiple(), LowPartSystemMode.OneSystem));
            Equal(new[] { 97.85, 97.45, 97.4, 97.0 }, Ends(0x144, 0x145));
        }

        // Held start: falling downstream; held end: rising upstream. S2 drops by its own value, S3 is skipped, S4 takes the typed drop.
        [Theory]
        [InlineData("Start\n100", new[] { 100, 99, 98.9, 97.9, 97.9, 96.9, 96.85, 95.85 })]
        [InlineData("End\n90", new[] { 94.15, 93.15, 93.05, 92.05, 92.05, 91.05, 91, 90 })]
        public void SlopeRunFromTheHeldEndWithStructureDrops(string held, double[] expected)
        {
            Host.Run("slopes.xml", "MELMEVEX_PnptPipeSlopeSingleExt\nSlope\nPath\n141\n145\n" + held + "\n0.01\n0.05\n");
            Equal(expected, Ends(0x151, 0x152, 0x153, 0x154));
        }

        // By elevations: one slope for the run, from the fall left between the typed end elevations after the drops.
        [Fact]
        public void SlopeByElevationsSharesTheFallLeftAfterTheDrops()
        {
            Host.Run("slopes.xml", "MELMEVEX_PnptPipeSlopeSingleExt\nElevations\nPath\n141\n145\n100\n95.85\n0.05\n");
            Equal(new[] { 100, 99, 98.9, 97.9, 97.9, 96.9, 96.85, 95.85 }, Ends(0x151, 0x152, 0x153, 0x154));
        }

        // With the catalog in use a typed slope below the catalog's minimum for the size (12 in: 0.0022) gives way to it.
        [Fact]
        public void CatalogMinimumSlopeOverridesAFlatterTypedSlope()
        {
            string catalogs = Path.Combine(Path.GetTempPath(), "slope-catalogs-" + Guid.NewGuid().ToString("N"));
            SlopeCatalogSettings.CreateInitialStandards(catalogs);
            Host.Run("slopes.xml", "");
            var settings = ReadSettings();
            var slopeSettings = (SettingsPipeSlopeSingleMultiple)settings.GetSettingsByType(typeof(SettingsPipeSlopeSingleMultiple));
            slopeSettings.UseCatalog = true;
            slopeSettings.SlopeCatalogName = "Illinois EPA Sect 370-320.xml";
            Type("Path\n141\n142\nStart\n100\n0.001\n0.05\n", () => SlopeAcrossPipes.PipeSlopeWithProfileBySlope(AlignMode.Centerline, SlopeMode.Decimal,
                PipeNetworkToolsCommands.appDataObject.appData, settings, catalogs));
            Equal(new[] { 100, 99.78 }, Ends(0x151));
        }

        [Fact]
        public void SwitchPipeStartEndCoordsReversesTheNetworkFromThePickedEnd()
        {
            Host.Run("network.xml", "MELMEVEX_SwitchPipeStartEndCoords\nNetwork\n144\n\nNo\n145 90,50\n");
            var p1 = Get<Pipe>(0x144);
            var p2 = Get<Pipe>(0x145);
            Assert.Equal(new[] { 90.0, 50.0, 50.0, 10.0 }, new[] { p2.StartPoint.X, p2.EndPoint.X, p1.StartPoint.X, p1.EndPoint.X });
            Assert.Equal(new[] { Id(0x143), Id(0x142), Id(0x142), Id(0x141) }, new[] { p2.StartStructureId, p2.EndStructureId, p1.StartStructureId, p1.EndStructureId });
        }

        // The End choice saved by the first run holds the picked pipe at its end, as typing End does: the run already flows to S3.
        [Fact]
        public void SwitchPipeStartEndCoordsHoldsThePipeAtTheSavedEnd()
        {
            Host.Run("network.xml", "MELMEVEX_SwitchPipeStartEndCoords\nNetwork\n144\n\nNo\nEnd\n*Cancel*\nMELMEVEX_SwitchPipeStartEndCoords\nNetwork\n144\n\nNo\n145 90,50\n");
            Assert.Equal(new[] { 10.0, 90.0 }, new[] { Get<Pipe>(0x144).StartPoint.X, Get<Pipe>(0x145).EndPoint.X });
        }

        [Fact]
        public void FeatureLineFromPipesDrawsALineAlongEachPipe()
        {
            Host.Run("network.xml", "MELMEVEX_FeatureLineFromPipes\nNetwork\n144\n\nNo\nNo\n");
            using (var tr = Host.Database.TransactionManager.StartTransaction())
            {
                var space = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(Host.Database.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                var lines = space.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<FeatureLine>()
                    .Select(f => string.Join(" ", f.GetPoints(Autodesk.Civil.FeatureLinePointType.PIPoint).Cast<Autodesk.AutoCAD.Geometry.Point3d>())).ToList();
                Assert.Equal(new[] { "(10,50,98.15) (50,50,97.85)", "(50,50,97.85) (90,50,97.55)" }, lines);
            }
        }

        // The file dialogs are Windows Forms (no display here): the export and import are given the file the dialog would hand on.
        [Fact]
        public void HydraulicPropertiesAreWrittenToAndReadBackFromACsvFile()
        {
            string file = Path.Combine(Path.GetTempPath(), "hydraulics-" + Guid.NewGuid().ToString("N") + ".csv");
            Host.Run("network.xml", "");
            var pipes = new ObjectIdCollection(new[] { Id(0x144), Id(0x145) });
            Type("", () => GenPipeNetworkFunctions.WritePipeHydraulicPropertiesCsv(pipes, file));
            var lines = File.ReadAllLines(file);
            Assert.Equal(3, lines.Length);
            File.WriteAllLines(file, new[] { lines[0], "144,0.25,0.1,10,0.013,,,P1", lines[2] });
            Type("", () => GenPipeNetworkFunctions.ReadCsvPipeHydraulicPropertiesToPipe(pipes, file));
            var p1 = Get<Pipe>(0x144);
            Assert.Equal(new[] { 0.25, 0.1, 10, 0.013 }, new[] { p1.FlowRate, p1.JunctionLoss, p1.ReturnPeriod, Convert.ToDouble(p1.PartData.GetDataFieldBy(PartContextType.FlowAnalysisManning).Value) });
            Assert.Equal(0, Get<Pipe>(0x145).FlowRate);
        }
    }
}
