using System.Collections;
using System.IO;
using System.Linq;
using System.Resources;
using System.Xml.Linq;
using IxdaNo;
using Microsoft.Win32;
using Xunit;

namespace PipeNetworkTools.Tests
{
    // The network licence usage program (008): its view model NetworkData runs here (its WPF window does not), with the
    // licence tool's stand-in (stubs/LmUtil) beside it, which answers every server as down.
    public class NetworkLicenseUsageTests
    {
        const string Key = @"HKEY_CURRENT_USER\SOFTWARE\FLEXlm License Manager", Name = "FLEXRTC_LICENSE_FILE";

        [Fact]
        public void ServersComeFromTheRegistryAndStayInStepWithIt()
        {
            object old = Registry.GetValue(Key, Name, null);
            Registry.SetValue(Key, Name, "27000@lic1;;27001@lic2");
            try
            {
                var data = new NetworkData();
                Assert.Equal(new[] { "27000@lic1", "27001@lic2" }, data.Servers.Select(s => s.ToString()));

                data.RefreshAll.Execute(null);
                Assert.Equal("Some servers failed to be refreshed: 27000@lic1, 27001@lic2", data.StatusUpdate);
                Assert.Empty(data.Products);

                data.RememberServer = true;
                data.RemoveServer.Execute(data.Servers[0]);
                Assert.Equal(";27001@lic2", Registry.GetValue(Key, Name, null));
                Assert.Equal("27001@lic2", new NetworkData().Servers.Single().ToString());

                // A server added while Remember was off is not stored: removing it keeps the stored ones.
                var unsaved = new Server("lic3", "27003");
                var saved = new Server("lic4", "27004");
                data.Servers.Add(unsaved);
                data.Servers.Add(saved);
                data.SaveServerToRegistry(saved);
                data.RemoveServer.Execute(unsaved);
                Assert.Equal(";27001@lic2;27004@lic4", Registry.GetValue(Key, Name, null));
            }
            finally
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\FLEXlm License Manager", true))
                {
                    if (old == null) key.DeleteValue(Name, false);
                    else key.SetValue(Name, old);
                    key.Flush();
                }
            }
        }

        // With a network licence in the registry (a console host of its own, whose HOME holds Mono's registry), the
        // commands find their utilities in Licensing/Network and start them: the usage program stops at its WPF start
        // under Mono, the borrowing utility's stand-in is refused by the licence server.
        [Theory]
        [InlineData("MELMEVEX_PnptNetworkLicenseWhoHas", "The entry point method could not be loaded due to Could not load file or assembly 'PresentationFramework")]
        [InlineData("MELMEVEX_PnptNetworkBorrowLicense", "Cannot borrow a licence from 27000@licence-server")]
        public void NetworkLicenceCommandsStartTheirUtilities(string command, string answer)
        {
            string home = Path.Combine(Path.GetTempPath(), "network-licence-home");
            string key = Path.Combine(home, ".mono", "registry", "CurrentUser", "software", "flexlm license manager");
            Directory.CreateDirectory(key);
            new XElement("values", new XElement("value", new XAttribute("name", Name), new XAttribute("type", "string"), "27000@licence-server"))
                .Save(Path.Combine(key, "values.xml"));
            string output = ConsoleHost.Run(command + "\n", home: home);
            Assert.Contains(answer, output);
            Assert.DoesNotContain("Unable to locate the program.", output);
        }

        // App.xaml starts UI/MainWindow.xaml: the compiled pages must be stored under their folder, where WPF looks.
        [Fact]
        public void ThePagesAreStoredWhereAppXamlLooksForThem()
        {
            using (var pages = new ResourceReader(typeof(NetworkData).Assembly.GetManifestResourceStream("MELMEVEX_Flexera-NetworkWhoHas.g.resources")))
                Assert.Equal(new[] { "ui/helpwindow.baml", "ui/mainwindow.baml" }, pages.Cast<DictionaryEntry>().Select(e => (string)e.Key).OrderBy(k => k));
        }
    }
}
