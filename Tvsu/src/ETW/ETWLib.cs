using System;
using System.Diagnostics.Tracing;

namespace Tvsu.ETW
{
    /// <summary>
    /// Writes messages as events of the Evritra-SystemUpdate event source, for any trace session
    /// that listens.
    /// </summary>
    public class ETWLib
    {
        private static TvsuEventSource source = null;

        public void Init()
        {
            if (source == null)
            {
                source = new TvsuEventSource();
            }
        }

        public void LogMessage(string message)
        {
            if (source != null)
            {
                source.Message(message);
            }
        }

        [EventSource(Name = "Evritra-SystemUpdate")]
        private sealed class TvsuEventSource : EventSource
        {
            [Event(1)]
            public void Message(string message)
            {
                WriteEvent(1, message);
            }
        }
    }
}
