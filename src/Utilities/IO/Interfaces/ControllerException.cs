/*
 * Exception type for controller errors, offering the standard message and inner-exception
 * constructors plus a protected serialization constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Fenrario.Trinity.Common.Utilities.IO.Interfaces
{
    public class ControllerException : Exception
    {
        public ControllerException()
        {
        }

        public ControllerException(string message)
            : base(message)
        {
        }

        public ControllerException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected ControllerException(SerializationInfo info, StreamingContext context)
        {
        }
    }
}
