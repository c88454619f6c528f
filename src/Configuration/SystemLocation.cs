/*
 * Data contract for a named location that groups system environments keyed by int.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Fenrario.Trinity.Common.Configuration
{
    [DataContract]
    [XmlType(Namespace = "http://scada.fenrario.dk")] 
    public class SystemLocation
    {
        [DataMember]
        public int? Id { get; private set; }

        [DataMember]
        public string Name { get; set; }
        
        /// <summary>
        /// The constructor does not set it, so it stays null until assigned.
        /// </summary>
        [DataMember]
        public IDictionary<int, SystemEnvironment> SystemEnvironments { get; set; }

        public SystemLocation(int? id, string name)
        {
            Id = id;
            Name = name;
        }
    }
}
