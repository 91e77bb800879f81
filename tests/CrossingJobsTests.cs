using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using CysaVia;
using LorroRen.Interfaces.Styles;
using PipeNetworkToolsCore.Objects;
using PipeNetworkToolsCore.Objects.Labels;
using Settings;
using Xunit;
using static PipeNetworkTools.Tests.NetworkJobsTests;

namespace PipeNetworkTools.Tests
{
    // The crossing label and table jobs on crossings.xml: labels 160 (C1, P1 x W1, number 1), 161 (C2, P2 x W2, number 2),
    // 162 (C3, P1 x W2, pipes that do not cross, no number); crossing table T1 drawn as table 170 lists 160 and 161.
    public class CrossingJobsTests
    {
        static string Text(long handle) => Open<MLeader>(handle).MText.Contents;

        static string Data(long handle, string key)
        {
            using (var rb = Open<MLeader>(handle).GetXDataForApplication("Pipe Network Tools"))
                return rb.AsArray().Select(v => v.Value.ToString()).LastOrDefault(v => v.StartsWith(key + "|"));
        }

        [Fact]
        public void UpdateCrossingLabelsTablesWritesTheLabelsAndTheTable()
        {
            string output = Host.Run("crossings.xml", "MELMEVEX_UpdateCrossingLabelsTables\n");
            Assert.Contains("2 crossing labels updated.", output);
            Assert.Contains("1 crossing label was not updated.", output);
            // W1 invert 99.15 at the crossing, P1 97.85: clear distance 99.1 - 98.2 = 0.9 m.
            Assert.Contains("SEPARATION= 900mm", Text(0x160));
            Assert.Contains("300mm PVC FL=99.15", Text(0x160));
            Assert.Contains("300mm CONCRETE FL=97.85", Text(0x160));
            // 161's alignment Short ends before its crossing: no station, and the update goes on.
            Assert.Contains("STA. ???", Text(0x161));
            var table = Open<Table>(0x170);
            Assert.Equal("1", table.Cells[2, 0].TextString);
            Assert.Equal("2", table.Cells[3, 0].TextString);
            // EG at (30,50): 100 + 0.3 + 1.0.
            Assert.Equal("101.30", table.Cells[2, 3].TextString);
        }

        [Fact]
        public void RemovePipeCrossingLabelsErasesEveryLabelAfterTheConfirmation()
        {
            Host.Run("crossings.xml", "MELMEVEX_RemovePipeCrossingLabels\nYes\n");
            Assert.True(new[] { 0x160, 0x161, 0x162 }.All(h => Host.Database.GetObjectId(false, new Handle(h), 0).IsErased));
            Assert.Empty(CysaVia.CysaVia.CrossingsCollection.OfType<PipeCrossing>().SelectMany(c => c.CrossingLabels));
        }

        [Fact]
        public void RenumberPipeCrossingLabelsNumbersThePickedLabelsFromTheStartValue()
        {
            Host.Run("crossings.xml", "MELMEVEX_RenumberPipeCrossingLabels\n10\n161 160\n\nExit\n\n");
            Assert.Equal("COUNT|10", Data(0x161, "COUNT"));
            Assert.Equal("COUNT|11", Data(0x160, "COUNT"));
            Assert.StartsWith("CROSSING 11", Text(0x160));
        }

        [Fact]
        public void LegacyUpdateAllCountsTheLabelsItUpdates()
        {
            Assert.Contains("2 crossing labels updated.", Host.Run("crossings.xml", "MELMEVEX_Legacy_UpdatePipeCrossingLabels\nAll\n"));
        }

        [Fact]
        public void LegacyUpdateDeletesTheLabelOfPipesThatNoLongerCross()
        {
            // 162 is numbered 3 first: the removal message names that number.
            string output = Host.Run("crossings.xml", "MELMEVEX_RenumberPipeCrossingLabels\n3\n162\n\nExit\n\nMELMEVEX_Legacy_UpdatePipeCrossingLabels\nIndividual\n162 160\n\n");
            Assert.Contains("The crossing of P1 and W2 (label 3) was removed", output);
            Assert.Contains("1 crossing label deleted.", output);
            Assert.True(Host.Database.GetObjectId(false, new Handle(0x162), 0).IsErased);
            Assert.Contains("SEPARATION= 900mm", Text(0x160));
        }

        // Uncounted crossings numbered from 5: C1's label, renumbered to 0, skips 5 (C3) and 6 (C2), whatever the crossings' order.
        [Fact]
        public void LegacyUpdateGivesAnUncountedLabelANumberNotInUse()
        {
            Host.Run("crossings.xml", "");
            var settings = PipeNetworkToolsCommands.appDataObject.ReadSettings(true, "");
            byte[] saved = File.ReadAllBytes(settings.FileName);
            var label = (SettingsCrossingPipeLabel)settings.GetSettingsByType(typeof(SettingsCrossingPipeLabel));
            label.LabelCounter = 5;
            label.CountCrossings = label.AddUncountedCrossings = true;
            settings.WriteSettingsFile();
            try { Host.Run("crossings.xml", "MELMEVEX_RenumberPipeCrossingLabels\n5\n162 161\n\nExit\n\nMELMEVEX_RenumberPipeCrossingLabels\n0\n160\n\nExit\n\nMELMEVEX_Legacy_UpdatePipeCrossingLabels\nIndividual\n160\n\n"); }
            finally { File.WriteAllBytes(settings.FileName, saved); }
            Assert.Equal("COUNT|7", Data(0x160, "COUNT"));
        }

        // The table lists every label by number (162 without one first); Water lowered 0.5 m moves W1's invert at 160 to 98.65.
        [Fact]
        public void CrossingLabelsTableDrawsATableThatUpdateCrossingTablesRewrites()
        {
            string saved = Path.GetTempFileName();
            Host.Run("crossings.xml", "MELMEVEX_CrossingLabelsTable\n0,-100\nSAVEAS " + saved + "\n");
            Assert.Equal(0x14, Open<MLeader>(0x162).MLeaderStyle.Handle.Value);
            Host.Run(saved, "MELMEVEX_RaiseLowerPipes\nNetwork\n146\n\nNo\n-0.5\nMELMEVEX_UpdateCrossingLabelsTables\n");
            var table = Open<Table>(CysaVia.CysaVia.CrossingTableCollection.OfType<PipeCrossingTable>().Single(t => t.Name != "T1").TableHandle);
            Assert.Equal(new Point3d(0, -100, 0), table.Position);
            Assert.EndsWith("FL=98.65", table.Cells[3, 4].TextString);
            // 160 has no alignment: its station shows the column's invalid text.
            Assert.Equal("N/A", table.Cells[3, 1].TextString);
        }

        // The command asks for the labels' surface and alignment, then stops at its window (WPF); the work after it is run with
        // the networks and options the window hands on.
        [Fact]
        public void LabelPipeCrossingsLabelsEachNewCrossingOfTheChosenNetworks()
        {
            Assert.Matches(@"Command: MELMEVEX_LabelPipeCrossings\s+Select the reference surface.*: 120\s+Select the reference alignment.*: 130\s+Exception: [^\n]*'PresentationFramework,",
                Host.Run("crossingpipes.xml", "MELMEVEX_LabelPipeCrossings\n120\n130\n"));
            var settings = new SettingsCrossingPipeLabel { CountCrossings = true };
            var work = typeof(PipeNetworkToolsCommands).GetMethod("LabelPipeCrossings", BindingFlags.Instance | BindingFlags.NonPublic);
            var networks = new List<string> { "Storm", "Water" };
            Assert.Equal(2, work.Invoke(new PipeNetworkToolsCommands(), new object[] { networks, true, true, settings }));
            Assert.Equal(0, work.Invoke(new PipeNetworkToolsCommands(), new object[] { networks, true, true, settings }));
            CysaVia.CysaVia.CrossingsCollection.InvalidateCache();
            var labels = CysaVia.CysaVia.CrossingsCollection.OfType<PipeCrossing>().Select(c => c.CrossingLabels.Single()).OrderBy(l => l.CrossingNumber).ToList();
            Assert.Equal(new[] { 1, 2 }, labels.Select(l => l.CrossingNumber));
            Assert.StartsWith("CROSSING 1", Text(labels[0].ID));
            Assert.Contains("300mm PVC FL=99.15", Text(labels[0].ID));
            Assert.Contains("300mm CONCRETE FL=97.85", Text(labels[0].ID));
            // Each new label takes the surface and alignment asked for before the window.
            Assert.Contains("STA. 30.00  MAIN", Text(labels[0].ID));
            Assert.Equal("SURF|120", Data(labels[0].ID, "SURF"));
        }

        // The editor is a WPF dialog; what it hands on is a changed label, which the command writes back with Update.
        [Fact]
        public void CrossingLabelsEditorWritesBackTheCrossingsTheDialogChanged()
        {
            Host.Run("crossings.xml", "");
            var crossing = CysaVia.CysaVia.CrossingsCollection.OfType<PipeCrossing>().Single(c => c.Name == "C1");
            crossing.CrossingLabels[0].CrossingNumber = 7;
            Assert.Contains(crossing.CrossingLabels, x => x.IsModified);
            CysaVia.CysaVia.CrossingsCollection.Update(crossing);
            CysaVia.CysaVia.CrossingsCollection.InvalidateCache();
            Assert.Equal(7, CysaVia.CysaVia.CrossingsCollection.OfType<PipeCrossing>().Single(c => c.Name == "C1").CrossingLabels.Single().CrossingNumber);
        }

        // The editor and palette hand on the surface, alignment and style chosen for a label; the label's data and its crossing's record keep them.
        [Fact]
        public void ChosenSurfaceAlignmentAndStyleReachTheDrawing()
        {
            Host.Run("crossings.xml", "");
            var crossing = CysaVia.CysaVia.CrossingsCollection.OfType<PipeCrossing>().Single(c => c.Name == "C2");
            var label = crossing.CrossingLabels.Single();
            // As the editor's SelectedSurface/SelectedAlignment take them from the drawing by name (its view model needs WPF).
            label.Surface = RaldaTia.Modules.Globals.Drawing.Surfaces.First(s => s.Name == "EG");
            label.Alignment = RaldaTia.Modules.Globals.Drawing.Alignments.First(a => a.Name == "Main");
            label.Style = StylesCollections.CrossingLabelStylesCollection.OfType<ICrossingLabelStyle>().First(s => s.Name == "Conflict");
            Assert.True(label.IsModified);
            // The editor's columns at C2 (70,50): EG 100 + 0.7 + 1.0; Main along y = 0, the crossing 50 to its left.
            Assert.Equal(101.7, label.Surface.ElevationAtLocation(crossing.CrossingLocation), 9);
            Assert.Equal(System.Tuple.Create(70.0, -50.0), label.Alignment.StationOffsetAtPoint(crossing.CrossingLocation));
            CysaVia.CysaVia.CrossingsCollection.Update(crossing);
            CysaVia.CysaVia.CrossingsCollection.InvalidateCache();
            var reloaded = CysaVia.CysaVia.CrossingsCollection.OfType<PipeCrossing>().Single(c => c.Name == "C2").CrossingLabels.Single();
            Assert.Equal(new[] { "EG", "Main" }, new[] { reloaded.Surface?.Name, reloaded.Alignment?.Name });
            Assert.True(reloaded.Update());
            Assert.Equal("SURF|120", Data(0x161, "SURF"));
            Assert.StartsWith("!!!CROSSING CONFLICT!!!", Text(0x161));
            Assert.Contains("STA. 70.00 MAIN", Text(0x161));
        }

        // Export and import take their file from a file dialog; the test hands the path to the code behind it.
        [Fact]
        public void CrossingStylesRoundTripThroughXmlAndAddRenamedCopies()
        {
            Host.Run("crossings.xml", "");
            string labels = Path.GetTempFileName(), tables = Path.GetTempFileName();
            Assert.True(StylesCollections.CrossingLabelStylesCollection.ExportAsXML(labels));
            Assert.True(StylesCollections.CrossingTableStylesCollection.ExportAsXML(tables));
            using (var sr = new StreamReader(labels))
                StylesCollections.CrossingLabelStylesCollection = new XmlSerializer(typeof(CrossingLabelStylesCollection)).Deserialize(sr) as CrossingLabelStylesCollection;
            using (var sr = new StreamReader(tables))
                StylesCollections.CrossingTableStylesCollection = new XmlSerializer(typeof(CrossingTableStylesCollection)).Deserialize(sr) as CrossingTableStylesCollection;
            StylesCollections.LoadCollections();
            Assert.Equal(new[] { "Standard", "Conflict", "Proximity", "Standard - (1)", "Conflict - (1)", "Proximity - (1)" },
                StylesCollections.CrossingLabelStylesCollection.Select(s => s.Name));
            Assert.Equal(new[] { "Standard", "Standard - (1)" }, StylesCollections.CrossingTableStylesCollection.Select(s => s.Name));
        }

        // A crossing table style set to no sorting (column 0) keeps it when stored in the drawing and read back.
        [Fact]
        public void CrossingTableStyleWithoutSortingIsReadBackUnsorted()
        {
            Host.Run("crossings.xml", "");
            var style = StylesCollections.CrossingTableStylesCollection.OfType<BelteRix.TableStyle>().First();
            style.SortDataByColumnNumber = 0;
            StylesCollections.CrossingTableStylesCollection.Update(style);
            StylesCollections.CrossingTableStylesCollection.InvalidateCache();
            Assert.Equal(0, StylesCollections.CrossingTableStylesCollection.OfType<BelteRix.TableStyle>().First().SortDataByColumnNumber);
        }

        // A file exported from a drawing without label expressions holds an empty Expressions element.
        [Fact]
        public void CrossingStylesImportAFileWithoutExpressions()
        {
            Host.Run("crossings.xml", "");
            string labels = Path.GetTempFileName(), tables = Path.GetTempFileName();
            Assert.True(StylesCollections.CrossingLabelStylesCollection.ExportAsXML(labels));
            Assert.True(StylesCollections.CrossingTableStylesCollection.ExportAsXML(tables));
            foreach (var file in new[] { labels, tables })
                File.WriteAllText(file, System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(file), "<Expressions>.*</Expressions>", "<Expressions />", System.Text.RegularExpressions.RegexOptions.Singleline));
            using (var sr = new StreamReader(labels))
                StylesCollections.CrossingLabelStylesCollection = new XmlSerializer(typeof(CrossingLabelStylesCollection)).Deserialize(sr) as CrossingLabelStylesCollection;
            using (var sr = new StreamReader(tables))
                StylesCollections.CrossingTableStylesCollection = new XmlSerializer(typeof(CrossingTableStylesCollection)).Deserialize(sr) as CrossingTableStylesCollection;
            StylesCollections.LoadCollections();
            Assert.Contains("Standard - (1)", StylesCollections.CrossingLabelStylesCollection.Select(s => s.Name));
            Assert.Contains("Standard - (1)", StylesCollections.CrossingTableStylesCollection.Select(s => s.Name));
        }
    }
}
