using System;
using DevExpress.Xpo;

namespace QUADETOR.Structures.SMP
{
    /// <summary>
    /// Flicker of a main archive record: Pst of phases 1-3 by flicker bits 0-2, then Plt of phases
    /// 1-3 by bits 4-6, one u16 each (the flicker part of getFlicker_and_UnbalanceLength()).
    /// </summary>
    [NonPersistent]
    public class SmpArchiveMainFlicker : QuadetorStructureArcConfig
    {
        public UInt16[] Pst = new UInt16[3];
        public UInt16[] Plt = new UInt16[3];

        public SmpArchiveMainFlicker() : base() { }

        public SmpArchiveMainFlicker(ByteArray data, SmpArcConfig ac)
            : base()
        {
            this.fromByteArray(data, ac);
        }

        public override void fromByteArray(ByteArray data, SmpArcConfig ac)
        {
            for (int i = 0; i < 3; i++)
                if ((ac.flicker & (SmpArcConfig.MFlickerPst1 << i)) != 0) Pst[i] = data.read_u16_BE();
            for (int i = 0; i < 3; i++)
                if ((ac.flicker & (SmpArcConfig.MFlickerPlt1 << i)) != 0) Plt[i] = data.read_u16_BE();
        }

        public override void toByteArray(ref ByteArray data, SmpArcConfig ac)
        {
            for (int i = 0; i < 3; i++)
                if ((ac.flicker & (SmpArcConfig.MFlickerPst1 << i)) != 0) data.append_u16_BE(Pst[i]);
            for (int i = 0; i < 3; i++)
                if ((ac.flicker & (SmpArcConfig.MFlickerPlt1 << i)) != 0) data.append_u16_BE(Plt[i]);
        }
    }
}
