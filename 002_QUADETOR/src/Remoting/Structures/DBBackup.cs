/*
 * Settings of a database backup job carried as XML: notification targets, database parameters,
 * file name, interval, kept count, schedule times, mode, last result and an enabled flag.
 * XmlElement on the two lists writes each entry as its own repeated element with no wrapping
 * element.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace QUADETOR.Remoting.Structures
{
    public class DBBackup
    {
        [XmlElement("EmailAddrList")]
        public List<String> EmailAddrList { get; set; }
        [XmlElement("SNMPTrapAddrList")]
        public List<SNMPTrapSetting> SNMPTrapAddrList { get; set; }
        public ToDB ToDB { get; set; }
        public String filename { get; set; }
       
        public long ID { get; set; }
        public int BackInterval { get; set; }
        public int KeepBackups { get; set; } 
        public DateTime BackupTime { get; set; }
        public DateTime LastTime { get; set; }
        public DateTime NextTime { get; set; }
        public int SaveMode { get; set; }
        public object LastResult { get; set; }
        public bool Enabled { get; set; }
    }
}
