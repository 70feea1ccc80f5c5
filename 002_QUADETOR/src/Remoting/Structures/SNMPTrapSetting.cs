/*
 * Holds one trap destination, its IP text and port, serialized as the XML elements IP and Port.
 */
using System.Xml;

namespace QUADETOR.Remoting.Structures
{
    public class SNMPTrapSetting 
    {
        [System.Xml.Serialization.XmlElement("IP")]
        public string IP { get; set; }

        [System.Xml.Serialization.XmlElement("Port")]
        public short Port { get; set; }
    }
}
