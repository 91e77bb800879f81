/*
 * Contract for a single log: a Guid identity and an entry list with add, remove and clear.
 */
using System;
using System.Collections.Generic;

namespace LorroRen.Interfaces
{
    public interface ILog
    {
        Guid ID { get; }
        List<ILogData> LogData { get; }
        void Add(ILogData data);
        void Remove(ILogData data);
        ILogData First { get; }
        ILogData Last { get; }

        void Clear();
    }
}
