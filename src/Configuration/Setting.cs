/*
 * Data contract for one configuration value together with its app domain, configuration, category
 * and access level ids. Id, Key, AppDomainId and ConfigurationId are fixed at construction; the
 * rest stay settable.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Fenrario.Trinity.Common.Configuration
{
    [DataContract]
    [XmlType(Namespace = "http://scada.fenrario.dk")] 
    public class Setting
    {
        [DataMember]
        public int? Id { get; private set; }

        [DataMember]
        public string Key { get; private set; }

        [DataMember]
		public string Value { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public int AppDomainId { get; private set; }

        [DataMember]
        public int? CategoryId { get; set; }

        [DataMember]
        public int? AccessLevelId { get; set; }

        [DataMember]
        public int ConfigurationId { get; private set; }

        /// <summary>
        /// Values built by the appSettings fallback in ConfigurationManager carry a null id and
        /// AppDomainId -1.
        /// </summary>
        public Setting(int? id, string key, string value, string description, int appDomainId, int configurationId, int? categoryId, int? accessLevelId)
        {
            Id = id;
            Key = key;
            Value = value;
            Description = description;
            AppDomainId = appDomainId;
            CategoryId = categoryId;
            AccessLevelId = accessLevelId;
            ConfigurationId = configurationId;
        }

        /// <summary>
        /// Returns Value, so a Setting formats as its value wherever a string is expected.
        /// </summary>
        public override string ToString()
        {
            return Value;
        }
    }
}
