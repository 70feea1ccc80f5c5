/*
 * Decodes an 8-byte status block into one state byte followed by seven reserved bytes. The bytes
 * are read one at a time in declaration order. Parsing runs either from the ByteArray constructor
 * or through fromByteArray on an instance created empty.
 */
using QUADETOR.Communication;

namespace QUADETOR.Structures.KM_GPRS
{
    public class GPRSStatus : QuadetorStructure
    {
        public byte DeviceState;
        public byte Res1;
        public byte Res2;
        public byte Res3;
        public byte Res4;
        public byte Res5;
        public byte Res6;
        public byte Res7;
        public GPRSStatus(ByteArray ba) {
                fromByteArray(ba);  
        }
        public GPRSStatus()
        {
        }

        /// <summary>
        /// Rejects null and any length other than exactly 8, so a short or padded block throws
        /// InvalidStructureException before any field changes.
        /// </summary>
        public override void fromByteArray(ByteArray structure)
        {
            if (structure == null)
                throw new InvalidStructureException("GPRSStatus", structure);
            if (structure.bytes.Length != 8)
                throw new InvalidStructureException("GPRSStatus", structure);
            DeviceState = structure.read_u8();
            Res1 = structure.read_u8();
            Res2 = structure.read_u8();
            Res3 = structure.read_u8();
            Res4 = structure.read_u8();
            Res5 = structure.read_u8();
            Res6 = structure.read_u8();
            Res7 = structure.read_u8();
        }

        public override ByteArray toByteArray()
        {
            return null;
        }
    }
}
