/*
 * Holds one frequency-and-temperature archive record and converts it to and from its wire form
 * under the FreqAnal bits of an SmpArcConfig. Bit 0x01 brings the average frequency and four
 * one-byte counters, and bit 0x02 adds the frequency maximum and minimum. Bit 0x04 brings the
 * average temperature, and bit 0x08 adds its maximum and minimum. The same configuration must be
 * passed to fromByteArray and toByteArray so that both walk the fields in the same order.
 */
using System;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;

namespace QUADETOR.Structures.SMP
{
    /// <summary>
    /// Структура запрошенного архива основных данных для frekvenčnej analyzy
    /// </summary>
    [NonPersistent]
    public class SmpArchiveMainf : QuadetorStructureArcConfig
    {
      
        /// <summary>
        /// Fields outside the bits set in FreqAnal are neither read nor written and keep their
        /// previous values.
        /// </summary>
        private UInt16 _avg_f;
        private UInt16 _min_f;
        private UInt16 _max_f;
        private UInt16 _avg_temp;
        private UInt16 _min_temp;
        private UInt16 _max_temp;
        private Byte _f_mostly;
        private Byte _f_always;
        private Byte _f_above;
        private Byte _f_below;


        /// <summary>
        /// Returns whatever SmpArcConfig.getfLength reports for the given configuration, leaving
        /// the calculation to that class.
        /// </summary>
        public UInt16 getArcLen(SmpArcConfig ac)
        {
            return ac.getfLength();
        }

        #region Konstruktory
        public SmpArchiveMainf(Session session)
            : base(session){ }

        public SmpArchiveMainf()
            : base()
        { 
        }

        public SmpArchiveMainf(ByteArray data, SmpArcConfig ac)
            : base()
        {
            this.fromByteArray(data,ac);
        }

        public SmpArchiveMainf(ByteArray data, SmpArcConfig ac, Session session)
            : base(session)
        {
            this.fromByteArray(data, ac);
        }


        public SmpArchiveMainf(ByteArray data, SmpArcConfig ac, Session session, XPClassInfo cInfo)
            : base(session,cInfo)
        {
            this.fromByteArray(data, ac);
        }
        #endregion

        public UInt16 avg_f
        {
            get { return _avg_f; }
            set { _avg_f = value; }
        }
        public UInt16 min_f
        {
            get { return _min_f; }
            set { _min_f = value; }
        }
        public UInt16 max_f
        {
            get { return _max_f; }
            set { _max_f = value; }
        }
        public UInt16 avg_temp
        {
            get { return _avg_temp; }
            set { _avg_temp = value; }
        }
        public UInt16 min_temp
        {
            get { return _min_temp; }
            set { _min_temp = value; }
        }
        public UInt16 max_temp
        {
            get { return _max_temp; }
            set { _max_temp = value; }
        }
        public Byte f_mostly
        {
            get { return _f_mostly; }
            set { _f_mostly = value; }
        }
        public Byte f_always
        {
            get { return _f_always; }
            set { _f_always = value; }
        }
        public Byte f_above
        {
            get { return _f_above; }
            set { _f_above = value; }
        }
        public Byte f_below
        {
            get { return _f_below; }
            set { _f_below = value; }
        }


        /// <summary>
        /// Reads from the current position without resetting the counter. Bits 0x02 and 0x08 only
        /// count inside their parent blocks, so FreqAnal 0x02 on its own reads nothing. Example:
        /// FreqAnal 0x0F consumes 2 + 4 + 4 bytes for frequency and 2 + 4 for temperature, 16 in
        /// all; 0x05 consumes 6 + 2 = 8.
        /// </summary>
        public override void fromByteArray(ByteArray data, SmpArcConfig ac)
        {
            if ((ac.FreqAnal & 0x01)!=0)
            {
                avg_f    = data.read_u16_BE();
                //Analýza okolo stredu
                f_mostly = data.read_u8();
                f_always = data.read_u8();
                f_above  = data.read_u8();
                f_below  = data.read_u8();
             
                if ((ac.FreqAnal & 0x02)!=0)
                {
                    // The maximum comes before the minimum on the wire, for frequency and
                    // temperature alike.
                    max_f    = data.read_u16_BE();
                    min_f    = data.read_u16_BE();
                }
            }

            if ((ac.FreqAnal & 0x04)!=0)
            {
                avg_temp = data.read_u16_BE();
                if ((ac.FreqAnal & 0x08)!=0)
                {
                    max_temp = data.read_u16_BE();
                    min_temp = data.read_u16_BE();
                }
            }
        }


        /// <summary>
        /// Mirrors fromByteArray field for field, appending to the end of the referenced buffer.
        /// </summary>
        public override void toByteArray(ref ByteArray data, SmpArcConfig arcConfig)
        {
            if ((arcConfig.FreqAnal & 0x01) != 0)
            {
                data.append_u16_BE(avg_f);
                //Analýza okolo stredu
                data.append_u8(f_mostly);
                data.append_u8(f_always);
                data.append_u8(f_above);
                data.append_u8(f_below);

                if ((arcConfig.FreqAnal & 0x02) != 0)
                {
                    data.append_u16_BE(max_f);
                    data.append_u16_BE(min_f);
                }
            }

            if ((arcConfig.FreqAnal & 0x04) != 0)
            {
                data.append_u16_BE(avg_temp);
                if ((arcConfig.FreqAnal & 0x08) != 0)
                {
                    data.append_u16_BE(max_temp);
                    data.append_u16_BE(min_temp);
                }
            }
        }
    }
}
