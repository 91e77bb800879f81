using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using PipeNetworkTools.Objects;
using PipeNetworkTools.UI;
using PipeNetworkTools.UI.ViewModels;
using RaldaTia.Localization;
using Settings;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace PipeNetworkTools.Tests
{
    // The elevation and profile jobs, typed into the host harness on network.xml (P1 144: S1 -> S2, centre 98.15 -> 97.85,
    // P2 145: S2 -> S3, 97.85 -> 97.55; 300 mm pipes with 50 mm walls, 1200 mm manholes; EG: z = 100 + 0.01x + 0.02y).
    public class ElevationJobsTests
    {
        // Each job starts from the default settings, not from the choices an earlier run saved.
        public ElevationJobsTests() => File.Delete(new SettingsCollection().FileName);

        static ObjectId Id(long handle) => Host.Database.GetObjectId(false, new Handle(handle), 0);

        // The drawing as the job left it, saved to a file.
        static XElement Saved()
        {
            string path = Path.Combine(Path.GetTempPath(), "elevation-jobs.xml");
            Host.Database.Save(path);
            return XDocument.Load(path).Root;
        }

        static XElement Part(XElement drawing, string handle) => drawing.Elements().First(e => (string)e.Attribute("Handle") == handle);

        static double[] Point(XElement drawing, string handle, string attribute) =>
            ((string)Part(drawing, handle).Attribute(attribute)).Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();

        static object Call(string method, params object[] args) =>
            typeof(PipeNetworkToolsCommands).GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, args);

        // The dialogs' WPF types do not load under Mono: those commands run up to their dialog and stop there.
        static void AssertStopsAtTheDialog(string output) => Assert.Contains("Could not load file or assembly 'Presentation", output);

        // The elevation proposed from S2's first pipe is its bottom (settings' default); both pipes' ends at S2 take the typed one.
        [Fact]
        public void AdjustConnectedPipesElevGivesThePipesAtAStructureOneElevation()
        {
            string output = Host.Run("network.xml", "MELMEVEX_AdjustConnectedPipesElev\n142\n\n97.5\n");
            Assert.Contains("<97.65>", output);
            var drawing = Saved();
            Assert.Equal(97.7, Point(drawing, "144", "End")[2], 6);
            Assert.Equal(97.7, Point(drawing, "145", "Start")[2], 6);
        }

        // Bottom of the wall at the surface plus the offsets: P1's start 101.1 - 2 + 0.2, its end 101.5 - 2.5 + 0.2.
        [Fact]
        public void AdjustPipeElevationsToSurfaceSetsThePipeEndsFromTheSurface()
        {
            string output = Host.Run("network.xml", "MELMEVEX_AdjustPipeElevationsToSurface\n\n144\n\nNo\n-2\n-2.5\n120\n");
            Assert.Contains("2 pipe elevation(s) adjusted", output);
            var drawing = Saved();
            Assert.Equal(99.3, Point(drawing, "144", "Start")[2], 6);
            Assert.Equal(99.2, Point(drawing, "144", "End")[2], 6);
            Assert.Equal(99.6, Point(drawing, "145", "End")[2], 6);
        }

        // daylight.xml: P1 rises 1.5 over 40 m; picked near its end, it runs on along its grade until its invert meets EG (x = 73.64), and S2 moves with it.
        [Fact]
        public void DaylightPipeToSurfaceExtendsThePipeEndToTheSurface()
        {
            string output = Host.Run("daylight.xml", "MELMEVEX_DaylightPipeToSurface\n144 45,50\n120\n");
            Assert.Contains("The pipe was extended by 23.653", output);
            var drawing = Saved();
            var end = Point(drawing, "144", "End");
            Assert.Equal(50 + 0.65 / 0.0275, end[0], 6);
            Assert.Equal(100 + 0.01 * end[0] + 1 + 0.15, end[2], 6);
            Assert.Equal(end[0], Point(drawing, "142", "Location")[0], 6);
        }

        [Fact]
        public void SetRimElevationsSetsTheRimOfAllStructures()
        {
            string output = Host.Run("network.xml", "MELMEVEX_SetRimElevations\nAll\n\n141\n\nNo\n102.5\n");
            Assert.Contains("Structure S3 Rim Elevation Set To: 102.5", output);
            var drawing = Saved();
            Assert.All(new[] { "141", "142", "143" }, h => Assert.Equal("102.5", (string)Part(drawing, h).Attribute("Rim")));
        }

        // 20 m down P1 from 98.15 at 0.75 %: the centreline (settings' default) at precision 0; the leader
        // runs 1 unit (landing at scale 1) at 45 degrees from the point on the pipe.
        [Fact]
        public void LabelPipeElevationLabelsTheElevationAtThePickedPoint()
        {
            Host.Run("network.xml", "MELMEVEX_LabelPipeElevation\n144\n30,52\n");
            var leader = Saved().Elements("MLeader").Single();
            Assert.Equal("CL: 98", (string)leader.Attribute("Contents"));
            var text = ((string)leader.Attribute("TextLocation")).Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            Assert.Equal(30 + Math.Sqrt(0.5), text[0], 6);
            Assert.Equal(50 + Math.Sqrt(0.5), text[1], 6);
        }

        // Path S1 to S3: the pipes' lines, trimmed at the structures' inside walls, are joined across S2 into one.
        [Fact]
        public void FeatureLineFromPipesJoinsTheLinesOfAPath()
        {
            Host.Run("network.xml", "MELMEVEX_FeatureLineFromPipes\nPath\n141\n143\nNo\n");
            Assert.Equal(new[] { "10.6,50", "49.4,50", "50.6,50", "89.4,50" }, Saved().Elements("FeatureLine").Single().Elements("Point").Select(p => string.Join(",", ((string)p.Attribute("P")).Split(',').Take(2))));
        }

        [Fact]
        public void PnptAssignPipeSlopeValuesStoresTheSlopeOnThePipes()
        {
            Host.Run("network.xml", "MELMEVEX_PnptAssignPipeSlopeValues\nMultiple\n144 145\n\nNo\n0.02\n");
            var appData = PipeNetworkToolsCommands.appDataObject.appData;
            Assert.Equal("0.02", GenPipeNetworkFunctions.XDATAGetAssociatedPipeSlope(Id(0x144), appData));
            Assert.Equal("0.02", GenPipeNetworkFunctions.XDATAGetAssociatedPipeSlope(Id(0x145), appData));
        }

        [Fact]
        public void PnptAssignStructureDropValuesStoresTheDropOnTheStructure()
        {
            Host.Run("network.xml", "MELMEVEX_PnptAssignStructureDropValues\nMultiple\n142\n\nNo\n0.05\n");
            Assert.Equal("0.05", GenPipeNetworkFunctions.XDATAGetStructureDrop(Id(0x142), PipeNetworkToolsCommands.appDataObject.appData));
        }

        // The skip mark is written beside a drop already on S2, under its own application name.
        [Fact]
        public void PnptAssignStructureSkipsMarksTheStructuresAndKeepsTheirDrop()
        {
            Host.Run("network.xml", "MELMEVEX_PnptAssignStructureDropValues\nMultiple\n142\n\nNo\n0.05\nMELMEVEX_PnptAssignStructureSkips\nMultiple\n142 143\n\nNo\n");
            var appData = PipeNetworkToolsCommands.appDataObject.appData;
            Assert.True(GenPipeNetworkFunctions.CheckForSkipXData(Id(0x143), appData));
            Assert.True(GenPipeNetworkFunctions.CheckForSkipXData(Id(0x142), appData));
            Assert.False(GenPipeNetworkFunctions.CheckForSkipXData(Id(0x141), appData));
            Assert.Equal("0.05", GenPipeNetworkFunctions.XDATAGetStructureDrop(Id(0x142), appData));
        }

        // The dialog hands on the name, layer, style and label set; the profile runs through the inverts (settings' default) at the manhole walls.
        [Fact]
        public void CreateProfileOfPipesPutsPvisAtTheInvertsOnTheStructureWalls()
        {
            AssertStopsAtTheDialog(Host.Run("network.xml", "MELMEVEX_CreateProfileOfPipes\n132\n\n141\n143\nNo\n"));
            using (var tr = Host.Database.TransactionManager.StartTransaction())
            {
                var parts = new ObjectIdCollection(new[] { Id(0x141), Id(0x144), Id(0x142), Id(0x145), Id(0x143) });
                Assert.True((bool)Call("CreateProfileOfPipes", Application.DocumentManager.MdiActiveDocument.Editor, tr, tr.GetObject(Id(0x132), OpenMode.ForRead),
                    tr.GetObject(Id(0x130), OpenMode.ForRead), parts, "Storm", "0", "Existing Ground", "Standard", new SettingsCreateProfileOfPipes(), new SettingsGlobals()));
                tr.Commit();
            }
            var pvis = Saved().Elements("Profile").Single(e => (string)e.Attribute("Name") == "Storm").Elements("PVI")
                .Select(e => new[] { (double)e.Attribute("Station"), (double)e.Attribute("Elevation") }).ToList();
            Assert.Equal(new[] { 10.6, 49.4, 50.6, 89.4 }, pvis.Select(p => Math.Round(p[0], 6)));
            Assert.Equal(new[] { 97.9955, 97.7045, 97.6955, 97.4045 }, pvis.Select(p => Math.Round(p[1], 6)));
        }

        // A pipe that runs through its end structure (P2 ending at 91, past S3's centre) ends the profile at the wall it reaches first.
        [Fact]
        public void CreateProfileOfPipesEndsAtTheNearWallOfAnEndStructureThePipeRunsThrough()
        {
            Host.Run("network.xml", "");
            using (var tr = Host.Database.TransactionManager.StartTransaction())
            {
                ((Pipe)tr.GetObject(Id(0x145), OpenMode.ForWrite)).EndPoint = new Autodesk.AutoCAD.Geometry.Point3d(91, 50, 97.55);
                var parts = new ObjectIdCollection(new[] { Id(0x141), Id(0x144), Id(0x142), Id(0x145), Id(0x143) });
                Assert.True((bool)Call("CreateProfileOfPipes", Application.DocumentManager.MdiActiveDocument.Editor, tr, tr.GetObject(Id(0x132), OpenMode.ForRead),
                    tr.GetObject(Id(0x130), OpenMode.ForRead), parts, "Storm", "0", "Existing Ground", "Standard", new SettingsCreateProfileOfPipes(), new SettingsGlobals()));
                tr.Commit();
            }
            var stations = Saved().Elements("Profile").Single(e => (string)e.Attribute("Name") == "Storm").Elements("PVI").Select(e => Math.Round((double)e.Attribute("Station"), 6));
            Assert.Equal(new[] { 10.6, 49.4, 50.6, 89.4 }, stations);
        }

        // networks.xml: the Sanitary network's parts are not yet in the profile view; the host's ADDNETWORKPARTSTOPROF draws them.
        [Fact]
        public void DrawPartsInPViewAddsTheNetworksPartsToTheProfileView()
        {
            Host.Run("networks.xml", "MELMEVEX_DrawPartsInPView\nNetwork\n161\n\nNo\n132\n");
            var drawn = Saved().Elements("ProfileViewPart").Where(e => (string)e.Attribute("ProfileView") == "132").Select(e => (string)e.Attribute("ModelPart")).ToList();
            Assert.Equal(8, drawn.Count);
            Assert.Contains("161", drawn);
            Assert.Contains("163", drawn);
        }

        // The dialog hands on one structure and one pipe label standard; each picked part drawn in the view gets its label.
        [Fact]
        public void LabelProfileViewPartsLabelsThePickedPartsByTheStandards()
        {
            AssertStopsAtTheDialog(Host.Run("network.xml", "MELMEVEX_LabelProfileViewParts\n"));
            var settings = PipeNetworkToolsCommands.appDataObject.ReadSettings();
            var structure = (VmLabelProfileLabelStandard)new LabelStandard { ID = 1, LabelType = "Structure", StyleName = "Structure Profile", Placement = ListStrings.PlacementTop, GraphView = ListStrings.GraphViewFixed, AnchorVal = 6 };
            var pipe = (VmLabelProfileLabelStandard)new LabelStandard { ID = 2, LabelType = "Pipe", StyleName = "Pipe Profile" };
            Console.SetIn(new StringReader("132\nMultiple\n141 144\n\nNo\n"));
            Call("LabelProfileViewParts", settings, settings.GetSettingsByType(typeof(SettingsGeneral)), settings.GetSettingsByType(typeof(SettingsLabelProfileViewParts)),
                settings.GetSettingsByType(typeof(SettingsGlobals)), new[] { structure }, new[] { pipe });
            var drawing = Saved();
            var structureLabel = drawing.Elements("StructureProfileLabel").Single();
            Assert.Equal("141", (string)structureLabel.Attribute("Part"));
            Assert.Equal("FixedElevation", (string)structureLabel.Attribute("DimensionAnchorOption"));
            Assert.Equal("144", (string)drawing.Elements("PipeProfileLabel").Single().Attribute("Part"));
        }
    }
}
