/*
 * Keeps a machine-wide registry value under HKEY_LOCAL_MACHINE that names the folder holding an
 * ini file, and requires that folder to be the running assembly's own. VerifyBachmannConfiguration
 * calls IsBachmannInstalled and, if it returns false, calls InstallBachmann, which creates the
 * keys as needed and writes the assembly folder. If the registered folder holds the ini file but
 * differs from the assembly folder, an ApplicationException is thrown instead of overwriting the
 * value. Registry failures during install are also rethrown as ApplicationException with guidance
 * text.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

namespace Fenrario.Trinity.Common.Utilities.IO
{
    public class BachmannInstallUtil

    {
        private const string BACHMANN_HKLM_COMPANY_PATH = @"SOFTWARE\bachmann";
        private const string BACHMANN_HKLM_COMMONS_KEYNAME = @"Commons";
        private const string BACHMANN_HKLM_REGISTRY_PATH = @"SOFTWARE\bachmann\Commons";
        private const string BACHMANN_INI_HKLM_KEYNAME = @"TMANw32IniPath";
        private const string BACHMANN_INI_HKLM_PATH = @"SOFTWARE\bachmann\Commons\TMANw32IniPath";
        private const string BACHMANN_INI_FILENAME = @"tmanw32.ini";


        public static void VerifyBachmannConfiguration()
        {
            if (!IsBachmannInstalled())
                InstallBachmann();
        }

        internal static bool IsBachmannInstalled()
        {
            // This flag stays true until every check passes, and the method returns its negation.
            // True therefore means the value exists, names a folder that contains the ini file,
            // and that folder is the assembly's own.
            var performInstallation = true;

            var lm = Registry.LocalMachine;
            RegistryKey registryCompanyInstall = lm.OpenSubKey(BACHMANN_HKLM_COMPANY_PATH);
            if (registryCompanyInstall != null)
            {
                RegistryKey registryInstall = registryCompanyInstall.OpenSubKey(BACHMANN_HKLM_COMMONS_KEYNAME);
                if (registryInstall != null)
                {
                    object objPath = registryInstall.GetValue(BACHMANN_INI_HKLM_KEYNAME);
                    if (objPath != null && objPath is string)
                    {
                        var bachmannFolder = (string)objPath;

                        if (File.Exists(Path.Combine(bachmannFolder, BACHMANN_INI_FILENAME)))
                        {
                            var currentPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                            // The comparison ignores case and surrounding whitespace, but a
                            // difference in trailing separators still counts as a mismatch.
                            if (bachmannFolder.ToLower().Trim() != currentPath.ToLower().Trim())
                            {
                                // This throws out of the check itself, so
                                // VerifyBachmannConfiguration never reaches installation in this
                                // case.
                                InformAndThrowBachmannRegistryProblem("Bachmann must not be installed for Data Collector to run");
                            }

                            performInstallation = false;
                        }
                    }
                }
            }
            return !performInstallation;
        }

        internal static void InstallBachmann()
        {
            // The check runs again so that a direct call does not overwrite a valid value; a
            // folder mismatch still throws from inside it, before the try block.
            if (!IsBachmannInstalled())
            {
                try
                {

                    var lm = Registry.LocalMachine;
                    // The key is opened writable (second argument true) because a value is set
                    // below, and CreateSubKey is used only when the key is missing. Writing under
                    // HKEY_LOCAL_MACHINE usually needs administrative rights; a failure surfaces
                    // through the catch.
                    RegistryKey registryCompanyInstall = lm.OpenSubKey(BACHMANN_HKLM_COMPANY_PATH, true);

                    if (registryCompanyInstall == null)
                    {
                        registryCompanyInstall = lm.CreateSubKey(BACHMANN_HKLM_COMPANY_PATH);
                    }

                    RegistryKey registryInstall =
                        registryCompanyInstall.OpenSubKey(BACHMANN_HKLM_COMMONS_KEYNAME, true);

                    if (registryInstall == null)
                    {
                        registryInstall = registryCompanyInstall.CreateSubKey(BACHMANN_HKLM_COMMONS_KEYNAME);
                    }

                    var currentPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    // Only the path is written, not the ini file; if that file is missing from
                    // this folder, the next check still returns false.
                    registryInstall.SetValue(BACHMANN_INI_HKLM_KEYNAME, currentPath);
                }
                catch (Exception ex)
                {
                    InformAndThrowBachmannRegistryProblem(ex.Message);
                }
            }
        }

        private static void InformAndThrowBachmannRegistryProblem(string reason)
        {
            var cwd = Directory.GetCurrentDirectory();
            // The message names the current working directory, which can differ from the assembly
            // folder that install writes.
            throw new ApplicationException(
                "Unable to create proper registry keys for Bachmann libraries: "
                + reason
                + "\r\n\r\n"
                + "Make sure the following registry value exists:"
                + "\r\n\t" + cwd
                + "\r\n"
                + "in:" + "\r\n\t"
                + Registry.LocalMachine.Name + @"\" + BACHMANN_INI_HKLM_PATH + "\r\n");
        }
    }
}
