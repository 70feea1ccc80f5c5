/*
 * Converts a 14-byte big-endian status record to fields and back. fromByteArray reads two 16-bit
 * words, then two single bytes, then four more words. toByteArray writes them in the same order,
 * so a round trip keeps the layout.
 */
using DevExpress.Xpo;
using QUADETOR.Structures;

namespace QUADETOR.Structures.NRC
{
    [NonPersistent]
    public class NRCstatus : QuadetorStructure
    {
        public uint Outputs;
        public uint Inputs;
        public ushort Event;
        public ushort SoftVersion;
        public ushort DeviceNo;
        public ushort DeviceType;

        public byte HWError { get; set; }

        public byte State { get; set; }

        public NRCstatus(Session session) : base(session)
        {
        }

        public NRCstatus()
        {
        }

        public NRCstatus(ByteArray ba)
        {
            fromByteArray(ba);
        }

        public override void fromByteArray(ByteArray ba)
        {
            // The counter is reset so that parsing starts at byte 0 even if this buffer was read
            // before.
            ba.counter = 0;
            // Outputs and Inputs are uint fields but take only 16 bits from the record, so after
            // parsing they never exceed 65535.
            Outputs = ba.read_u16_BE();
            Inputs = ba.read_u16_BE();
            HWError = ba.read_u8();
            State = ba.read_u8();
            Event = ba.read_u16_BE();
            SoftVersion = ba.read_u16_BE();
            DeviceNo = ba.read_u16_BE();
            DeviceType = ba.read_u16_BE();
        }

        public override ByteArray toByteArray()
        {
            ByteArray structure = new ByteArray(14);
            // The cast keeps only the low 16 bits; for example, 0x12345 is written as 0x2345.
            structure.append_u16_BE((ushort) Outputs);
            structure.append_u16_BE((ushort) Inputs);
            structure.append_u8(HWError);
            structure.append_u8(State);
            structure.append_u16_BE(Event);
            structure.append_u16_BE(SoftVersion);
            structure.append_u16_BE(DeviceNo);
            structure.append_u16_BE(DeviceType);

            return structure;
        }
    }
}
