/*
 * Decodes 16 bytes from the buffer's current position as four big-endian 32-bit words, value and
 * then zkrat[0] to zkrat[2]. toByteArray returns null, so the class has no encoding of its own.
 */
using QUADETOR.Lib;

namespace QUADETOR.Structures.Novar
{
    public class NovarKonstants3 : QuadetorStructure
    {
        public uint value;
        public uint[] zkrat = new uint[3];

        public NovarKonstants3()
        {
        }

        public NovarKonstants3(ByteArray structure)
            : base()
        {
            fromByteArray(structure);
        }

        public override void fromByteArray(ByteArray ba)
        {
            value = ba.read_u32_BE();
            zkrat[0] = ba.read_u32_BE();
            zkrat[1] = ba.read_u32_BE();
            zkrat[2] = ba.read_u32_BE();
        }

        public override ByteArray toByteArray()
        {
            return null;
        }
    }
}
