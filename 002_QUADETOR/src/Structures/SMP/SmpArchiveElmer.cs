using System;
using DevExpress.Xpo;
using QUADETOR.Types;

namespace QUADETOR.Structures.SMP
{
    /// <summary>
    /// Elmer archive record: a snapshot of the electricity meter accumulators (the I, E, L, C and
    /// IT, ET, LT, CT groups of SmpElmerActData) with its timestamp; 107 bytes per record.
    /// </summary>
    [NonPersistent]
    public class SmpArchiveElmer : SmpArchiveBase
    {
        DateTime _Time;
        [NonPersistent]
        public DateTime TimeN
        {
            get { return _Time; }
            set { _Time = value; }
        }

        public uint[] I = new uint[3];
        public uint[] E = new uint[3];
        public uint[] L = new uint[3];
        public uint[] C = new uint[3];
        public uint[] IT = new uint[3];
        public uint[] ET = new uint[3];
        public uint[] LT = new uint[3];
        public uint[] CT = new uint[3];

        public override DateRange GetDateRange()
        {
            return new DateRange(TimeN, TimeN);
        }

        public override ushort getArcLen()
        {
            // 1 leading byte + 8 time + 24 u32 accumulators (96) + 2 CRC bytes = 107.
            return 107;
        }

        public SmpArchiveElmer() { }

        public SmpArchiveElmer(ByteArray baseStatus, ByteArray data)
            : base(baseStatus)
        {
            fromByteArray(data);
        }

        private uint[][] groups { get { return new uint[][] { I, E, L, C, IT, ET, LT, CT }; } }

        public override void fromByteArray(ByteArray data)
        {
            // Same empty/damaged record rule as the other archive records.
            checkZeroAndCRC(data);
            data.counter = 1;
            TimeN = QUADETORTime.milisecondsToTime(data.read_u64_BE());
            foreach (uint[] g in groups)
                for (int ph = 0; ph < 3; ph++)
                    g[ph] = data.read_u32_BE();
        }

        public override ByteArray toByteArray()
        {
            ByteArray retVal = new ByteArray(getArcLen());
            retVal.counter = 0;
            retVal.append_u8(0);    //dummy
            retVal.append_u64_BE(QUADETORTime.timeToMiliseconds(TimeN));
            foreach (uint[] g in groups)
                for (int ph = 0; ph < 3; ph++)
                    retVal.append_u32_BE(g[ph]);
            retVal.genCrc();
            return retVal;
        }
    }
}
