using System;
using DevExpress.Xpo;

namespace QUADETOR.Structures.SMY_Z
{
    /// <summary>
    /// Tariff table of the SMY/Z electricity meter, read with type 0x32 and written with type 0x33
    /// (MessageQuadetorShort.setSMY_ElmerTarif). The code names none of its fields, so the table is
    /// kept as the device sent it and written back unchanged.
    /// </summary>
    [NonPersistent]
    public class SmyzElmerTarif : QuadetorStructure
    {
        public byte[] Tarif { get; set; }

        public SmyzElmerTarif() { }
        public SmyzElmerTarif(ByteArray structure)
        {
            fromByteArray(structure);
        }

        public override void fromByteArray(ByteArray structure)
        {
            ByteArray.checkNullAndLength(structure, "SmyzElmerTarif");
            Tarif = (byte[])structure.bytes.Clone();
        }

        public override ByteArray toByteArray()
        {
            return new ByteArray((byte[])Tarif.Clone());
        }
    }
}
