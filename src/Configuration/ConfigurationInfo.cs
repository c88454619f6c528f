/*
 * Carries one configuration's id and its settings. The private setter fixes the id in the
 * constructor, while Settings keeps the dictionary reference passed in, null included, and can be
 * replaced later.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Fenrario.Trinity.Common.Configuration
{
    /// <summary>
    /// Settings are keyed by the setting's key.
    /// </summary>
    [DataContract]
    [XmlType(Namespace = "http://scada.fenrario.dk")] 
    public class ConfigurationInfo
    {
        [DataMember]
        public int Id { get; private set; }

        [DataMember]
        public IDictionary<string, Setting> Settings { get; set; }

        public ConfigurationInfo(int id, IDictionary<string, Setting> settings)
        {
            Id = id;
            Settings = settings;
        }
    }
}
