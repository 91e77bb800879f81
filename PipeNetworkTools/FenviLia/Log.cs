/*
 * Keeps an ordered list of log entries under a Guid generated once per instance. LogData returns
 * the live list rather than a copy, so changes made through it show up in the log.
 */
using System.Collections.Generic;
using System.Linq;
using LorroRen.Interfaces;

namespace FenviLia
{
    public class Log : ILog
    {
        private List<ILogData> _data = new List<ILogData>();

        public System.Guid ID { get; } = System.Guid.NewGuid();
        public List<ILogData> LogData { get => _data; }

        public void Add(ILogData data)
        {
            _data.Add(data);
        }

        public void Clear()
        {
            _data.Clear();
        }

        public void Remove(ILogData data)
        {
            _data.Remove(data);
        }

        /// <summary>
        /// Both First and Last throw when the log holds no entries.
        /// </summary>
        public ILogData First
        {
            get { return _data[0]; }
        }

        public ILogData Last
        {
            get { return _data.Last(); }
        }
    }
}
