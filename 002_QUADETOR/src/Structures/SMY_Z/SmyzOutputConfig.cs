/*
 * Converts the output configuration record between a big-endian ByteArray and properties, in two
 * sizes. A 20-byte record holds the pulse setting, two values each for rkWh, Limit and Hysteresis,
 * two delay bytes, two relay bytes and three reserved bytes. A 30-byte record inserts 10 more
 * bytes of analog output settings before the reserved bytes. VerzeA records which form was read,
 * so toByteArray writes back the same size.
 */
using System;
using QUADETOR.Types;
using QUADETOR.Communication;

namespace QUADETOR.Structures.SMY_Z
{
    public class SmyzOutputConfig : QuadetorStructure
    {
        /// <summary>
        /// fromByteArray sets this to true when it reads a 30-byte record; toByteArray uses it to
        /// choose between 30 and 20 bytes.
        /// </summary>
        public bool VerzeA = false;

        private byte _PulseOut;
        private UInt16[] _rkWh;
        private UInt16[] _Limit;
        private UInt16[] _Hysteresis;
        private Byte[] _DelayTime;
        private byte[] _ReleCfg;
        /// <summary>
        /// The analog output arrays start with two zero elements each and keep those values unless
        /// a 30-byte record is read or they are assigned.
        /// </summary>
        public byte[] AOutCfg = new byte[2];
        public UInt16[] AOutMargin0 = new UInt16[2];
        public UInt16[] AOutMargin20 = new UInt16[2];
        private Byte[] _Res;

        public SmyzOutputConfig(ByteArray structure)
        {
            fromByteArray(structure);
        }

        /// <summary>
        /// Leaves the array properties null. rkWh, Limit, Hysteresis, DelayTime, ReleCfg and Res
        /// must be assigned before toByteArray, which indexes or appends them.
        /// </summary>
        public SmyzOutputConfig()
        {
        }

        public override void fromByteArray(ByteArray structure)
        {
            // Any other length throws InvalidStructureException before the counter is touched.
            if (structure.bytes.Length != 20 && structure.bytes.Length != 30)
            {
                throw new InvalidStructureException("SmyzOutputConfig", structure);
            }

            structure.counter = 0;
            PulseOut = structure.read_u8();

            rkWh = new UInt16[2];
            rkWh[0] = structure.read_u16_BE();
            rkWh[1] = structure.read_u16_BE();

            Limit = new UInt16[2];
            Limit[0] = structure.read_u16_BE();
            Limit[1] = structure.read_u16_BE();

            Hysteresis = new UInt16[2];
            Hysteresis[0] = structure.read_u16_BE();
            Hysteresis[1] = structure.read_u16_BE();

            DelayTime = new Byte[2];
            DelayTime = structure.read_ByteArray(2).bytes;

            ReleCfg = new byte[2];
            ReleCfg = structure.read_ByteArray(2).bytes;

            // In the 30-byte form this block fills offsets 17 to 26: two config bytes, then two
            // 16-bit values for each margin.
            if (structure.bytes.Length == 30)
            {
                VerzeA = true;
                AOutCfg = new byte[2];
                AOutCfg = structure.read_ByteArray(2).bytes;
                AOutMargin0 = new UInt16[2];
                AOutMargin0[0] = structure.read_u16_BE();
                AOutMargin0[1] = structure.read_u16_BE();
                AOutMargin20 = new UInt16[2];
                AOutMargin20[0] = structure.read_u16_BE();
                AOutMargin20[1] = structure.read_u16_BE();
            }

            // Res is always the last three bytes, at offsets 17 to 19 in the short form and 27 to
            // 29 in the long one.
            Res = new Byte[3];
            Res = structure.read_ByteArray(3).bytes;
        }

        public Byte PulseOut
        {
            get { return _PulseOut; }
            set { SetPropertyValue<Byte>("PulseOut", ref _PulseOut, value); }
        }

        public UInt16[] rkWh
        {
            get { return _rkWh; }
            set { SetPropertyValue<UInt16[]>("rkWh", ref _rkWh, value); }
        }

        public UInt16[] Limit
        {
            get { return _Limit; }
            set { SetPropertyValue<UInt16[]>("Limit", ref _Limit, value); }
        }

        public UInt16[] Hysteresis
        {
            get { return _Hysteresis; }
            set { SetPropertyValue<UInt16[]>("Hysteresis", ref _Hysteresis, value); }
        }

        public Byte[] DelayTime
        {
            get { return _DelayTime; }
            set { SetPropertyValue<Byte[]>("DelayTime", ref _DelayTime, value); }
        }

        public Byte[] ReleCfg
        {
            get { return _ReleCfg; }
            set { SetPropertyValue<Byte[]>("ReleCfg", ref _ReleCfg, value); }
        }

        public Byte[] Res
        {
            get { return _Res; }
            set { SetPropertyValue<Byte[]>("Res", ref _Res, value); }
        }

        public override ByteArray toByteArray()
        {
            ByteArray output;
            // The size depends on VerzeA, not on the arrays, so the analog block is written only
            // when VerzeA is true, as a 30-byte read leaves it.
            if (VerzeA)
            {
                output = new ByteArray(30);
            }
            else
            {
                output = new ByteArray(20);
            }

            output.counter = 0;

            output.append_u8(PulseOut);
            output.append_u16_BE(rkWh[0]);
            output.append_u16_BE(rkWh[1]);
            output.append_u16_BE(Limit[0]);
            output.append_u16_BE(Limit[1]);
            output.append_u16_BE(Hysteresis[0]);
            output.append_u16_BE(Hysteresis[1]);
            // DelayTime and ReleCfg are appended whole, so each must stay two bytes long to keep
            // the later offsets and the record size right.
            output.append_ByteArray(DelayTime);
            output.append_ByteArray(ReleCfg);

            if (VerzeA)
            {
                output.append_ByteArray(AOutCfg);
                output.append_u16_BE(AOutMargin0[0]);
                output.append_u16_BE(AOutMargin0[1]);
                output.append_u16_BE(AOutMargin20[0]);
                output.append_u16_BE(AOutMargin20[1]);
            }

            output.append_ByteArray(Res);

            return output;
        }
    }
}
