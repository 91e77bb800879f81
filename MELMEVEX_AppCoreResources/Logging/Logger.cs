using System;
using System.IO;

namespace MELMEVEX_AppCoreResources.Logging
{
    public enum LogType
    {
        Debug,
        Info,
        Error
    }

    /// <summary>
    /// Appends lines to the application's log file, [local application data]/[appName]/[appName].log.
    /// </summary>
    public class Logger
    {
        private readonly object _lock = new object();

        public Logger(string appName)
        {
            LogFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), appName, appName + ".log");
        }

        public string LogFilePath { get; }

        /// <summary>
        /// One line: time, type, source and message, then the data and the exception when given.
        /// A log that cannot be written does not stop the caller.
        /// </summary>
        public void Log(LogType type, string source, string message, object data = null, Exception exception = null)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + type + "] " + source + ": " + message;
            if (data != null) line += " | " + data;
            if (exception != null) line += Environment.NewLine + exception;
            lock (_lock)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(LogFilePath));
                    File.AppendAllText(LogFilePath, line + Environment.NewLine);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }
}
