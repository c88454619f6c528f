/*
 * Data contract naming a group of settings; the id is fixed at construction, while the name and
 * description stay settable.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Fenrario.Trinity.Common.Configuration
{
    [DataContract]
    [XmlType(Namespace = "http://scada.fenrario.dk")] 
    public class SettingCategory
    {
        [DataMember]
        public int Id { get; private set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        public SettingCategory(int id, string name, string description)
        {
            Id = id;
            Name = name;
            Description = description;
        }

    }
}
