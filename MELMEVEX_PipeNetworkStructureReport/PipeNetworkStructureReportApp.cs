/*
 * Adds a default trace listener at AutoCAD extension start-up when none of that type is registered
 * under "Default".
 */
using System.Diagnostics;
using Autodesk.AutoCAD.Runtime;

namespace PipeNetworkStructureReport
{
    public class PipeNetworkStructureReportApp : IExtensionApplication
    {
        public void Initialize()
        {
            if (!(Trace.Listeners["Default"] is DefaultTraceListener)) Trace.Listeners.Add(new DefaultTraceListener());
        }

        public void Terminate()
        {
        }
    }
}
