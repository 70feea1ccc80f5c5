/*
 * Holds a device clock value in two encodings. One is a 6-byte BCD form (two-digit year from 2000,
 * month, day, hour, minute, second), parsed into time by the SMY constructor and written back by
 * toByteArray_SMY. The other is a big-endian structure tagged with a 16-bit 1, kept as raw bytes
 * in _deviceDate by fromByteArray and returned by toByteArray. The two forms are stored separately
 * and do not update each other.
 */
using System;

using QUADETOR.Structures;
using DevExpress.Xpo;
using QUADETOR.Communication;

namespace QUADETOR.Types
{
    public class SmpRTCTime : QuadetorStructure
    {
        public DateTime time = DateTime.Now;
        public SmpRTCTime()
            : base()
        {
        }
        public SmpRTCTime(ByteArray structure, Session session)
            : base(session) { fromByteArray(structure); }

        public SmpRTCTime(ByteArray structure)
            : base() { fromByteArray(structure); }

        public SmpRTCTime(ByteArray ba, bool SMY)
            : base()
        {
            // The SMY form must be exactly 6 bytes; the year byte is offset by 2000, so 0x24
            // becomes 2024.
            if (ba.bytes.Length != 6)
            {
                throw new InvalidStructureException("QUADETOR time", ba);
            }
            int byt0 = ba.read_u8();
            int byt1 = ba.read_u8();
            int byt2 = ba.read_u8();
            int byt3 = ba.read_u8();
            int byt4 = ba.read_u8();
            int byt5 = ba.read_u8();
            time = new DateTime(BCD(byt0) + 2000, BCD(byt1), BCD(byt2), BCD(byt3), BCD(byt4), BCD(byt5));
        }

        /// <summary>
        /// Decodes one packed BCD byte: 0x25 (37) gives 5 + 2*10 = 25. BCD2 is the inverse: 25
        /// gives 5 + (2 &lt;&lt; 4) = 0x25.
        /// </summary>
        public int BCD(int a)
        {
            return ((a & 15) + ((a & 240) >> 4) * 10);
        }

        public byte BCD2(int a)
        {
            return (byte)((a) % 10 + (((a) / 10) << 4));
        }

        public ByteArray toByteArray_SMY()
        {
            ByteArray result = new ByteArray(6);
            // Years from 2000 on are stored as their last two digits, e.g. 2024 as 0x24.
            result.append_u8(BCD2(time.Year >= 2000 ? time.Year - 2000 : time.Year));
            result.append_u8(BCD2(time.Month));
            result.append_u8(BCD2(time.Day));
            result.append_u8(BCD2(time.Hour));
            result.append_u8(BCD2(time.Minute));
            result.append_u8(BCD2(time.Second));
            return result;
        }

        private byte[] _deviceDate;
        public override void fromByteArray(ByteArray structure)
        {

            // Structures not starting with the value 1 are rejected; the parsed date goes through
            // the deviceDateUTC setter, which encodes it again into _deviceDate.
            if (structure.read_u16_BE() != 1)
            {
                throw new InvalidStructureException("QUADETOR time", structure);
            }
            deviceDateUTC = structure.read_DateTime_BE(2);
        }

        public DateTime deviceDateUTC
        {
            get
            {
                // The getter parses the stored bytes again on each read.
                return (new ByteArray(_deviceDate)).read_DateTime_BE(2);
            }
            set
            {
                ByteArray ba = new ByteArray(10);
                ba.counter = 0;
                ba.append_u16_BE(1);
                ba.append_DateTime_BE(value);
                _deviceDate = ba.bytes;
            }
        }

        public DateTime deviceDateLocal
        {
            get
            {
                return deviceDateUTC.ToLocalTime();
            }
        }
        public override ByteArray toByteArray()
        {
            return new ByteArray(_deviceDate);
        }
    }
}
