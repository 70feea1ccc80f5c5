/*
 * XML message envelope: the root "Message" element holds a head and a body, both created along
 * with the object.
 */
using System.Xml.Serialization;

namespace QUADETOR.Remoting.Message {
	[XmlRoot("Message")]
	public class Msg
	{
		[XmlElement("MessageHead")]
		public MsgHead hd = new MsgHead();
		[XmlElement("MessageBody")]
		public MsgBody bd = new MsgBody();

		public Msg()
		{
		}
	}
}
