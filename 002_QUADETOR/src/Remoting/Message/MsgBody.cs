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

        public MsgBody()
        {
        }
    }
}
