using System;
using DevExpress.Xpo;
using QUADETOR.Communication;

namespace QUADETOR.Structures.Comar
{
    /// <summary>
    /// SMC/SMD configuration. The code reads only the 8-byte notebook (the object name, all 0xFF
    /// when erased), taken here from bytes 0-7; the rest of the record is kept in Res, so
    /// toByteArray writes back exactly what was read.
    /// </summary>
    [NonPersistent]
    public class SMCconfig : QuadetorStructure
    {
        public byte[] Notebook { get; set; }
        public byte[] Res { get; set; }

        public SMCconfig() { }
        public SMCconfig(Session session) : base(session) { }
        public SMCconfig(ByteArray structure)
        {
            fromByteArray(structure);
        }

        public override void fromByteArray(ByteArray ba)
        {
            ByteArray.checkNullAndLength(ba, "SMCconfig");
            if (ba.bytes.Length < 8) throw new InvalidStructureException("SMCconfig", ba);
            ba.counter = 0;
            Notebook = ba.read_Bytes(8);
            Res = ba.read_Bytes((ushort)(ba.bytes.Length - 8));
        }

        public override ByteArray toByteArray()
        {
            ByteArray buffer = new ByteArray((ushort)(8 + Res.Length));
            buffer.append_ByteArray(Notebook);
            buffer.append_ByteArray(Res);
            return buffer;
        }
    }
}
