using System;
namespace Tvsu.Egather.Exceptions
{
    /// <summary>
    /// Thrown when the inventory tool failed for another reason.
    /// </summary>
    public class EgatherGeneralException : Exception
    {
        public EgatherGeneralException(string msg)
            : base(msg)
        {
        }
    }
}
