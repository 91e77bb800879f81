using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using PipeNetworkTools.UI;
using RaldaTia.Modules;
using Xunit;
using static PipeNetworkTools.Tests.NetworkJobsTests;

namespace PipeNetworkTools.Tests
{
    // The service connection jobs on services.xml: main pipe M1 144 (centreline 100 at x=0 falling to 99 at x=100), service L1 145
    // at x=40 (not connected) and L2 146 at x=60 (connected: adjustment 0.1, slope 0.02).
    public class ServiceJobsTests
    {
        // Default settings: elevations by NetworkCenterAlignment (centrelines meet), slopes as decimals.
        [Theory]
        [InlineData("0.02", 99.79997 + 0.02 * 19.5)]
        [InlineData("Ignore", 101.5)]
        public void ServiceConnectionElevSetsTheServicePipeFromTheMain(string slope, double end)
        {
            Host.Run("services.xml", "MELMEVEX_ServiceConnectionElev\n144\n145\n\n0.2\n" + slope + "\n");
            var l1 = Open<Pipe>(0x145);
            // The main's centreline at (40,0.5) is 100 - 40.003 * 0.01.
            Assert.Equal(99.79997, l1.StartPoint.Z, 4);
            Assert.Equal(end, l1.EndPoint.Z, 4);
            Assert.Equal("0.2", GenPipeNetworkFunctions.XDATAGetAssociatedServiceConnAdj(l1.ObjectId, Globals.AppData));
        }

        [Fact]
        public void UpdateServiceConnectionElevBringsTheConnectedPipesBackOntoTheirMain()
        {
            Host.Run("services.xml", "MELMEVEX_UpdateServiceConnectionElev\n");
            var l2 = Open<Pipe>(0x146);
            Assert.Equal(99.40003 + 0.1, l2.StartPoint.Z, 4);
            Assert.Equal(99.50003 + 0.02 * 20, l2.EndPoint.Z, 4);
            Assert.Equal(101.5, Open<Pipe>(0x145).EndPoint.Z, 4);
        }

        [Fact]
        public void ServicesTableCreatesATableOfThePickedConnections()
        {
            Host.Run("services.xml", "MELMEVEX_ServiceConnectionElev\n144\n145\n\n0.2\n0.02\nMELMEVEX_ServicesTable\nCreate\nMultiple\n145\n\n0,-10\n");
            var table = Open<Table>(0x152);
            Assert.Equal(new[] { new Handle(0x145) }, GenACADFunctions.XDATAGetServicesFromTable(table.ObjectId, Globals.AppData));
            Assert.Equal("Actual Service Slope (Decimal)", table.Cells[1, 0].TextString);
            Assert.Equal("0.02", table.Cells[2, 0].TextString);
        }

        // Opening services.xml while an empty drawing is active collects its connection with its main pipe, which the table reads.
        [Fact]
        public void ServicesTableOfAllShowsTheConnectionsCollectedAtOpen()
        {
            Host.Run(null, "");
            PipeNetworkToolsCore.Objects.ServiceConnections.Connections.Clear();
            Host.Run("services.xml", "MELMEVEX_ServicesTable\nCreate\nAll\n0,-10\n");
            Assert.Equal("0.03", Open<Table>(0x150).Cells[2, 0].TextString);
        }

        // The table of L1 and L2 is rebuilt after L2 was deleted, with L1 alone.
        [Fact]
        public void ServicesTableUpdateSkipsADeletedServicePipe()
        {
            string saved = Path.GetTempFileName();
            Host.Run("services.xml", "MELMEVEX_ServiceConnectionElev\n144\n145\n\n0.2\n0.02\nMELMEVEX_ServicesTable\nCreate\nMultiple\n145 146\n\n0,-10\nSAVEAS " + saved + "\n");
            File.WriteAllText(saved, Regex.Replace(File.ReadAllText(saved), "<Pipe Handle=\"146\".*?</Pipe>", "", RegexOptions.Singleline));
            PipeNetworkToolsCore.Objects.ServiceConnections.Connections.Clear();
            Assert.Contains("1 service table updated.", Host.Run(saved, "MELMEVEX_ServicesTable\nUpdate\nAll\n"));
        }

        // A manager palette row of a connection whose settings have no global settings shows its values with two decimals.
        [Fact]
        public void AServiceConnectionRowWithoutGlobalSettingsShowsTwoDecimals()
        {
            Host.Run("services.xml", "");
            var connection = new PipeNetworkToolsCore.Objects.ServiceConnection(Open<Pipe>(0x144).ObjectId, Open<Pipe>(0x146).ObjectId, PipeNetworkToolsCommands.appDataObject.ReadSettings(false, ""), Globals.AppData) { SettingsGlobals = null };
            var row = new PipeNetworkTools.UI.ViewModels.VmServiceConnection(connection);
            Assert.Equal(new[] { "99.40", "0.10", "0.02" }, new[] { row.MainPipeElevation, row.ConnectionAdjustment, row.ServiceSlopeValue });
        }

        // The manager palette's Remove button (WPF) calls these for the chosen rows.
        [Fact]
        public void RemovingTheServiceXDataEndsTheConnection()
        {
            Host.Run("services.xml", "");
            var l2 = Open<Pipe>(0x146).ObjectId;
            GenPipeNetworkFunctions.RemovePipeServiceXDATA(l2, Globals.AppData);
            GenPipeNetworkFunctions.RemovePipeSlopeXDATA(l2, Globals.AppData);
            Assert.False(GenPipeNetworkFunctions.CheckForXData(l2, false, true, true, false, false, Globals.AppData));
            Assert.Equal("n/a", GenPipeNetworkFunctions.XDATAGetAssociatedPipeSlope(l2, Globals.AppData));
        }
    }
}
