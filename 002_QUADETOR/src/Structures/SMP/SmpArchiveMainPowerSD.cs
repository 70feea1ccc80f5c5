using System;
using DevExpress.Xpo;

namespace QUADETOR.Structures.SMP
{
    /// <summary>
    /// Apparent (S) or distortion (D) power of a main archive record: like SmpArchiveMainP, but
    /// without the negative values of bit 0x20. Big-endian floats: averages of phases 1-3 and the
    /// sum by bits 0-3, then, if bit 0x10 is set, maxima and then minima in the same order.
    /// </summary>
    [NonPersistent]
    public class SmpArchiveMainPowerSD : QuadetorStructureByteConfig
    {
        public float[] avg = new float[4];
        public float[] max = new float[4];
        public float[] min = new float[4];

        public SmpArchiveMainPowerSD() : base() { }

        public SmpArchiveMainPowerSD(ByteArray data, byte configByte)
        {
            fromByteArray(data, configByte);
        }

        public override void fromByteArray(ByteArray data, byte configByte)
        {
            for (int i = 0; i < 4; i++)
                if ((configByte & (1 << i)) != 0) avg[i] = data.read_float_be();
            if ((configByte & 0x10) == 0)
                return;
            for (int i = 0; i < 4; i++)
                if ((configByte & (1 << i)) != 0) max[i] = data.read_float_be();
            for (int i = 0; i < 4; i++)
                if ((configByte & (1 << i)) != 0) min[i] = data.read_float_be();
        }

        public override void toByteArray(ref ByteArray data, byte configByte)
        {
            for (int i = 0; i < 4; i++)
                if ((configByte & (1 << i)) != 0) data.append_float_be(avg[i]);
            if ((configByte & 0x10) == 0)
                return;
            for (int i = 0; i < 4; i++)
                if ((configByte & (1 << i)) != 0) data.append_float_be(max[i]);
            for (int i = 0; i < 4; i++)
                if ((configByte & (1 << i)) != 0) data.append_float_be(min[i]);
        }
    }
}
