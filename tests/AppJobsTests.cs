using System.IO;
using System.Reflection;
using Autodesk.Windows;
using Settings;
using Xunit;

namespace PipeNetworkTools.Tests
{
    // MELMEVEX_PnptAbout (Dlg_About), MELMEVEX_PnptSupport (WPF controls in the support palette) and
    // MELMEVEX_PnptResetPalette (the palette set's WPF fields) cross WPF at once and are not run here;
    // MELMEVEX_PnptSettings is followed past its dialog in SettingsTests.
    public class AppJobsTests
    {
        [Fact]
        public void HelpOpensTheHelpPageShippedBesideThePlugIn()
        {
            string output = Host.Run("network.xml", "MELMEVEX_PnptHelp\n");
            string page = PipeNetworkToolsCommands.GetHelpFileLocation().LocalPath;
            Assert.Contains("Help: " + page, output);
            Assert.True(File.Exists(page));
        }

        [Fact]
        public void UpdatesTellsTheInstalledProductAndVersion()
        {
            string output = Host.Run("network.xml", "MELMEVEX_PnptUpdates\n");
            Assert.Contains("Checks for updates of Pipe Network Productivity Tools.", output);
            Assert.Contains("Installed version: " + typeof(PipeNetworkToolsApp).Assembly.GetName().Version, output);
        }

        // The host's ribbon builds the tab at start-up (its panels' buttons carry WPF images, so not here); the tab is made as GetRibbonTab makes it.
        static RibbonTab RibbonTab()
        {
            Host.Run("network.xml", "");
            typeof(PipeNetworkToolsCommands).GetMethod("GetRibbonTab", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(new PipeNetworkToolsCommands(), null);
            return (RibbonTab)typeof(PipeNetworkToolsCommands).GetField("melmevexRibbonTab", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        }

        [Fact]
        public void RibbonHidesAndShowsTheTab()
        {
            var tab = RibbonTab();
            Host.Run("network.xml", "MELMEVEX_PnptRibbon\n");
            Assert.False(tab.IsVisible);
            Host.Run("network.xml", "MELMEVEX_PnptRibbon\n");
            Assert.True(tab.IsVisible);
        }

        // No command is listed as new (no VersionUpdates.xml beside the plug-in), so the markers end off and that is saved.
        [Fact]
        public void ToggleUpdateIdentifierSavesTheMarkersState()
        {
            RibbonTab();
            PipeNetworkToolsCommands.settingsRibbon.ShowCommandUpdates = true;
            File.Delete(PipeNetworkToolsCommands.settingsCollection.FileName);
            Host.Run("network.xml", "MELMEVEX_PnptToggleUpdateIdentifier\n");
            var saved = new SettingsCollection(PipeNetworkToolsCommands.settingsCollection.FileName);
            Assert.False(((SettingsPNTStartup)saved.GetSettingsByType(typeof(SettingsPNTStartup))).ShowCommandUpdates);
        }

        // Ungated: from the console host, whose licence is not a network one; the host id utility's stand-in is started.
        [Theory]
        [InlineData("MELMEVEX_PnptNetworkBorrowLicense", "This is not a network licence.")]
        [InlineData("MELMEVEX_PnptNetworkLicenseWhoHas", "This is not a network licence.")]
        [InlineData("MELMEVEX_PnptStandaloneHostId", "Host ID: ")]
        public void LicenceUtilityCommandsAnswerFromTheConsoleHost(string command, string message)
        {
            Assert.Contains(message, ConsoleHost.Run(command + "\n"));
        }
    }
}
