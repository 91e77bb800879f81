using System;
using System.IO;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using CadHost;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace PipeNetworkTools.Tests
{
    // Runs the plug-in in the test process as the console host (CadHost's Main) does: the three plug-in
    // assemblies are loaded and initialised once, then each run opens a drawing of Data/ and types the input.
    // Tests begin behind the licence check: allow is set as a successful checkout sets it.
    internal static class Host
    {
        static bool loaded;

        public static Database Database => Application.DocumentManager.MdiActiveDocument.Database;

        public static string Run(string drawing, string input, bool licensed = true)
        {
            var output = new StringWriter();
            var oldOut = Console.Out;
            Console.SetOut(output);
            try
            {
                Load();
                FlexLicense.FlexAppProgram.allow = licensed;
                string path = drawing == null ? Path.GetFullPath("Drawing1.dwg") : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", drawing);
                Application.DocumentManager.Add(new Document(drawing == null ? new Database(true, false) : Database.Open(path), path));
                Console.SetIn(new StringReader(input));
                string line;
                while ((line = HostConsole.ReadLine()) != null)
                {
                    try { CommandHost.RunLine(line); }
                    catch (Exception e) { CommandHost.Report(e); }
                }
                HostConsole.EndLine();
            }
            finally { Console.SetOut(oldOut); }
            return output.ToString();
        }

        static void Load()
        {
            if (loaded) return;
            loaded = true;
            Application.DocumentManager.Add(new Document(new Database(true, false), Path.GetFullPath("Drawing1.dwg")));
            foreach (var name in new[] { "RaldaTia", "RenvaLia", "MELMEVEX_PipeNetworkStructureReport" })
                if (File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".dll")))
                    CommandHost.Load(Assembly.Load(name));
            foreach (var app in CommandHost.Applications)
                app.Initialize();
        }
    }
}
