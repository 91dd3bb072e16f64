using System;
using Tvsu.Beans;

namespace Tvsu.Coreq
{
    /// <summary>
    /// Settles the order in which updates that depend on each other are installed.
    /// </summary>
    public abstract class CoreqEngine
    {
        public abstract Update[] ProcessUpdates(Update[] updates);
    }
}
