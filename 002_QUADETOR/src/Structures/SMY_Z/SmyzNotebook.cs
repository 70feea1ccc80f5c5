using System;
using DevExpress.Xpo;
using QUADETOR.Types;

namespace QUADETOR.Structures.SMY_Z
{
    /// <summary>
    /// SMY/Z notebook, the simpler sibling of SmpNotebook: 129 bytes, the object name in bytes 0-63,
    /// the measurement name in bytes 64-127 (zero-terminated UTF-8 strings) and one reserved byte
    /// that is written back as read. Read with type 0x1F, written with type 0x20.
    /// </summary>
    [NonPersistent]
    public class SmyzNotebook : QuadetorStructure
    {
        private QuadetorString _objekt = new QuadetorString(64);
        private QuadetorString _nazevMereni = new QuadetorString(64);
        private byte _Res;

        public static UInt16 GetLength() { return 129; }

        public SmyzNotebook() { }
        public SmyzNotebook(ByteArray structure)
        {
            fromByteArray(structure);
        }

        public string objekt
        {
            get { return _objekt.Value; }
            set { _objekt.Value = value; }
        }

        public string nazevMereni
        {
            get { return _nazevMereni.Value; }
            set { _nazevMereni.Value = value; }
        }

        public override void fromByteArray(ByteArray structure)
        {
            ByteArray.checkNullAndLength(structure, "SmyzNotebook", GetLength());
            structure.counter = 0;
            _objekt = new QuadetorString(structure.read_ByteArray(64));
            _nazevMereni = new QuadetorString(structure.read_ByteArray(64));
            _Res = structure.read_u8();
        }

        public override ByteArray toByteArray()
        {
            ByteArray newStructure = new ByteArray(GetLength());
            newStructure.counter = 0;
            newStructure.append_ByteArray(_objekt.bytes);
            newStructure.append_ByteArray(_nazevMereni.bytes);
            newStructure.append_u8(_Res);
            return newStructure;
        }
    }
}
