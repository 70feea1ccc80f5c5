/*
 * Holds the installation settings of an ES module (mode, device address, network addresses, ports
 * and serial line settings) and converts them to and from a 27-byte layout. fromByteArray reads
 * from the buffer's current position with no length check or counter reset. toByteArray appends
 * the fields in the same order.
 */
namespace QUADETOR.Structures.ESmodule
{
    public class ES_Module_InstallConfig : QuadetorStructure
    {
        public byte Mode { get; set; }
        public byte DeviceAddr { get; set; }
        public uint Ip { get; set; }
        public uint Ip_Mask { get; set; }
        public uint Ip_Gateway { get; set; }
        public ushort Port_Web { get; set; }
        public ushort Port_QuadetorLong { get; set; }
        public ushort Port_Modbus { get; set; }
        public int Uart_Speed { get; set; }
        public int Uart_Parity { get; set; }
        public int Uart_StopBits { get; set; }
        public int Uart_DataBits { get; set; }

        public ES_Module_InstallConfig()
        {
        }

        public ES_Module_InstallConfig(ByteArray structure)
        {
            fromByteArray(structure);
        }

        public override void fromByteArray(ByteArray structure)
        {
            Mode = structure.read_u8();
            DeviceAddr = structure.read_u8();
            Ip = structure.read_u32_BE();
            Ip_Mask = structure.read_u32_BE();
            Ip_Gateway = structure.read_u32_BE();
            Port_Web = structure.read_u16_BE();
            Port_QuadetorLong = structure.read_u16_BE();
            Port_Modbus = structure.read_u16_BE();
            // The speed travels as four bytes cast to int. Parity, stop bits and data bits travel
            // as one byte each, so on writing only the low byte is kept: 257 is written as 1.
            Uart_Speed = (int)structure.read_u32_BE();
            Uart_Parity = structure.read_u8();
            Uart_StopBits = structure.read_u8();
            Uart_DataBits = structure.read_u8();
        }

        public override ByteArray toByteArray()
        {
            // 27 = 1+1+4+4+4+2+2+2+4+1+1+1, the sizes of the fields appended below.
            ByteArray ret = new ByteArray(27);
            ret.append_u8(Mode);
            ret.append_u8(DeviceAddr);
            ret.append_u32_BE(Ip);
            ret.append_u32_BE(Ip_Mask);
            ret.append_u32_BE(Ip_Gateway);
            ret.append_u16_BE(Port_Web);
            ret.append_u16_BE(Port_QuadetorLong);
            ret.append_u16_BE(Port_Modbus);
            ret.append_u32_BE((uint)Uart_Speed);
            ret.append_u8((byte)Uart_Parity);
            ret.append_u8((byte)Uart_StopBits);
            ret.append_u8((byte)Uart_DataBits);
            return ret;
        }
    }
}
