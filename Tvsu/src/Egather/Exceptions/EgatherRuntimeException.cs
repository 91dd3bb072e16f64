using System;
namespace Tvsu.Egather.Exceptions
{
    /// <summary>
    /// Thrown when the inventory tool could not be started.
    /// </summary>
    public class EgatherRuntimeException : Exception
    {
        public EgatherRuntimeException(string msg)
            : base(msg)
        {
        }
    }
}
