using System;
namespace Tvsu.Egather.Exceptions
{
    /// <summary>
    /// Thrown when the inventory tool could not open or write its report.
    /// </summary>
    public class EgatherIOException : Exception
    {
        public EgatherIOException(string msg)
            : base(msg)
        {
        }
    }
}
