/*
 * Represents one log message: its text, its severity, the local time it was created, and the
 * calling member, source file and line number. The constructors set all values and the properties
 * expose them read-only, so an entry does not change after it is added to a Log.
 */
using FenviLia.Enums;
using System;
using System.Runtime.CompilerServices;

namespace FenviLia
{
    public class LogData : LorroRen.Interfaces.ILogData
    {
        private DateTime _dateTime;
        private string _contents;
        private string _callerMemberName;
        private string _callerFilePath;
        private int _callerLineNumber;
        private LogLevel _logLevel;

        public DateTime DateTime { get => _dateTime; }
        public string Contents { get => _contents;  }
        public LogLevel LogLevel { get => _logLevel;  }
        public string CallerMemberName { get => _callerMemberName; }
        public string CallerFilePath { get => _callerFilePath; }
        public int CallerLineNumber { get => _callerLineNumber; }

        /// <summary>
        /// The caller attributes make C# fill in the calling member, file path and line at each
        /// call site when those arguments are left out. This overload sets the level to Info.
        /// </summary>
        public LogData(string contents, [CallerMemberName] string callerMemberName = "", [CallerFilePath] string callerFilePath = "", [CallerLineNumber] int callerLineNumber = 0)
        {
            _dateTime = DateTime.Now;
            _contents = contents;
            _logLevel = LogLevel.Info;
            _callerMemberName = callerMemberName;
            _callerFilePath = callerFilePath;
            _callerLineNumber = callerLineNumber;
        }

        /// <summary>
        /// Same as above, but the caller chooses the level.
        /// </summary>
        public LogData(string contents, LogLevel level, [CallerMemberName] string callerMemberName = "", [CallerFilePath] string callerFilePath = "", [CallerLineNumber] int callerLineNumber = 0)
        {
            _dateTime = DateTime.Now;
            _contents = contents;
            _logLevel = level;
            _callerMemberName = callerMemberName;
            _callerFilePath = callerFilePath;
            _callerLineNumber = callerLineNumber;
        }
    }
}
