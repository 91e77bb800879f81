// Stand-in for the CAD host's application object (Autodesk.AutoCAD.ApplicationServices(.Core).Application): documents, dialogs, system variables.
using System;
using System.Collections.Generic;
using System.Windows.Interop;
using CadHost;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        /// <summary>
        /// Only CVPORT and ACADVER are defined here, and CMDNAMES is computed; any other name
        /// throws, while the CAD host answers for its full set of system variables.
        /// </summary>
        static readonly Dictionary<string, object> sysVars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) { { "CVPORT", (short)2 }, { "ACADVER", typeof(Application).Assembly.GetName().Version.ToString(2) + "s" } };

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        public static Windows.Window MainWindow { get; } = new Windows.Window();

        public static event SystemVariableChangedEventHandler SystemVariableChanged;

        public static event EventHandler Idle;

        public static object GetSystemVariable(string name)
        {
            if (name.Equals("CMDNAMES", StringComparison.OrdinalIgnoreCase))
                return string.Join("'", DocumentManager.MdiActiveDocument?.RunningCommands ?? new List<string>());
            return sysVars.TryGetValue(name, out var v) ? v : throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, name);
        }

        internal static void RaiseIdle() => Idle?.Invoke(null, EventArgs.Empty);

        /// <summary>
        /// Writes the message to the host console rather than showing the alert dialog the CAD host
        /// opens.
        /// </summary>
        public static void ShowAlertDialog(string message) => HostConsole.WriteLine(message);

        public static bool? ShowModalWindow(System.Windows.Window formToShow) => formToShow.ShowDialog();

        public static bool? ShowModalWindow(IntPtr owner, System.Windows.Window formToShow) => ShowModalWindow(owner, formToShow, true);

        /// <summary>
        /// persistSizeAndPosition is ignored here; in the CAD host it saves and restores the
        /// window's size and position.
        /// </summary>
        public static bool? ShowModalWindow(IntPtr owner, System.Windows.Window formToShow, bool persistSizeAndPosition)
        {
            new WindowInteropHelper(formToShow).Owner = owner;
            return formToShow.ShowDialog();
        }

        public static bool? ShowModalWindow(System.Windows.Window owner, System.Windows.Window formToShow, bool persistSizeAndPosition)
        {
            formToShow.Owner = owner;
            return formToShow.ShowDialog();
        }

        public static void ShowModelessWindow(IntPtr owner, System.Windows.Window formToShow)
        {
            new WindowInteropHelper(formToShow).Owner = owner;
            formToShow.Show();
        }

        public static void InvokeHelp(string helpFile, string topic) => HostConsole.WriteLine("Help: " + helpFile + (string.IsNullOrEmpty(topic) ? "" : " (" + topic + ")"));
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;

        public static Windows.Window MainWindow => Core.Application.MainWindow;

        public static void ShowAlertDialog(string message) => Core.Application.ShowAlertDialog(message);

        public static bool? ShowModalWindow(System.Windows.Window formToShow) => Core.Application.ShowModalWindow(formToShow);

        public static bool? ShowModalWindow(IntPtr owner, System.Windows.Window formToShow) => Core.Application.ShowModalWindow(owner, formToShow);

        public static bool? ShowModalWindow(IntPtr owner, System.Windows.Window formToShow, bool persistSizeAndPosition) => Core.Application.ShowModalWindow(owner, formToShow, persistSizeAndPosition);

        public static bool? ShowModalWindow(System.Windows.Window owner, System.Windows.Window formToShow, bool persistSizeAndPosition) => Core.Application.ShowModalWindow(owner, formToShow, persistSizeAndPosition);

        public static void ShowModelessWindow(IntPtr owner, System.Windows.Window formToShow) => Core.Application.ShowModelessWindow(owner, formToShow);

        public static void InvokeHelp(string helpFile, string topic) => Core.Application.InvokeHelp(helpFile, topic);
    }

    public delegate void SystemVariableChangedEventHandler(object sender, SystemVariableChangedEventArgs e);

    public class SystemVariableChangedEventArgs : EventArgs
    {
        public string Name { get; internal set; }
    }
}
