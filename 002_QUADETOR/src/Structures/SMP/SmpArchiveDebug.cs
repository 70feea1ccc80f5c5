/*
 * Parses 17-byte debug archive records out of archive read answers. getRangeBase splits each
 * answer into a shared header and a run of records; each record goes to fromByteArray, which calls
 * checkZeroAndCRC and then reads the fields.
 */
using System;
using System.Collections.Generic;
using QUADETOR.Types;
using QUADETOR.Lib;
using QUADETOR.Structures.SMP;
using Xpo = DevExpress.Xpo;


namespace QUADETOR.Structures.SMP
{
    [Xpo.NonPersistent]
    public class SmpArchiveDebug : SmpArchiveBase
    {
        public int procedure;
        public int flash_status;
        public DateTime time;
        public UInt32 block;

        //function returns length of archivedata in bytes
        public override ushort getArcLen()
        {
            return 17;
        }

        public SmpArchiveDebug() { }
        public SmpArchiveDebug(ByteArray baseStatus, ByteArray data, Xpo.Session session) :
            base(baseStatus, session) { fromByteArray(data); }
        public SmpArchiveDebug(ByteArray baseArray, ByteArray structure)
            : base(baseArray) { fromByteArray(structure); }

        //From ByteArray to object
        public override void fromByteArray(ByteArray data)
        {
            checkZeroAndCRC(data);
            // Byte 0 is skipped; it is followed by two one-byte values, an 8-byte big-endian
            // millisecond count converted to a DateTime, and a 4-byte block number.
            data.counter = 1;
            procedure = data.read_u8();
            flash_status = data.read_u8();
            time = QUADETOR.Types.QUADETORTime.milisecondsToTime(data.read_u64_BE());
            block = data.read_u32_BE();
        }
        static public List<SmpArchiveBase> getRangeBase(
            List<MessageQuadetorLong> answers, DownloadRequest DR)
        {
            List<SmpArchiveBase> result_array = new List<SmpArchiveBase>();
            ushort length = new SmpArchiveDebug().getArcLen();

            foreach (MessageQuadetorLong a in answers)
            {
                try
                {
                    // Answers shorter than 20 bytes are skipped without being parsed.
                    if (a.bytes.Length < 20)
                    {
                        continue;
                    }
                    ByteArray common_header = a.read_ByteArray(4, 19);

                    a.counter = 19;
                    // Records start at byte 19, and their count is (messageLength + 4 - 19) / 17
                    // rounded down, e.g. a messageLength of 66 gives 51 / 17 = 3 records.
                    for (int i = 0; i < ((a.messageLength + 4)
                        - 19) / length; i++)
                    {
                        try
                        {
                            result_array.Add(new SmpArchiveDebug(common_header, a.read_ByteArray(length)));
                        }
                        catch (QUADETOR.Communication.InvalidStructureException ex)
                        {
                            QuadetorStructure.log.Error("invalid archive structure " + i.ToString());
                            QuadetorStructure.log.Debug("\n" + ex.StackTrace);
                            // An invalid record ends the whole parse and returns what earlier
                            // records and answers produced; any other exception is logged and only
                            // skips the rest of the current answer.
                            return result_array;
                        }
                    }
                }
                catch (Exception ex)
                {
                    QuadetorStructure.log.Debug(ex.Message);
                }
            }
            return result_array;
        }
    }
}
