/*
 * Alarm settings for one device, carried as XML: the device address, a loop repeat time, mail,
 * SMS-mail and SNMP alert flags, the alarm list and the last check time.
 */
using QUADETOR.Communication;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace QUADETOR.Remoting.Structures
{
    public class AlarmsStruct
    {
        [XmlElement("DeviceUrl")]
        public DeviceUrl DevUrl { get; set; }
        public int LoopRepeatTime { get; set; }
        
        public bool MailAlert { get; set; }
        public bool SMSMailAlert { get; set; }
        public bool SNMPAlert { get; set; }
        
        
        public List<Alarms> Alarms { get; set; }

        public long LastCheckTime { get; set; }

        /// <summary>
        /// Not serialized. True when Alarms is null or empty; otherwise true only if every alarm
        /// has Enabled false, so three alarms with one enabled give false.
        /// </summary>
        [XmlIgnore()]
        public bool isAllDisabled
        {
            get
            {
                bool is_all_dsbled = true;
                if ((this.Alarms != null) && (this.Alarms.Count > 0))
                {
                    foreach (var alarm in this.Alarms)
                    {
                        is_all_dsbled &= !alarm.Enabled;
                    }
                }

                return is_all_dsbled; 
            }
        }

    }
}
