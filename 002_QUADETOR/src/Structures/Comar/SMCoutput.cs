using System;
using DevExpress.Xpo;

namespace QUADETOR.Structures.Comar
{
    /// <summary>
    /// SMC output configuration. The code names none of its fields, so the record is kept as the
    /// device sent it and written back unchanged.
    /// </summary>
    [NonPersistent]
    public class SMCoutput : QuadetorStructure
    {
        public byte[] Output { get; set; }

        public SMCoutput() { }
        public SMCoutput(ByteArray structure)
        {
            fromByteArray(structure);
        }

        public override void fromByteArray(ByteArray ba)
        {
            ByteArray.checkNullAndLength(ba, "SMCoutput");
            Output = (byte[])ba.bytes.Clone();
        }

        public override ByteArray toByteArray()
        {
            return new ByteArray((byte[])Output.Clone());
        }
    }
}
