/*
 * Message output, dialogs and small geometry helpers shared across the plug-in. Command-line
 * output goes to the active document's editor, so these calls need an open document. The string
 * overload of WriteDebugMessage writes only to the debugger output. LogStackTrace decides whether
 * exception reports add the stack trace, inner exception and full exception text, and SelleNorApp
 * switches the three Debug flags off at load. GetCurve3d turns three points into null, a line
 * segment or a circular arc.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using MELMEVEX_AppCoreResources.Core;
using RenvaLia.Extensions.AutoCAD;
using ObroTia.Alias;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace RenvaLia.Utilities
{
    internal static class Utils
    {
        // ReSharper disable once InconsistentNaming
        public const string LogStackTraceKey = "LogStackTraceKey";

        public static bool LogStackTrace { get; set; }


        public static bool DebugWriteLinksToCommandLine { get; set; }

        public static bool DebugWriteBranchLinkToCommandLine { get; set; }

        public static bool DebugDrawPolyline { get; set; }

        /// <summary>
        /// Despite its name, this overload writes to the command line through WriteMessage, with
        /// the fields joined by tabs.
        /// </summary>
        public static void WriteDebugMessage(System.Exception ex, string message = "", [CallerMemberName] string memberName = "")
        {
            string[] msg = ["Error:", memberName, message, ex.Message, ex.StackTrace];
            WriteMessage(string.Join("\t", msg));
        }

        public static void WriteDebugMessage(string message, [CallerMemberName] string memberName = "")
        {
            string[] msg = [message, memberName];
            Debug.WriteLine(string.Join("\t", msg));
        }

        public static void WriteMessage(params string[] messages)
        {
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n" + string.Join(" ", messages) + "\n");
        }

        /// <summary>
        /// The first line is always written. The stack trace, inner exception and full exception
        /// text follow only when LogStackTrace is true.
        /// </summary>
        public static void WriteErrorMessage(System.Exception ex, [CallerMemberName] string methodName = "")
        {
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n" + UIStringsAlias.WriteMessageErrorIn + methodName + ": " + ex.Message + "\n");
            if (!LogStackTrace)
            {
                return;
            }

            if (ex == null)
            {
                return;
            }

            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("UIStringsAlias.WriteMessageStackTrace:\n\t " + ex.StackTrace + "\n");
            if (ex.InnerException != null)
            {
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(UIStringsAlias.WriteMessageInnerException + ":\n\t " + ex?.InnerException?.Message + "\n");
            }

            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(UIStringsAlias.WriteMessageToString + ":\n\t " + ex + "\n");
        }

        public static void WriteErrorMessage(string message, [CallerMemberName] string methodName = "")
        {
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n" + UIStringsAlias.WriteMessageError + ": " + message + "\tMethod: " + methodName + "\n");
        }

        public static void ShowTaskDialog(Window? ownerWindow, string title, string message)
        {
            _ = UiUtility.ShowMessageBoxInfo(title, message, "", ownerWindow);
        }

        /// <summary>
        /// Returns true only when the result is Yes; any other result gives false.
        /// </summary>
        public static bool ShowTaskDialogYesNo(Window? ownerWindow, string title, string message, string contentText, bool defaultBool)
        {
            return UiUtility.ShowMessageBoxQuestion(title, message, contentText, ownerWindow) == MelmevexMessageBox.MelmevexMessageBoxResults.Yes ;
        }

        /// <summary>
        /// A null dialog result counts as false.
        /// </summary>
        public static bool ShowModalWindow(Window? ownerWindow, Window formToShow)
        {
            return Application.ShowModalWindow(ownerWindow, formToShow, true) ?? false;
        }

        public static void ShowModelessWindow(nint windowHandle, Window formToShow)
        {
            Application.ShowModelessWindow(windowHandle, formToShow);
        }

        public static void AddPolyline3d(Point3d pt1, Point3d pt2, int colorIndex)
        {
            // The polyline is put in model space before AppendVertex is called, since vertices are
            // appended to a polyline that is already database-resident.
            Polyline3d line = new();
            line.SetDatabaseDefaults();
            line.ColorIndex = colorIndex;
            line.AddToModelSpace();
            PolylineVertex3d v1 = new(pt1);
            PolylineVertex3d v2 = new(pt2);
            line.AppendVertex(v1);
            v1.AddToModelSpace();
            line.AppendVertex(v2);
            v2.AddToModelSpace();
        }

        /// <summary>
        /// Example: start (0,0,0), mid (1,1,0) and end (2,0,0) give v = (1,1,0), w = (2,0,0) and a
        /// cross product of length 2, so an arc through the three points is returned. With mid
        /// (1,0,0) the cross product is zero and a line from start to end is returned.
        /// </summary>
        public static Curve3d? GetCurve3d(Point3d startPt, Point3d midPt, Point3d endPt, double tol = 1e-9)
        {
            var tolerance = new Tolerance(tol, tol);

            // Equal start and end points return null rather than a curve.
            if (startPt.IsEqualTo(endPt, tolerance))
            {
                return null;
            }

            if (startPt.IsEqualTo(midPt, tolerance) || midPt.IsEqualTo(endPt, tolerance))
            {
                return new LineSegment3d(startPt, endPt);
            }

            var v = startPt.GetVectorTo(midPt);
            var w = startPt.GetVectorTo(endPt);

            // tol is also the threshold here. The cross-product length is the area of the
            // parallelogram spanned by v and w, so it grows with the squared distances between the
            // points rather than linearly.
            if ((v.CrossProduct(w)).Length <= tol)
            {
                return new LineSegment3d(startPt, endPt);
            }

            // If the arc constructor still throws, the chord from start to end is returned
            // instead.
            try
            {
                return new CircularArc3d(startPt, midPt, endPt);
            }
            catch
            {
                return new LineSegment3d(startPt, endPt);
            }
        }
    }
}
