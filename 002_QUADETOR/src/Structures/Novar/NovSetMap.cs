/*
 * Converts a six-byte block to and from four properties: ClearLimit at offset 0,
 * ClearLimitSwitchNo at 1–2, Switch at 3 and ClearSwitchOnTime at 4–5. Both directions reset the
 * counter to 0 and walk the fields in the same order.
 */
using QUADETOR.Lib;

namespace QUADETOR.Structures.Novar
{
    public class NovSetMap : QuadetorStructure
    {
        public NovSetMap(ByteArray structure) : base()
        {
            fromByteArray(structure);
        }

        public override void fromByteArray(ByteArray structure)
        {
            ByteArray.checkNullAndLength(structure, "NovSetMap", 6);
            structure.counter = 0;
            ClearLimit = structure.read_u8();
            // The 16-bit values use read_u16 and append_u16 rather than the _BE variants used by
            // the configuration blocks, so their byte order is whatever those helpers define.
            ClearLimitSwitchNo = structure.read_u16();
            Switch = structure.read_u8();
            ClearSwitchOnTime = structure.read_u16();
        }

        private byte _ClearLimit;
        public byte ClearLimit
        {
            get { return _ClearLimit; }
            set { SetPropertyValue("ClearLimit", ref _ClearLimit, value); }
        }

        private ushort _ClearLimitSwitchNo;
        public ushort ClearLimitSwitchNo
        {
            get { return _ClearLimitSwitchNo; }
            set { SetPropertyValue("ClearLimitSwitchNo", ref _ClearLimitSwitchNo, value); }
        }

        private byte _Switch;
        public byte Switch
        {
            get { return _Switch; }
            set { SetPropertyValue("Switch", ref _Switch, value); }
        }

        private ushort _ClearSwitchOnTime;
        public ushort ClearSwitchOnTime
        {
            get { return _ClearSwitchOnTime; }
            set { SetPropertyValue("ClearSwitchOnTime", ref _ClearSwitchOnTime, value); }
        }


        public override ByteArray toByteArray()
        {
            ByteArray ret = new ByteArray(6);
            ret.counter = 0;
            ret.append_u8(ClearLimit);
            ret.append_u16(ClearLimitSwitchNo);
            ret.append_u8(Switch);
            ret.append_u16(ClearSwitchOnTime);
            return ret;
        }

    }
}
