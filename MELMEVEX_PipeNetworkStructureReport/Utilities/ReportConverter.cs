using System.IO;

namespace PipeNetworkStructureReport.Utilities
{
    /// <summary>
    /// Class ReportConverter.
    /// </summary>
    static class ReportConverter
    {
        /// <summary>
        /// HTML file exten
        /// </summary>
        public const string ExtHtml = ".html";

        /// <summary>
        /// Gets a value indicating whether this instance is metric.
        /// </summary>
        /// <value><c>true</c> if this instance is metric; otherwise, <c>false</c>.</value>
        public static bool IsMetric { get; set; }

        /// <summary>
        /// Gets the random temporary HTML path.
        /// </summary>
        /// <returns>System.String.</returns>
        public static string GetRandomTempHtmlPath()
        {
            // GetTempPath ends with a directory separator, so plain concatenation gives a valid
            // path.
            var tempPath = Path.GetTempPath();
            // The random name carries its own extension, so the result looks like "name.ext.html";
            // the file itself is not created.
            var fileName = Path.GetRandomFileName();

            return tempPath + fileName + ExtHtml;
        }
    }

}
