using QUADETOR;
using QUADETOR.Structures;
using DevExpress.Xpo;

namespace QUADETOR.Structures.NRC
{
    /// <summary>
    /// кофниг из конторллера нагрузки реактивной мощности
    /// </summary>
    [NonPersistent]
    public class NRCconfig : QuadetorStructure
    {
        /// <summary>
        /// Режим работы: Ручной 1 / Автоматический 0 / отключен 2
        /// </summary>
        public byte Mode { get; set; }
        /// <summary>
        /// Номер косинуса потребление реактивной мощности
        /// </summary>
        public byte ExtCosNumber { get; set; }


        /// <summary>
        /// res0 to res3 are plain fields, not properties, but are still serialized in byte order
        /// between Outputs and DeviceAddr.
        /// </summary>
        public ushort Outputs { get; set; }
        // minimum count of reactive output
        [NonPersistent]
        public byte res0; //MinReactiveOutputs
        // charges distribution (1/0)
        [NonPersistent]
        public byte res1; //ChDistribution
        // type of switching (0=time, 1=power)
        [NonPersistent]
        public byte res2; //SwitchMode
        // required cosinus value
        [NonPersistent]
        public byte res3; //RequestCos      


        public byte DeviceAddr { get; set; }
        public byte RemoteBdRate { get; set; }
        public ushort ConfigCRC { get; set; }
        //после этих байтов идет CRC-16


        public NRCconfig() : base() { }

        public NRCconfig(Session session) : base(session) { }

        public NRCconfig(ByteArray ba) { fromByteArray(ba); }


        /// <summary>
        /// There is no length check. Fewer than 12 bytes fails inside the read calls.
        /// </summary>
        public override void fromByteArray(ByteArray ba)
        {
            ba.counter = 0;

            this.Mode = ba.read_u8();
            this.ExtCosNumber = ba.read_u8();
            this.Outputs = ba.read_u16_BE();
            this.res0 = ba.read_u8();
            this.res1 = ba.read_u8();
            this.res2 = ba.read_u8();
            this.res3 = ba.read_u8();
            this.DeviceAddr = ba.read_u8();
            this.RemoteBdRate = ba.read_u8();
            // The 2-byte config CRC is read as stored and is not verified here.
            ConfigCRC = ba.read_u16_BE();
        }
        public override ByteArray toByteArray()
        {
            // The counter is not reset here before appending, unlike fromByteArray. The layout is
            // 12 bytes and mirrors the read order exactly.
            ByteArray ba = new ByteArray(12);

            ba.append_u8(this.Mode);
            ba.append_u8(this.ExtCosNumber);
            ba.append_u16_BE(this.Outputs);
            ba.append_u8(this.res0);
            ba.append_u8(this.res1);
            ba.append_u8(this.res2);
            ba.append_u8(this.res3);
            ba.append_u8(this.DeviceAddr);
            ba.append_u8(this.RemoteBdRate);
            // The stored ConfigCRC is written back unchanged. It is not recomputed from the fields
            // above.
            ba.append_u16_BE(this.ConfigCRC);

            return ba;
        }
    }
}
