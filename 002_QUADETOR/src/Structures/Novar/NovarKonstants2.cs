/*
 * Reads and writes different things: fromByteArray skips one byte and takes the next two,
 * big-endian, as value, while toByteArray emits the single byte nbr. Neither method fills the
 * field that the other one uses.
 */
using QUADETOR.Lib;

namespace QUADETOR.Structures.Novar
{
    public class NovarKonstants2 : QuadetorStructure
    {
        public byte nbr;
        public ushort value;

        public NovarKonstants2()
        {
        }
		 
        public NovarKonstants2(ByteArray structure)
            : base()
        {
            fromByteArray(structure);
        }

        public override void fromByteArray(ByteArray ba)
        {
            ba.read_u8();
            value = ba.read_u16_BE();
        }

        public override ByteArray toByteArray()
        {
            ByteArray ret = new ByteArray(0x01);
            ret.counter = 0;
            ret.append_u8(nbr);
            return ret;
        }
    }
}
