/*
 * Serves named settings to the rest of the program from a pluggable configuration provider, falls
 * back to the application's appSettings file, and hands out database connection strings built from
 * a local server config file. The static constructor first builds the connection map. It then
 * reads the enabled flag, refresh interval and environment id while only the file can answer, and
 * only then loads the provider and its default configuration. Each public Setting lookup may
 * trigger a timed cache refresh, which reloads the current configuration, re-reads appSettings and
 * re-applies those internal values. DatabaseConnections keeps one record per connection enum, and
 * every record takes its server and credentials from the Config record.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;

namespace Fenrario.Trinity.Common.Configuration
{
    public static class ConfigurationManager
    {
        private const string CONFIG_KEY_ENABLED = "Config.Enabled"; //Overrides IsConfigurationSystemEnabled-field in Init() - allows for completely disabling the config system from the file config (i.e. live production servers etc.)
        private const string CONFIG_KEY_REFRESHINTERVALMS = "Config.RefreshIntervalMs"; //NOTE: ConfigurationManager.GetSetting() will initiate RefreshCache()-calls if specified interval is exceeded!
        private const string CONFIG_KEY_SYSTEMENVIRONMENTID = "Config.SystemEnvironmentId";
        /// <summary>
        /// Zero leaves timed refresh off, because RefreshCache only refreshes on its own when the
        /// interval is above 1000 ms.
        /// </summary>
        private const double SETTINGS_REFRESH_INTERVAL_MS_DEFAULT = 0;
        /// <summary>
        /// Id of the configuration loaded by Init; it is null until then and is sent to the
        /// provider as -1 while null.
        /// </summary>
        private static int? currentConfigurationId;
        private static double configRefreshIntervalMs = SETTINGS_REFRESH_INTERVAL_MS_DEFAULT;
        /// <summary>
        /// Environment id passed to GetDefaultConfiguration in Init; it keeps its old value when
        /// the setting is absent.
        /// </summary>
        private static int? currentSystemEnvironmentId;

        /// <summary>
        /// MinValue makes the first timed check see a huge elapsed time. After a failed refresh
        /// this value is pushed into the future to delay the next attempt.
        /// </summary>
        private static DateTime configLastRefreshUtc = DateTime.MinValue;
        /// <summary>
        /// Counts consecutive provider failures; the first success resets it to zero.
        /// </summary>
        private static int configRefreshFailureCount;

        /// <summary>
        /// Set only in Init, after the default configuration loads with the system enabled; any
        /// exception in Init clears it.
        /// </summary>
        private static bool isConfigurationSystemInitialized;
        private static bool isConfigurationSystemEnabled = true;

        /// <summary>
        /// The order matters: connection records come first, then the file-only values (including
        /// the environment id that Init hands to the provider), and then the provider itself.
        /// </summary>
        static ConfigurationManager()
        {
            // Builds one record per connection enum; constructing the Config record reads the
            // local server config file and creates it if it is missing.
            DatabaseConnections.InitDatabaseConnections();
            // The provider is not set yet here, so GetSetting answers these keys from appSettings
            // alone.
            ApplyConfigurationToInternalSettings();
            Init();
        }

        /// <summary>
        /// First availability check; each of the next three properties adds one more condition on
        /// top of the previous one.
        /// </summary>
        private static bool IsConfigurationProviderInitialized
        {
            get
            {
                return isConfigurationSystemInitialized && (ConfigurationProvider != null);
            }
        }

        private static bool IsConfigurationProviderAvailable
        {
            get
            {
                return isConfigurationSystemEnabled && IsConfigurationProviderInitialized;
            }
        }

        private static bool IsConfigurationAvailable
        {
            get
            {
                return IsConfigurationProviderAvailable && CurrentConfiguration != null;
            }
        }

        private static bool IsSettingsAvailable
        {
            get
            {
                return IsConfigurationAvailable && CurrentConfiguration.Settings != null;
            }
        }

        /// <summary>
        /// Re-reads the three keys that steer this class; it runs once at startup and again after
        /// every refresh.
        /// </summary>
        private static void ApplyConfigurationToInternalSettings()
        {
            Setting setting;
            var configStringValue = string.Empty;

            //Note: The enabled flag is only loaded from the ConfigurationFile, to avoid chicken'n'egg problems with the configuration provider loading...
            isConfigurationSystemEnabled = GetAppsettingFromConfigFile(CONFIG_KEY_ENABLED, out configStringValue) ? Convert.ToBoolean(configStringValue) : isConfigurationSystemEnabled;
            // autoRefreshCache is false so that reading the interval never starts a refresh from
            // inside RefreshCache. A missing key resets the interval to 0, which turns timed
            // refresh off, and Convert throws on a value that is not a number.
            configRefreshIntervalMs = GetSetting(CONFIG_KEY_REFRESHINTERVALMS, out setting, false) ? Convert.ToDouble(setting.Value) : SETTINGS_REFRESH_INTERVAL_MS_DEFAULT;
            // Unlike the interval, a missing environment id keeps the previous value instead of
            // resetting it.
            currentSystemEnvironmentId = GetSetting(CONFIG_KEY_SYSTEMENVIRONMENTID, out setting, false) ? (int?)Convert.ToInt32(setting.Value) : currentSystemEnvironmentId;
        }

        /// <summary>
        /// Reloads the current configuration from the provider and re-reads appSettings when forced
        /// or when the interval has run out; otherwise it returns without doing anything.
        /// </summary>
        private static void RefreshCache(bool forceRefresh = false)
        {
            var msSinceLastRefresh = DateTime.UtcNow.Subtract(configLastRefreshUtc).TotalMilliseconds;
            // Timed refresh needs an interval above 1000 ms. Example: with an interval of 30000
            // and the last refresh 45000 ms ago, it refreshes; with an interval of 500 it never
            // refreshes unless forced.
            if (forceRefresh || (configRefreshIntervalMs > 1000 && msSinceLastRefresh > configRefreshIntervalMs))
            {
                if (IsConfigurationProviderAvailable)
                {
                    try
                    {
                        // Reloads by the id fixed in Init rather than the default configuration,
                        // and sends -1 when no id was recorded.
                        CurrentConfiguration = ConfigurationProvider.GetConfiguration(currentConfigurationId ?? -1);
                        configRefreshFailureCount = 0;
                    }
                    catch (Exception exception)
                    {
                        // A failure keeps the previously loaded configuration and only counts
                        // toward the back-off below.
                        Console.WriteLine(exception);
                        configRefreshFailureCount++;
                    }
                }

                System.Configuration.ConfigurationManager.RefreshSection("appSettings"); //Refresh values in the config file - note that ConfigurationManager only refreshes on every 5 seconds otherwise, thus this allows forcing the refresh now
                configLastRefreshUtc = DateTime.UtcNow;

                //If we are unable to refresh the configuration, then retry at less frequent intervals (max 60 minutes after each refresh attempt)
                if (configRefreshFailureCount > 0)
                {
                    // Example: after the third consecutive failure the timestamp moves 3 minutes
                    // ahead, so the next timed attempt comes the interval plus 3 minutes later;
                    // from the 60th failure on, the delay stays at 60 minutes.
                    var failureCountMinutes = configRefreshFailureCount > 60 ? 60 : configRefreshFailureCount;
                    configLastRefreshUtc = configLastRefreshUtc.AddMinutes(failureCountMinutes);
                }

                // Runs even after a failure, so appSettings changes to the interval or the
                // environment id still take effect.
                ApplyConfigurationToInternalSettings();
            }
        }

        /// <summary>
        /// Tries the provider value first, then appSettings, and returns true when either source
        /// has the key. Each call may refresh the cache first unless autoRefreshCache is false.
        /// </summary>
        internal static bool GetSetting(string key, out Setting setting, bool autoRefreshCache = true)
        {
            if (autoRefreshCache) RefreshCache();
            if (!GetSettingFromConfigProvider(key, out setting))
            {
                //Fall back to the config file gracefully
                string configValue;
                // Wraps the file value in a Setting with no id, AppDomainId -1 and the current
                // configuration id (or -1), so callers see one type from both sources.
                setting = GetAppsettingFromConfigFile(key, out configValue) ? new Setting(null, key, configValue, null, -1, currentConfigurationId ?? -1, null, null) : null;
            }

            return (setting != null);
        }

        /// <summary>
        /// Reports not found when settings are unavailable (system disabled, provider not
        /// initialized, or no configuration loaded) and also when the lookup throws.
        /// </summary>
        private static bool GetSettingFromConfigProvider(string key, out Setting setting)
        {
            try
            {
                if (!IsSettingsAvailable ||
                    !CurrentConfiguration.Settings.TryGetValue(key, out setting))
                    setting = null;
            }
            catch (Exception)
            {
                setting = null;
                return false;
            }

            return setting != null;
        }

        /// <summary>
        /// AppSettings returns null for a missing key, so false means the key is absent or
        /// unreadable; a key present with an empty value returns true.
        /// </summary>
        private static bool GetAppsettingFromConfigFile(string key, out string value)
        {
            try
            {
                value = System.Configuration.ConfigurationManager.AppSettings[key];
            }
            catch (Exception)
            {
                value = null;
                return false;
            }

            return value != null;
        }

        /// <summary>
        /// Replacing it after startup leaves the current configuration and the initialized flag as
        /// they were.
        /// </summary>
        public static BaseConfigurationProvider ConfigurationProvider { get; set; }

        /// <summary>
        /// Throws InvalidCastException when the provider lacks the extended interface, and also
        /// when no provider is set.
        /// </summary>
        public static IConfigurationProviderExtended Administration
        {
            get
            {
                if (ConfigurationProvider is IConfigurationProviderExtended)
                {
                    return (IConfigurationProviderExtended)ConfigurationProvider;
                }
                else
                {
                    throw new InvalidCastException(@"The current ConfigurationProvider does not implement IConfigurationProviderExtended interface. To access the Administration property the ConfigurationManager must be initialized with a IConfigurationProviderExtended type ConfigurationProvider.");
                }
            }
        }

        /// <summary>
        /// Null until Init loads the default configuration; each successful refresh replaces it.
        /// </summary>
        public static ConfigurationInfo CurrentConfiguration { get; private set; }

        /// <summary>
        /// Checks only the initialized flag, not the enabled flag, so it keeps working if a later
        /// refresh reads Config.Enabled as false.
        /// </summary>
        public static IList<ConfigurationInfo> GetConfigurations(int? systemEnvironmentId = null, bool onlyIncludePublic = false)
        {
            if (IsConfigurationProviderInitialized)
            {
                return ConfigurationProvider.GetConfigurations(systemEnvironmentId, onlyIncludePublic);
            }
            else
            {
                throw new ApplicationException("ConfigurationProvider is not initialized!");
            }
        }

        private static void Init()
        {
            // Reads the provider from a named section of the application config file; anything
            // that is not a BaseConfigurationProvider arrives as null and leaves the system
            // uninitialized.
            Init(System.Configuration.ConfigurationManager.GetSection(@"scadaconfig") as BaseConfigurationProvider);
        }

        /// <summary>
        /// Every failure, whether a null provider or an exception from the provider or the refresh,
        /// ends in the catch. The catch clears the initialized flag and does not let the exception
        /// escape the static constructor.
        /// </summary>
        private static void Init(BaseConfigurationProvider configurationProvider)
        {
            try
            {
                if (configurationProvider != null)
                {
                    // Stored even when the system is disabled, so Administration still works then;
                    // GetConfigurations does not, because the initialized flag stays false.
                    ConfigurationProvider = configurationProvider;

                    if (isConfigurationSystemEnabled)
                    {
                        //First time the configuration provider is initialized, always fetch the "default" configuration...
                        CurrentConfiguration = configurationProvider.GetDefaultConfiguration(currentSystemEnvironmentId);
                        // The id recorded here pins every later refresh to this configuration.
                        currentConfigurationId = CurrentConfiguration?.Id;
                        isConfigurationSystemInitialized = true;
                    }

                    // Forces a refresh straight after loading; with the system disabled this still
                    // refreshes appSettings and re-applies the internal settings.
                    RefreshConfiguration();
                }
                else
                {
                    isConfigurationSystemInitialized = false;
                    throw new ArgumentNullException(@"configurationProvider");
                }
            }
            catch
            {
                isConfigurationSystemInitialized = false;
            }
        }

        /// <summary>
        /// Provider errors are counted inside RefreshCache. Any exception that reaches here
        /// therefore comes from refreshing appSettings or applying the settings, and it is rethrown
        /// wrapped.
        /// </summary>
        public static void RefreshConfiguration()
        {
            try
            {
                RefreshCache(true);
            }
            catch (Exception exception)
            {
                throw new ApplicationException("Configuration refresh settings FAILED!", exception);
            }
        }

        /// <summary>
        /// Retrieves the configuration setting for the provided key.
        /// </summary>
        /// <param name="key">The configuration setting key to retrieve from the configuration</param>
        /// <param name="defaultValue">The value to return if the configuration key is not defined in the configuration provider</param>
        /// <returns>The matching configuration value stored for given key.</returns>
        public static string Setting(string key, object defaultValue = null)
        {
            Setting setting;
            // The conditional expression has type object, and Convert.ToString turns null into an
            // empty string, so a missing key with no default gives "" rather than null.
            var value = Convert.ToString(GetSetting(key, out setting) ? setting.Value : defaultValue);
            // Placeholders are resolved after the default is chosen, so a default value may
            // contain them too.
            var substitutedValue = PerformSubstitution(value);

            return substitutedValue;
        }

        /// <summary>
        /// Replaces each [[Name]] placeholder, where Name holds letters and digits only, with the
        /// value of that setting. Example: with Root set to "/srv", "[[Root]]/logs" becomes
        /// "/srv/logs".
        /// </summary>
        private static string PerformSubstitution(string rawconfigvalue)
        {
            var returnString = rawconfigvalue;
            var regExpMatcher = new Regex(@"\[\[(?<variable>[a-zA-Z0-9]*)\]\]");

            // Matches are taken from the raw value, so reassigning returnString does not disturb
            // the loop.
            foreach (Match regExMatch in regExpMatcher.Matches(returnString))
            {
                var groupRepresentingKey   = regExMatch.Groups["variable"].Value;

                string groupRepresentingValue;
                try
                {
                    // Goes through the public Setting, so the referenced value gets its own
                    // substitution and default handling; a missing key yields an empty string, not
                    // an exception.
                    groupRepresentingValue = ConfigurationManager.Setting(groupRepresentingKey);
                }
                catch (Exception exception)
                {
                    throw new Exception("Could not find reference to " + groupRepresentingKey + " to fill out variables in " + rawconfigvalue + " (" + exception.Message + ")");
                }
                // Replace swaps every occurrence, so a placeholder repeated in the value is filled
                // on its first match.
                returnString           = returnString.Replace("[[" + groupRepresentingKey + "]]", groupRepresentingValue);
            }

            return returnString;
        }

        /// <summary>
        /// Throws when the record is marked undefined rather than returning an empty string.
        /// </summary>
        public static string ConnectionString(DatabaseConnections.DatabaseConnectionEnum connectionKey)
        {
            var connectionString = string.Empty;

            var connectionInfo = GetConnectionInfo(connectionKey);

            if (connectionInfo != null)
                connectionString = connectionInfo.ConnectionString;
            else
            {
                throw new ApplicationException(string.Format(@"Database connection info ({0}) not defined!", connectionKey));
            }
            return connectionString;
        }

        public static DatabaseConnections.DatabaseConnectionInfo GetConnectionInfo(DatabaseConnections.DatabaseConnectionEnum connectionKey)
        {
            return DatabaseConnections.GetConnectionInfo(connectionKey);
        }

        public static void UpdateConnectionInfo(DatabaseConnections.DatabaseConnectionInfo connectionInfo)
        {
            DatabaseConnections.UpdateConnectionInfo(connectionInfo);
        }

    }


  /// <summary>
  /// Static map from connection enum to record; the Config record supplies the server and
  /// credentials, while each record keeps its own database name.
  /// </summary>
  public class DatabaseConnections
  {
    /// <summary>
    /// Null until InitDatabaseConnections runs from ConfigurationManager's static constructor.
    /// </summary>
    private static Dictionary<DatabaseConnectionEnum, DatabaseConnectionInfo> databaseConnectionInfoList;

        /// <summary>
        /// Only the Config record can be persisted: its four values go into the local server config
        /// file, which is saved encrypted, and the record then replaces the map entry. Any other
        /// key throws NotImplementedException.
        /// </summary>
        private static void SaveConnectionInfo(DatabaseConnectionInfo connectionInfo)
        {

            var connectionKey = connectionInfo.ConnectionKey;

            switch (connectionKey){
                case DatabaseConnectionEnum.Config:
                    ServerConfigFile.Config.ConfigurationDatabaseServer = connectionInfo.DatabaseServer;
                    ServerConfigFile.Config.ConfigurationDatabaseSchema = connectionInfo.DatabaseName;
                    ServerConfigFile.Config.ConfigurationDatabaseUser = connectionInfo.DatabaseUser;
                    ServerConfigFile.Config.ConfigurationDatabasePassword = connectionInfo.DatabasePassword;
                    ServerConfigFile.Config.Save();
                    //Ensure that internal storage is altered according to whomever calls this...
                    databaseConnectionInfoList[connectionInfo.ConnectionKey] = connectionInfo;
                    break;
                default:
                    throw new NotImplementedException(@"Don't know how to persist connection settings yet!");
            }
        }

        internal static void InitDatabaseConnections()
        {
            databaseConnectionInfoList = new Dictionary<DatabaseConnectionEnum, DatabaseConnectionInfo>();
            // Enum.GetValues yields the members in ascending value order, giving one record per
            // member, five in all.
            foreach (var connection in Enum.GetValues(typeof(DatabaseConnectionEnum)))
            {
                var connectionInfo = new DatabaseConnectionInfo((DatabaseConnectionEnum)connection);
                databaseConnectionInfoList.Add((DatabaseConnectionEnum)connection, connectionInfo);
            }
        }

        /// <summary>
        /// Returns null for a record whose connection string contains the "UNDEFINED" marker that a
        /// fresh default file holds.
        /// </summary>
        internal static DatabaseConnectionInfo GetConnectionInfo(DatabaseConnectionEnum connectionKey)
        {
            try
            {
                DatabaseConnectionInfo connectionInfo;
                if (databaseConnectionInfoList != null && databaseConnectionInfoList.TryGetValue(connectionKey, out connectionInfo))
                {
                    // Reading ConnectionString here may build it lazily, so this line can itself
                    // throw.
                    return (connectionInfo.ConnectionString.Contains("UNDEFINED")) ? null : connectionInfo;
                }
                else
                {
                    // Thrown inside the try, so the catch wraps it once more: the caller gets an
                    // ApplicationException with this message whose inner exception repeats it.
                    throw new ApplicationException(string.Format(@"Unable to get DatabaseConnectionInfo instance corresponding to enum: ""{0}""", connectionKey));
                }
            }
            catch (Exception exception)
            {
                throw new ApplicationException(string.Format(@"Unable to get DatabaseConnectionInfo instance corresponding to enum: ""{0}""", connectionKey), exception);
            }
        }

        /// <summary>
        /// A null record is ignored without error.
        /// </summary>
        internal static void UpdateConnectionInfo(DatabaseConnectionInfo connectionInfo)
        {
            if (connectionInfo != null)
            {
                SaveConnectionInfo(connectionInfo);
            }
        }

        /// <summary>
        /// Holds the parts of one connection string; each setter rebuilds the string at once.
        /// </summary>
        public class DatabaseConnectionInfo
        {
            private string connectionString;
            private string databaseServer;
            private string databaseName;
            private string databaseUser;
            private string databasePassword;

            private void SetConnectionString()
            {
                // Example: server S, name RawData, user U and password P give "Data
                // Source=S;Initial Catalog=RawData;Persist Security Info=True;User
                // ID=U;Password=P".
                connectionString = string.Format(@"Data Source={0};Initial Catalog={1};Persist Security Info=True;User ID={2};Password={3}", this.DatabaseServer, this.DatabaseName, this.DatabaseUser, this.DatabasePassword);
            }

            /// <summary>
            /// For most keys only the database name is set. The Config key instead copies all four
            /// values from the local server config file through the setters, so its string is built
            /// immediately.
            /// </summary>
            public DatabaseConnectionInfo(DatabaseConnectionEnum connectionKey)
            {
                this.ConnectionKey = connectionKey;

                switch (connectionKey)
                {
                    case DatabaseConnectionEnum.RawData:
                        this.databaseName = "RawData";
                        break;
                    case DatabaseConnectionEnum.SolarRawData:
                        this.databaseName = "Solar_RawData";
                        break;
                    case DatabaseConnectionEnum.Config:
                        // ConnectionKey is already set, so GetDatabaseConnectionInfo fills this
                        // same instance and returns it as config.
                        var config = ServerConfigFile.Config.GetDatabaseConnectionInfo(this);
            
                        this.databaseName = config.DatabaseName;
                        break;
                    // Default and Scada both fall here.
                    default:
                        this.databaseName = "SCADA";
                        break;
                }
            }

            public DatabaseConnectionEnum ConnectionKey { get; internal set; }

            /// <summary>
            /// Built lazily on the first read while empty: server, user and password come from the
            /// Config record in the map, and the database name from this record. Once built, the
            /// string is kept until a setter on this instance runs.
            /// </summary>
            public string ConnectionString
            {
                get
                {
                    if (string.IsNullOrEmpty(connectionString))
                    {
                        try
                        {
                            // The indexer throws when the map lacks a Config entry, and a missing
                            // map throws as well; the catch wraps either case.
                            var connectionInfo = databaseConnectionInfoList[DatabaseConnectionEnum.Config];
                            if (connectionInfo != null)
                            {
                                databaseServer   = connectionInfo.DatabaseServer;
                                databaseUser     = connectionInfo.DatabaseUser;
                                databasePassword = connectionInfo.DatabasePassword;
                                SetConnectionString();
                            }
                        }
                        catch (Exception exception)
                        {
                            throw new ApplicationException(string.Format(@"Specified ConnectionString ""{0}"" was not found", this.connectionString), exception);
                        }
                    }

                    return this.connectionString;
                }
                internal set { this.connectionString = value; }
            }

            public string DatabaseServer
            {
                get { return this.databaseServer; }
                set { this.databaseServer = value; SetConnectionString(); }
            }

            public string DatabaseName
            {
                get { return this.databaseName; }
                set { this.databaseName = value;  SetConnectionString(); }
            }

            public string DatabaseUser { get { return this.databaseUser; } set { this.databaseUser = value; SetConnectionString(); } }

            public string DatabasePassword { get { return this.databasePassword; } set { this.databasePassword = value; SetConnectionString(); } } 
        }

        /// <summary>
        /// Do not change the ordinal value of the enum entries - this will seriously mess up the consistency of default connection information (remote databases!)
        /// </summary>
        public enum DatabaseConnectionEnum
        {
            Default = 0,
            Scada = 1,
            Config = 2,
            RawData = 3,
            SolarRawData = 4
        }

  }
}
