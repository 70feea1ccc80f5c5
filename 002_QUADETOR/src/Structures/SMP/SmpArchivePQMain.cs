/*
 * Holds one power-quality archive record of an SMP device and converts it to and from a fixed
 * big-endian layout of getArcLen bytes: a leading mark byte, an 8-byte millisecond timestamp,
 * 16-bit flags, eight single-byte fields, four 16-bit and four 32-bit values, then a checksum.
 * fromByteArray and toByteArray walk the fields in the same order, so a change to one must be
 * matched in the other and in getArcLen. getRangeBase cuts downloaded answer messages into
 * getArcLen-sized chunks and builds one record per chunk with that message's shared status block.
 * It also counts empty and bad records on the download request.
 */
using System;
using System.Collections.Generic;
using QUADETOR.Types;
using log4net;

namespace QUADETOR.Structures.SMP
{
    [DevExpress.Xpo.NonPersistent]
    public class SmpArchivePQMain : SmpArchiveBase
    {
        /// <summary>
        /// A record marks a single moment, so the range starts and ends at the record's own
        /// timestamp.
        /// </summary>
        public override DateRange GetDateRange()
        {
            return new DateRange(time, time);
        }

        /// <summary>
        /// Full record size and the slicing stride used by getRangeBase; the fields alone take 43
        /// bytes (1 + 8 + 2 + 8 + 4×2 + 4×4), and the rest is left for the checksum that genCrc
        /// adds.
        /// </summary>
        public override ushort getArcLen()
        {
            return (ushort)45;
        }

        public SmpArchivePQMain(DevExpress.Xpo.Session session) : base(session) { }
        public SmpArchivePQMain() { }
        /// <summary>
        /// Parsing runs inside the constructor, so any exception from validation or reading leaves
        /// the constructor and no object is returned.
        /// </summary>
        public SmpArchivePQMain(ByteArray baseStatus, ByteArray data, DevExpress.Xpo.Session session): base(baseStatus,session)
        {
            this.fromByteArray(data);
        }
        public SmpArchivePQMain(ByteArray baseStatus, ByteArray structure)
            : base(baseStatus)
        {
            fromByteArray(structure);
        }

        private DateTime _time;
        [DevExpress.Xpo.NonPersistent]
        public DateTime time
        {
            get { return _time; }
            set { _time = value; }
        }

        private ushort _flags;
        public ushort flags
        {
            get { return _flags; }
            set { _flags = value; }
        }

        private byte _f_always;
        public byte f_always
        {
            get { return _f_always; }
            set { _f_always = value; }
        }

        private byte _f_usualy;
        public byte f_usualy
        {
            get { return _f_usualy; }
            set { _f_usualy = value; }
        }

        private byte _f_below;
        public byte f_below
        {
            get { return _f_below; }
            set { _f_below = value; }
        }

        private byte _f_above;
        public byte f_above
        {
            get { return _f_above; }
            set { _f_above = value; }
        }

        private byte _U;
        public byte U
        {
            get { return _U; }
            set { _U = value; }
        }

        private byte _THD;
        public byte THD
        {
            get { return _THD; }
            set { _THD = value; }
        }

        private byte _flicker;
        public byte flicker
        {
            get { return _flicker; }
            set { _flicker = value; }
        }

        private byte _unbalance;
        public byte unbalance
        {
            get { return _unbalance; }
            set { _unbalance = value; }
        }


        private ushort _dU1;
        public ushort dU1
        {
            get { return _dU1; }
            set { _dU1 = value; }
        }

        private ushort _dU2;
        public ushort dU2
        {
            get { return _dU2; }
            set { _dU2 = value; }
        }

        private ushort _dU3;
        public ushort dU3
        {
            get { return _dU3; }
            set { _dU3 = value; }
        }

        private ushort _dU4;
        public ushort dU4
        {
            get { return _dU4; }
            set { _dU4 = value; }
        }
        
        private UInt32 _HarmU1;
        public UInt32 HarmU1
        {
            get { return _HarmU1; }
            set { _HarmU1 = value; }
        }

        private UInt32 _HarmU2;
        public UInt32 HarmU2
        {
            get { return _HarmU2; }
            set { _HarmU2 = value; }
        }

        private UInt32 _HarmU3;
        public UInt32 HarmU3
        {
            get { return _HarmU3; }
            set { _HarmU3 = value; }
        }

        private UInt32 _HarmU4;
        public UInt32 HarmU4
        {
            get { return _HarmU4; }
            set { _HarmU4 = value; }
        }

        public override void fromByteArray(ByteArray data)
        {
            // Validation runs before any field is read; counter is then set to 1 to step over the
            // mark byte, which toByteArray writes as 0 at offset 0.
            checkZeroAndCRC(data);
            data.counter = 1;
	
            // The timestamp is a 64-bit big-endian millisecond count converted by QUADETORTime.
            this.time = QUADETORTime.milisecondsToTime(data.read_u64_BE());
            // Fields are read back to back in the exact order toByteArray appends them.
            this.flags = data.read_u16_BE();
            this.f_always = data.read_u8();
            this.f_usualy = data.read_u8();
            this.f_below = data.read_u8();
            this.f_above = data.read_u8();
            this.U = data.read_u8();
            this.THD = data.read_u8();
            this.flicker = data.read_u8();
            this.unbalance = data.read_u8();
            this.dU1 = data.read_u16_BE();
            this.dU2 = data.read_u16_BE();
            this.dU3 = data.read_u16_BE();
            this.dU4 = data.read_u16_BE();
            this.HarmU1 = data.read_u32_BE();
            this.HarmU2 = data.read_u32_BE();
            this.HarmU3 = data.read_u32_BE();
            this.HarmU4 = data.read_u32_BE();
        }

        public override ByteArray toByteArray()
        {
            // The counter restarts at 0 so the mark byte lands at offset 0.
            ByteArray array = new ByteArray(this.getArcLen());
            array.counter = 0;

            array.append_u8(0); // Отметка начала.
            array.append_u64_BE(QUADETORTime.timeToMiliseconds(this.time));
            array.append_u16_BE(this.flags);
            array.append_u8(this.f_always);
            array.append_u8(this.f_usualy);
            array.append_u8(this.f_below);
            array.append_u8(this.f_above);
            array.append_u8(this.U);
            array.append_u8(this.THD);
            array.append_u8(this.flicker);
            array.append_u8(this.unbalance);
            array.append_u16_BE(this.dU1);
            array.append_u16_BE(this.dU2);
            array.append_u16_BE(this.dU3);
            array.append_u16_BE(this.dU4);
            array.append_u32_BE(this.HarmU1);
            array.append_u32_BE(this.HarmU2);
            array.append_u32_BE(this.HarmU3);
            array.append_u32_BE(this.HarmU4);

            // Must stay after every append so all field bytes are in place when the checksum is
            // generated.
            array.genCrc();//Запись КС в массив

            return array;
        }

        protected static readonly ILog log = LogManager.GetLogger(typeof(SmpArchivePQMain));
        //Получение массива записей
        public static List<SmpArchiveBase> getRangeBase(List<MessageQuadetorLong> answers, Lib.DownloadRequest DR)
        {
            // Records from all answers go into one list; if a message fails outside per-record
            // parsing, only its message text is logged and the loop moves to the next answer,
            // keeping records already added.
            List<SmpArchiveBase> list = new List<SmpArchiveBase>();
            //Длина записи
            UInt16 elementLen = new SmpArchivePQMain().getArcLen();

            ByteArray baseStatus;
            int c;
            foreach (MessageQuadetorLong message in answers)
            {
                try
                {
                    //если ответ не пустой
                    if (message.bytes.Length < 20)
                        continue;

                    // Status block shared by every record cut from this message.
                    baseStatus = message.read_ByteArray(4, 19);

                    // Records start at offset 19. The count is (messageLength + 4 - 19) /
                    // elementLen with integer division; e.g. messageLength 105 gives (105 + 4 -
                    // 19) / 45 = 2 records, and a trailing partial record is ignored.
                    message.counter = 19;
                    for (c = 0; ((message.messageLength + 4 - 19) / elementLen) > c; c++)
                    {
                        //добавление десериализованной записи
                        try
                        {
                            //заливаем каждую запись в контейнер
                            list.Add(new SmpArchivePQMain(baseStatus, message.read_ByteArray(elementLen)));
                        }
                        catch (QUADETOR.Communication.InvalidStructureException e)
                        {

                            // A message text of "EMPTY" marks an unused slot and only raises
                            // EmptyRecords; any other text raises BadRecords. Either way the loop
                            // goes on, and the slot is logged as archiveStartAddress + c, where c
                            // restarts at 0 for each message.
                            if (e.Message != "EMPTY")
                            {
                                log.Error("invalid archive structure   Rec:[" + (DR.archiveStartAddress + c).ToString() + "]");
                                log.Debug(e);
                                DR.BadRecords++;
                            }
                            else
                            {
                                DR.EmptyRecords++;
                                log.Info("Empty region.  Rec:[" + (DR.archiveStartAddress + c).ToString() + "]");
                            }

                        }
                    }
                }
                catch (Exception e)
                {
                    log.Debug(e.Message);
                }
            }
            return list;
        }
    }
}
