/*
 * Decodes a 46-byte status block with this layout: ErrCode and PWOffs bytes, two big-endian 32-bit
 * record counters, two packed times each followed by a byte passed to the time conversion, three
 * 16-bit device fields, and a trailing 20-byte archive configuration (1 + 1 + 4 + 4 + 5 + 5 + 6 +
 * 20 = 46). The nested configuration is parsed and serialized by SmuArcConfig itself. toByteArray
 * appends the same fields in the order fromByteArray reads them, with the configuration bytes
 * last.
 */
using System;
using QUADETOR;
using QUADETOR.Structures;
using QUADETOR.Lib;
using QUADETOR.Communication;
using QUADETOR.Types;

namespace QUADETOR.Structures.SMU
{

    public class SmuStatus : QuadetorStructure
    {
        private byte _ErrCode;
        private byte _PWOffs;
        private uint _MaxRecs;
        private int _CurRecNo;
        private DateTime _LastRecTime;
        private DateTime _StartRecTime;
        private ushort _DeviceNo;
        private ushort _DeviceType;
        private ushort _SoftwareVersion;
        private SmuArcConfig _ArcConfig;



        /// <summary>
        /// The only constructor, so every instance is filled from a status block.
        /// </summary>
        public SmuStatus(ByteArray structure)
        {
            fromByteArray(structure);
        }
        public override void fromByteArray(ByteArray structure)
        {
            ByteArray.checkNullAndLength(structure, "SmuStatus", 46);
            structure.counter = 0;

            this.ErrCode = structure.read_u8();
            this.PWOffs = structure.read_u8();
            this.MaxRecs = structure.read_u32_BE();
            // Read as unsigned 32 bits and converted to int. toByteArray casts it back to uint for
            // writing.
            this.CurRecNo = (int)structure.read_u32_BE();
            // C# evaluates arguments left to right, so the 4 time bytes are read before the byte
            // after them. Swapping the arguments would shift every later field by one.
            this.LastRecTime = QUADETORTime.packedTimeToDateTime(structure.read_ByteArray(4).bytes, structure.read_u8());
            this.StartRecTime = QUADETORTime.packedTimeToDateTime(structure.read_ByteArray(4).bytes, structure.read_u8());
            this.DeviceNo = structure.read_u16_BE();
            this.DeviceType = structure.read_u16_BE();
            this.SoftwareVersion = structure.read_u16_BE();

            // The last 20 bytes, offsets 26 to 45, go to SmuArcConfig, which checks their length
            // again and reads them from its own offset 0.
            this.ArcConfig = new SmuArcConfig(structure.read_ByteArray(20));
        }

        public byte ErrCode
        {
            get { return _ErrCode; }
            set { SetPropertyValue<byte>("ErrCode", ref _ErrCode, value); }
        }
        public byte PWOffs
        {
            get { return _PWOffs; }
            set { SetPropertyValue<byte>("PWOffs", ref _PWOffs, value); }
        }
        public uint MaxRecs
        {
            get { return _MaxRecs; }
            set { SetPropertyValue<uint>("MainMaxRecs", ref _MaxRecs, value); }
        }
        public int CurRecNo
        {
            get { return _CurRecNo; }
            set { SetPropertyValue<int>("MainCurRecNo", ref _CurRecNo, value); }
        }
        public DateTime LastRecTime
        {
            get { return _LastRecTime; }
            set { SetPropertyValue<DateTime>("MainLastRecTime", ref _LastRecTime, value); }
        }
        public DateTime StartRecTime
        {
            get { return _StartRecTime; }
            set { SetPropertyValue<DateTime>("StartRecTime", ref _StartRecTime, value); }
        }
        public ushort DeviceNo
        {
            get { return _DeviceNo; }
            set { SetPropertyValue<ushort>("DeviceNo", ref _DeviceNo, value); }
        }
        public ushort DeviceType
        {
            get { return _DeviceType; }
            set { SetPropertyValue<ushort>("DeviceType", ref _DeviceType, value); }
        }
        public ushort SoftwareVersion
        {
            get { return _SoftwareVersion; }
            set { SetPropertyValue<ushort>("SoftwareVersion", ref _SoftwareVersion, value); }
        }
        public SmuArcConfig ArcConfig
        {
            get { return _ArcConfig; }
            set { SetPropertyValue<SmuArcConfig>("ArcConfig", ref _ArcConfig, value); }
        }

        public override ByteArray toByteArray()
        {
            ByteArray status = new ByteArray(26);
            status.counter = 0;
            status.append_u8(this.ErrCode);
            status.append_u8(this.PWOffs);


            status.append_u32_BE(this.MaxRecs);
            status.append_u32_BE((uint)this.CurRecNo);
            status.append_ByteArray(QUADETORTime.dateTimeToPackedTime(this.LastRecTime, true));
            status.append_ByteArray(QUADETORTime.dateTimeToPackedTime(this.StartRecTime, true));
            status.append_u16_BE(this.DeviceNo);
            status.append_u16_BE(this.DeviceType);
            status.append_u16_BE(this.SoftwareVersion);
            // ArcConfig must be set, as it is after fromByteArray, because its serialized 20 bytes
            // are concatenated last.
            status += this.ArcConfig.toByteArray();

            return status;
        }

    }
}
