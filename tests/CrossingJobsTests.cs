using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.AutoCAD.DatabaseServices;
using CysaVia;
using PipeNetworkToolsCore.Objects;
using Xunit;
using static PipeNetworkTools.Tests.NetworkJobsTests;

namespace PipeNetworkTools.Tests
{
    // The crossing label and table jobs on crossings.xml: labels 160 (C1, P1 x W1, number 1), 161 (C2, P2 x W2, number 2),
    // 162 (C3, P1 x W2, pipes that do not cross, no number); crossing table T1 drawn as table 170 lists 160 and 161.
    public class CrossingJobsTests
    {
        static string Text(long handle) => Open<MLeader>(handle).MText.Contents;

        static string Counter(long handle)
        {
            using (var rb = Open<MLeader>(handle).GetXDataForApplication("Pipe Network Tools"))
                return rb.AsArray().Select(v => v.Value.ToString()).LastOrDefault(v => v.StartsWith("COUNT|"));
        }

        [Fact]
        public void UpdateCrossingLabelsTablesWritesTheLabelsAndTheTable()
        {
            string output = Host.Run("crossings.xml", "MELMEVEX_UpdateCrossingLabelsTables\n");
            Assert.Contains("2 crossing labels updated.", output);
            Assert.Contains("1 crossing label was not updated.", output);
            // W1 invert 99.15 at the crossing, P1 97.85: clear distance 99.1 - 98.2 = 0.9 m.
            Assert.Contains("SEPARATION= 900mm", Text(0x160));
            var table = Open<Table>(0x170);
            Assert.Equal("1", table.Cells[2, 0].TextString);
            Assert.Equal("2", table.Cells[3, 0].TextString);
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
            Assert.Equal("COUNT|10", Counter(0x161));
            Assert.Equal("COUNT|11", Counter(0x160));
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
            string output = Host.Run("crossings.xml", "MELMEVEX_Legacy_UpdatePipeCrossingLabels\nIndividual\n162 160\n\n");
            Assert.Contains("1 crossing label deleted.", output);
            Assert.True(Host.Database.GetObjectId(false, new Handle(0x162), 0).IsErased);
            Assert.Contains("SEPARATION= 900mm", Text(0x160));
        }

        [Fact]
        public void CrossingLabelsTableGivesLabelsWithoutStyleTheLabelStylesMultileaderStyle()
        {
            Host.Run("crossings.xml", "MELMEVEX_CrossingLabelsTable\n");
            Assert.Equal(0x14, Open<MLeader>(0x162).MLeaderStyle.Handle.Value);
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
    }
}
