using System;

namespace QUADETOR.Structures
{
    /// <summary>
    /// Long frame layout: byte 0 device address, bytes 1..2 body length big-endian, byte 3 message
    /// type, then the body, then the CRC-16 big-endian in the last two bytes. The whole frame is
    /// therefore length + 6 bytes; genCrc is called last.
    /// </summary>
    public class MessageQuadetorLong : Message
    {
        #region Konstruktory
        public MessageQuadetorLong(byte[] bytes, ushort start, ushort stop)
            : base(bytes, start, stop) { }

        public MessageQuadetorLong(byte[] bytes)
            : this(bytes, 0, (ushort)bytes.Length) { }
        #endregion konstruktory

        #region zaměnitelnost dat
        public byte deviceAddress
        {
            get { return read_u8(0); }
            set { append_u8(0, value); }
        }

        public ushort messageLength
        {
            get { return read_u16_BE(1); }
            set { append_u16_BE(1, value); }
        }

        public byte messageType
        {
            get { return read_u8(3); }
            set { append_u8(3, value); }
        }
        #endregion zamenitelnost dat

        /// <summary>
        /// A whole frame: as many bytes as the length field gives and a matching CRC.
        /// </summary>
        public override bool isAnswer()
        {
            return bytes.Length == messageLength + 6 && checkCrc();
        }
    }
}
