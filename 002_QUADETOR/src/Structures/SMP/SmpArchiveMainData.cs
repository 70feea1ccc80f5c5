/*
 * Holds one record of the main-data archive: four channels, D1 to D4, each with an average, a
 * maximum and a minimum 16-bit value. It converts the record to and from its wire form under a
 * configuration byte. The low four bits of that byte choose which channels are present, and bit
 * 0x10 adds the maximum and minimum blocks. fromByteArray and toByteArray must therefore be given
 * the same byte for a record to round-trip. Each value travels as two big-endian bytes, and the
 * class is marked non-persistent for XPO.
 */
using System;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;

namespace QUADETOR.Structures.SMP
{
    /// <summary>
    /// Структура запрошенного архива основных данных
    /// </summary>
    [NonPersistent]
    public class SmpArchiveMainData : QuadetorStructureByteConfig
    {
      
        /// <summary>
        /// Each field is filled only when its channel bit is set in the configuration byte, and for
        /// minima and maxima only when bit 0x10 is set as well. Otherwise it keeps its previous
        /// value, which is 0 on a new object.
        /// </summary>
        private UInt16 _avg_D1;
        private UInt16 _avg_D2; 
        private UInt16 _avg_D3;
        private UInt16 _avg_D4;
        private UInt16 _min_D1;
        private UInt16 _min_D2;
        private UInt16 _min_D3;
        private UInt16 _min_D4;
        private UInt16 _max_D1;
        private UInt16 _max_D2;
        private UInt16 _max_D3;
        private UInt16 _max_D4;

        #region Konstruktory
        public SmpArchiveMainData(Session session)
            : base(session) { }
        public SmpArchiveMainData()
            : base()
        {
        }

        /// <summary>
        /// Builds and decodes in one step; the overload with a Session passes it on to the XPO
        /// base.
        /// </summary>
        public SmpArchiveMainData(ByteArray structure, byte configByte)
            : base()
        {
            this.fromByteArray(structure, configByte);
        }

        public SmpArchiveMainData(ByteArray data, byte configByte, Session session)
            : base(session)
        {
            this.fromByteArray(data, configByte);
	    }
        #endregion
        public UInt16 avg_D1
        {
            get { return _avg_D1; }
            set { _avg_D1 = value; }
        }
        public UInt16 avg_D2
        {
            get { return _avg_D2; }
            set {_avg_D2 = value; }
        }

        public UInt16 avg_D3
        {
            get { return _avg_D3; }
            set {_avg_D3 = value; }
        }

        public UInt16 avg_D4
        {
            get { return _avg_D4; }
            set { _avg_D4 = value; }
        }

        public UInt16 min_D1
        {
            get { return _min_D1; }
            set {_min_D1 = value; }
        }

        public UInt16 min_D2
        {
            get { return _min_D2; }
            set { _min_D2 = value; }
        }

        public UInt16 min_D3
        {
            get { return _min_D3; }
            set { _min_D3 = value; }
        }

        public UInt16 min_D4
        {
            get { return _min_D4; }
            set {_min_D4 = value; }
        }

        public UInt16 max_D1
        {
            get { return _max_D1; }
            set {_max_D1 = value; }
        }

        public UInt16 max_D2
        {
            get { return _max_D2; }
            set { _max_D2 = value; }
        }
        public UInt16 max_D3
        {
            get { return _max_D3; }
            set { _max_D3 = value; }
        }

        public UInt16 max_D4
        {
            get { return _max_D4; }
            set { _max_D4 = value; }
        }

        /// <summary>
        /// Reads from the current position of data without resetting its counter, so records can be
        /// read back to back from one buffer. All averages come first, then all maxima, then all
        /// minima, each group in channel order. Example: configByte 0x13 selects D1 and D2 with
        /// extremes and consumes 12 bytes, in the order avg_D1, avg_D2, max_D1, max_D2, min_D1,
        /// min_D2. Bits above 0x10 are ignored, and 0x10 on its own reads nothing.
        /// </summary>
        public override void fromByteArray(ByteArray data, byte configByte)
        {

            if ((configByte & 0x01)!=0) avg_D1 = data.read_u16_BE();
            if ((configByte & 0x02)!=0) avg_D2 = data.read_u16_BE();
            if ((configByte & 0x04)!=0) avg_D3 = data.read_u16_BE();
            if ((configByte & 0x08)!=0) avg_D4 = data.read_u16_BE();

            if ((configByte & 0x10)!=0)
            {
                if ((configByte & 0x01)!=0) max_D1 = data.read_u16_BE();
                if ((configByte & 0x02)!=0) max_D2 = data.read_u16_BE();
                if ((configByte & 0x04)!=0) max_D3 = data.read_u16_BE();
                if ((configByte & 0x08)!=0) max_D4 = data.read_u16_BE();
                if ((configByte & 0x01)!=0) min_D1 = data.read_u16_BE();
                if ((configByte & 0x02)!=0) min_D2 = data.read_u16_BE();
                if ((configByte & 0x04)!=0) min_D3 = data.read_u16_BE();
                if ((configByte & 0x08)!=0) min_D4 = data.read_u16_BE();
            }
        }


        /// <summary>
        /// Appends in exactly the order fromByteArray reads, to the end of the buffer passed by
        /// reference. Example: configByte 0x1F appends all twelve values, 24 bytes.
        /// </summary>
        public override void toByteArray(ref ByteArray data, byte configByte)
        {
            if ((configByte & 0x01)!=0) data.append_u16_BE(avg_D1);
            if ((configByte & 0x02)!=0) data.append_u16_BE(avg_D2);
            if ((configByte & 0x04)!=0) data.append_u16_BE(avg_D3);
            if ((configByte & 0x08)!=0) data.append_u16_BE(avg_D4);

            if ((configByte & 0x10)!=0)
            {
                if ((configByte & 0x01)!=0) data.append_u16_BE(max_D1);
                if ((configByte & 0x02)!=0) data.append_u16_BE(max_D2);
                if ((configByte & 0x04)!=0) data.append_u16_BE(max_D3);
                if ((configByte & 0x08)!=0) data.append_u16_BE(max_D4);
                if ((configByte & 0x01)!=0) data.append_u16_BE(min_D1);
                if ((configByte & 0x02)!=0) data.append_u16_BE(min_D2);
                if ((configByte & 0x04)!=0) data.append_u16_BE(min_D3);
                if ((configByte & 0x08)!=0) data.append_u16_BE(min_D4);
            }
        }
    }
}
