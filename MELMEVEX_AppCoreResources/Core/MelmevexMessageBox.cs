using System.Linq;

namespace MELMEVEX_AppCoreResources.Core
{
    /// <summary>
    /// Message box through the host's own alert dialog, so that it also reaches the user of the
    /// console host.
    /// </summary>
    public static class MelmevexMessageBox
    {
        /// <summary>
        /// Ok and Reject are the names some callers give to OK and No.
        /// </summary>
        public enum MelmevexMessageBoxResults
        {
            None,
            OK,
            Yes,
            No,
            Ok = OK,
            Reject = No
        }

        public enum MelmevexMessageBoxImages
        {
            None,
            Question,
            Error
        }

        public static MelmevexMessageBoxResults Show(string title, string message, string content = "", MelmevexMessageBoxImages image = MelmevexMessageBoxImages.None)
        {
            Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog(
                string.Join("\n", new[] { title, message, content }.Where(text => !string.IsNullOrEmpty(text))));
            return MelmevexMessageBoxResults.OK;
        }
    }
}
