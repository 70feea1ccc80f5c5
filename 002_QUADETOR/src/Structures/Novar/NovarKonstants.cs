/*
 * Encodes a 130-byte constants block of 65 big-endian words and decodes the parts of it that the
 * class keeps. The block opens with a length/word-count pair, then k1 to k11, five filler words,
 * the pairs k1 to k12 each swapped, 32 filler words, a constant 0x0040, DeviceType, DeviceNumber
 * and a final checksum word. fromByteArray reads back only k1 to k11 and DeviceNumber.
 */
using QUADETOR.Lib;

namespace QUADETOR.Structures.Novar
{
    public class NovarKonstants : QuadetorStructure
    {
        public ushort DeviceNumber = 0;
        public bool Rele;
        
        public ushort k1 = 0x01B6;
        public ushort k2 = 0x03e2;
        public ushort k3 = 0x00d5;
        public ushort k4 = 0x0368;
        public ushort k5 = 0x04d2;
        public ushort k6 = 0xffff;
        public ushort k7 = 0xffff;
        public ushort k8 = 0xffff;
        public ushort k9 = 0xffff;
        public ushort k10 = 0xffff;
        public ushort k11 = 0xffff;
        public ushort k12 = 0xffff;
        public ushort DeviceType = 0x15;

        public NovarKonstants()
        {
        }

        public NovarKonstants(ByteArray structure)
            : base()
        {
            fromByteArray(structure);
        }

        public override void fromByteArray(ByteArray ba)
        {
            // Starts at the buffer's current position and skips the first word, the header pair;
            // k12, DeviceType and Rele are never read.
            ba.read_u16_BE();
            k1 = ba.read_u16_BE();
            k2 = ba.read_u16_BE();
            k3 = ba.read_u16_BE();
            k4 = ba.read_u16_BE();
            k5 = ba.read_u16_BE();
            k6 = ba.read_u16_BE();
            k7 = ba.read_u16_BE();
            k8 = ba.read_u16_BE();
            k9 = ba.read_u16_BE();
            k10 = ba.read_u16_BE();
            k11 = ba.read_u16_BE();
            // Jumps to offset 126, where toByteArray places DeviceNumber: the 2 header bytes plus
            // 62 words come before it.
            ba.counter = 126;
            DeviceNumber = ba.read_u16_BE();

        }

        public override ByteArray toByteArray()
        {
            ByteArray ret = new ByteArray(130);
            ret.counter = 0;
            ret.append_u8(0x82); //130 B
            ret.append_u8(0x40); //64 w
            ret.append_u16_BE(k1);
            ret.append_u16_BE(k2);
            ret.append_u16_BE(k3);
            ret.append_u16_BE(k4);
            ret.append_u16_BE(k5);
            ret.append_u16_BE(k6);
            ret.append_u16_BE(k7);
            ret.append_u16_BE(k8);
            ret.append_u16_BE(k9);
            ret.append_u16_BE(k10);
            ret.append_u16_BE(k11);
            for (int i = 0; i < 5; i++)
            {
                ret.append_u16_BE(0xffff);
            }
            // The same values as above, but each pair is written second-first (k2 before k1, k4
            // before k3, and so on), and k12 appears only here.
            ret.append_u16_BE(k2);
            ret.append_u16_BE(k1);
            ret.append_u16_BE(k4);
            ret.append_u16_BE(k3);
            ret.append_u16_BE(k6);
            ret.append_u16_BE(k5);
            ret.append_u16_BE(k8);
            ret.append_u16_BE(k7);
            ret.append_u16_BE(k10);
            ret.append_u16_BE(k9);
            ret.append_u16_BE(k12);
            ret.append_u16_BE(k11);
            for (int i = 0; i < 32; i++)
            {
                ret.append_u16_BE(0xffff);
            }
            ret.append_u16_BE(0x0040);
            ret.append_u16_BE(DeviceType);
            ret.append_u16_BE(DeviceNumber);
            // Sums words 1 to 63 (bytes 2 to 127), wrapping at 16 bits, then appends the two's
            // complement so that those words plus the checksum total zero; for example, a sum of
            // 0x1234 gives 0xEDCC, and 0x1234 + 0xEDCC = 0x10000.
            ushort crc = 0;
            for (int i = 1; i < 64; i++)
            {
                crc += (ushort)((ret.bytes[i * 2]) * 256 + ret.bytes[i * 2 + 1]);
            }
            ret.append_u16_BE((ushort)(0xffff - crc + 1));
            return ret;
        }
    }
}
