/*
 * Holds a 5-byte parameter block and converts it in both directions. The layout is one byte, then
 * a two-byte array, then two more bytes, read and written in that order. Every property setter
 * goes through SetPropertyValue with its own name, so changes pass through the base class rather
 * than being plain field writes.
 */
#region

using QUADETOR.Structures;

#endregion

namespace QUADETOR.Structures.Novar
{
    public class NovRegParType : QuadetorStructure
    {
        private char _ReqBandLinLimit;
        private byte _ReqCosBandWidth;
        private char _ReqCos;
        private byte[] _SwitchDelay;

        public NovRegParType()
        {
        }

        public NovRegParType(ByteArray structure)
        {
            fromByteArray(structure);
        }

        public override void fromByteArray(ByteArray structure)
        {
            // The buffer is checked against the 5-byte length before anything is read, and the
            // counter is reset so reading always starts at byte 0.
            ByteArray.checkNullAndLength(structure, "NovregParType", 5);
            structure.counter = 0;

            // The char properties are single raw bytes widened to char, so after parsing they only
            // hold values from 0 to 255.
            ReqCos = (char) structure.read_u8();
            SwitchDelay = new byte[2];
            SwitchDelay = structure.read_ByteArray(2).bytes;
            ReqCosBandWidth = structure.read_u8();
            ReqBandLinLimit = (char) structure.read_u8();
        }

        public char ReqCos
        {
            get { return _ReqCos; }
            set { SetPropertyValue<char>("ReqCos", ref _ReqCos, value); }
        }

        public byte[] SwitchDelay
        {
            get { return _SwitchDelay; }

            set { SetPropertyValue<byte[]>("SwitchDelay", ref _SwitchDelay, value); }
        }

        public byte ReqCosBandWidth
        {
            get { return _ReqCosBandWidth; }
            set { SetPropertyValue<byte>("ReqCosBandWidth", ref _ReqCosBandWidth, value); }
        }

        public char ReqBandLinLimit
        {
            get { return _ReqBandLinLimit; }
            set { SetPropertyValue<char>("ReqBandLinLimit", ref _ReqBandLinLimit, value); }
        }

        public override ByteArray toByteArray()
        {
            ByteArray messageContent = new ByteArray(5);

            messageContent.counter = 0;
            messageContent.append_u8((byte) ReqCos);
            // SwitchDelay is appended as it is, so its length decides where the last two bytes
            // land; parsing stores exactly 2 bytes here.
            messageContent.append_ByteArray(SwitchDelay);
            messageContent.append_u8(ReqCosBandWidth);
            messageContent.append_u8((byte) ReqBandLinLimit);

            return messageContent;
        }
    }
}
