/*
 * Tests that the Config database connection is saved into the encrypted server config file. It
 * also tests the connection strings built from what was saved.
 */
using System;
using System.IO;
using System.Text;
using Fenrario.Trinity.Common.Configuration;
using Xunit;
using static Fenrario.Trinity.Common.Configuration.DatabaseConnections;

namespace Fenrario.Trinity.Common.Tests
{
    [Collection("ConfigurationManager")]
    public class DatabaseConnectionsTests
    {
        private static DatabaseConnectionInfo ConfigInfo(string server, string database, string user, string password)
        {
            return new DatabaseConnectionInfo(DatabaseConnectionEnum.Config) { DatabaseServer = server, DatabaseName = database, DatabaseUser = user, DatabasePassword = password };
        }

        [Fact]
        public void UpdateConnectionInfoSavesTheConfigConnectionEncrypted()
        {
            // A connection whose four values are all UNDEFINED counts as not configured:
            // GetConnectionInfo gives null and ConnectionString throws.
            ConfigurationManager.UpdateConnectionInfo(ConfigInfo("UNDEFINED", "UNDEFINED", "UNDEFINED", "UNDEFINED"));
            Assert.Null(ConfigurationManager.GetConnectionInfo(DatabaseConnectionEnum.Config));
            Assert.Throws<ApplicationException>(() => ConfigurationManager.ConnectionString(DatabaseConnectionEnum.Config));

            ConfigurationManager.UpdateConnectionInfo(ConfigInfo("srv", "TrinityConfig", "scada", "pa55word"));

            // The file sits at a fixed path under the Users folder, on the root of the drive that
            // holds the system folder.
            var file = Path.Combine(Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.System) + Path.DirectorySeparatorChar), @"Users\Public\Documents\Fenrario\config");
            // The password text must not appear in the file's raw bytes, while
            // ServerConfigFile.Config still reads it back in plain form.
            Assert.DoesNotContain("pa55word", Encoding.UTF8.GetString(File.ReadAllBytes(file)));
            Assert.Equal(new[] { "srv", "TrinityConfig", "scada", "pa55word" }, new[] { ServerConfigFile.Config.ConfigurationDatabaseServer, ServerConfigFile.Config.ConfigurationDatabaseSchema, ServerConfigFile.Config.ConfigurationDatabaseUser, ServerConfigFile.Config.ConfigurationDatabasePassword });
            Assert.Equal("Data Source=srv;Initial Catalog=TrinityConfig;Persist Security Info=True;User ID=scada;Password=pa55word", ConfigurationManager.ConnectionString(DatabaseConnectionEnum.Config));
            // The Scada string reuses the Config server and credentials, with SCADA as the
            // catalog.
            Assert.Equal("Data Source=srv;Initial Catalog=SCADA;Persist Security Info=True;User ID=scada;Password=pa55word", ConfigurationManager.ConnectionString(DatabaseConnectionEnum.Scada));
            // Updating the RawData connection is not implemented and throws.
            Assert.Throws<NotImplementedException>(() => ConfigurationManager.UpdateConnectionInfo(new DatabaseConnectionInfo(DatabaseConnectionEnum.RawData)));
        }
    }
}
