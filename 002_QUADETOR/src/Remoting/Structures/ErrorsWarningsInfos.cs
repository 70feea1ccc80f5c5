/*
 * A message record tied to a device, and optionally to an operation, that pairs a severity (Info,
 * Warning or Error) with a fixed event kind and tracks whether it has been read.
 */
using System;

namespace QUADETOR.Remoting.Structures
{
    public class ErrorsWarningsInfos
    {
        public int DevID { get; set; }
        public int OperID { get; set; }
        public EWIType TypeOfMsg { get; set; }
        public EWIMsg EWIMessage { get; set; }
        public Boolean Readed { get; set; }

        public enum EWIMsg
        {
            DevChanged,
            DevError,
            DevDisconneted
        }

        public enum EWIType
        {
            Info,
            Warning,
            Error
        }

        /// <summary>
        /// Leaves DevID and OperID at 0, both enums at their first members and Readed false.
        /// </summary>
        public ErrorsWarningsInfos() { }

        /// <summary>
        /// OperID stays 0 here, and Readed starts false in both constructors.
        /// </summary>
        public ErrorsWarningsInfos(int DeviceID, EWIType TypeOfMessage, EWIMsg Message)
        {
            DevID = DeviceID;
            TypeOfMsg = TypeOfMessage;
            EWIMessage = Message;
            Readed = false;
        }

        public ErrorsWarningsInfos(int DeviceID, int OperationID, EWIType TypeOfMessage, EWIMsg Message)
        {
            DevID = DeviceID;
            TypeOfMsg = TypeOfMessage;
            EWIMessage = Message;
            Readed = false;
            OperID = OperationID;
        }
    }
}
