/*
 * Administrative read and write access to the configuration store, exposed through
 * ConfigurationManager.Administration when the active provider implements it. It covers updates to
 * configurations, settings and the location, environment and app domain records, plus lookups by
 * key, app domain assembly name and optional configuration id.
 */
using System.Collections.Generic;

namespace Fenrario.Trinity.Common.Configuration
{
    public interface IConfigurationProviderExtended
    {
        void UpdateConfiguration(ConfigurationInfo configurationInfo);

        void UpdateSetting(Setting setting);
        void UpdateSettingValue(int settingID, object settingValue);

        void UpdateSystemLocation(SystemLocation systemLocation);
        void UpdateSystemEnvironment(SystemEnvironment systemEnvironment);
        void UpdateAppDomain(AppDomain appDomain);

        IList<SystemLocation> GetSystemLocations();
        IList<SystemEnvironment> GetSystemEnvironments(int? systemLocationId = null);
        IList<AppDomain> GetAppDomains(int? configurationId = null);
        Setting GetSetting(string key, string appDomainAssemblyName, int? configurationId = null);
        /// <summary>
        /// Try-pattern counterpart to GetSetting that reports absence through its result.
        /// </summary>
        bool TryGetSetting(string key, string appDomainAssemblyName, out Setting setting, int? configurationId = null);
        IList<AccessLevel> GetAccessLevels();
        IList<SettingCategory> GetSettingCategories();
        SettingCategory GetSettingCategory(int settingCategoryID);
        SystemLocation GetDefaultLocation();
        SystemEnvironment GetDefaultEnvironment();
    }
}
