using System;

namespace QUADETOR.Remoting.Structures
{
    /// <summary>
    /// Instance pro gadget. zde se uchovaj data a settingy pro jednu instanci widgetu
    /// </summary>
    public class GadgetSetting
    {
        /// <summary>
        /// Serialized to XML under the element name DeviceUrl, so renaming the property keeps
        /// stored settings readable. Changing this attribute does not.
        /// </summary>
        [System.Xml.Serialization.XmlElement("DeviceUrl")]
        public QUADETOR.Communication.DeviceUrl DevUrl { get; set; }
        public AlarmsTypes.AlarmTypes AlarmType { get; set; }
        public Int32 Time { get; set; }
        public String OwnName { get; set; }
        public String OwnQuantity { get; set; }
    }//END INSTANCE

    /// <summary>
    /// Sada informaci pro zobrazen
    /// </summary>
    public class DataForGadget
    {
        public int DeviceID { get; set; }//vazba na aktivn ID zaznamu/alarmu
        public string name { get; set; }//Displayname
        public float value { get; set; }
        public string quantity { get; set; }
        public DataForGadget()
        {
        }
        public DataForGadget(int DevID, string nm, float val, string quant)
        {
            DeviceID = DevID;
            name = nm;
            value = val;
            quantity = quant;
        }
        /// <summary>
        /// Two items are equal when DeviceID and name match. value and quantity are ignored, so
        /// List.Contains and Remove find an entry whatever its current reading.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj != null && obj is DataForGadget && this.DeviceID == (obj as DataForGadget).DeviceID && this.name == (obj as DataForGadget).name)
                return true;  
            return false;
        }
    }
}
