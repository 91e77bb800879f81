using System;
using System.IO;
using System.Text;

namespace PipeNetworkStructureReport.Utilities
{
    /// <summary>
    /// Writes an HTML report piece by piece; every call appends to the file at once, so the
    /// report is complete after HtmlEnd without a close.
    /// </summary>
    class ReportWriter
    {
        public enum HtmlAlign
        {
            left
        }

        private readonly string _fileName;

        /// <summary>
        /// Starts an empty file, replacing any earlier one of the same name.
        /// </summary>
        public ReportWriter(string fileName)
        {
            _fileName = fileName;
            File.WriteAllText(_fileName, string.Empty, Encoding.UTF8);
        }

        /// <summary>
        /// Messages go to the command line, not into the report.
        /// </summary>
        public static void WriteMessage(string message) => Utils.WriteMessage(message);

        public void HtmlBegin() => Write("<!DOCTYPE html>\n<html>\n<head><meta charset=\"utf-8\"></head>\n");
        public void HtmlEnd() => Write("</html>\n");
        public void BodyBegin() => Write("<body>\n");
        public void BodyEnd() => Write("</body>\n");
        public void RenderH(string text, int level, string align) => Write($"<h{level} align=\"{align}\">{text}</h{level}>\n");
        public void RenderDateInfo() => Write($"<p>{DateTime.Now:F}</p>\n");
        public void RenderHr() => Write("<hr>\n");
        public void RenderBr() => Write("<br>\n");
        public void TableBegin(string border, string width) => Write($"<table border=\"{border}\" width=\"{width}\">\n");
        public void TableEnd() => Write("</table>\n");
        public void TrBegin() => Write("<tr>");
        public void TrEnd() => Write("</tr>\n");

        /// <summary>
        /// The text is written as HTML, so callers may pass entities and line breaks.
        /// </summary>
        public void RenderTd(string text, bool bold, HtmlAlign align) => Write($"<td align=\"{align}\">{(bold ? "<b>" + text + "</b>" : text)}</td>");

        private void Write(string html) => File.AppendAllText(_fileName, html, Encoding.UTF8);
    }
}
