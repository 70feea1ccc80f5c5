/*
 * Decodes a 14-byte identification block into device number, type, props type, software version
 * and address. It encodes the block back with the five trailing bytes filled with 255. realType
 * turns the type code into a readable label, using both its exact value and its high byte.
 */
namespace QUADETOR.Structures.SMU
{
    public class SmuIdentify : QuadetorStructure
    {
        ushort _DeviceNo;
		ushort _DeviceType;
		ushort _PropsType;
		ushort _SoftwareVersion;
		byte _DeviceAddr;
        public SmuIdentify(ByteArray structure)
        {
            fromByteArray(structure);
        }

        /// <summary>
        /// Only the first 9 bytes are read: four big-endian 16-bit values and one byte. The counter
        /// is reset, so reading starts at byte 0.
        /// </summary>
        public override void fromByteArray(ByteArray structure)
        {
            ByteArray.checkNullAndLength(structure, "SmuIdentify", 14);
            structure.counter = 0;
            DeviceNo = structure.read_u16_BE();
            DeviceType = structure.read_u16_BE();
            PropsType = structure.read_u16_BE();
            SoftwareVersion = structure.read_u16_BE();
            DeviceAddr = structure.read_u8();
        }

      		public ushort DeviceNo {get{return _DeviceNo;} set{SetPropertyValue("DeviceNo", ref _DeviceNo, value);}}
		public ushort DeviceType {get{return _DeviceType;} set{SetPropertyValue("DeviceType", ref _DeviceType, value);}}
		public ushort PropsType {get{return _PropsType;} set{SetPropertyValue("PropsType", ref _PropsType, value);}}
		public ushort SoftwareVersion {get{return _SoftwareVersion;} set{SetPropertyValue("SoftwareVersion", ref _SoftwareVersion, value);}}
		public byte DeviceAddr {get{return _DeviceAddr;} set{SetPropertyValue("DeviceAddr", ref _DeviceAddr, value);}}

        /// <summary>
        /// Vrati skutecny typ pristroje
        /// </summary>
        public string realType
        {
            // The model comes from the exact codes 8192 to 8195, but any code with all bits of
            // 8208 set is relabeled SMU33; the suffix comes from a high byte of 0x20 to 0x26. For
            // 8193 the result is "SMU44RR  without remote", with two spaces because the suffix
            // begins with one. With no suffix match, the label ends in a space.
            get
            {
                string type="Unrecognized";
                string rem = "";
                if (_DeviceType == 8192)
                    type = "SMU44";
                if (_DeviceType == 8193)
                    type = "SMU44RR";
                if (_DeviceType == 8194)
                    type = "SMU44II";
                if (_DeviceType == 8195)
                    type = "SMU44RI";
                if ((_DeviceType & 8208) == 8208)
                    type = "SMU33";
                if (_DeviceType / 256== 0x20)
                    rem = " without remote";
                if (_DeviceType / 256 == 0x21)
                    rem = " 485";
                if (_DeviceType / 256 == 0x22)
                    rem = " Profibus";
                if (_DeviceType / 256 == 0x23)
                    rem = " Ethernet";
                if (_DeviceType / 256 == 0x24)
                    rem = " Wifi";
                if (_DeviceType / 256 == 0x25)
                    rem = " Bluetooth";
                if (_DeviceType / 256 == 0x26)
                    rem = " 232";
                return type + " " + rem;
            }
        }

        public override ByteArray toByteArray()
        {
            ByteArray ba = new ByteArray(14);
            ba.counter = 0;
            ba.append_u16_BE(DeviceNo);
            ba.append_u16_BE(DeviceType);
            ba.append_u16_BE(PropsType);
            ba.append_u16_BE(SoftwareVersion);
            ba.append_u8(DeviceAddr);
            // Pads the 9 written bytes out to the 14 that the parser demands.
            for (int i = 0; i < 5; i++)
                ba.append_u8(255);
            return ba;
        }
    }
}
