/*
 * Message header for XML: each member is written under its attribute's element name, e.g. ClAddr
 * as ClientAddress, and the public field ProtVer starts as "1.0".
 */
using System.Xml.Serialization;

namespace QUADETOR.Remoting.Message
{
    public class MsgHead
    {
        [XmlElement("ClientAddress")]
        public string ClAddr { get; set; }
        [XmlElement("ClientQName")]
        public string Qname { get; set; }
        [XmlElement("ServiceAddress")]
        public string SvAddr { get; set; }
        [XmlElement("MsgID")]
        public int msgID { get; set; }
        [XmlElement("Request")]
        public string Req { get; set; }
        [XmlElement("Device")]
        public int Device { get; set; }
        [XmlElement("ProtocolVersion")]
        public string ProtVer = "1.0";
    }
}
