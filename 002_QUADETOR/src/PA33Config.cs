/*
 * Holds one PA33 configuration record and converts it to and from a fixed 33-byte buffer. The
 * buffer starts with nine bytes for the address, frequency, the MTN and MTP words and the serial
 * settings. Four six-byte I/O blocks follow (IOA1, IOA2, IOR1, IOR2), each holding control, phase
 * and two signed values. fromByteArray and toByteArray use the same field order, so reading a
 * record and writing it back yields the same bytes. MTNc, MTPc and the I/O blocks are marked
 * NonPersistent, so XPO does not store them.
 */
using System;

namespace QUADETOR
{
    namespace Structures
    {
        namespace PA33
        {

            [DevExpress.Xpo.NonPersistentAttribute()]
            public class PA33Config : QuadetorStructure
            {

                public byte adr { get; set; }
                public byte freq { get; set; }
                public ushort MTN { get; set; }
                public ushort MTP { get; set; }
                [DevExpress.Xpo.NonPersistentAttribute()]
                public ushort MTNc { get { if (MTN == 0xFFFF) { return 1; } else { return MTN; } } }
                [DevExpress.Xpo.NonPersistentAttribute()]
                public float MTPc {  get { if ((MTP & 0x8000) > 0) { return (MTP & 0x7FFF) / 5f; } else { return MTP; } } }
                public byte baudrate { get; set; }
                public byte parity { get; set; }
                public byte stopbits { get; set; }

                [DevExpress.Xpo.NonPersistentAttribute()]
                public IOitem IOA1 { get; set; }
                [DevExpress.Xpo.NonPersistentAttribute()]
                public IOitem IOA2 { get; set; }
                [DevExpress.Xpo.NonPersistentAttribute()]
                public IOitem IOR1 { get; set; }
                [DevExpress.Xpo.NonPersistentAttribute()]
                public IOitem IOR2 { get; set; }

                /// <summary>
                /// One I/O block. valueC and valueO are signed here but travel as raw 16-bit words,
                /// so 0xFFFE reads as -2 and is written back as 0xFFFE.
                /// </summary>
                public class IOitem 
                {
                    public byte control;
                    public byte phase;
                    public Int16 valueC;
                    public Int16 valueO;
                }

                /// <summary>
                /// 9 header bytes plus 4 blocks of 6 bytes. Both the length check in fromByteArray
                /// and the buffer size in toByteArray use this value.
                /// </summary>
                public static ushort GetLength()
                {
                    return 33;
                }   
    
                public PA33Config(DevExpress.Xpo.Session session) : base(session) { }
                public PA33Config() { }
                public PA33Config(ByteArray structure ,DevExpress.Xpo.Session session) : base(session)
                {
                    fromByteArray(structure);
                }
                public PA33Config(ByteArray structure)
                {
                    fromByteArray(structure);
                }

                public override void fromByteArray(ByteArray ba)
                {                    
                    ByteArray.checkNullAndLength(ba, this.ClassInfo.FullName, (int)GetLength());
                    // Reading starts at the first byte whatever the buffer's earlier position, and
                    // the four I/O blocks are created fresh on each parse.
                    ba.counter = 0;               
                    adr = ba.read_u8();
                    freq = ba.read_u8();
                    MTN = ba.read_u16_BE();
                    MTP = ba.read_u16_BE();
                    baudrate = ba.read_u8();
                    parity = ba.read_u8();
                    stopbits = ba.read_u8();
                    IOA1 = new IOitem();
                    IOA2 = new IOitem();
                    IOR1 = new IOitem();
                    IOR2 = new IOitem();
                    IOA1.control =ba.read_u8();
                    IOA1.phase = ba.read_u8();
                    IOA1.valueC = (Int16)ba.read_u16_BE();
                    IOA1.valueO = (Int16)ba.read_u16_BE();
                    IOA2.control = ba.read_u8();
                    IOA2.phase = ba.read_u8();
                    IOA2.valueC = (Int16)ba.read_u16_BE();
                    IOA2.valueO = (Int16)ba.read_u16_BE();
                    IOR1.control = ba.read_u8();
                    IOR1.phase = ba.read_u8();
                    IOR1.valueC = (Int16)ba.read_u16_BE();
                    IOR1.valueO = (Int16)ba.read_u16_BE();
                    IOR2.control = ba.read_u8();
                    IOR2.phase = ba.read_u8();
                    IOR2.valueC = (Int16)ba.read_u16_BE();
                    IOR2.valueO = (Int16)ba.read_u16_BE();          
                }

                public override ByteArray toByteArray()
                {
                    // Needs IOA1 to IOR2 to be set, as they are after fromByteArray. With the
                    // parameterless constructor they are null, and the first block access throws.
                    ByteArray buffer = new ByteArray(GetLength());
                    buffer.counter = 0;
                    buffer.append_u8(adr);
                    buffer.append_u8(freq);
                    buffer.append_u16_BE(MTN);
                    buffer.append_u16_BE(MTP);
                    buffer.append_u8(baudrate);
                    buffer.append_u8(parity);
                    buffer.append_u8(stopbits);
                    buffer.append_u8( IOA1.control);
                    buffer.append_u8( IOA1.phase);
                    buffer.append_u16_BE((ushort)IOA1.valueC);
                    buffer.append_u16_BE((ushort)IOA1.valueO);
                    buffer.append_u8( IOA2.control);
                    buffer.append_u8( IOA2.phase);
                    buffer.append_u16_BE( (ushort)IOA2.valueC);
                    buffer.append_u16_BE( (ushort) IOA2.valueO);
                    buffer.append_u8( IOR1.control);
                    buffer.append_u8( IOR1.phase);
                    buffer.append_u16_BE((ushort)IOR1.valueC);
                    buffer.append_u16_BE((ushort)IOR1.valueO);
                    buffer.append_u8( IOR2.control);
                    buffer.append_u8( IOR2.phase);
                    buffer.append_u16_BE((ushort)IOR2.valueC);
                    buffer.append_u16_BE((ushort)IOR2.valueO);
                    
                    return buffer;
                }
            }
        }


        
    }
}
