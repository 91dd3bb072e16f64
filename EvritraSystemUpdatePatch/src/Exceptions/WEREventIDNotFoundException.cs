using System;
using System.Linq;

namespace Evritra.SystemUpdatePatch.Exceptions
{
    /// <summary>
    /// Needed with the protected constructor below; the class adds no fields, so base serialization
    /// carries all its state.
    /// </summary>
    [Serializable()]
    internal class WEREventIDNotFoundException : Exception
    {
        public WEREventIDNotFoundException() : base() { }
        public WEREventIDNotFoundException(string message) : base(message) { }
        public WEREventIDNotFoundException(string message, System.Exception inner) : base(message, inner) { }

        // A constructor is needed for serialization when an
        // exception propagates from a remoting server to the client. 
        protected WEREventIDNotFoundException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
