/*
 * Contract for a log manager: the list of logs, creation, three ways to delete a log, and the
 * current log.
 */
using System;
using System.Collections.Generic;

namespace LorroRen.Interfaces
{
    public interface ILogger
    {
        List<ILog> Logs { get; }
        ILog CreateLog();
        void DeleteLog(ILog log);
        void DeleteLog(int index);
        void DeleteLog(Guid logId);
        ILog Current { get; set; }
    }
}
