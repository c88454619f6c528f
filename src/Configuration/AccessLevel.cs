/*
 * A serializable type with no members, so an instance carries no data.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Fenrario.Trinity.Common.Configuration
{
    [DataContract]
    [XmlType(Namespace = "http://scada.fenrario.dk")] 
    public class AccessLevel
    {
    }
}
