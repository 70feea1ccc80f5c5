/*
 * Holds one device configuration block as a non-persistent XPO object and converts it to and from
 * a fixed 16-byte big-endian layout. fromByteArray and toByteArray walk the same field order, so
 * adding or moving a field means changing both together. MTNc and MTPc turn the raw 32-bit words
 * into numbers for use, reading 0xFFFFFFFF as 1.
 */
using System;
using DevExpress.Xpo;
using QUADETOR.Structures;

namespace QUADETOR.Structures.SML_M_N
{
    [NonPersistent]
    public class SmlmnConfig : QuadetorStructure
    {

        /// <summary>
        /// The Session constructors are for use with an XPO session and the others work without
        /// one; both ByteArray forms parse the buffer immediately.
        /// </summary>
        public SmlmnConfig(Session session) : base(session) { }
        public SmlmnConfig(ByteArray structure, Session session)
            : base(session)
        {
            fromByteArray(structure);
        }


        public SmlmnConfig() { }
        public SmlmnConfig(ByteArray structure)
        {
            fromByteArray(structure);
        }

        public override void fromByteArray(ByteArray structure)
        {
            // Resets the read position so parsing starts at byte 0 even if the buffer was read
            // before; the layout is 4+4+2+1+1+1+2+1 = 16 bytes.
            structure.counter = 0;
            MTN = structure.read_u32_BE();
            MTP = structure.read_u32_BE();
            defFreq = structure.read_u16_BE();
            InputType = structure.read_u8();
            DeviceAddr = structure.read_u8();
            RemoteBdRate = structure.read_u8();
            DisplayableValues = structure.read_u16_BE();
            DisplayManner = structure.read_u8();
        }

        private UInt32 _MTN;
        [NonPersistent]
        public float MTNc
        {
            get
            {
                if (_MTN == 0xffffffff) return 1; else return _MTN;
            }
        }
        public UInt32 MTN
        {
            get { return _MTN; }
            set { SetPropertyValue<UInt32>("MTN", ref _MTN, value); }
        }

        private UInt32 _MTP;
        [NonPersistent]
        public float MTPc
        {
            get
            {
                if (_MTP == 0xffffffff)
                    return 1;
                else
                {
                    // When the top bit is clear the raw value is used; when it is set, the low 31
                    // bits are divided by 5, so 0x8000000A gives 10/5 = 2.0 while 0x0000000A gives
                    // 10.
                    if ((_MTP & 0x80000000) != 0x80000000)
                        return _MTP;
                    else
                        return (_MTP & 0x7fffffff) / 5f;
                }
            }

        }

        public UInt32 MTP
        {
            get { return _MTP; }
            set { SetPropertyValue<UInt32>("MTP", ref _MTP, value); }
        }


        private UInt16 _defFreq;
        public UInt16 defFreq
        {
            get { return _defFreq; }
            set { SetPropertyValue<UInt16>("defFreq", ref _defFreq, value); }
        }

        private Byte _InputType;

        public Byte InputType
        {
            get { return _InputType; }
            set { SetPropertyValue<Byte>("InputType", ref _InputType, value); }
        }

        private Byte _DeviceAddr;

        public Byte DeviceAddr
        {
            get { return _DeviceAddr; }
            set { SetPropertyValue<Byte>("DeviceAddr", ref _DeviceAddr, value); }
        }

        private Byte _RemoteBdRate;

        public Byte RemoteBdRate
        {
            get { return _RemoteBdRate; }
            set { SetPropertyValue<Byte>("RemoteBdRate", ref _RemoteBdRate, value); }
        }

        private UInt16 _DisplayableValues;

        public UInt16 DisplayableValues
        {
            get { return _DisplayableValues; }
            set { SetPropertyValue<UInt16>("DisplayableValues", ref _DisplayableValues, value); }
        }

        private Byte _DisplayManner;

        public Byte DisplayManner
        {
            get { return _DisplayManner; }
            set { SetPropertyValue<Byte>("DisplayManner", ref _DisplayManner, value); }
        }


        public override ByteArray toByteArray()
        {
            // Sized to the 16-byte layout; fields are appended from position 0 in the same order
            // fromByteArray reads them, so a round trip yields the same values.
            ByteArray tmp = new ByteArray(16);
            tmp.counter = 0;
            tmp.append_u32_BE(MTN);
            tmp.append_u32_BE(MTP);
            tmp.append_u16_BE(defFreq);
            tmp.append_u8(InputType);
            tmp.append_u8(DeviceAddr);
            tmp.append_u8(RemoteBdRate);
            tmp.append_u16_BE(DisplayableValues);
            tmp.append_u8(DisplayManner);

            return tmp;
        }



    }
}
