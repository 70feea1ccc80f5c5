/*
 * Decodes and encodes the identification block of an SMP master: serial number, device and
 * properties type words, software and hardware versions, module word, protocol address, bootloader
 * version and, in the wide form, a 32-byte text address. Two layouts exist. The narrow one is 14
 * to 16 bytes with a 16-bit serial; the wide one is 48 bytes with a 32-bit serial and the text.
 * toByteArray picks the wide layout whenever the data do not fit the narrow one. After decoding,
 * the raw type words are turned into a CIdentification that must resolve to a known device type,
 * or decoding throws.
 */
using System;
using DevExpress.Xpo;
using QUADETOR.Types;
using QUADETOR.Lib;

namespace QUADETOR.Structures.SMP
{
    /// <summary>
    /// Structure for SMP master identification
    /// </summary>
    [NonPersistent]
    public class SmpIdentify : CMstructure
    {

        #region Properties

        private UInt32                  _DeviceNo;

        /// <summary>
        /// Device serial number
        /// </summary>
        public UInt32 DeviceNo
        {
            get { return _DeviceNo; }
            set { base.SetPropertyValue<UInt32>("DeviceNo", ref _DeviceNo, value); }
        }

        /// <summary>
        /// Starts as an empty identification, and the setter swaps null for a new empty one, so
        /// these members never leave Identifycation null.
        /// </summary>
        private QUADETOR.Lib.CIdentification _Identification = new QUADETOR.Lib.CIdentification((ushort)0, (ushort)0);

        /// <summary>
        /// The structure contains information about device type and properties
        /// </summary>
        public QUADETOR.Lib.CIdentification Identifycation
        {
            get { return this._Identification; }
            set
            { 
                if (value == null) 
                    this._Identification = new QUADETOR.Lib.CIdentification((ushort)0, (ushort)0); 
                else 
                    this._Identification = value; 
            }
        }

        private UInt16                  _SoftwareVersion;

        /// <summary>
        /// Software version
        /// </summary>
        public UInt16 SoftwareVersion
        {
            get { return _SoftwareVersion; }
            set { base.SetPropertyValue<UInt16>("SoftwareVersion", ref _SoftwareVersion, value); }
        }

        private UInt16                  _HardwareVersion;

        /// <summary>
        /// Hardware version
        /// </summary>
        public UInt16 HardwareVersion
        {
            get { return _HardwareVersion; }
            set { base.SetPropertyValue<UInt16>("HardwareVersion", ref _HardwareVersion, value); }
        }

        private UInt16                  _SoftwareModules;

        /// <summary>
        /// Software modules
        /// </summary>
        public UInt16 SoftwareModules
        {
            get { return _SoftwareModules; }
            set { base.SetPropertyValue<UInt16>("SoftwareModules", ref _SoftwareModules, value); }
        }

        private Byte                    _DeviceAddr;

        /// <summary>
        /// SMP Master protocol remote address
        /// </summary>
        public Byte DeviceAddr
        {
            get { return _DeviceAddr; }
            set { base.SetPropertyValue<Byte>("DeviceAddr", ref _DeviceAddr, value); }
        }

        private Byte                    _BootloaderVersion;

        /// <summary>
        /// Bootloader software version
        /// </summary>
        public Byte BootloaderVersion
        {
            get { return _BootloaderVersion; }
            set
            {
                // A value of 0xff is stored as 0; every other value is kept as given.
                if (value == 0xff)
                    this._BootloaderVersion = 0;
                else
                    this._BootloaderVersion = value;
            }
        }

        /// <summary>
        /// Filled only from a 48-byte block; a non-empty value makes toByteArray choose the 48-byte
        /// layout.
        /// </summary>
        [DbType("nvarchar(32)")]
        public string AdeviceAddress = null;

        #endregion

        public override void fromByteArray(ByteArray structure)
        {
            if (structure == null)
                throw new Communication.InvalidStructureException("SmpIdentify", structure);

            // Accepted sizes are 14, 15, 16 and 48 bytes. Fourteen is the base layout, 16 adds a
            // sub-device type word, and 15 is read as 14 with the last byte ignored. For 48: 4 + 5
            // × 2 + 1 + 1 = 16 header bytes plus 32 text bytes.
            int infoSize = structure.bytes.Length;
            if ((infoSize != 14) && (infoSize != 15) && (infoSize != 16) && (infoSize != 48))
                throw new Communication.InvalidStructureException("SmpIdentify", structure);
            structure.counter = 0;
            if (structure.bytes.Length == 48)
                this.DeviceNo = structure.read_u32_BE();
            else
                this.DeviceNo = structure.read_u16_BE();



            UInt16 DevT = structure.read_u16_BE();
            UInt16 PropsT = structure.read_u16_BE();
            // Stays 0 unless the 16-byte layout is read, so 14-, 15- and 48-byte blocks carry no
            // sub-device type.
            UInt16 SubDevT = 0;
            this.SoftwareVersion = structure.read_u16_BE();
            this.HardwareVersion = structure.read_u16_BE();
            this.SoftwareModules = structure.read_u16_BE();
            this.DeviceAddr = structure.read_u8();
            this.BootloaderVersion = structure.read_u8();
            if (structure.bytes.Length == 16)
            {
                SubDevT = structure.read_u16_BE();
            }
            if (structure.bytes.Length == 48)
            {
                Types.QuadetorString text = new QuadetorString(structure.read_ByteArray(32));
                this.AdeviceAddress = text.Value;
            }
            //Informacie prajednotlive edno urzennia
            _Identification = new CIdentification(PropsT, DevT, SubDevT);
            // The identification is rebuilt from the words just read and handed this object
            // through SetByIdent before the type check. An unresolved type raises
            // InvalidStructureException with both raw words in hex.
            Identifycation.SetByIdent(this);
            if ( _Identification.isDeviceType(QUADETOR.Lib.EDeviceType.DT1_None)) 
                throw new QUADETOR.Communication.InvalidStructureException(
                    String.Format("SmpIdentify: Unidentified(Props type:{0:X4},Device type:{1:X4})", PropsT, DevT));
        }

        public override ByteArray toByteArray()
        {
            // The wide form is needed when the serial exceeds 16 bits or a text address is set.
            // Example: DeviceNo 70000 gives size 16 + 32 = 48, written as a 4-byte serial, twelve
            // bytes of type, version, address and bootloader fields, and the 32-byte text.
            // DeviceNo 1200 with no address gives 16 bytes, ending in the sub-device type.
            bool width48 = this.DeviceNo > 65535 || !String.IsNullOrEmpty(this.AdeviceAddress);
            UInt16 size = GetLength();
            if (width48) size += 32;
            ByteArray result = new ByteArray(size);
            result.counter = 0;
            if (width48)
                result.append_u32_BE(this.DeviceNo);
            else
                result.append_u16_BE((UInt16)this.DeviceNo);

            // Device type precedes properties type, the same order fromByteArray reads them.
            result.append_u16_BE(Identifycation.deviceType);
            result.append_u16_BE((UInt16)Identifycation.propsType);
            result.append_u16_BE(this.SoftwareVersion);
            result.append_u16_BE(this.HardwareVersion);
            result.append_u16_BE(this.SoftwareModules);

            result.append_u8(this.DeviceAddr);
            result.append_u8(this.BootloaderVersion);
            if (width48)
            {
                // The wide layout has no sub-device word, matching the reader, which leaves it 0
                // for 48-byte blocks.
                QuadetorString text = new QuadetorString(32);
                text.Value = this.AdeviceAddress;
                result.append_ByteArray((ByteArray)text);

            }
            else
            {
                result.append_u16_BE(Identifycation.SubDeviceType);
            }
            return result;
        }

        public SmpIdentify Clone()
        {
            // MemberwiseClone copies fields shallowly, so the identification is cloned separately
            // to keep the copy from sharing it with the original.
            SmpIdentify result = this.MemberwiseClone() as SmpIdentify;
            result.Identifycation = result.Identifycation.Clone();
            return result;
        }

        /// <summary>
        /// Size of the narrow layout; toByteArray adds 32 bytes for the wide one.
        /// </summary>
        public static ushort GetLength()
        {
            return 16;
        }
        #region Konstruktory
        public SmpIdentify() { }

        public SmpIdentify(Session session)
            : base(session) { }

        /// <summary>
        /// Takes serial, address, type words and software version from an SMY-Z identification. The
        /// other fields stay at their defaults, and no sub-device type is given.
        /// </summary>
        public SmpIdentify(QUADETOR.Structures.SMY_Z.SmyzIdentify smyzidentify)
        {
            this.DeviceNo = smyzidentify.DeviceNo;
            this.DeviceAddr = smyzidentify.RemoteAddr;
            this._Identification = new QUADETOR.Lib.CIdentification(smyzidentify.PropsType, smyzidentify.DeviceType);
            this.SoftwareVersion = smyzidentify.SoftwareVersion;
        }

        public SmpIdentify(ByteArray structure, Session session)
            : base(session)
        {
            this.fromByteArray(structure);
        }

        public SmpIdentify(ByteArray structure)
        {
            this.fromByteArray(structure);
        }
        #endregion

        #region Function

        public override string ToString()
        {
            // Gives the long device type string, then a translated number label and the serial in
            // parentheses.
            return this.IdentifyString + "(" + QUADETOR.Lib.Resources.Translation.Nr + " " + this.DeviceNo.ToString() + ")";
        }

        public String IdentifyString
        {
            get { return this.Identifycation.GetDeviceTypeString(true); }
        }

        public String IdentifyStringL
        {
            get { return this.Identifycation.GetDeviceTypeString(false); }

        }


        #endregion

        /// <summary>
        /// Returns the SMP identify message code as this structure's command; SetCMD returns 0x00
        /// and HasPin returns false.
        /// </summary>
        public override byte GetCMD()
        {
            return Message.SmpMessageCmIdentify;
        }

        public override byte SetCMD()
        {
            return 0x00;
        }

        public override bool HasPin()
        {
            return false;
        }
    }
}
