using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using MELMEVEX_AppCoreResources.Api;
using MELMEVEX_Core.Modules;
using RenvaLia.ServiceConnections;
using Xunit;
using ServiceConnections = RenvaLia.Command.ServiceConnections;
using StructureReport = PipeNetworkStructureReport.StructureReport.StructureReport;

namespace PipeNetworkTools.Tests
{
    // The app-core library's API handshake as its callers use it: 009's commands encrypt the API name and start a command of
    // another plug-in assembly by name (ProxyApiCaller), which decrypts and compares it before it does anything.
    public class AppCoreTests
    {
        [Fact]
        public void ServiceConnectionCommandOfRenvaLiaRunsOnlyWithTheApiCode()
        {
            bool before = EraseOverrule.AskForErase;
            string output = Host.Run("network.xml", "Melmevex_BetaServiceConnectionsToggleDeletePrompt\n");
            Assert.Contains("Old value: " + before, output);
            Assert.Equal(!before, EraseOverrule.AskForErase);

            ServiceConnections.RunToggleDeletePromptCommand(Encryption.Encrypt(ExternalApiCodes.ExternalApiName, true, "another key"));
            ServiceConnections.RunToggleDeletePromptCommand(Encryption.Encrypt("another name", true, ExternalApiCodes.ExteralApiEncryption));
            ServiceConnections.RunToggleDeletePromptCommand("not a code");
            Assert.Equal(!before, EraseOverrule.AskForErase);
        }

        // network.xml stores no report settings, so past the check the report opens its settings window, which cannot show
        // here: an accepted call ends in the report step's own error message; a refused one returns before it, silently.
        [Fact]
        public void StructureDetailReportReachesTheReportAssemblyWhichChecksTheApiCode()
        {
            string output = Host.Run("network.xml", "MELMEVEX_StructureDetailReport\nMultiple\n141\n\nNo\n");
            Assert.Contains("Error Creating Reports", output);

            var structures = new List<ObjectId> { Host.Database.GetObjectId(false, new Handle(0x141), 0) };
            string refused = SlopeJobsTests.Type("", () => StructureReport.CreateApi(structures, Encryption.Encrypt("another name", true, ExternalApiCodes.ExteralApiEncryption)));
            Assert.Equal("", refused);
        }
    }
}
