/*
 * Abstract base for protocol messages, built on ByteArray so that each message owns a copy of a
 * slice taken from a larger buffer. The constants are the one-byte command codes a message can
 * carry, and subclasses decide through isAnswer whether an instance is a reply.
 */
using QUADETOR.Communication;
using QUADETOR.Structures;


namespace QUADETOR.Structures
{
    /// <summary>
    /// Inherits the cursor, CRC and sum helpers of ByteArray; a subclass supplies isAnswer and the
    /// field layout it reads or writes.
    /// </summary>
    public abstract class Message : ByteArray
    {

        #region Commands

        /// <summary>
        /// One-byte command codes; where both exist, a Get code and its Set counterpart are
        /// adjacent values, e.g. GetConfig 0x4E and SetConfig 0x4F.
        /// </summary>
        public const byte SmpMessageCmReset = 0x00;
        public const byte SmpMessageCmIdentify = 0x01;
        public const byte SmpMessageCmSetRTC = 0x10;
        public const byte SmpMessageCmGetRTC = 0x11;
        public const byte SmpMessageCmAdjustTime = 0x12;
        public const byte SmpMessageCmGetStatus = 0x14;
        public const byte SmpMessageCmGetRecord = 0x16;
        public const byte SmpMessageCmClrStatus = 0x18;
        public const byte SmpMessageCmSetConstants = 0x1A;
        public const byte SmpMessageCmGetConstants = 0x1B;
        public const byte SmpMessageCmSetNotebook = 0x20;
        public const byte SmpMessageCmSetArcConfig = 0x23;
        public const byte SmpMessageCmGetInstallConfig = 0x26;
        public const byte SmpMessageCmSetInstallConfig = 0x27;
        public const byte SmpMessageCmGetModemInitString = 0x28;
        public const byte SmpMessageCmSetModemInitString = 0x29;
        public const byte SmpMessageCmGetOutputDeviceConfig = 0x30;
        public const byte SmpMessageCmSetOutputDeviceConfig = 0x31;
        public const byte SmpMessageCmGetElmerTarif = 0x32;
        public const byte SmpMessageCmSetElmerTarif = 0x33;
        public const byte SmpMessageCmGetElmer = 0x34;
        public const byte SmpMessageCmClrElmer = 0x35;
        public const byte SmpMessageCmGetProfileStatus = 0x36;
        public const byte SmpMessageCmSetSProfileTime = 0x37;
        public const byte SmpMessageCmClrMProfile = 0x38;
        public const byte SmpMessageCmGetAllActData = 0x3A;
        public const byte SmpMessageCmGetGPRSServerURL = 0x3C;
        public const byte SmpMessageCmSetGPRSServerURL = 0x3D;
        public const byte SmpMessageCmGetNotebook = 0x1F;
        public const byte SmpMessageCmInfo = 0x46;
        public const byte SmpMessageCmGetConfig = 0x4E;
        public const byte SmpMessageCmSetConfig = 0x4F;
        public const byte SmpMessageCmGetPQSettings = 0x52;
        public const byte SmpMessageCmSetPQSettings = 0x53;
        public const byte SmpMessageCmGetDisplay = 0x47;
        public const byte SmpMessageCmSetDisplay = 0x48;
        public const byte SmpMessageCmBootloader = 0x50;
        public const byte SmpMessageCmBootloaderVersion = 0x51;
        public const byte SmpMessageCmKalibrationSIMON_I_2_SET = 0x54;
        public const byte SmpMessageCmATcommand = 0x60;

        #endregion

        /// <summary>
        /// Each subclass implements this to tell replies from requests; ByteArray makes no such
        /// distinction.
        /// </summary>
        public abstract bool isAnswer();
        

        /// <summary>
        /// Copies [start, stop), stop exclusive, into the message's own buffer through the
        /// ByteArray slicing constructor, so later changes to the source do not affect it; the
        /// cursor starts at 0.
        /// </summary>
        public Message(byte[] bytes, ushort start, ushort stop)
            : base(bytes, start, stop)
        {            
        }
    }
}
