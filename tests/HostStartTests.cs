using System.Diagnostics;
using System.IO;
using Xunit;

namespace PipeNetworkTools.Tests
{
    public class HostStartTests
    {
        [Fact]
        public void UnknownCommandIsAnswered()
        {
            string output = ConsoleHost.Run("NOSUCHCOMMAND\n");
            Assert.Contains("Unknown command \"NOSUCHCOMMAND\"", output);
        }
    }
}
