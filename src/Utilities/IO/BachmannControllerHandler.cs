/*
 * Logs in to and out of a controller at an IP address through a native library, trying one entry
 * point and falling back to a second when the first reports failure. Each operation catches
 * exceptions from the native calls, such as a missing library or entry point, and reports them as
 * false.
 */
using System;
using System.Configuration;
using System.Runtime.InteropServices;
using Fenrario.Trinity.Common.Utilities.IO.Interfaces;

namespace Fenrario.Trinity.Common.Utilities.IO
{
    public class BachmannControllerHandler : ConfigurationSection, IControllerHandler
    {
        [DllImport("M1COM.dll", EntryPoint = "Login", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool Login(string ipAddress, string user, string password, byte[] authentication, uint timeout);

        [DllImport("M1COM.dll", EntryPoint = "LoginQsoap", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool LoginQsoap(string ipAddress, string user, string password, byte[] authentication, uint timeout);
        
        [DllImport("M1COM.dll", EntryPoint = "Logout", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool Logout(string ipAddress, byte[] authentication, uint timeout);
        
        [DllImport("M1COM.dll", EntryPoint = "LogoutQsoap", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool LogoutQsoap(string ipAddress, byte[] authentication, uint timeout);


        public bool DoLogin(string ipAddress, string user, string password, byte[] authentication, uint timeout)
        {
            try
            {
                // The Qsoap variant is tried first, and Login runs only if it returns false; an
                // exception from either call skips the rest and gives false.
                var result = LoginQsoap(ipAddress, user, password, authentication, timeout);
                if (!result)
                {
                    result = Login(ipAddress, user, password, authentication, timeout);
                }
                return result;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool DoLogout(string ipAddress, string user, string password, byte[] authentication, uint timeout)
        {
            try
            {
                // Same fallback order as login: LogoutQsoap first, and Logout only if it returns
                // false.
                var result = LogoutQsoap(ipAddress, authentication, timeout);
                if (!result)
                {
                    result = Logout(ipAddress, authentication, timeout);
                }
                return result;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
