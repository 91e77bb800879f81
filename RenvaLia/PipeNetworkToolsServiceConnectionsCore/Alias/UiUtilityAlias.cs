using static MELMEVEX_AppCoreResources.Core.MelmevexMessageBox;
using MELMEVEX_AppCoreResources.UI;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Interop;

namespace PipeNetworkToolsServiceConnectionsCore.Alias;

/// <summary>
/// Provides aliasing functionality that ties UI components to AutoCAD resources.
/// This class acts as a bridge between UI operations and the underlying AutoCAD framework.
/// </summary>
public class UiUtilityAlias
{
    /// <summary>
    /// Displays a prompt message box with a question in the AutoCAD context
    /// </summary>
    /// <param name="title">The title of the message box </param>
    /// <param name="mainMessage">The main message to display</param>
    /// <param name="subMessage">The submessage to display</param>
    /// <returns>MelmevexMessageBoxResults indicating the user's response</returns>
    public static MelmevexMessageBoxResults ShowMessageBoxQuestion(string title, string mainMessage, string subMessage, out bool asdf, Window ownerWindow = null)
    {
        asdf = true;

        var x = new Dlg_MelmevexMessageBox(MelmevexMessageBoxImages.Question, title, mainMessage, subMessage,
            new List<MelmevexMessageBoxResults>
            {
                MelmevexMessageBoxResults.Yes,
                MelmevexMessageBoxResults.No
            }, MelmevexMessageBoxResults.Yes, MelmevexMessageBoxResults.No);

        // The owner is set to the host process main window handle, so the dialog stays in front of
        // it. ownerWindow is not used.
        var wih = new WindowInteropHelper(x);

        wih.Owner = Process.GetCurrentProcess().MainWindowHandle;

        // Modal: this call blocks until the user closes the dialog.
        x.ShowDialog();

        return x.Result;
    }
}
