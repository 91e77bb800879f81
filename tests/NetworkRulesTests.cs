using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using PipeNetworkTools.NetworkQuantityLabel;
using PipeNetworkTools.UI;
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

        // Pipes are measured along their length in depth bands below the surface; structures count once in the band of their height.
        [Fact]
        public void QuantifiedNetworkTotalsPipeLengthsAndStructureDepths()
        {
            Host.Run("network.xml", "");
            var settings = new Settings.SettingsNetworkQuantityLbl { Surface = "EG", PipeLengthType = Settings.Enums.PipeLengthType.Center2D, MeasurePipeDepth = Settings.Enums.AlignMode.Centerline };
            var network = new QuantifiedNetwork(Id(0x140), RaldaTia.Modules.Globals.AppData);
            foreach (long h in new long[] { 0x141, 0x142, 0x143, 0x144, 0x145 })
                network.Add(new QuantifiedPart(RaldaTia.Modules.Globals.AppData, Id(h)));
            network.QuantifyParts(settings);
            Assert.Equal(3, network.Structures.Count);
            Assert.Equal(80, network.Pipes.Sum(p => p.Length), 6);
            Assert.Equal(80, network.Pipes.Sum(p => p.DepthData.Sum(d => d.Value)), 6);
            Assert.All(network.Structures, s => Assert.Equal(1, s.DepthData.Where(d => d.Key.Min == 3).Sum(d => d.Value)));
        }
    }
}
