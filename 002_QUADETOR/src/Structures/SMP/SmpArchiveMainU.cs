/*
 * Reads and writes the voltage block of a main archive record, with the layout set only by the uLN
 * and uLL bytes of SmpArcConfig, so reading and writing must use the same configuration or every
 * later field shifts. fromByteArray and toByteArray both use one static read/write pair, first on
 * the four phase-to-neutral slots and then on the three line-to-line slots. Each value is a
 * big-endian u16 taken from or appended at the ByteArray's current position. A slot whose bit is
 * clear is neither read nor written, so on reading it keeps whatever value it had.
 */
using System;
using DevExpress.Xpo;

namespace QUADETOR.Structures.SMP
{
    /// <summary>
    /// Voltages of a main archive record, getULength() bytes: phase voltages L1-N by uLN, then line
    /// voltages L12-L31 by uLL. Bits 0-3 select the phases; bit 4 adds max then min for them.
    /// </summary>
    [NonPersistent]
    public class SmpArchiveMainU : QuadetorStructureArcConfig
    {
        public UInt16[] avg_uLN = new UInt16[4];
        public UInt16[] max_uLN = new UInt16[4];
        public UInt16[] min_uLN = new UInt16[4];
        public UInt16[] avg_uLL = new UInt16[3];
        public UInt16[] max_uLL = new UInt16[3];
        public UInt16[] min_uLL = new UInt16[3];

        public SmpArchiveMainU() : base() { }

        public SmpArchiveMainU(ByteArray data, SmpArcConfig ac)
            : base()
        {
            this.fromByteArray(data, ac);
        }

        public UInt16 avg_uLL1
        {
            get { return avg_uLL[0]; }
            set { avg_uLL[0] = value; }
        }
        public UInt16 max_uLL1
        {
            get { return max_uLL[0]; }
            set { max_uLL[0] = value; }
        }
        public UInt16 min_uLL1
        {
            get { return min_uLL[0]; }
            set { min_uLL[0] = value; }
        }

        public override void fromByteArray(ByteArray data, SmpArcConfig ac)
        {
            read(data, ac.uLN, avg_uLN, max_uLN, min_uLN);
            read(data, ac.uLL, avg_uLL, max_uLL, min_uLL);
        }

        public override void toByteArray(ref ByteArray data, SmpArcConfig ac)
        {
            write(data, ac.uLN, avg_uLN, max_uLN, min_uLN);
            write(data, ac.uLL, avg_uLL, max_uLL, min_uLL);
        }

        /// <summary>
        /// Example with cfg 0x13 and four slots: the averages of slots 0 and 1 (4 bytes), then,
        /// because bit 4 is set, the maxima of slots 0 and 1 and then their minima, 12 bytes in
        /// all; cfg 0x03 reads only the first 4 bytes. The loop runs over avg.Length, so for the
        /// three line voltages bit 3 is never tested.
        /// </summary>
        private static void read(ByteArray data, byte cfg, UInt16[] avg, UInt16[] max, UInt16[] min)
        {
            for (int i = 0; i < avg.Length; i++)
                if ((cfg & (1 << i)) != 0) avg[i] = data.read_u16_BE();
            if ((cfg & 0x10) == 0)
                return;
            for (int i = 0; i < avg.Length; i++)
                if ((cfg & (1 << i)) != 0) max[i] = data.read_u16_BE();
            for (int i = 0; i < avg.Length; i++)
                if ((cfg & (1 << i)) != 0) min[i] = data.read_u16_BE();
        }

        /// <summary>
        /// Has to match read in order and in its bit tests, or a written record will not parse
        /// back.
        /// </summary>
        private static void write(ByteArray data, byte cfg, UInt16[] avg, UInt16[] max, UInt16[] min)
        {
            for (int i = 0; i < avg.Length; i++)
                if ((cfg & (1 << i)) != 0) data.append_u16_BE(avg[i]);
            if ((cfg & 0x10) == 0)
                return;
            for (int i = 0; i < avg.Length; i++)
                if ((cfg & (1 << i)) != 0) data.append_u16_BE(max[i]);
            for (int i = 0; i < avg.Length; i++)
                if ((cfg & (1 << i)) != 0) data.append_u16_BE(min[i]);
        }
    }
}
