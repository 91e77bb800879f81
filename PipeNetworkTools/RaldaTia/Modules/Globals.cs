#if !PNo
#define PN
#endif

using System;
using System.IO;

#if PN
using FlexLicense;
#endif
using LorroRen.Interfaces;

namespace RaldaTia.Modules
{
    public static class Globals
    {
#if PN
        public static FlexAppProgram FlexAppProgram { get; set; }
        public static FlexAppData AppData { get; set; }

        public static IDrawing Drawing { get; set; }
        public static IApplication Application { get; set; }

        public static ILogger Logger { get; set; }
#endif
        public static string ApplicationDataPath { get; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Northwind_Design_Studio");
    }
}
