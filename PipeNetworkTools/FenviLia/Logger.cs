/*
 * Holds a list of logs and tracks one of them as current. CreateLog appends a new Log and makes it
 * current. Reading Current when none is set creates a log the same way, so the getter never
 * returns null. Each DeleteLog overload clears the current reference when it removes that log, so
 * the next read of Current starts a new log.
 */
using System;
using System.Collections.Generic;
using LorroRen.Interfaces;

namespace FenviLia
{
    public class Logger : LorroRen.Interfaces.ILogger
    {
        private List<ILog> _logs = new List<ILog>();
        private ILog _currentLog;

        public List<ILog> Logs => _logs;

        public ILog CreateLog() 
        { 
            ILog log = new Log();
            _logs.Add(log);
            _currentLog = log;
            return log; 
        }

        public ILog Current
        {
            get
            {
                if (_currentLog == null)
                    CreateLog();

                return _currentLog;
            }
            // Assigning a log here does not add it to Logs.
            set
            {
                _currentLog = value;
            }
        }
        

        public void DeleteLog(ILog log)
        {
            if (_currentLog == log)
                _currentLog = null;

            _logs.Remove(log);
        }

        public void DeleteLog(int index)
        {
            if(_currentLog == _logs[index])
                _currentLog = null;

            _logs.RemoveAt(index);
        }

        public void DeleteLog(Guid logId)
        {
            if(_currentLog != null && _currentLog.ID == logId)
                _currentLog = null;

            _logs.RemoveAll(log => log.ID == logId);
        }
    }
}
