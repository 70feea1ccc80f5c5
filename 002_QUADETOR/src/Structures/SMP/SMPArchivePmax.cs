/*
 * Turns monthly Pmax archive records from device replies into objects, and turns objects back into
 * records. getRangeBase walks each downloaded reply and cuts its payload into 15-byte slices. It
 * builds one SmpArchivePmax per slice, and the constructor passes the slice to fromByteArray.
 * fromByteArray checks the slice, skips its first byte, and reads a big-endian millisecond
 * timestamp and a float. toByteArray writes the same layout in reverse. Slices rejected as empty
 * or invalid are only counted on the DownloadRequest and are not returned.
 */
using System;
using System.Collections.Generic;
using QUADETOR.Structures.SMP;
using DevExpress.Xpo;
using QUADETOR.Types;
using log4net;
using QUADETOR.Lib;
using QUADETOR.Communication;

namespace QUADETOR.Structures.SMP
{
    [NonPersistent]
    public class SmpArchivePmax : SmpArchiveBase
    {
        DateTime _Time;
        [NonPersistent]
        public DateTime TimeN
        {
            get { return _Time; }
            set { _Time = value; }
        }

        float _PmaxMonth;
        public float PmaxMonth
        {
            get { return _PmaxMonth; }
            set { _PmaxMonth = value; }
        }

        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(SmpArchivePmax));

        /// <summary>
        /// A Pmax record carries one timestamp, so the range both starts and ends at TimeN.
        /// </summary>
        public override DateRange GetDateRange()
        {
            return new DateRange(TimeN, TimeN);
        }

        public override ushort getArcLen()
        {
            return 15;//DateTime 8 byte, float 4 byte, status 2 byte, crc 1 byte
        }

        public SmpArchivePmax() { }
        public SmpArchivePmax(Session session)
            : base(session)
        {
        }
        public SmpArchivePmax(ByteArray baseStatus, ByteArray data, Session session)
            : base(baseStatus, session)
        {
            fromByteArray(data);
        }

        public SmpArchivePmax(ByteArray baseArray, ByteArray structure)
            : base(baseArray)
        {
            fromByteArray(structure);
        }

        public override void fromByteArray(ByteArray data)
        {
            checkZeroAndCRC(data);
            data.counter = 1; //first byte, which does belong to QuadetorArchive in a message, containes a non-zero number per archive. 
            TimeN = QUADETORTime.milisecondsToTime(data.read_u64_BE());
            PmaxMonth = data.read_float_be();
        }

        public override ByteArray toByteArray()
        {
            // Writes fields in the order fromByteArray reads them: a zero placeholder in the byte
            // that reading skips, the 8-byte time, the 4-byte float, and finally genCrc over the
            // result.
            ByteArray retVal = new ByteArray(getArcLen());
            retVal.counter = 0;
            retVal.append_u8(0);    //dummy
            retVal.append_u64_BE(QUADETOR.Types.QUADETORTime.timeToMiliseconds(TimeN));
            retVal.append_float_be(PmaxMonth);
            retVal.genCrc();
            return retVal;
        }

        public static List<SmpArchiveBase> getRangeBase(List<MessageQuadetorLong> answers, DownloadRequest DR)
        {
            List<SmpArchiveBase> retVal = new List<SmpArchiveBase>();
            // The length comes from a throwaway instance, so the slicing below and getArcLen
            // always agree.
            ushort dataLength = new SmpArchivePmax().getArcLen();

            foreach (MessageQuadetorLong messageQuadetorLong in answers)
            {
                try
                {
                    // A reply under 20 bytes cannot hold the 19 bytes that precede the first
                    // record plus any record data, so it is skipped.
                    if (messageQuadetorLong.bytes.Length < 20)
                    {
                        continue;
                    }

                    // The 15 bytes from offset 4 form a status block shared by every record of
                    // this reply; records begin right after it at offset 19.
                    ByteArray baseStatus = messageQuadetorLong.read_ByteArray((ushort)4, (ushort)(4 + 15));
                    messageQuadetorLong.counter = 19;
                    // Record count, for example: messageLength 75 gives (75 + 4 - 19) / 15 = 4.
                    // Any trailing partial record is dropped by the integer division.
                    for (int i = 0; i < (messageQuadetorLong.messageLength + 4 - 19) / dataLength; i++)
                    {
                        try
                        {
                            retVal.Add(new SmpArchivePmax(baseStatus, messageQuadetorLong.read_ByteArray(dataLength)));
                        }
                        catch (InvalidStructureException e)
                        {
                            // An exception message of "EMPTY" marks an empty record and counts
                            // toward EmptyRecords; any other message counts as a bad record.
                            // Logged addresses are archiveStartAddress plus the index within this
                            // reply.
                            if (e.Message != "EMPTY")
                            {
                                log.Error("invalid archive structure   Rec:[" + (DR.archiveStartAddress + i) + "]");
                                log.Debug(e);
                                DR.BadRecords++;
                            }
                            else
                            {
                                DR.EmptyRecords++;
                                log.Info("Empty region.  Rec:[" + (DR.archiveStartAddress + i) + "]");
                            }
                        }
                    }
                }
                catch(Exception e)
                {
                    // Any other failure stops only the rest of this reply; later replies in the
                    // list are still parsed.
                    log.Debug(e.Message);
                }
            }
            return retVal;
        }
    }
}
