/*
 * Data shapes passed through remoting and XML serialization: gadget settings and values, export
 * jobs, found devices, archive download jobs and alarm targets. The classes expose public members
 * and have parameterless constructors, as XmlSerializer requires, and XmlElement attributes fix
 * the element names. The only logic is the equality test of DataForGadget and the display strings
 * of AvailableDevice.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using DevExpress.Xpo;
using QUADETOR.Structures.SMP;
using QUADETOR.Structures;
using QUADETOR.Types;

namespace QUADETOR.Remoting.Structures
{
    /// <summary>
    /// Instance pro gadget. zde se uchovaj data a settingy pro jednu instanci widgetu
    /// </summary>
    public class GadgetSetting
    {
        /// <summary>
        /// Serialized under the element name DeviceUrl instead of the property name DevUrl.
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
        public override bool Equals(object obj)
        {
            // Two items are equal when DeviceID and name match, and value and quantity are
            // ignored. A list lookup therefore finds the entry for the same device and name even
            // after its value has changed.
            if (obj != null && obj is DataForGadget && this.DeviceID == (obj as DataForGadget).DeviceID && this.name == (obj as DataForGadget).name)
                return true;  
            return false;
        }
    }
}

namespace QUADETOR.Remoting.Structures
{
	/// <summary>
	/// Settings of one database export job: notification targets, what to export, file naming,
	/// backups, schedule times and the last result.
	/// </summary>
	public class DBExport
	{
		/// <summary>
		/// XmlElement on a list writes each address as its own repeated element, with no wrapping
		/// element around them.
		/// </summary>
		[XmlElement("EmailAddrList")]
		public List<string> EmailAddrList { get; set; }
		[XmlElement("SNMPTrapAddrList")]
		public List<SNMPTrapSetting> SNMPTrapAddrList { get; set; }

		public ToDB ToDB { get; set; }
		public string filename { get; set; }

		public long ID { get; set; }

		public int BackInterval { get; set; }

		public EFileType FileType { get; set; }

		public string LastFileName { get; set; }

		public SmpArchiveTypes[] SmpArchiveTypes { get; set; }

		public SmpArcConfig SmpArcConfig { get; set; }
		public List<MnameObject> ListMnameObject { get; set; }

		public DateRange Range { get; set; }

		public TypeOfObject PluginType { get; set; }

		public bool InstrumentList { get; set; }

		public int KeepBackups { get; set; }

		public DateTime BackupTime { get; set; }

		public DateTime LastTime { get; set; }

		public DateTime NextTime { get; set; }
		public object LastResult { get; set; }
		public bool Enabled { get; set; }
		public DBExport() { }
	}

	/// <summary>
	/// One device found on a connection: its identity, notebook, URL and archive list. Each
	/// constructor fills a different subset and leaves the other members at null or 0.
	/// </summary>
	public class AvailableDevice
	{
		[XmlElement("DevIdentNumber")]
		public int DevIdentNmbr;
		[XmlElement("Identify")]
		public SmpIdentify Identify;
		[XmlElement("DeviceURL")]
		public QUADETOR.Communication.DeviceUrl DeviceUrl;
		public SmpNotebook Notebook;
		public ArchiveList ListOfAvArchives;

		public int Licensed;
		public override string ToString()
		{
			// Without Identify the text is ---. With a Notebook the text starts as
			// objekt\measName. The identity string and address are appended when there is no
			// Notebook or when both names are DEFAULT. Example: with no Notebook the text starts
			// with a comma, as in ", IdentifyStringL, Adr. 5". IsNullOrEmpty is tested first, so a
			// null Notebook is never dereferenced.
			string str = "";
			if (Identify != null)
			{
				if (Notebook != null) str = string.Format("{0}\\{1}", Notebook.objekt, Notebook.measName);
				if (string.IsNullOrEmpty(str) || (Notebook.objekt == "DEFAULT" && Notebook.measName == "DEFAULT"))
					str += ", " + Identify.IdentifyStringL + ", Adr. " + Identify.DeviceAddr;

				return str;
			}
			else
				return "---";
		}
		public string ToString2()
		{
			if (Identify != null)
				return Identify.IdentifyStringL;
			else
				return "---";
		}

		public string ToIPString()
		{
			// Gives IP:port for TCP or the COM name otherwise, followed by a slash and the device
			// address. The result is empty when DeviceUrl is null.
			string IPo = "";
			if (DeviceUrl != null)
			{
				if (DeviceUrl.isTCP)
					IPo += (DeviceUrl.IP + ":" + DeviceUrl.Tcp_Port);
				else
					IPo += DeviceUrl.ComName;
				IPo += "/" + DeviceUrl.deviceAddress;
			}
			return IPo;
		}
		public string ErrorCode { get; set; }
		public AvailableDevice() { }
		public AvailableDevice(int DevIdentNumber, SmpIdentify SmpIdentify, SmpNotebook SmpNote, QUADETOR.Communication.DeviceUrl DevUrl)
		{
			this.Identify = SmpIdentify;
			this.DevIdentNmbr = DevIdentNumber;
			this.Notebook = SmpNote;
			this.DeviceUrl = DevUrl;
		}
		public AvailableDevice(int DevIdentNumber, SmpIdentify SmpIdentify, SmpNotebook SmpNote, QUADETOR.Communication.DeviceUrl DevUrl, ArchiveList AvArcList)
		{
			this.Identify = SmpIdentify;
			this.DevIdentNmbr = DevIdentNumber;
			this.Notebook = SmpNote;
			this.DeviceUrl = DevUrl;
			this.ListOfAvArchives = AvArcList;
		}
		public AvailableDevice(int DevIdentNumber, SmpIdentify SmpIdentify, SmpNotebook SmpNote, QUADETOR.Communication.DeviceUrl DevUrl, int Licens)
		{
			this.Identify = SmpIdentify;
			this.DevIdentNmbr = DevIdentNumber;
			this.Notebook = SmpNote;
			this.DeviceUrl = DevUrl;
			Licensed = Licens;
		}
		public AvailableDevice(int DevIdentNumber, SmpIdentify SmpIdentify, SmpNotebook SmpNote, QUADETOR.Communication.DeviceUrl DevUrl, ArchiveList AvArcList, int Licens)
		{
			this.Identify = SmpIdentify;
			this.DevIdentNmbr = DevIdentNumber;
			this.Notebook = SmpNote;
			this.DeviceUrl = DevUrl;
			this.ListOfAvArchives = AvArcList;
			Licensed = Licens;
		}
		public AvailableDevice(int DevIdentNumber, SmpIdentify SmpIdentify, SmpNotebook SmpNote, QUADETOR.Communication.DeviceUrl DevUrl, ArchiveList AvArcList, int Licens, string errcode)
		{
			this.Identify = SmpIdentify;
			this.DevIdentNmbr = DevIdentNumber;
			this.Notebook = SmpNote;
			this.DeviceUrl = DevUrl;
			this.ListOfAvArchives = AvArcList;
			Licensed = Licens;
			ErrorCode = errcode;
		}
		/// <summary>
		/// For a URL where no device has been identified yet. Identify stays null, so ToString and
		/// ToString2 return ---.
		/// </summary>
		public AvailableDevice(QUADETOR.Communication.DeviceUrl DevUrl)
		{
			this.Identify = null;
			this.DevIdentNmbr = (int)0;
			this.Notebook = null;
			this.DeviceUrl = DevUrl;
		}
	}

	/// <summary>
	/// Settings of one archive download job. The XmlElement attributes rename members in the XML,
	/// and ArcType is written in its own XML namespace.
	/// </summary>
	public class ArcDown
	{
		public int LoopID;
		[XmlElement(Namespace = "QUADETOR.Structures.SMP.SmpDevice.EArchiveType", ElementName = "Arc_Type")]
		public EArchiveType ArcType { get; set; }
		public int LoopRepeatTime { get; set; }
		[XmlElement("Down_Method")]
		public EZpusobStahovani DownMethod { get; set; }
		[XmlElement("Down_Destination")]
		public EDestinationStahovani DownDest { get; set; }
		public ToDB DB { get; set; }
		[XmlElement("ListOfDevicesAddresses")]
		public List<byte> DeviceAddresses { get; set; }
		public ArcParam ArcParam { get; set; }
		public TimeRange TimeRange { get; set; }
		public SmpArcConfig ArcConfig { get; set; }
		public ToFile ToFile { get; set; }
		public int FilterIndex { get; set; }

		public bool isPaused { get; set; }

		public bool Now { get; set; }

		public int OpType { get; set; }

		public ArcDown() { }
	}

	/// <summary>
	/// Alarm notification targets. MaxSMSPerHour is carried as a plain number, and no limit is
	/// applied here.
	/// </summary>
	public class AlarmsSetting
	{
		[XmlElement("EmailAddrList")]
		public List<string> EmailAddrList { get; set; }
		[XmlElement("SNMPTrapAddrList")]
		public List<SNMPTrapSetting> SNMPTrapAddrList { get; set; }
		[XmlElement("SMSEmailAddrList")]
		public List<string> SMSEmailAddrList { get; set; }
		[XmlElement("MaxSMSPerHour")]
		public int MaxSMSPerHour { get; set; }
		public AlarmsSetting() { }
	}
}
