/*
 * Event data that tells listeners whether a table was placed or updated.
 */
using System;

namespace PipeNetworkToolsCore
{
    public enum EventMods
    {
        TablePlaced,
        TableUpdated
    }

    public class PipeNetworkEventArgs : EventArgs
    {
        public EventMods Change { get; }

        public PipeNetworkEventArgs(EventMods change)
        {
            Change = change;
        }
    }
}
