using System.IO;
using System.Xml.Linq;
using Xunit;

namespace PipeNetworkTools.Tests
{
    public class LicenceTests
    {
        [Fact]
        public void GatedCommandIsRefusedFromTheConsoleHostAndChangesNothing()
        {
            string saved = Path.Combine(Path.GetTempPath(), "licence-refused.xml");
            string output = ConsoleHost.Run("MELMEVEX_RaiseLowerPipes\nSAVEAS " + saved + "\n", Path.Combine(ConsoleHost.OutBin, "..", "..", "tests", "Data", "network.xml"));
            Assert.Contains("no license server is available", output);
            Assert.Contains("An error has occurred with your license.", output);
            Assert.Equal("98.15", PipeStart(saved, "P1").Split(',')[2]);
        }

        static string PipeStart(string drawing, string name)
        {
            foreach (var e in XDocument.Load(drawing).Root.Elements("Pipe"))
                if ((string)e.Attribute("Name") == name) return (string)e.Attribute("Start");
            return null;
        }
    }
}
