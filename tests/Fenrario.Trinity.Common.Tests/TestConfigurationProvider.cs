/*
 * Serves configuration from static fields that tests set and inspect. Values becomes the settings
 * of every fetched configuration, FetchedIds and DefaultEnvironmentId record what was asked for,
 * and Failing makes fetches throw. Nothing here resets this state, so tests must clear it
 * themselves.
 */
using System;
using System.Collections.Generic;
using Fenrario.Trinity.Common.Configuration;

namespace Fenrario.Trinity.Common.Tests
{
    /// <summary>
    /// The calling program's provider, named by the test App.config's scadaconfig section.
    /// </summary>
    public class TestConfigurationProvider : BaseConfigurationProvider
    {
        public const int DefaultConfigurationId = 7;

        public static readonly Dictionary<string, string> Values = new Dictionary<string, string> { { "Shared", "from provider" } };
        public static readonly List<int> FetchedIds = new List<int>();
        public static int? DefaultEnvironmentId;
        public static bool Failing;

        public override ConfigurationInfo GetDefaultConfiguration(int? systemEnvironmentId)
        {
            // After recording the environment id, this delegates to GetConfiguration with id 7, so
            // Failing and FetchedIds apply to default lookups as well.
            DefaultEnvironmentId = systemEnvironmentId;
            return GetConfiguration(DefaultConfigurationId);
        }

        public override ConfigurationInfo GetConfiguration(int configurationId)
        {
            if (Failing)
                throw new InvalidOperationException("provider down");

            FetchedIds.Add(configurationId);
            var settings = new Dictionary<string, Setting>();
            foreach (var value in Values)
                settings.Add(value.Key, new Setting(1, value.Key, value.Value, null, 1, configurationId, null, null));
            return new ConfigurationInfo(configurationId, settings);
        }

        public override IList<ConfigurationInfo> GetConfigurations(int? systemEnvironmentId, bool onlyIncludePublic)
        {
            // Returns the arguments as the ids of two entries, so tests can read back what was
            // passed: a null environment gives -1, and the public flag gives 1 or 0.
            return new List<ConfigurationInfo> { new ConfigurationInfo(systemEnvironmentId ?? -1, null), new ConfigurationInfo(onlyIncludePublic ? 1 : 0, null) };
        }
    }
}
