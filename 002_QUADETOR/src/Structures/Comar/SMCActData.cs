/*
 * Holds an SMC device's actual state and measurements: error and state bytes, DC and AC currents
 * with their averages and extremes, temperatures and output states. fromByteArray checks the
 * buffer against 28 bytes, resets the counter and reads the fields in one order. toByteArray
 * writes them in the same order into a new buffer. The class and the reserved bytes Res0 and Res1
 * are marked NonPersistent for XPO. The reserved bytes are still read and written, so the fields
 * after them keep their positions.
 */
using System;
using DevExpress.Xpo;

namespace QUADETOR.Structures.Comar
{
    [DevExpress.Xpo.NonPersistentAttribute()]
    public class SMCActData : QuadetorStructure
    {
        #region VARS
        public byte HWError { get; set; }
        public byte DeviceState { get; set; }
        [DevExpress.Xpo.NonPersistentAttribute()]
        public byte Res0;
        public byte CfgChangeCnt;
        public Int16 Idc;
        public Int16 Iac;
        public SByte Temp;
        public byte Output;
        public Int16 Idcavg;
        public Int16 Iacavg;
        public Int16 Idcavgmax;
        public Int16 Idcavgmin;
        public Int16 Iacavgmax;
        public Int16 Iacavgmin;
        public SByte Tempmax;
        public SByte Tempmin;
        public byte AuxOutput;
        [DevExpress.Xpo.NonPersistentAttribute()]
        public byte Res1;
        #endregion     
        public SMCActData() { }
        public SMCActData(DevExpress.Xpo.Session session) : base(session) { }
        public SMCActData(ByteArray structure)
        {
            fromByteArray(structure);
        }

        public override void fromByteArray(ByteArray ba)
        {
            ByteArray.checkNullAndLength(ba, "SMCActData", 28);
            ba.counter = 0;
            HWError = ba.read_u8();
            DeviceState = ba.read_u8();
            Res0 = ba.read_u8();
            CfgChangeCnt = ba.read_u8();
            // Currents arrive as raw 16-bit words cast to Int16, so 0xFF38 becomes -200.
            // toByteArray casts back to the same word.
            Idc = (Int16)ba.read_u16_BE();
            Iac = (Int16)ba.read_u16_BE();
            Temp = ba.read_s8();
            Output = ba.read_u8();
            Idcavg = (Int16)ba.read_u16_BE();
            Iacavg = (Int16)ba.read_u16_BE();
            Idcavgmax = (Int16)ba.read_u16_BE();
            Idcavgmin = (Int16)ba.read_u16_BE();
            Iacavgmax = (Int16)ba.read_u16_BE();
            Iacavgmin = (Int16)ba.read_u16_BE();
            // Tempmax and Tempmin are read unsigned and then cast to SByte, so 0xF6 becomes -10.
            // The write casts them back to byte.
            Tempmax = (SByte)ba.read_u8();
            Tempmin = (SByte)ba.read_u8();
            AuxOutput = ba.read_u8();  
            Res1 = ba.read_u8();
        }

        public override ByteArray toByteArray()
        {
            // Unlike fromByteArray, no counter is set here, so the writes rely on the new buffer's
            // starting position.
            ByteArray buffer = new ByteArray(28);
            buffer.append_u8(HWError);
            buffer.append_u8(DeviceState);
            buffer.append_u8(Res0);
            buffer.append_u8(CfgChangeCnt);
            buffer.append_u16_BE((ushort)Idc);
            buffer.append_u16_BE((ushort)Iac);
            buffer.append_s8( Temp);
            buffer.append_u8(Output);
            buffer.append_u16_BE((ushort)Idcavg);
            buffer.append_u16_BE((ushort)Iacavg);
            buffer.append_u16_BE((ushort)Idcavgmax);
            buffer.append_u16_BE((ushort)Idcavgmin);
            buffer.append_u16_BE((ushort)Iacavgmax);
            buffer.append_u16_BE((ushort)Iacavgmin);
            buffer.append_u8((byte)Tempmax);
            buffer.append_u8((byte)Tempmin);
            buffer.append_u8(AuxOutput);
            buffer.append_u8(Res1);

            return buffer;
        }
        
    }
}
