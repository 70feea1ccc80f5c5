/*
 * Holds the device's 44-byte configuration block: communication, display, local time, averaging
 * and flicker settings. fromByteArray accepts a block of exactly that length and unpacks it field
 * by field in big-endian order. toByteArray packs the same fields in the same order, so the two
 * methods, and GetLength, must change together whenever a field is added or moved. Each property
 * assigns through SetPropertyValue under a name and sits under a Category. GetCMD and SetCMD
 * return the message command bytes tied to this block, and HasPin returns true.
 */
using System;
using System.ComponentModel;
using QUADETOR.Communication;
using DevExpress.Xpo;
using log4net;

namespace QUADETOR.Structures.SMP
{
    [NonPersistent]
    public class SmpConfig : CMstructure
     {
       
        public static ushort GetLength()
        {
           // Checked against the reads: offsets run from 0 to 43, so the fields add up to 44
           // bytes.
           return 8+14+10+8+2+2; //44 byte
        }

        #region Member Variables 
        /// <summary>
        /// The declaration order here is not the wire order; the property comments give each
        /// field's byte offset.
        /// </summary>
        byte _DeviceAddr;
        byte _RemoteBaudRate;
        byte _Protocol;
        UInt32 _IPAddress;
        UInt32 _NETMask;
        UInt32 _Gateway;
        UInt16 _QUADETOR_Port;
        UInt16 _ModBus_Port;
        UInt16 _Web_Port;
        byte _DisplayResolution;
        byte _DisplayManner;
        byte _Language;
        byte _Lock;
        UInt16 _AdminPassword;
        byte _Lcd_TimeZone;
        byte _Lcd_SummerTime;
        byte _Lcd_Synchronization;
        byte _UI_WidowType;
        byte _PQS_WindowType;
        byte _UI_WindowLength;
        byte _PQS_WindowLength;
        byte _UI_AutoErase;
        byte _PQS_AutoErase;
        byte _FlickerTshort;
        UInt16 _FlickerTlong;
        UInt16 _FlickerOffset;

        // To call EPB log we need Max averaging time: Upz & Ipz
        UInt16 _PmaxWindowLength;
        byte _PmaxWindowType;

        #endregion

        public SmpConfig()
        {
          
        }
        protected SmpConfig(Session session): base(session)
	    {
         	
	    }
        public SmpConfig(ByteArray structure)
        {
            fromByteArray(structure);
        }
        public SmpConfig(ByteArray structure, Session session): base(session)
        {
            fromByteArray(structure);
        }

        public override void fromByteArray(ByteArray structure)
        {
            // The length must match exactly, so a longer block is rejected as well as a shorter
            // one, even though the exception text mentions only too few bytes.
            if (structure.bytes.Length != GetLength())
            {
                log.Debug("Invalid structure " + structure.toHexString());
                throw new InvalidStructureException("Not enough bytes in the provided structure");
            }
            // Reading starts at offset 0; unlike the archive records, there is no leading
            // placeholder byte.
            structure.counter = 0;
            DeviceAddr = structure.read_u8();
            RemoteBaudRate = structure.read_u8();
            Protocol = structure.read_u8();
            // Offsets 3 to 14 hold three 32-bit values, each with the most significant byte first.
            IPAddress = structure.read_u32_BE();
            NETMask = structure.read_u32_BE();
            Gateway = structure.read_u32_BE();
            QUADETOR_Port = structure.read_u16_BE();
            ModBus_Port = structure.read_u16_BE();
            Web_Port = structure.read_u16_BE();
            // On the wire, DisplayManner (offset 21) comes before DisplayResolution (offset 22),
            // the reverse of the field order; toByteArray follows the same order.
            DisplayManner= structure.read_u8();
            DisplayResolution= structure.read_u8();
            Language= structure.read_u8();
            Lock= structure.read_u8();
            AdminPassword = structure.read_u16_BE();
            TimeZone = structure.read_u8();
            SummerTime = structure.read_u8();
            Synchronization = structure.read_u8();
            // The Pmax settings are interleaved with the UI and PQS ones rather than grouped. The
            // types sit at 30 to 32, the UI and PQS lengths at 33 and 34, and the two-byte Pmax
            // length at 35 to 36.
            UI_WidowType = structure.read_u8();
            PQS_WindowType = structure.read_u8();
            PmaxWindowType = structure.read_u8();
            UI_WindowLength = structure.read_u8();
            PQS_WindowLength = structure.read_u8();
            PmaxWindowLength = structure.read_u16_BE();
            // The last fields fill offsets 37 to 43, which ends the block at 44 bytes.
            UI_AutoErase = structure.read_u8();
            PQS_AutoErase = structure.read_u8();
            FlickerTshort = structure.read_u8();
            FlickerTlong = structure.read_u16_BE();
            FlickerOffset = structure.read_u16_BE();
            structure.counter = 4;
            structure.counter = 1;
        }
                
        public override ByteArray toByteArray()
        {
            // Allocated at GetLength, so the output is always a size that fromByteArray accepts.
            // No CRC is generated for this block.
            ByteArray structure = new ByteArray(GetLength());
            structure.counter = 0;
            structure.append_u8(DeviceAddr);
            structure.append_u8(RemoteBaudRate);
            structure.append_u8(Protocol);
            structure.append_u32_BE(IPAddress);
            structure.append_u32_BE(NETMask);
            structure.append_u32_BE(Gateway);
            structure.append_u16_BE(QUADETOR_Port);
            structure.append_u16_BE(ModBus_Port);
            structure.append_u16_BE(Web_Port);
            structure.append_u8(DisplayManner);
            structure.append_u8(DisplayResolution);
            structure.append_u8(Language);
            structure.append_u8(Lock);
            structure.append_u16_BE(AdminPassword);
            structure.append_u8(TimeZone);
            structure.append_u8(SummerTime);
            structure.append_u8(Synchronization);
            structure.append_u8(UI_WidowType);
            structure.append_u8(PQS_WindowType);
            structure.append_u8(PmaxWindowType);
            structure.append_u8(UI_WindowLength);
            structure.append_u8(PQS_WindowLength);
            structure.append_u16_BE(PmaxWindowLength);
            structure.append_u8(UI_AutoErase);
            structure.append_u8(PQS_AutoErase);
            structure.append_u8(FlickerTshort);
            structure.append_u16_BE(FlickerTlong);
            structure.append_u16_BE(FlickerOffset);
            structure.counter = 4;
            structure.counter = 1;
            return structure;
        }

        #region Properties : COMMUNICATION OPTIONS
        /// <summary>
        /// Offset 0. The Category attribute groups the property for display under Communication
        /// Options. The setter goes through the inherited SetPropertyValue helper instead of
        /// assigning the field directly.
        /// </summary>
        [Category("Communication Options")]
        public byte DeviceAddr
        {
            get { return _DeviceAddr; }
            set
            {
                SetPropertyValue<byte>("DeviceAddr", ref _DeviceAddr, value);
            }
        }

        /// <summary>
        /// Offset 1, one byte.
        /// </summary>
        [Category("Communication Options")]
        public byte RemoteBaudRate
        {
            get { return _RemoteBaudRate; }
            set
            {
                SetPropertyValue<byte>("RemoteBaudRate", ref _RemoteBaudRate, value);
            }
        }

        /// <summary>
        /// Offset 2, one byte.
        /// </summary>
        [Category("Communication Options")]
        public byte Protocol
        {
            get { return _Protocol; }
            set
            {
                SetPropertyValue<byte>("Protocol", ref _Protocol, value);
            }
        }

        /// <summary>
        /// Offsets 3 to 6, written most significant byte first.
        /// </summary>
        [Category("Communication Options")]
        public UInt32 IPAddress
        {
            get { return _IPAddress; }
            set
            {
                SetPropertyValue<UInt32>("IPAddress", ref _IPAddress, value);
            }
        }

        /// <summary>
        /// Offsets 7 to 10, big-endian.
        /// </summary>
        [Category("Communication Options")]
        public UInt32 NETMask
        {
            get { return _NETMask; }
            set
            {
                SetPropertyValue<UInt32>("NETMask", ref _NETMask, value);
            }
        }

        /// <summary>
        /// Offsets 11 to 14, big-endian.
        /// </summary>
        [Category("Communication Options")]
        public UInt32 Gateway
        {
            get { return _Gateway; }
            set
            {
                SetPropertyValue<UInt32>("Gateway", ref _Gateway, value);
            }
        }

        /// <summary>
        /// Offsets 15 to 16, big-endian.
        /// </summary>
        [Category("Communication Options")]
        public UInt16 QUADETOR_Port
        {
            get { return _QUADETOR_Port; }
            set
            {
                SetPropertyValue<UInt16>("QUADETOR_Port", ref _QUADETOR_Port, value);
            }
        }

        /// <summary>
        /// Offsets 17 to 18, big-endian.
        /// </summary>
        [Category("Communication Options")]
        public UInt16 ModBus_Port
        {
            get { return _ModBus_Port; }
            set
            {
                SetPropertyValue<UInt16>("ModBusPort", ref _ModBus_Port, value);
            }
        }

        /// <summary>
        /// Offsets 19 to 20, big-endian.
        /// </summary>
        [Category("Communication Options")]
        public UInt16 Web_Port
        {
            get { return _Web_Port; }
            set
            {
                SetPropertyValue<UInt16>("Web_Port", ref _Web_Port, value);
            }
        }
        #endregion

        #region Properties : Display Options

        /// <summary>
        /// Offset 22, read after DisplayManner.
        /// </summary>
        [Category("Display Options")]
        public byte DisplayResolution
        {
            get { return _DisplayResolution; }
            set
            {
                SetPropertyValue<byte>("DisplayResolution", ref _DisplayResolution, value);
            }
        }

        /// <summary>
        /// Offset 21, read before DisplayResolution.
        /// </summary>
        [Category("Display Options")]
        public byte DisplayManner
        {
            get { return _DisplayManner; }
            set
            {
                SetPropertyValue<byte>("DisplayManner", ref _DisplayManner, value);
            }
        }

        /// <summary>
        /// Offset 23.
        /// </summary>
        [Category("Display Options")]
        public byte Language
        {
            get { return _Language; }
            set
            {
                SetPropertyValue<byte>("Language", ref _Language, value);
            }
        }

        /// <summary>
        /// Offset 24.
        /// </summary>
        [Category("Display Options")]
        public byte Lock
        {
            get { return _Lock; }
            set
            {
                SetPropertyValue<byte>("Lock", ref _Lock, value);
            }
        }

        /// <summary>
        /// Offsets 25 to 26, a 16-bit value written most significant byte first.
        /// </summary>
        [Category("Display Options")]
        public UInt16 AdminPassword
        {
            get { return _AdminPassword; }
            set
            {
                SetPropertyValue<UInt16>("AdminPassword", ref _AdminPassword, value);
            }
        }
        #endregion

        #region Properties : TIME CONFIGURATION

        /// <summary>
        /// Offset 27, stored in the _Lcd_TimeZone field.
        /// </summary>
        [Category("Local Time Options")]
        public byte TimeZone
        {
            get { return _Lcd_TimeZone; }
            set
            {
                SetPropertyValue<byte>("TimeZone", ref _Lcd_TimeZone, value);
            }
        }

        /// <summary>
        /// Offset 28, stored in _Lcd_SummerTime.
        /// </summary>
        [Category("Local Time Options")]
        public byte SummerTime
        {
            get { return _Lcd_SummerTime; }
            set
            {
                SetPropertyValue<byte>("SummerTime", ref _Lcd_SummerTime, value);
            }
        }

        /// <summary>
        /// Offset 29, stored in _Lcd_Synchronization.
        /// </summary>
        [Category("Local Time Options")]
        public byte Synchronization
        {
            get { return _Lcd_Synchronization; }
            set
            {
                SetPropertyValue<byte>("Synchronization", ref _Lcd_Synchronization, value);
            }
        }
        #endregion

        #region Properties : UI Averaging

        /// <summary>
        /// Offset 30.
        /// </summary>
        [Category("Averageing Options")]
        public byte UI_WidowType
        {
            get { return _UI_WidowType; }
            set
            {
                SetPropertyValue<byte>("UI_WindowType", ref _UI_WidowType, value);
            }
        }

        /// <summary>
        /// Offset 31, directly before PmaxWindowType at 32.
        /// </summary>
        [Category("Averageing Options")]
        public byte PQS_WindowType
        {
            get { return _PQS_WindowType; }
            set
            {
                SetPropertyValue<byte>("PQS_WindowType", ref _PQS_WindowType, value);
            }
        }

        /// <summary>
        /// Offset 33, one byte, unlike the two-byte Pmax length.
        /// </summary>
        [Category("Averageing Options")]
        public byte UI_WindowLength
        {
            get { return _UI_WindowLength; }
            set
            {
                SetPropertyValue<byte>("UI_WindowLength", ref _UI_WindowLength, value);
            }
        }

        /// <summary>
        /// Offset 34.
        /// </summary>
        [Category("Averageing Options")]
        public byte PQS_WindowLength
        {
            get { return _PQS_WindowLength; }
            set
            {
                SetPropertyValue<byte>("PQS_WindowLength", ref _PQS_WindowLength, value);
            }
        }

        /// <summary>
        /// Offset 37, just after the two-byte Pmax length.
        /// </summary>
        [Category("Averageing Options")]
        public byte UI_AutoErase
        {
            get { return _UI_AutoErase; }
            set
            {
                SetPropertyValue<byte>("UI_AutoErase", ref _UI_AutoErase, value);
            }
        }

        /// <summary>
        /// Offset 38.
        /// </summary>
        [Category("Averageing Options")]
        public byte PQS_AutoErase
        {
            get { return _PQS_AutoErase; }
            set
            {
                SetPropertyValue<byte>("PQS_AutoErase", ref _PQS_AutoErase, value);
            }
        }

        /// <summary>
        /// Offset 39, one byte, whereas FlickerTlong takes two.
        /// </summary>
        [Category("Averageing Options")]
        public byte FlickerTshort
        {
            get { return _FlickerTshort; }
            set
            {
                SetPropertyValue<byte>("FlickerTshort", ref _FlickerTshort, value);
            }
        }

        /// <summary>
        /// Offsets 40 to 41, big-endian.
        /// </summary>
        [Category("Averageing Options")]
        public UInt16 FlickerTlong
        {
            get { return _FlickerTlong; }
            set
            {
                SetPropertyValue<UInt16>("FlickerTlong", ref _FlickerTlong, value);
            }
        }

        /// <summary>
        /// Offsets 42 to 43, the last two bytes of the block.
        /// </summary>
        [Category("Averageing Options")]
        public UInt16 FlickerOffset
        {
            get { return _FlickerOffset; }
            set
            {
                SetPropertyValue<UInt16>("FlickerOffset", ref _FlickerOffset, value);
            }
        }

        #endregion

        #region Properties :  Pmax Averaging

        /// <summary>
        /// Offsets 35 to 36, a 16-bit value, while the UI and PQS window lengths are single bytes.
        /// </summary>
        [Category("Averageing Options")]
        public UInt16 PmaxWindowLength
        {
            get { return _PmaxWindowLength; }
            set
            {
              SetPropertyValue<UInt16>("PmaxWindowLength", ref _PmaxWindowLength, value);
            }
        }

        /// <summary>
        /// Offset 32, between PQS_WindowType and UI_WindowLength.
        /// </summary>
        [Category("Averageing Options")]
        public byte PmaxWindowType
        {
            get { return _PmaxWindowType; }
            set
            {
                SetPropertyValue<byte>("PmaxWindowType", ref _PmaxWindowType, value);
            }
        }

        #endregion
     
        public override byte GetCMD()
        {
            // The command byte for the get request tied to this structure; SetCMD below returns
            // the one for the set request.
            return Message.SmpMessageCmGetConfig;
        }

        public override byte SetCMD()
        {
            return Message.SmpMessageCmSetConfig;
        }

        public override bool HasPin()
        {
            // Returns true unconditionally for this structure.
            return true;
        }
    }
}
