/*
 * Severity levels stored on each log entry; new entries default to Info.
 */
namespace FenviLia.Enums
{
    public enum LogLevel
    { 
        Info, Warning, Error
    }
}
