/*
 * XML settings for an automatic scan: a GPRS number and address as public fields, device
 * addresses, database parameters, statistics and a repeat time; XmlElement on the byte list writes
 * one ListOfDevicesAddresses element per address.
 */
using QUADETOR.Communication;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace QUADETOR.Remoting.Structures
{
    public class AutoScan
    {
        [XmlElement("GPRSIdentNumber")]
        public int GPRSIdentNmbr;
        [XmlElement("GPRS_Url")]
        public QUADETOR.Communication.DeviceUrl GPRS_Url;

        [XmlElement("ListOfDevicesAddresses")]
        public List<Byte> DeviceAdress { get; set; }
        [XmlElement("DBParameters")]
        public ToDB ToDB { get; set; }
        [XmlElement("Stats")]
        public LoopStats LoopStats { get; set; }
        
        public int RepeatTime { get; set; }
    }
}
