using System;
using Tvsu.Sdk.Event;

namespace Tvsu.Engine.Process
{
    /// <summary>
    /// A process the engine runs: the caller fills session, then calls PreProcess, Start and
    /// PostProcess in that order, and reads the answer from session.
    /// </summary>
    public abstract class AbstractProcess
    {
        public Session session = new Session();

        public abstract IEvent progress
        {
            get;
        }

        public abstract string GroupProcessName
        {
            get;
        }

        public abstract string processName
        {
            get;
        }

        public abstract void PreProcess();

        public abstract void Start();

        public abstract void PostProcess();

        public abstract void Cancel();
    }
}
