/*
 * Exception type that adds nothing to System.Exception; its three constructors pass the message
 * and inner exception straight to the base class.
 */
using System;
namespace Tvsu.Engine.Process
{
    public class HelpCenterInvalidServerException : Exception
    {
        public HelpCenterInvalidServerException()
            : base()
        {
        }
        public HelpCenterInvalidServerException(string msg)
            : base(msg)
        {
        }
        public HelpCenterInvalidServerException(string msg, Exception inner)
            : base(msg, inner)
        {
        }
    }
}
