/*
 * Parses a device locator reply from a ByteArray into address, port, device and bootloader fields,
 * and renders them as text. When the buffer is long enough, it also parses an identify block and a
 * MAC address. The constructor first reads fields in sequence through the ByteArray's counter,
 * then jumps to fixed offsets for the optional parts.
 */
using System;
using QUADETOR.Lib;
namespace QUADETOR.Structures.ESmodule
{

    public class ESLocator
    {
        public uint IP { get; set; }
        public string IPs { get { return String.Format("{0:D}.{1:D}.{2:D}.{3:D}", (byte)((IP & 0xFF000000) >> 24), (byte)((IP & 0x00FF0000) >> 16), (byte)((IP & 0x0000FF00) >> 8), (byte)((IP & 0x000000FF))); } }
        public ushort Port_Web { get; set; }
        public ushort Port_Quadetor_Long { get; set; }
        public ushort Port_Modbus { get; set; }
        public byte DeviceAddr { get; set; }
        public byte Bootloader { get; set; }
        public ushort DeviceNumber { get; set; }
        public QUADETOR.Structures.SMP.SmpIdentify Ident { get; set; }
        public string MAC = "";
        public ushort Port_Selected;




        public ESLocator(ByteArray ba)
        {
            // These reads take 4+2+2+2+1+2+1 = 14 bytes, so the identify block begins at offset
            // 14. DeviceNumber comes before Bootloader in the buffer.
            IP = ba.read_u32_BE();
            Port_Web = ba.read_u16_BE();
            Port_Quadetor_Long = ba.read_u16_BE();
            Port_Modbus = ba.read_u16_BE();
            DeviceAddr = ba.read_u8();
            DeviceNumber = ba.read_u16_BE();
            Bootloader = ba.read_u8();

            Ident = null;
            // If parsing the identify block fails, Ident is reset to null. A failure while reading
            // the MAC is caught on its own, so it keeps Ident.
            try
            {
                if (ba.bytes.Length >= 29)
                {
                    ByteArray bIdent = ba.read_ByteArray(14, 29);
                    Ident = new QUADETOR.Structures.SMP.SmpIdentify(bIdent);
                    if (ba.bytes.Length >= 37)  // read MAC
                    {
                        try
                        {
                            // The counter is set explicitly to 29 so the 8-byte MAC field is read
                            // from offsets 29 to 36.
                            ba.counter = 29;
                            ulong iMAC = ba.read_u64_BE();
                            MAC = Zapamatuj.DecToHex((long)iMAC, 12);
                            // Left-pads the hex to 12 digits so that the colon step runs; for
                            // example, "1122334455" becomes "001122334455", then
                            // "00:11:22:33:44:55".
                            for (int i = MAC.Length; i < 12; i++) MAC = "0" + MAC;
                            if (MAC.Length == 12)
                            {
                                MAC = "" + MAC[0] + MAC[1] + ":" + MAC[2] + MAC[3] + ":" + MAC[4] + MAC[5] + ":" + MAC[6] + MAC[7] + ":" + MAC[8] + MAC[9] + ":" + MAC[10] + MAC[11];
                            }

                        }
                        catch { }
                    }
                }
            }
            catch (Exception) { Ident = null; }
        }

        public override string ToString()
        {
            string s = "";
            s += "Device Number: " + DeviceNumber.ToString() + '\n';
            s += "Device Addres: " + DeviceAddr.ToString() + '\n';
            s += "IP: " + String.Format("{0:D}.{1:D}.{2:D}.{3:D}", (byte)((IP & 0xFF000000) >> 24), (byte)((IP & 0x00FF0000) >> 16), (byte)((IP & 0x0000FF00) >> 8), (byte)((IP & 0x000000FF))) + '\n';
            s += "Port_Web: " + Port_Web.ToString() + '\n';
            s += "Port_QuadetorLong: " + Port_Quadetor_Long.ToString() + '\n';
            s += "Port_Modbus: " + Port_Modbus.ToString() + '\n';
            // Bootloader is stored in tenths, so a value of 23 prints as 2.3.
            s += "Bootloader: " + (Bootloader / 10f).ToString() + '\n' + '\n';
            return s;
        }

    }


}
