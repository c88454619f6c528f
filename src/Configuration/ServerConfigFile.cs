/*
 * Loads and saves the local record of the configuration database's server, schema, user and
 * password. DefaultConfig and Config are each read lazily once and then cached. A missing
 * encrypted file is created by saving DefaultConfig encrypted in its place. A missing default file
 * is created with every database value set to "UNDEFINED", which DatabaseConnections later treats
 * as not configured. Saving Config drops its cached instance, so the next read comes from disk.
 */
using System;
using System.IO;

namespace Fenrario.Trinity.Common.Configuration
{
    /// <summary>
    /// Settings are stored under Users\Public\Documents\Fenrario on the system drive, in an
    /// encrypted "config" file and a plain "config.xml" default.
    /// </summary>
    public class ServerConfigFile
    {
        private const string DEFAULT_SERVER_CONFIGURATION_FILE_NAME = @"config.xml";
        private const string SERVER_CONFIGURATION_FILE_NAME    = @"config";
        private const string SERVER_CONFIGURATION_FOLDER       = @"Fenrario";
        private const string SERVER_PUBLIC_DOCUMENTS_FOLDER    = @"Users\Public\Documents";

        /// <summary>
        /// Read once and kept; no shown code clears it.
        /// </summary>
        private static ServerConfigFile _defaultConfigInstance;
        /// <summary>
        /// Cleared by Save() so that the next Config read reloads the saved file.
        /// </summary>
        private static ServerConfigFile _configInstance;

        private string _configurationDatabaseServer = string.Empty;
        private string _configurationDatabaseSchema = string.Empty;
        private string _configurationDatabaseUser = string.Empty;
        private string _configurationDatabasePassword = string.Empty;
        
        public string ConfigurationDatabaseServer
        {
            get { return _configurationDatabaseServer; }
            set { _configurationDatabaseServer = value; }
        }

        public string ConfigurationDatabaseSchema
        {
            get { return _configurationDatabaseSchema; }
            set { _configurationDatabaseSchema = value; }
        }

        public string ConfigurationDatabaseUser
        {
            get { return _configurationDatabaseUser; }
            set { _configurationDatabaseUser = value; }
        }

        public string ConfigurationDatabasePassword
        {
            get { return _configurationDatabasePassword; }
            set { _configurationDatabasePassword = value; }
        }

        /// <summary>
        /// Copies the four stored values into the given record and forces its key to Config; the
        /// schema becomes the database name. Each setter rebuilds the record's connection string. A
        /// null record is returned as null.
        /// </summary>
        public DatabaseConnections.DatabaseConnectionInfo GetDatabaseConnectionInfo(DatabaseConnections.DatabaseConnectionInfo connectionInfo)
        {
            if (connectionInfo != null)
            {
                connectionInfo.ConnectionKey = DatabaseConnections.DatabaseConnectionEnum.Config;
                connectionInfo.DatabaseServer = ConfigurationDatabaseServer;
                connectionInfo.DatabaseName = ConfigurationDatabaseSchema;
                connectionInfo.DatabaseUser = ConfigurationDatabaseUser;
                connectionInfo.DatabasePassword = ConfigurationDatabasePassword;
            }
            return connectionInfo;
        }

        internal void Save(FileInfo targetFile, bool encrypt)
        {
            ConfigFileXml<ServerConfigFile>.Write(this, targetFile, encrypt);
        }

        internal void Save()
        {
            // Resolving the target path first creates the file from the default if it is missing.
            this.Save(GetServerConfigFile(), true);
            _configInstance = null;
        }

        public static ServerConfigFile DefaultConfig
        {
            get
            {
                if (_defaultConfigInstance == null)
                {
                    _defaultConfigInstance = ConfigFileXml<ServerConfigFile>.Read(GetDefaultServerConfigFile());
                }
                return _defaultConfigInstance;
            }
        }

        public static ServerConfigFile Config { get
        { if (_configInstance == null)
            {
                _configInstance = ConfigFileXml<ServerConfigFile>.Read(GetServerConfigFile(), true);
            }
            return _configInstance;
            
        }}

        private static FileInfo GetServerConfigFile()
        {
            var configFileInfo = GetServerConfigFileInfo();
            // A missing file is seeded from DefaultConfig and written encrypted.
            if (configFileInfo.Exists == false)
            {
                //Make sure to create directory if it doesn't exist... otherwise clone the default file into the directory
                if (configFileInfo.Directory != null) 
                  configFileInfo.Directory.Create();
                
                DefaultConfig.Save(configFileInfo, true);

                // A fresh FileInfo is made because FileInfo caches its state, and the old object
                // would still report Exists as false.
                configFileInfo = new FileInfo(configFileInfo.FullName);
            }

            return configFileInfo;
        }


        private static FileInfo GetDefaultServerConfigFile()
        {
            var configFileInfo = GetDefaultServerConfigFileInfo();
            if (configFileInfo.Exists == false)
            {
                //Make sure to create directory if it doesn't exist... otherwise clone the default file into the directory
                if (configFileInfo.Directory != null)
                    configFileInfo.Directory.Create();

                //Read the default file, and reset DB info since it might not be shared between PCs
                var embeddedDefaultConfigFile = ConfigFileXml<ServerConfigFile>.Read(configFileInfo);
                embeddedDefaultConfigFile.ConfigurationDatabaseServer   = "UNDEFINED";
                embeddedDefaultConfigFile.ConfigurationDatabaseSchema   = "UNDEFINED";
                embeddedDefaultConfigFile.ConfigurationDatabaseUser     = "UNDEFINED";
                embeddedDefaultConfigFile.ConfigurationDatabasePassword = "UNDEFINED";

                // Written unencrypted, unlike the server file.
                embeddedDefaultConfigFile.Save(configFileInfo, false);

                configFileInfo = new FileInfo(configFileInfo.FullName);
            }

            return configFileInfo;
        }

        private static FileInfo GetServerConfigFileInfo()
        {
            var systemPath = Environment.GetFolderPath(Environment.SpecialFolder.System);
            FileInfo configFileInfo = null;

            try
            {
                // The drive root is taken from the system folder path; e.g. "C:\Windows\system32"
                // gives "C:\Users\Public\Documents\Fenrario\config".
                configFileInfo = new FileInfo(Path.Combine(Path.GetPathRoot(systemPath + Path.DirectorySeparatorChar), Path.Combine(SERVER_PUBLIC_DOCUMENTS_FOLDER, Path.Combine(SERVER_CONFIGURATION_FOLDER, SERVER_CONFIGURATION_FILE_NAME))));
            }
            catch (Exception exception)
            {
                // Path errors are rethrown wrapped, with the system path in the message.
                throw new Exception(@"Trying to obtain application path as: " + systemPath, exception);
            }

            return configFileInfo;
        }


        /// <summary>
        /// Builds the same path as GetServerConfigFileInfo, differing only in the file name.
        /// </summary>
        private static FileInfo GetDefaultServerConfigFileInfo()
        {
            var systemPath = Environment.GetFolderPath(Environment.SpecialFolder.System);
            FileInfo configFileInfo = null;

            try
            {
                configFileInfo = new FileInfo(Path.Combine(Path.GetPathRoot(systemPath + Path.DirectorySeparatorChar), Path.Combine(SERVER_PUBLIC_DOCUMENTS_FOLDER, Path.Combine(SERVER_CONFIGURATION_FOLDER, DEFAULT_SERVER_CONFIGURATION_FILE_NAME))));
            }
            catch (Exception exception)
            {
                throw new Exception(@"Trying to obtain application path as: " + systemPath, exception);
            }

            return configFileInfo;
        }

  }
}
