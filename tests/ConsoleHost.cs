/*
 * Runs the CAD host under mono as a child process, types the given input into it and returns what
 * it printed. OutBin walks up from the test's base directory to find out/bin. Run passes an
 * optional drawing path and HOME, then returns standard output followed by standard error.
 */
using System.Diagnostics;
using System.IO;

namespace PipeNetworkTools.Tests
{
    // Starts the console host of stubs/CadHost from out/bin, as the README's start command does.
    internal static class ConsoleHost
    {
        public static string OutBin
        {
            get
            {
                var dir = new DirectoryInfo(System.AppDomain.CurrentDomain.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "out", "bin", "CadHost.exe")))
                    dir = dir.Parent;
                return Path.Combine(dir.FullName, "out", "bin");
            }
        }

        public static string Run(string input, string drawing = null, string home = null)
        {
            string exe = Path.Combine(OutBin, "CadHost.exe");
            var info = new ProcessStartInfo("mono", "\"" + exe + "\"" + (drawing == null ? "" : " \"" + drawing + "\""))
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
            };
            info.EnvironmentVariables.Remove("MONO_ENV_OPTIONS");
            if (home != null) info.EnvironmentVariables["HOME"] = home;
            using (var process = Process.Start(info))
            {
                process.StandardInput.Write(input);
                // Closing the stream gives the host end of input once the typed commands run out.
                process.StandardInput.Close();
                // Standard error is drained alongside standard output, so neither pipe can fill up
                // and stall the host.
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output + error.Result;
            }
        }
    }
}
