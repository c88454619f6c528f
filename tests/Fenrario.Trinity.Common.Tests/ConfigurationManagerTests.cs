/*
 * Every test here uses one static ConfigurationManager fed by TestConfigurationProvider, and the
 * tests change that provider's static Values and Failing directly. A test that changes values, the
 * failure flag or the provider itself restores it in finally and refreshes, because the next test
 * sees the same state. The shared xUnit collection stops these tests from running in parallel with
 * DatabaseConnectionsTests.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Fenrario.Trinity.Common.Configuration;
using Xunit;

namespace Fenrario.Trinity.Common.Tests
{
    /// <summary>
    /// ConfigurationManager is built once per run from the test App.config and TestConfigurationProvider.
    /// </summary>
    [Collection("ConfigurationManager")]
    public class ConfigurationManagerTests
    {
        [Fact]
        public void SettingComesFromTheProviderThenTheFileThenTheDefault()
        {
            // The expected order is provider value first, then the file value, then the passed
            // default when neither has the key.
            Assert.Equal("from provider", ConfigurationManager.Setting("Shared"));
            Assert.Equal("file value", ConfigurationManager.Setting("FileOnly"));
            Assert.Equal("fallback", ConfigurationManager.Setting("Missing", "fallback"));
            Assert.Equal("http://srv01:80/", ConfigurationManager.Setting("Url"));
            Assert.Equal(5, TestConfigurationProvider.DefaultEnvironmentId);
        }

        [Fact]
        public void RefreshConfigurationFetchesTheDefaultConfigurationAgain()
        {
            try
            {
                // A changed provider value alone is not seen by Setting until the configuration is
                // fetched again.
                TestConfigurationProvider.Values["Shared"] = "changed";

                ConfigurationManager.RefreshConfiguration();

                // The last fetched id must be the default configuration's id, so a refresh asks
                // the provider for the default configuration again rather than reusing the one
                // held.
                Assert.Equal(TestConfigurationProvider.DefaultConfigurationId, TestConfigurationProvider.FetchedIds[TestConfigurationProvider.FetchedIds.Count - 1]);
                Assert.Equal("changed", ConfigurationManager.Setting("Shared"));
            }
            finally
            {
                TestConfigurationProvider.Values["Shared"] = "from provider";
                ConfigurationManager.RefreshConfiguration();
            }
        }

        [Fact]
        public void SettingRefreshesAfterTheIntervalAndBacksOffAfterAFailure()
        {
            var fetched = TestConfigurationProvider.FetchedIds;
            try
            {
                // The refresh interval is itself a provider value in milliseconds, so the refresh
                // that follows puts 1500 ms in force.
                TestConfigurationProvider.Values["Config.RefreshIntervalMs"] = "1500";
                ConfigurationManager.RefreshConfiguration();
                TestConfigurationProvider.Values["Shared"] = "later";
                var fetchCount = fetched.Count;

                // Inside the interval, Setting still returns the value held since the last fetch.
                Assert.Equal("from provider", ConfigurationManager.Setting("Shared"));
                // 1600 ms passes the 1500 ms interval, so the next Setting call fetches exactly
                // once and sees "later".
                Thread.Sleep(1600);
                Assert.Equal("later", ConfigurationManager.Setting("Shared"));
                Assert.Equal(fetchCount + 1, fetched.Count);

                // A failing fetch must not throw out of RefreshConfiguration. The flag is cleared
                // at once so that the next fetch could succeed.
                TestConfigurationProvider.Failing = true;
                ConfigurationManager.RefreshConfiguration();
                TestConfigurationProvider.Failing = false;
                fetchCount = fetched.Count;
                Thread.Sleep(1600);
                ConfigurationManager.Setting("Shared");
                // The provider works again and 1600 ms have passed, yet no fetch happens: after a
                // failure, the next attempt waits longer than the normal interval.
                Assert.Equal(fetchCount, fetched.Count);
            }
            finally
            {
                // Removing the interval key and refreshing leaves later tests without the 1500 ms
                // interval.
                TestConfigurationProvider.Failing = false;
                TestConfigurationProvider.Values.Remove("Config.RefreshIntervalMs");
                TestConfigurationProvider.Values["Shared"] = "from provider";
                ConfigurationManager.RefreshConfiguration();
            }
        }

        [Fact]
        public void GetConfigurationsPassesEnvironmentAndFlagToTheProvider()
        {
            var configurations = ConfigurationManager.GetConfigurations(3, true);

            // The ids 3 and 1 are what TestConfigurationProvider returns for these arguments,
            // which shows that the call passes both on to the provider unchanged.
            Assert.Equal(new[] { 3, 1 }, new[] { configurations[0].Id, configurations[1].Id });
        }

        [Fact]
        public void AdministrationNeedsAnExtendedProvider()
        {
            // Kept so that finally can put the original provider back for later tests.
            var provider = ConfigurationManager.ConfigurationProvider;
            // Administration is expected to cast the provider to IConfigurationProviderExtended
            // and throw when the provider lacks it, instead of returning null.
            Assert.Throws<InvalidCastException>(() => ConfigurationManager.Administration);
            try
            {
                var extended = new ExtendedTestConfigurationProvider();
                ConfigurationManager.ConfigurationProvider = extended;

                // The same provider object comes back, not a wrapper around it.
                Assert.Same(extended, ConfigurationManager.Administration);
            }
            finally
            {
                ConfigurationManager.ConfigurationProvider = provider;
            }
        }

        /// <summary>
        /// Adds the extended interface only so the cast succeeds. Every member throws, and this
        /// test calls none of them.
        /// </summary>
        private class ExtendedTestConfigurationProvider : TestConfigurationProvider, IConfigurationProviderExtended
        {
            public void UpdateConfiguration(ConfigurationInfo configurationInfo) => throw new NotImplementedException();
            public void UpdateSetting(Setting setting) => throw new NotImplementedException();
            public void UpdateSettingValue(int settingID, object settingValue) => throw new NotImplementedException();
            public void UpdateSystemLocation(SystemLocation systemLocation) => throw new NotImplementedException();
            public void UpdateSystemEnvironment(SystemEnvironment systemEnvironment) => throw new NotImplementedException();
            public void UpdateAppDomain(Configuration.AppDomain appDomain) => throw new NotImplementedException();
            public IList<SystemLocation> GetSystemLocations() => throw new NotImplementedException();
            public IList<SystemEnvironment> GetSystemEnvironments(int? systemLocationId = null) => throw new NotImplementedException();
            public IList<Configuration.AppDomain> GetAppDomains(int? configurationId = null) => throw new NotImplementedException();
            public Setting GetSetting(string key, string appDomainAssemblyName, int? configurationId = null) => throw new NotImplementedException();
            public bool TryGetSetting(string key, string appDomainAssemblyName, out Setting setting, int? configurationId = null) => throw new NotImplementedException();
            public IList<AccessLevel> GetAccessLevels() => throw new NotImplementedException();
            public IList<SettingCategory> GetSettingCategories() => throw new NotImplementedException();
            public SettingCategory GetSettingCategory(int settingCategoryID) => throw new NotImplementedException();
            public SystemLocation GetDefaultLocation() => throw new NotImplementedException();
            public SystemEnvironment GetDefaultEnvironment() => throw new NotImplementedException();
        }
    }
}
