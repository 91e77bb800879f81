// Stand-in for the CAD host's command-line progress meter (Autodesk.AutoCAD.Runtime.ProgressMeter): the console host prints the task and how far it got.
using CadHost;

namespace Autodesk.AutoCAD.Runtime
{
    public class ProgressMeter : DisposableWrapper
    {
        string message;
        int limit, done;

        public void Start(string displayString)
        {
            message = displayString;
            done = 0;
            HostConsole.EndLine();
            HostConsole.WriteLine(displayString);
        }

        public void SetLimit(int max) => limit = max;

        public void MeterProgress() => done++;

        public void Stop() => HostConsole.WriteLine(message + ": " + done + " of " + limit + " done.");
    }
}
