using System;

namespace Tvsu.Sdk.Event
{
    /// <summary>
    /// An event a process reports to its caller.
    /// </summary>
    public interface IEvent
    {
    }
}
