/*
 * Checks the licence gate from several sides. A gated command run through the console host is
 * refused with the licence library's messages and leaves the saved drawing unchanged. The refusal
 * advice depends on the licence setting found in a redirected Mono registry. Beta expiry is
 * checked before the checkout, and an expiring beta is announced ahead of it. Captured swaps
 * Console.Out for a StringWriter and restores it, and PipeStart reads a pipe's Start attribute
 * from a saved XML drawing.
 */
using System;
using System.IO;
using System.Xml.Linq;
using FlexLicense;
using Xunit;

namespace PipeNetworkTools.Tests
{
    public class LicenceTests
    {
        [Fact]
        public void GatedCommandIsRefusedFromTheConsoleHostAndChangesNothing()
        {
            // SAVEAS writes the drawing after the refused command, so the file shows whether
            // anything changed.
            string saved = Path.Combine(Path.GetTempPath(), "licence-refused.xml");
            string output = ConsoleHost.Run("MELMEVEX_RaiseLowerPipes\nSAVEAS " + saved + "\n", Path.Combine(ConsoleHost.OutBin, "..", "..", "tests", "Data", "network.xml"));
            Assert.Contains("no license server is available", output);
            Assert.Contains("An error has occurred with your license.", output);
            // Start is stored as x,y,z, and a z of 98.15 is P1's unchanged centre.
            Assert.Equal("98.15", PipeStart(saved, "P1").Split(',')[2]);
        }

        // The licence type comes from the registry value FLEXRTC_LICENSE_FILE (Mono keeps the registry in
        // files under $HOME/.mono/registry): a folder that exists is a standalone licence, anything else a server.
        [Theory]
        [InlineData(true, "Cannot find license. Please check registry key FLEXRTC_License_File")]
        [InlineData(false, "An unexpected licensing error has occurred. Please contact")]
        public void RefusalAdviceFollowsTheLicenceTypeInTheRegistry(bool folder, string advice)
        {
            // Builds a throwaway home folder with the file layout Mono uses for CurrentUser
            // registry keys.
            string home = Path.Combine(Path.GetTempPath(), "licence-home");
            string key = Path.Combine(home, ".mono", "registry", "CurrentUser", "software", "flexlm license manager");
            Directory.CreateDirectory(key);
            new XElement("values", new XElement("value", new XAttribute("name", "FLEXRTC_LICENSE_FILE"), new XAttribute("type", "string"),
                folder ? home : "27000@licence-server")).Save(Path.Combine(key, "values.xml"));
            string oldHome = Environment.GetEnvironmentVariable("HOME");
            // HOME is redirected for the run so this registry is read, and it is restored in
            // finally.
            Environment.SetEnvironmentVariable("HOME", home);
            try
            {
                string output = ConsoleHost.Run("MELMEVEX_RaiseLowerPipes\n");
                Assert.Contains(advice, output);
            }
            finally { Environment.SetEnvironmentVariable("HOME", oldHome); }
        }

        [Fact]
        public void ExpiredBetaIsRefusedBeforeAnyCheckout()
        {
            FlexAppData appData = new PipeNetworkFlexAppData("Pipe Network Tools", "PNPT", true, DateTime.Now.AddDays(-1), "9.1");
            // allow starts as true, so the assert below shows that GetLicense clears it.
            FlexAppProgram.allow = true;

            string output = Captured(() => Assert.False(new FlexAppProgram().GetLicense(ref appData)));

            Assert.False(FlexAppProgram.allow);
            Assert.Contains("Beta version 9.1 of Pipe Network Tools expired on", output);
            // The absence of the server message shows the expiry refusal came before any checkout.
            Assert.DoesNotContain("no license server", output);
        }

        [Fact]
        public void BetaExpiringSoonIsToldBeforeTheCheckout()
        {
            // The checkout reaches the licence library's stand-in beside the test assembly (copied there by Tests.csproj).
            FlexAppData appData = new PipeNetworkFlexAppData("Pipe Network Tools", "PNPT", true, DateTime.Now.AddDays(5), "9.1");
            FlexAppProgram.allow = false;

            string output = Captured(() => Assert.False(new FlexAppProgram().GetLicense(ref appData)));

            // A date five days ahead marks the beta as expiring, and the notice is printed before
            // the checkout fails.
            Assert.True(appData.IsBetaExpiring);
            Assert.Contains("Beta version 9.1 of Pipe Network Tools expires on", output);
            Assert.Contains("no license server is available", output);
        }

        static string Captured(Action action)
        {
            var output = new StringWriter();
            var oldOut = Console.Out;
            Console.SetOut(output);
            try { action(); }
            finally { Console.SetOut(oldOut); }
            return output.ToString();
        }

        /// <summary>
        /// Returns null when no pipe has that name, which would make the Split in the first test
        /// throw.
        /// </summary>
        static string PipeStart(string drawing, string name)
        {
            foreach (var e in XDocument.Load(drawing).Root.Elements("Pipe"))
                if ((string)e.Attribute("Name") == name) return (string)e.Attribute("Start");
            return null;
        }
    }
}
