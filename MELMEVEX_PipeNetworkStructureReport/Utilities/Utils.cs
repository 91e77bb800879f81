/*
 * Writes messages and exception details to the active document's command line. The error-in line
 * is always written. The stack trace, inner exception message and full exception text are added
 * only when LogStackTrace is true.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using PipeNetworkStructureReport.Resources;
using System;
using System.Runtime.CompilerServices;
using static Autodesk.AutoCAD.EditorInput.Editor;

namespace PipeNetworkStructureReport.Utilities
{
    static class Utils
    {
        #region Public Methods

        public const string LogStackTraceKey = "LogStackTraceKey";

        public static bool LogStackTrace { get; set; }

        /// <summary>
        /// The compiler fills in methodName with the name of the calling member, so callers usually
        /// pass only the exception.
        /// </summary>
        public static void WriteErrorMessage(Exception ex, [CallerMemberName] string methodName = "")
        {
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(
                $"\n{UIStringsAlias.WriteMessageErrorIn + methodName}: {ex.Message}\n");
            // Logging stops here unless LogStackTrace is on and an exception object was passed.
            if (!LogStackTrace || ex == null)
            {
                return;
            }
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(
                $"{UIStringsAlias.WriteMessageStackTrace }:\n\t{ex.StackTrace}\n");
            // The inner exception line is written only when one exists. The full ToString output
            // that follows also includes the inner exceptions.
            if (ex.InnerException != null)
            {
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(
                    $"{UIStringsAlias.WriteMessageInnerException}:\n\t{ex?.InnerException?.Message}\n");
            }
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(
                $"{UIStringsAlias.WriteMessageToString}:\n\t{ex?.ToString()}");
        }

        /// <summary>
        /// The message is wrapped in newlines so it appears on its own line in the command window.
        /// </summary>
        public static void WriteMessage(string message)
        {
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage($"\n{message}\n");
        }

        #endregion Public Methods
    }
}
