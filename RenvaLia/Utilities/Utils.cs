using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Windows;
using MELMEVEX_AppCoreResources.Core;
using RenvaLia.Extensions.AutoCAD;
using ObroTia.Alias;
using System;
using System.Runtime.CompilerServices;

namespace RenvaLia.Utilities
{
    /// <summary>
    /// Common CAD utilities and messages
    /// </summary>
    internal static class Utils
    {
        public const string LogStackTraceKey = "LogStackTraceKey";

        public static bool LogStackTrace { get; set; }

        public static bool DebugWriteLinksToCommandLine { get; set; }

        public static bool DebugWriteBranchLinkToCommandLine { get; set; }

        public static bool DebugDrawPolyline { get; set; }

        /// <summary>
        /// Writes a debug message with the exception details to the current document's prompt window
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="message"></param>
        /// <param name="memberName"></param>
        public static void WriteDebugMessage(Exception ex, string message = "", [CallerMemberName] string memberName = "")
        {
            WriteMessage($"{string.Join("\t", new string[] { "Error:", memberName, message, ex.Message, ex.StackTrace })}");
        }

        /// <summary>
        /// Writes a debug message to the output window Current Solution: Application Outpu - Debug
        /// </summary>
        /// <param name="message"></param>
        /// <param name="memberName"></param>
        public static void WriteDebugMessage(string message, [CallerMemberName] string memberName = "")
        {
            // This goes only to the debug output, never to the command line.
            System.Diagnostics.Debug.WriteLine(string.Join("\t", new string[] { message, memberName }));
        }

        /// <summary>
        /// Writes a user message to the current active document's prompt window with "\n" prepended
        /// </summary>
        /// <param name="messages">One or more message fragments that will be concatenated</param>
        public static void WriteMessage(params string[] messages)
        {
            // This needs an active document. With no MdiActiveDocument it throws
            // NullReferenceException.
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n" + string.Join(" ", messages) + "\n");
        }

        /// <summary>
        /// Write an error message, called from the exception handler of the command handler
        /// </summary>
        /// <param name="ex">The exception which holds the message and details of what happened</param>
        /// <param name="methodName">The name of the method that caused the exception, this is passed here to simplify the logging process without resorting to reflective programming</param>
        public static void WriteErrorMessage(Exception ex, [CallerMemberName]string methodName = "")
        {
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n" + UIStringsAlias.WriteMessageErrorIn + methodName + ": " + ex.Message + "\n");

            // Extra stack-trace, inner-exception and ToString output is written only when
            // LogStackTrace is set. The first line dereferences ex unconditionally.
            if (LogStackTrace && ex != null)
            {
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("UIStringsAlias.WriteMessageStackTrace:\n\t " + ex.StackTrace + "\n");

                if (ex.InnerException != null)
                {
                    Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(UIStringsAlias.WriteMessageInnerException + ":\n\t " + ex?.InnerException?.Message + "\n");
                }

                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(UIStringsAlias.WriteMessageToString + ":\n\t " + ex?.ToString() + "\n");
            }
        }

        /// <summary>
        /// Write an error message, called directly
        /// </summary>
        /// <param name="message">A message to send to the user</param>
        /// <param name="methodName">The name of the method that caused the exception, this is passed here to simplify the logging process without resorting to reflective programming</param>
        public static void WriteErrorMessage(string message, [CallerMemberName]string methodName = "")
        {
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n" + UIStringsAlias.WriteMessageError + ": " + message + "\tMethod: " + methodName + "\n");
        }

        /// <summary>
        /// Displays a message in a Task Dialog
        /// </summary>
        /// <param name="ownerWindow">any non-null window, this is the dialog parent</param>
        /// <param name="title">string - The title of the dialog message</param>
        /// <param name="message">string - the main message (Content) of the dialog</param>
        public static void ShowTaskDialog(System.Windows.DependencyObject ownerWindow, string title, string message)
        {
            UiUtility.ShowMessageBoxInfo(title, message, "", ownerWindow);
        }

        /// <summary>
        /// Shows a Task Dialog messages allowing the user to select between yes and no
        /// </summary>
        /// <param name="ownerWindow">any non-null window</param>
        /// <param name="title">string - the title of the Task Dialog</param>
        /// <param name="message">string - the main message (Content) of the dialog</param>
        /// <param name="contentText">string - multi-line text under the message providing addition information to the user</param>
        /// <param name="defaultBool">bool</param>
        /// <returns></returns>
        public static bool ShowTaskDialogYesNo(System.Windows.DependencyObject ownerWindow, string title, string message, string contentText, bool defaultBool)
        {
            return UiUtility.ShowMessageBoxQuestion(title, message, contentText, ownerWindow) == MelmevexMessageBox.MelmevexMessageBoxResults.Yes;
        }

        public static bool ShowModalWindow(System.Windows.Window ownerWindow, System.Windows.Window formToShow)
        {
            // A null dialog result is treated as false.
            return Autodesk.AutoCAD.ApplicationServices.Application.ShowModalWindow(ownerWindow, formToShow, true).GetValueOrDefault();
        }

        public static void ShowModelessWindow(IntPtr windowHandle, System.Windows.Window formToShow)
        {
            Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessWindow(windowHandle, formToShow);
        }

        public static void AddPolyline3d(Point3d pt1, Point3d pt2, int colorIndex)
        {
            var poly = new Polyline3d();
            poly.SetDatabaseDefaults();

            poly.ColorIndex = colorIndex;
            // The polyline must be in the database before AppendVertex, and each vertex is then
            // added after it is appended.
            poly.AddToModelSpace();

            var polyVer1 = new PolylineVertex3d(pt1);
            var polyVer2 = new PolylineVertex3d(pt2);

            poly.AppendVertex(polyVer1);
            polyVer1.AddToModelSpace();
            poly.AppendVertex(polyVer2);
            polyVer2.AddToModelSpace();
        }

        /// <summary>
        /// Returns null when start and end coincide within tol. Returns a line when the midpoint
        /// coincides with an end, when the points are collinear, or when building the arc throws.
        /// Otherwise returns the arc through all three points.
        /// </summary>
        public static Curve3d GetCurve3d(Point3d startPt,Point3d midPt,Point3d endPt, double tol = 1e-9)
        {
            Tolerance tolerance = new Tolerance(tol, tol);

            // Handle degenerate cases
            if (startPt.IsEqualTo(endPt, tolerance))
            {
                return null;
            }

            if (startPt.IsEqualTo(midPt, tolerance) || midPt.IsEqualTo(endPt, tolerance))
            {
                return new LineSegment3d(startPt, endPt);
            }

            // Check if all three points are collinear
            var v1 = startPt.GetVectorTo(midPt);
            var v2 = startPt.GetVectorTo(endPt);
            // A cross product length of at most tol means the points are collinear. For example,
            // points (0,0,0), (1,0,0) and (2,0,0) give length 0.
            if (v1.CrossProduct(v2).Length <= tol)
            {
                return new LineSegment3d(startPt, endPt);
            }

            try
            {
                return new CircularArc3d(startPt, midPt, endPt);
            }
            catch
            {
                // Fallback: if arc creation fails, return line segment
                return new LineSegment3d(startPt, endPt);
            }
        }
    }
}
