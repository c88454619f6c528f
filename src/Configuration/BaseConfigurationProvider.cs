using System.Collections.Generic;
using System.Configuration;

namespace Fenrario.Trinity.Common.Configuration
{
    /// <summary>
    /// Read from the app config's "scadaconfig" section; the calling program names its concrete
    /// provider there.
    /// </summary>
    public abstract class BaseConfigurationProvider : ConfigurationSection
    {
        public abstract ConfigurationInfo GetConfiguration(int configurationId);

        public abstract IList<ConfigurationInfo> GetConfigurations(int? systemEnvironmentId, bool onlyIncludePublic);

        public abstract ConfigurationInfo GetDefaultConfiguration(int? systemEnvironmentId);
    }
}
