using System;
using DevExpress.Xpo;

namespace QUADETOR.Structures.SMP
{
    /// <summary>
    /// Harmonic block of a main archive record, kept as the raw getHarmLength() bytes; its slot
    /// order is the one SmpArchiveMain.ChangeArcConfig walks.
    /// </summary>
    [NonPersistent]
    public class SmpArchiveMainHarm : QuadetorStructureArcConfig
    {
        private byte[] _HarmBA;

        public SmpArchiveMainHarm() : base() { }

        public SmpArchiveMainHarm(ByteArray data, SmpArcConfig ac)
            : base()
        {
            this.fromByteArray(data, ac);
        }

        public byte[] HarmBA
        {
            get { return _HarmBA; }
            set { _HarmBA = value; }
        }

        public override void fromByteArray(ByteArray data, SmpArcConfig ac)
        {
            HarmBA = data.read_Bytes(ac.getHarmLength());
        }

        public override void toByteArray(ref ByteArray data, SmpArcConfig ac)
        {
            data.append_ByteArray(HarmBA);
        }
    }
}
