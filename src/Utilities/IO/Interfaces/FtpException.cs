/*
 * Exception thrown when an FTP operation fails, with the FTP component's last error text as its
 * message; it derives from ApplicationException and offers the usual constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Fenrario.Trinity.Common.Utilities.IO.Interfaces
{
    public class FtpException : ApplicationException
    {
        public FtpException()
        {
        }

        public FtpException(string message)
            : base(message)
        {
        }

        public FtpException(string message, System.Exception inner)
            : base(message, inner)
        {
        }

        protected FtpException(SerializationInfo info, StreamingContext context)
        {
        }
    }
}
