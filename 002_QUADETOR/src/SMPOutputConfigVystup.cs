/*
 * Holds one output configuration record of an SMP device and converts it to and from an 11-byte
 * buffer. The buffer holds a byte Pulzni_T, a byte Pulzni_Strida, the four-byte words Slope_Time
 * and Slope_Counter, and a byte Druh. Each setter goes through XPO's SetPropertyValue with the
 * property's name, so every change is reported to the object, including changes made while
 * parsing. The byte constructors parse at once, and toByteArray writes the fields back in the same
 * order, so a parse followed by a write reproduces the input.
 */
namespace QUADETOR
{
    namespace Structures
    {
        namespace SMP
        {
            [DevExpress.Xpo.NonPersistentAttribute()]
            public class SmpOutputConfigVystup: QuadetorStructure
            {
                private byte _Pulzni_T;
                public byte Pulzni_T
                {
                    get
                    {
                        return _Pulzni_T;
                    }
                    set
                    {
                        // The name string must match the property name, because SetPropertyValue
                        // reports the change under that name.
                        SetPropertyValue<byte>("Pulzni_T", ref _Pulzni_T, value);
                    }
                }
                private byte _Pulzni_Strida;
                public byte Pulzni_Strida
                {
                    get
                    {
                        return _Pulzni_Strida;
                    }
                    set
                    {
                        SetPropertyValue<byte>("Pulzni_Strida", ref _Pulzni_Strida, value);
                    }
                }
                private uint _Slope_Time;
                public uint Slope_Time
                {
                    get
                    {
                        return _Slope_Time;
                    }
                    set
                    {
                        SetPropertyValue<uint>("Slope_Time", ref _Slope_Time, value);
                    }
                }
                private uint _Slope_Counter;
                public uint Slope_Counter
                {
                    get
                    {
                        return _Slope_Counter;
                    }
                    set
                    {
                        SetPropertyValue<uint>("Slope_Counter", ref _Slope_Counter, value);
                    }
                }
                private byte _Druh;
                public byte Druh
                {
                    get
                    {
                        return _Druh;
                    }
                    set
                    {
                        SetPropertyValue<byte>("Druh", ref _Druh, value);
                    }
                }
                public SmpOutputConfigVystup(DevExpress.Xpo.Session session) : base(session) { }
                public SmpOutputConfigVystup() { }

                public SmpOutputConfigVystup(ByteArray structure)
                {
                    fromByteArray(structure);
                }
                public SmpOutputConfigVystup(ByteArray structure ,DevExpress.Xpo.Session session) : base(session)
                {
                    fromByteArray(structure);
                }

                public override void fromByteArray(ByteArray structure)
                {
                    // This 11 must stay equal to the buffer size in toByteArray and to the
                    // 1+1+4+4+1 bytes read below.
                    ByteArray.checkNullAndLength(structure, "SmpOutputConfigVystup", 11);
                    // The counter is reset to 0 so parsing starts at the first byte, even if the
                    // buffer was read before.
                    structure.counter = 0;
                    Pulzni_T = structure.read_u8();
                    Pulzni_Strida = structure.read_u8();
                    Slope_Time = structure.read_u32_BE();
                    Slope_Counter = structure.read_u32_BE();
                    Druh = structure.read_u8();
                }

                public override ByteArray toByteArray()
                {
                    // Fields are appended in the order fromByteArray reads them, so a change on
                    // one side needs the same change on the other.
                    ByteArray buffer = new ByteArray(11);
                    buffer.counter = 0;
                    buffer.append_u8(Pulzni_T);
                    buffer.append_u8(Pulzni_Strida);
                    buffer.append_u32_BE(Slope_Time);
                    buffer.append_u32_BE(Slope_Counter);
                    buffer.append_u8(Druh);
                    return buffer;                  
                }
            }
        }

    }
 
}
