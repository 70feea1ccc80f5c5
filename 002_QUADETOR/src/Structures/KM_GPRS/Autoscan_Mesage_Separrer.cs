using System.Collections.Generic;

namespace QUADETOR.Structures.KM_GPRS
{
    /// <summary>
    /// Cuts the byte stream read from the GPRS unit in AS mode into whole long frames sent from
    /// its address; bytes that start no valid frame are skipped.
    /// </summary>
    public class Autoscan_Mesage_Separrer
    {
        private byte gprsAddress;
        private List<byte> buffer = new List<byte>();
        public List<MessageQuadetorLong> Messages = new List<MessageQuadetorLong>();

        public Autoscan_Mesage_Separrer(byte gprsAddress)
        {
            this.gprsAddress = gprsAddress;
        }

        /// <summary>
        /// A null block (nothing read) throws, so Autoscan_SMM_Data.ReadData reports false.
        /// </summary>
        public void AddData(ByteArray data)
        {
            buffer.AddRange(data.bytes);
            while (buffer.Count >= 6)
            {
                int len = (buffer[1] << 8) + buffer[2] + 6;
                if (buffer[0] == gprsAddress && len <= buffer.Count)
                {
                    MessageQuadetorLong m = new MessageQuadetorLong(buffer.GetRange(0, len).ToArray());
                    if (m.checkCrc())
                    {
                        Messages.Add(m);
                        buffer.RemoveRange(0, len);
                        continue;
                    }
                }
                else if (buffer[0] == gprsAddress)
                    break;
                buffer.RemoveAt(0);
            }
        }
    }
}
