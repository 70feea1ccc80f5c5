using QUADETOR.Communication;

namespace QUADETOR.Structures.KM_GPRS
{
    /// <summary>
    /// Archive-server command block: eight one-byte header fields, the command field, then a
    /// big-endian CRC. toByteArray starts from 130 = 8 + 120 + 2 bytes.
    /// </summary>
    public class ASCType : QuadetorStructure
    {
        public byte Page;
        public byte NoOfbytes = 128;

        /// <summary>
        /// Number of seconds during which the device waits for the answer in the AS mode.
        /// </summary>
        public byte ASModeWaitForAnswerTime = 8;
        /// <summary>
        /// Number of seconds during which the device is waiting after sending the answer of an Archive Server (AS mode) 
        /// to the GPRS module.
        /// </summary>
        public byte ASModeWaitAfterAnswerSentTime = 8;
        /// <summary>
        /// Delay after time synchronization during which the connection is opened (in minutes)
        /// </summary>
        public byte ASAfterSynchroDelayTime;
        /// <summary>
        /// In minutes. Maximum 120 minutes, 0x00 is the value  calculated automatically by KM, depending on the archive record period. 
        /// Device campaigns and collects archived data at regular intervals when the AS mode is activated.
        /// In this way it preserves energy because the execution of AS mode needs a periodic service data exchange with GPRS module.
        /// The intervals between the AS mode executions really depend on the archive records period. 
        /// The formula for a standard situation (the set connection TLS and device mode Energy): (10 * Interval of archived records) / 30
        /// SMY-Z mode sets the value at 0.
        /// For SML M/N mode value of  5 is recommended
        /// The second reason when enabling KONTIS cloud (Editor of the configuration is set KONTIS cloud "In"), value is set to 0 in case of SML M/N, 
        /// because AD hour service is not operating in this mode, the server waits for connection
        /// </summary>
        public byte ASModeRefreshTime=4;
        public byte Res4;
        public byte Res5;
        public ushort ASConfigCRC;

        //------------------Command field-------------------
        public CommandField commandField= new CommandField();



        public class CommandField
        {
            public int Len;
            public ByteArray ba = new ByteArray(120);

            /// <summary>
            /// Each command is stored as its byte count followed by its bytes, and Len grows by
            /// count + 1. For example, a 4-byte frame adds 5. The count prefix is one byte, so
            /// frames over 255 bytes wrap it.
            /// </summary>
            public void AddCommand(MessageQuadetorShort data)
            {
                ba.append_u8( (byte)(data.bytes.Length));
                ba.append_ByteArray(data);

                Len += data.bytes.Length+1;
            }

        }

        public ASCType(ByteArray ba)
        {
            fromByteArray(ba);
        }

        public ASCType()
        {
        }

        /// <summary>
        /// Reads in the same order toByteArray writes. Everything between the 8 header bytes and
        /// the last 2 CRC bytes becomes the command field, so ba must hold the whole block.
        /// </summary>
        public override void fromByteArray(ByteArray ba)
        {
            Page = ba.read_u8();
            NoOfbytes = ba.read_u8();
            ASModeWaitForAnswerTime = ba.read_u8();
            ASModeWaitAfterAnswerSentTime = ba.read_u8();
            ASAfterSynchroDelayTime = ba.read_u8();
            ASModeRefreshTime = ba.read_u8();
            Res4 = ba.read_u8();
            Res5 = ba.read_u8();
            
            commandField.ba = ba.read_ByteArray((ushort)(ba.bytes.Length-10));
            commandField.Len = ba.bytes.Length-10;
            ASConfigCRC = ba.read_u16_BE();
        }

        public override ByteArray toByteArray()
        {
            ByteArray ba= new ByteArray(130);
            ba.append_u8(Page); //1 
            ba.append_u8(NoOfbytes);//2
            
            ba.append_u8(ASModeWaitForAnswerTime);//3
            ba.append_u8(ASModeWaitAfterAnswerSentTime);//4
            
            ba.append_u8(ASAfterSynchroDelayTime);//5
            ba.append_u8(ASModeRefreshTime);//6
            
            ba.append_u8(Res4);//7
            ba.append_u8(Res5);//8
            ba.append_ByteArray(commandField.ba);
            ba.append_u16_BE(ASConfigCRC);

            return ba;
        }
    }
}
