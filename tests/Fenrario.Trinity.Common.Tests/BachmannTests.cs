/*
 * Tests the Bachmann controller login and logout. It also tests the registry check that points
 * TMANw32IniPath under HKLM at the folder of the library's assembly. The registry test starts from
 * no bachmann key, then from a company key without Commons, then from a path to another folder. It
 * expects an exception only when that folder holds tmanw32.ini.
 */
using System;
using System.IO;
using Fenrario.Trinity.Common.Utilities.IO;
using Microsoft.Win32;
using Xunit;

namespace Fenrario.Trinity.Common.Tests
{
    /// <summary>
    /// Through the M1COM stand-in (stubs/M1COM), built beside the library, and Mono's registry.
    /// </summary>
    public class BachmannTests
    {
        private const string CommonsKey = @"SOFTWARE\bachmann\Commons";

        [Fact]
        public void LoginAndLogoutFallBackToThePlainCalls()
        {
            var handler = new BachmannControllerHandler();

            Assert.True(handler.DoLogin("127.0.0.1", "admin", "secret", new byte[64], 1000));
            Assert.True(handler.DoLogout("127.0.0.1", "admin", "secret", new byte[64], 1000));
            // A second logout after a successful one is expected to fail, and a login with an
            // empty user name is expected to be refused.
            Assert.False(handler.DoLogout("127.0.0.1", "admin", "secret", new byte[64], 1000));
            Assert.False(handler.DoLogin("127.0.0.1", "", "secret", new byte[64], 1000));
        }

        [Fact]
        public void VerifyBachmannConfigurationPointsTheIniPathAtTheLibraryFolder()
        {
            var libraryFolder = Path.GetDirectoryName(typeof(BachmannInstallUtil).Assembly.Location);
            var otherFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            // Passing false lets DeleteSubKeyTree succeed when the key is absent, so the test
            // always starts with no bachmann key.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\bachmann", false);
            try
            {
                BachmannInstallUtil.VerifyBachmannConfiguration();
                Assert.Equal(libraryFolder, Registry.LocalMachine.OpenSubKey(CommonsKey).GetValue("TMANw32IniPath"));
                // Repeating the check once the path is already right is expected not to throw.
                BachmannInstallUtil.VerifyBachmannConfiguration();

                // The company key without Commons, as other Bachmann software can leave it.
                Registry.LocalMachine.DeleteSubKeyTree(CommonsKey);
                BachmannInstallUtil.VerifyBachmannConfiguration();
                Assert.Equal(libraryFolder, Registry.LocalMachine.OpenSubKey(CommonsKey).GetValue("TMANw32IniPath"));

                // A stale path without tmanw32.ini is replaced; one with it is another installation.
                Registry.LocalMachine.OpenSubKey(CommonsKey, true).SetValue("TMANw32IniPath", otherFolder);
                // otherFolder holds no tmanw32.ini yet, so its path counts as stale and is
                // rewritten.
                BachmannInstallUtil.VerifyBachmannConfiguration();
                Assert.Equal(libraryFolder, Registry.LocalMachine.OpenSubKey(CommonsKey).GetValue("TMANw32IniPath"));

                File.WriteAllText(Path.Combine(otherFolder, "tmanw32.ini"), "");
                Registry.LocalMachine.OpenSubKey(CommonsKey, true).SetValue("TMANw32IniPath", otherFolder);
                var exception = Assert.Throws<ApplicationException>(() => BachmannInstallUtil.VerifyBachmannConfiguration());
                Assert.Contains("Bachmann must not be installed", exception.Message);
            }
            finally
            {
                // Removing the keys again leaves the next run with no bachmann key. The temporary
                // folder is deleted together with its contents.
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\bachmann", false);
                Directory.Delete(otherFolder, true);
            }
        }
    }
}
