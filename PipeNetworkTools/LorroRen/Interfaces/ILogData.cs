/*
 * Read-only contract for one log entry: its text, severity, time and calling source location.
 */
using FenviLia.Enums;
using System;

namespace LorroRen.Interfaces
{
    public interface ILogData
    {
        DateTime DateTime { get; }
        string Contents { get; }
        LogLevel LogLevel { get; }
        string CallerMemberName { get; }
        string CallerFilePath { get; }
        int CallerLineNumber { get; }
    }
}
