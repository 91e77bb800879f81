using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using PipeNetworkTools.UI;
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

        // MergeNetworks shows its network lists in WPF dialogs; the destination the list dialog hands on is looked up by name.
        [Fact]
        public void MergeNetworksFindsTheNetworkTheListDialogHandsOn()
        {
            Host.Run("networks.xml", "");
            Assert.Equal(new[] { "Sanitary", "Storm" }, GenPipeNetworkFunctions.GetPipeNetworkNamesInDwg(false).OrderBy(n => n));
            Assert.Equal(0x160, GenPipeNetworkFunctions.GetPipeNetworkIdByName("Sanitary").Handle.Value);
        }
    }
}
