/*
 * Holds a raw screen buffer from the device. Its first two bytes are a big-endian screen index and
 * its third byte is a button code. AddData combines up to three 1600-byte parts into one 4800-byte
 * buffer.
 */
using System;
using QUADETOR.Communication;
using DevExpress.Xpo;

namespace QUADETOR.Structures.SMP
{
    [NonPersistent]
    public class SmpScreen : QuadetorStructure
    {
        public byte[] data;

        public SmpScreen(ByteArray structure)
        {
            fromByteArray(structure);
        }

        public int ScreenIndex
        {
            set
            {
                // For example, 300 gives data[0] = 1 and data[1] = 44; the getter then returns 1 *
                // 256 + 44 = 300.
                data[0]=(byte) (value / 256);
                data[1] = (byte)(value % 256);
            }
            get
            {
                return data[0] * 256 + data[1];
            }
        }

        public int Button
        {
            set
            {
                data[2] = (byte)value;
            }
        }

        public void AddData(SmpScreen source, int index)
        {
            // Index 0, 1 or 2 places the source's first 1600 bytes at offset 0, 1600 or 3200;
            // index 3 would run past the 4800-byte buffer.
            Array.Resize(ref data, 4800);
            Array.Copy(source.data, 0, data, 1600 * index, 1600);
        }

        public override void fromByteArray(ByteArray structure)
        {
            data = new byte[4 * 1200];
            // 4 * 1200 / 3 = 1600 bytes are read from the structure's current counter, and data
            // ends up holding exactly those bytes.
            data = structure.read_ByteArray(4 * 1200/3).bytes;
        }

        public override ByteArray toByteArray() { return new ByteArray(data); }
    }
}
