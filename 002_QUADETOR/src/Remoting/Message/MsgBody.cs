using System.Collections.Generic;
using QUADETOR.Remoting.Structures;

namespace QUADETOR.Remoting.Message
{
    /// <summary>
    /// Body of a Msg between client and service; each request fills only the members it needs.
    /// </summary>
    public class MsgBody
    {
        public MailStruct MailStruct { get; set; } // GETMAILNTF reply, SETMAILNTF (FRM_ApplicationSetup)
        public AlarmsStruct AlarmsStruct { get; set; } // AddAlarmLoopPanel
        public int Int { get; set; } // SETDRIVESINFO drive space limit (FRM_ApplicationSetup)
        public List<MyDriveInfo> DrivesInfo { get; set; } // GETDRIVESINFO reply (FRM_ApplicationSetup.DriveSetting)
        public DBExport DBExport { get; set; } // GETDBEXPORT reply, SETDBEXPORT (PNL_DBExport)
        public List<AvailableDevice> AvailableDevices { get; set; } // GETDEVICES reply (Devices_Form: device of the AddAlarmLoopPanel)
        public List<byte[]> MACs { get; set; } // GETLICENSE reply: the service machine's MAC addresses (License_Form.SetMacList)
        public string ServiceVersion { get; set; } // GETLICENSE reply (License_Form.AddServiceVersion)
        public List<uint[]> LicensedDevices { get; set; } // GETLICENSE reply (License_Form.SetLicensedList)
        public List<uint[]> UsedDevices { get; set; } // GETLICENSE reply (License_Form.SetUsedList)
        public byte[] LicenseFile { get; set; } // LOADLICENSE: licence file offered to the service (License_Form.BTN_loadlcsfile)
        public bool LicenseLoaded { get; set; } // LOADLICENSE reply; false is shown with License_Form.SetErrorLabel

        public MsgBody()
        {
        }
    }
}
