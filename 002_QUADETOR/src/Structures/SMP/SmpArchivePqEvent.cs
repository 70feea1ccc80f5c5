using System;
using System.Collections.Generic;
using System.Linq;
using QUADETOR.Types;
using QUADETOR.Communication;
using QUADETOR.Lib;
using log4net;
using Xpo = DevExpress.Xpo;


namespace QUADETOR.Structures.SMP
{
    /// <summary>
    /// PQ-Event record structure. Every record has 25-byte length.
    /// </summary>
    [Xpo.NonPersistent]
    public class SmpArchivePqEvent : SmpArchiveBase
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(SmpArchivePqEvent));
        
        /// <summary>
        /// phase number, 3 for three-phase events (<see cref="type"/> = 6)
        /// </summary>
        private byte _phase;

        /// <summary>
        /// beginning of event.
        /// </summary>
        private DateTime _Time;
        
        /// <summary>
        /// indicates the end of event.
        /// </summary>
        private DateTime _stopTime;
        
        /// <summary>
        /// <para>indicates the type of a violation.
        /// Can be one of the following values (violation condition -> type):</para>
        /// <para>U1>110% ->1 (ongoing 2 or successful 3)</para>
        /// <para>U1>120% ->2 (ongoing 4 or successful 5)</para>
        /// <para>Unbalance or Frequency >200% ->6 (Unbalance), 7 (Frequency)</para>
        /// </summary>
        [Xpo.NonPersistent]
        private byte _type;
        
        /// <summary>
        /// maximum deviation of parameter from norm.
        /// <para>I>120% ->_extreme = I/Inom</para>
        /// <para>U>110% ->_extreme = U/Unom. </para>
        /// <para>U>110% -> type 6,  _extreme = DU[1-3]/Unom, where DU[phase] = U[phase]- Unom</para>
        /// <para>Frequency >@ ->_extreme = F1/Fnom  </para>
        /// <para>U &lt; 20V ->_extreme = 0</para>
        /// <para>U = 20V ->_extreme = U/Unom. Actual U may be less then 20V.</para>
        /// </summary>
        private float _extreme;
        
        //function returns Date and Time of record start-end
        public override  DateRange GetDateRange()
        {
            return new DateRange(this.TimeN, this.stopTimeN);
        }
        //function returns length of archivedata in bytes
        public override  ushort getArcLen()
        {
            return 25;
        }
        public SmpArchivePqEvent(Xpo.Session session) : base(session){ }
        public SmpArchivePqEvent() : base () { }
        public SmpArchivePqEvent(ByteArray baseStatus, ByteArray data, Xpo.Session session) :
            base(baseStatus, session) { fromByteArray(data); }
        public SmpArchivePqEvent(ByteArray baseStatus, ByteArray structure): base(baseStatus) { fromByteArray(structure); }
        [Xpo.NonPersistent]
        public byte phaseN { get { return _phase; } set { _phase = value; } }
        [Xpo.NonPersistent]
        public DateTime TimeN { get { return _Time; } set { _Time = value; } }
        [Xpo.NonPersistent]
        public DateTime stopTimeN { get { return _stopTime; } set { _stopTime = value; } }
        [Xpo.NonPersistent]
        public byte type { get { return _type; } set { _type = value; } }
        public float extreme { get { return _extreme; } set { _extreme = value; } }

        //From ByteArray to object
        public override void fromByteArray(ByteArray data)
        {
            checkZeroAndCRC(data);
            int desr_len = data.bytes.Length;
            // Byte 0 is skipped; toByteArray writes it as 0 and genCrc appends the check bytes, so
            // parsing starts at offset 1.
            data.counter = 1;
            // The device stores a zero-based phase index; adding 1 makes it one-based, and
            // toByteArray subtracts it again.
            this.phaseN = (byte)((int)data.read_u8() + 1);
            this.TimeN = QUADETORTime.milisecondsToTime(data.read_u64_BE());
            this.stopTimeN = QUADETORTime.milisecondsToTime(data.read_u64_BE());
            this.type = data.read_u8();
            // A 25-byte record carries the extreme as a big-endian float; a record of 29 bytes or
            // more carries a 64-bit value instead, converted by square root and fixed scale
            // factors.
            if (desr_len < 29)
            {
                this.extreme = data.read_float_be();
            }
            else
            {
                // Example: a raw value of 10000 gives sqrt 100, times 0.036224 times 0.96323,
                // divided by 8, about 0.436.
                this.extreme = (float)Math.Sqrt(data.read_u64_BE()) * 0.036224f * 0.96323f / 8f;
            }
        }

        //From Object to ByteArray
        public override ByteArray toByteArray()
        {
            // The layout written here is the short float form, so a record parsed from the long
            // form does not round-trip to the same bytes.
            ByteArray resultByteArray = new ByteArray(25);
            resultByteArray.append_u8(0);
            resultByteArray.append_u8((byte)(this.phaseN-1));
            resultByteArray.append_u64_BE(QUADETORTime.timeToMiliseconds(this.TimeN));
            resultByteArray.append_u64_BE(QUADETORTime.timeToMiliseconds(this.stopTimeN));
            resultByteArray.append_u8(this.type);
            resultByteArray.append_float_be(this.extreme);
            resultByteArray.genCrc();
            return resultByteArray;
        }

        /// <summary>
        /// Parse archive read answer from smp/bm by xpo parser
        /// All archive responses must be with the same length!
        /// </summary>
        /// <param name="answers">list only of one request type!!!</param>
        /// <param name="DR">download request, counts empty and bad records</param>
        /// <returns>List of parsed responses</returns>
        static public List<SmpArchiveBase> getRangeBase(
            List<MessageQuadetorLong> answers, DownloadRequest DR)
        {
            List<SmpArchiveBase> result_array = new List<SmpArchiveBase>();

            // A temporary instance is created only to read the record length; every record in a
            // response is assumed to be this long.
            ushort length = new SmpArchivePqEvent().getArcLen();
            foreach (MessageQuadetorLong response in answers)
            {
                try
                {
                    // Responses shorter than 20 bytes cannot hold the 19-byte header plus a record
                    // and are skipped.
                    if (response.bytes.Length < 20)
                        continue;

                    // Bytes 4 to 19 form a header that every record in this response shares and
                    // that is passed to each record's base class.
                    var common_header = response.read_ByteArray(4, 19);
                    response.counter = 19;
                    // Record count is the payload after the header divided by the record length,
                    // rounded down; a partial trailing record is never read. Example:
                    // messageLength 121 gives (125 - 19) / 25 = 4 records.
                    for (int i = 0;
                        i < ((response.messageLength + 4) - 19) / length;
                        i++)
                    {
                        try
                        {
                            result_array.Add(new SmpArchivePqEvent(common_header, response.read_ByteArray(length)));
                        }
                        catch (InvalidStructureException e)
                        {
                            // Empty records are counted apart from bad ones, and in both cases
                            // parsing goes on with the next record.
                            if (e.Message == "EMPTY")
                            {
                                DR.EmptyRecords++;
                                // The logged record address assumes each response starts at
                                // archiveStartAddress, because i restarts at 0 for every response.
                                log.Info("Empty region.  Rec:[" + (DR.archiveStartAddress + i).ToString() + "]");
                            }
                            else
                            {
                                log.Error("invalid archive structure   Rec:[" + (DR.archiveStartAddress + i).ToString() + "]");
                                log.Debug(e);
                                DR.BadRecords++;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    log.Debug(e.Message);
                }
            }
            return result_array;
        }
    }
}
