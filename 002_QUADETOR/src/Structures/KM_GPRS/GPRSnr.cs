/*
 * Holds one 16-bit number, VyrobniCislo, set through the constructor. The byte conversions do
 * nothing, so the ByteArray constructor leaves it 0 and toByteArray returns null.
 */
using QUADETOR.Lib;

namespace QUADETOR.Structures.KM_GPRS
{
    public class GPRSnr :QuadetorStructure
    {

        public ushort VyrobniCislo;

        public GPRSnr(ushort VyrobniCislo)
        {
            this.VyrobniCislo = VyrobniCislo;
        }

        public GPRSnr(ByteArray ba)
        {
            fromByteArray(ba);
        }

        public GPRSnr()
        {
        }

        public override void fromByteArray(ByteArray ba)
        {
        }

        public override ByteArray toByteArray()
        {
            return null;
        }
    }
}
