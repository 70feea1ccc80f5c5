/*
 * XML-serializable records: SaveDevice pairs a device address with its KWZ data source under the
 * elements DeviceURL and KWZConfig, and DevsToSave pairs a device ID with a SaveOps flag. The
 * parameterless constructors let XmlSerializer create them.
 */
using QUADETOR.Communication;
using QUADETOR.Structures.KWZ;
using QUADETOR.Lib;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace QUADETOR.Remoting.Structures
{
    public class SaveDevice
    {
        [XmlElement("DeviceURL")]
        public DeviceUrl DeviceUrl;
        [XmlElement("KWZConfig")]
        public UniversalElmeterData.DataSource KWZDataSource;

        public SaveDevice() { }

        public SaveDevice(DeviceUrl DevUrl, UniversalElmeterData.DataSource KWZData)
        {
            KWZDataSource = KWZData;
            DeviceUrl = DevUrl;
        }
    }

    public class DevsToSave
    {
        public int DevID { get; set; }
        public bool SaveOps { get; set; }

        public DevsToSave() { }

        public DevsToSave(int ID, bool SvOps)
        {
            DevID = ID;
            SaveOps = SvOps;
        }
    }

}
