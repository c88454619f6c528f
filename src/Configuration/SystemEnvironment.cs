/*
 * Data contract for a named environment tied to a SystemLocation; only the id is fixed once built.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Fenrario.Trinity.Common.Configuration
{
    [DataContract]
    [XmlType(Namespace = "http://scada.fenrario.dk")] 
    public class SystemEnvironment
    {
        [DataMember]
        public int? Id { get; private set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Points back to the location, whose SystemEnvironments dictionary may in turn hold this
        /// environment.
        /// </summary>
        [DataMember]
        public SystemLocation SystemLocation { get; set; }

        public SystemEnvironment(int? id, string name, string description, SystemLocation systemLocation)
        {
            Id = id;
            Name = name;
            Description = description;
            SystemLocation = systemLocation;
        }
    }
}
