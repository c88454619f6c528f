/*
 * Logs in to and out of a controller by IP address with credentials and a timeout, reporting
 * success.
 */
using System;

namespace Fenrario.Trinity.Common.Utilities.IO.Interfaces
{
    public interface IControllerHandler
    {
        Boolean DoLogin(String ipAddress, String user, String password, byte[] authentication , UInt32 timeout);
        Boolean DoLogout(String ipAddress, String user, String password, byte[] authentication, UInt32 timeout);
    }
}
