// Stand-in for the CAD host: the console host's start (loads the plug-in, opens the drawing, runs typed commands).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace CadHost
{
    public static class Program
    {
        // Usage: CadHost.exe [drawing file] < typed input. Each input line is a command, or the answer to the running command's prompt.
        public static int Main(string[] args)
        {
            string path = args.Length > 0 ? Path.GetFullPath(args[0]) : Path.GetFullPath("Drawing1.dwg");
            if (args.Length > 0 && !File.Exists(path))
            {
                HostConsole.WriteLine("Cannot find the specified drawing file: " + path);
                return 1;
            }
            Application.DocumentManager.Add(new Document(new Database(true, false), Path.GetFullPath("Drawing1.dwg")));

            var folder = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            foreach (var file in Directory.GetFiles(folder, "*.dll").OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
            {
                try
                {
                    var assembly = Assembly.LoadFrom(file);
                    if (assembly.GetReferencedAssemblies().Any(a => a.Name == "CadHost")) CommandHost.Load(assembly);
                }
                catch (BadImageFormatException) { }
            }
            foreach (var app in CommandHost.Applications)
                Guard(app.Initialize);
            if (args.Length > 0) Application.DocumentManager.Add(new Document(Database.Open(path), path));

            string line;
            while ((line = HostConsole.ReadLine()) != null)
                Guard(() => CommandHost.RunLine(line));

            HostConsole.EndLine();
            while (Application.DocumentManager.MdiActiveDocument != null)
                Guard(() => Application.DocumentManager.Close(Application.DocumentManager.MdiActiveDocument));
            foreach (var app in CommandHost.Applications)
                Guard(app.Terminate);
            return 0;
        }

        static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { CommandHost.Report(e); }
        }
    }
}
