/*
 * Parses power-quality event trend records from downloaded replies and serializes them back. Each
 * record holds an event time, a start time, a phase byte and a 1200-byte data block, sometimes
 * followed by a second 1200-byte block, so a record is 1220 or 2420 bytes. getRangeBase chooses
 * the record length for each reply with getRecordLength, cuts the payload after the 19-byte header
 * into slices, and passes each slice through the constructor to fromByteArray. Empty and invalid
 * slices are counted on the DownloadRequest. toByteArray picks its output size by whether DataI is
 * set.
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
    public class SmpArchivePqEventTrendArchive : SmpArchiveBase
    {
        DateTime _TimeOfEvent;
        [NonPersistent]
        public DateTime TimeOfEventN
        {
            get { return _TimeOfEvent; }
            set { _TimeOfEvent = value; }
        }

        DateTime _StartTime;
        [NonPersistent]
        public DateTime StartTime
        {
            get { return _StartTime; }
            set { _StartTime = value; }
        }

        byte _Phase;
        [NonPersistent]
        public byte PhaseN
        {
            get { return _Phase; }
            set { _Phase = value; }
        }

        byte[] _Data;
        [DbType("varbinary(max)")]
        public byte[] Data
        {
            get { return _Data; }
            set { _Data = value; }
        }

        byte[] _DataI;
        [DbType("varbinary(max)")]
        public byte[] DataI
        {
            get { return _DataI; }
            set { _DataI = value; }
        }

        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(SmpArchivePqEventTrendArchive));

        public override DateRange GetDateRange()
        {
            // The range is the single instant StartTime; TimeOfEventN plays no part.
            return new DateRange(StartTime, StartTime);
        }

        public override ushort getArcLen()
        {
            return 2420;
        }

        /// <summary>
        /// Length of the records in one reply, judged for each reply: 1220 bytes when its payload
        /// divides evenly by 1220, else getArcLen().
        /// </summary>
        public static ushort getRecordLength(MessageQuadetorLong reply)
        {
            // Worked cases: a payload of 2440 gives 2440 % 1220 = 0, so two 1220-byte records. A
            // payload of 2420 leaves 1200, so one 2420-byte record. A payload of 4880 also divides
            // by 1220, so it is read as four short records.
            return (reply.messageLength + 4 - 19) % 1220 == 0 ? (ushort)1220 : new SmpArchivePqEventTrendArchive().getArcLen();
        }

        public SmpArchivePqEventTrendArchive() { }
        public SmpArchivePqEventTrendArchive(Session session) : base(session)
        {
        }
        public SmpArchivePqEventTrendArchive(ByteArray baseStatus, ByteArray data, Session session) : base(baseStatus, session)
        {
            fromByteArray(data);
        }

        public SmpArchivePqEventTrendArchive(ByteArray baseArray, ByteArray structure) : base(baseArray)
        {
            fromByteArray(structure);
        }

        public override void fromByteArray(ByteArray data)
        {
            checkZeroAndCRC(data);
            data.counter = 1; //first byte, which does belong to QuadetorArchive in a message, containes a non-zero number per archive. 
            TimeOfEventN = QUADETORTime.milisecondsToTime(data.read_u64_BE());
            StartTime = QUADETORTime.milisecondsToTime(data.read_u64_BE());
            PhaseN = (byte)(data.read_u8() + 1);//converted to human readable value
            // So far 1 + 8 + 8 + 1 = 18 bytes have been read, so Data ends at byte 1218. A second
            // block exists only when the slice is the full 2420 bytes; otherwise DataI is set to
            // null.
            Data = data.read_ByteArray(1200).bytes;//v,vh,iun
            if (data.bytes.Length == 2420)
            {
                DataI = data.read_ByteArray(1200).bytes;
            }
            else
            {
                DataI = null;
            }
        }

        public override ByteArray toByteArray()
        {
            // A null DataI selects the short 1220-byte form, matching the length test in
            // fromByteArray.
            ByteArray retVal = new ByteArray((ushort)((DataI == null) ? 1220 : 2420));
            retVal.counter = 0;
            retVal.append_u8(0);    //dummy
            retVal.append_u64_BE(QUADETOR.Types.QUADETORTime.timeToMiliseconds(TimeOfEventN));
            retVal.append_u64_BE(QUADETOR.Types.QUADETORTime.timeToMiliseconds(StartTime));
            // Reverses the +1 applied on read, so a PhaseN of 1 is written as 0.
            retVal.append_u8((byte)(PhaseN - 1));
            retVal.append_ByteArray(Data);
            retVal.append_ByteArray(DataI);
            retVal.genCrc();
            return retVal;
        }

        public static List<SmpArchiveBase> getRangeBase(List<MessageQuadetorLong> answers, DownloadRequest DR)
        {
            List<SmpArchiveBase> retVal = new List<SmpArchiveBase>();
            ushort dataLength;
            foreach (MessageQuadetorLong messageQuadetorLong in answers)
            {
                try
                {
                    if (messageQuadetorLong.bytes.Length < 20)
                    {
                        continue;
                    }
                    // The length is chosen once per reply, so one download can mix short and long
                    // records across replies but never within a single reply.
                    dataLength = getRecordLength(messageQuadetorLong);
                    ByteArray baseStatus = messageQuadetorLong.read_ByteArray((ushort)4, (ushort)(4 + 15));
                    messageQuadetorLong.counter = 19;
                    // For example, a 2440-byte payload at 1220 bytes per record gives two
                    // iterations, each reading the next slice from the counter.
                    for (int i = 0; i < (messageQuadetorLong.messageLength + 4 - 19) / dataLength; i++)
                    {
                        try
                        {
                            retVal.Add(new SmpArchivePqEventTrendArchive(baseStatus, messageQuadetorLong.read_ByteArray(dataLength)));
                        }
                        catch (InvalidStructureException e)
                        {
                            // The message "EMPTY" is counted toward EmptyRecords and any other
                            // message toward BadRecords. Addresses are archiveStartAddress plus
                            // the index within this reply.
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
                catch (Exception e)
                {
                    // Any other exception abandons the rest of this reply only; the loop moves on
                    // to the next one.
                    log.Debug(e.Message);
                }
            }
            return retVal;
        }
    }
}
