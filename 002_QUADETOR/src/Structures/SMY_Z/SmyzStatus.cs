/*
 * Decodes and encodes the 52-byte status block of an SMY-Z measuring instrument and derives record
 * timing and archive sizes from it. fromByteArray and toByteArray walk the same fixed layout,
 * skipping two reserved bytes and converting two 6-byte timestamps between device time and UTC.
 * SETSIMON packs a 26-byte subset of the same fields in another order. RecorPeriod, GetTimeOfRec
 * and GetRecByTime turn the record interval, last record time and record counters into times and
 * record numbers. getHarmLength and GetArchiveLength count per-record fields from the
 * configuration words.
 */
using System;
using DevExpress.Xpo;
using QUADETOR;
using QUADETOR.Types;

namespace QUADETOR.Structures.SMY_Z
{
    /// <summary>
    /// The information on a status the measuring instrument SMY-Z
    /// </summary>
    [NonPersistent]
    public class SmyzStatus : QuadetorStructure
    {
        #region Constants

        /// <summary>
        /// Status length
        /// </summary>
        public const int Length = 52;

        #endregion

        public SmyzStatus(ByteArray structure)
        {
            this.fromByteArray(structure);
        }

        public SmyzStatus(Session session)
            : base(session)
        { }

        public SmyzStatus()
        { }

        public SmyzStatus(ByteArray structure, Session session)
            : base(session)
        {
            this.fromByteArray(structure);
        }

        #region Load, Save method

        public override void fromByteArray(ByteArray structure) {
            // Checks the block against null and the 52-byte Length, then reads from offset 0.
            // Order: four status bytes, PwrConf at 4, IConf at 6, five configuration bytes, a
            // skipped byte at 15, three record counters from 16, timestamps at 28 and 34, RecInt
            // at 40, DeviceNo at 42, three single bytes, a skipped byte at 47 and THDConf at 48.
            ByteArray.checkNullAndLength(structure, "SmyzStatus", Length);

            structure.counter = 0;
            this.RamErr = structure.read_u8();
            this.WHDafs = structure.read_u8();
            this.PWOffs = structure.read_u8();
            this.RecordMode = structure.read_u8();
            this.PwrConf = structure.read_u16_BE();
            // IConf is read with read_u32 rather than the big-endian reader used around it;
            // toByteArray writes it with append_u32 to match.
            this.IConf = structure.read_u32();
            this.UConf = structure.read_u8();
            this.FrConf = structure.read_u8();
            this.TConf = structure.read_u8();
            this.AuxConf = structure.read_u8();
            this.HDOTrigLevel = structure.read_u8();
            structure.counter++;
            this.MaxRecs = structure.read_u32_BE();
            this.NoRecs = structure.read_u32_BE();
            this.CurrRecNo = structure.read_u32_BE();
            this.LastRecTime = (QUADETORTime.SMYZtimeToDateTime(structure.read_ByteArray(6).bytes ));
            this.StartRecTime = (QUADETORTime.SMYZtimeToDateTime(structure.read_ByteArray(6).bytes));
            // Device timestamps are handled as standard time. If the converted time falls in
            // daylight saving time locally, one hour is added before conversion to UTC. MinValue,
            // which toByteArray writes as six zero bytes, is left unchanged.
            if (this.LastRecTime != DateTime.MinValue) {
                this.LastRecTime = this.LastRecTime.ToLocalTime().IsDaylightSavingTime() ? this.LastRecTime.AddHours(1).ToUniversalTime() : this.LastRecTime.ToUniversalTime();
            }
            if (this.StartRecTime != DateTime.MinValue) {
                this.StartRecTime = this.StartRecTime.ToLocalTime().IsDaylightSavingTime() ? this.StartRecTime.AddHours(1).ToUniversalTime() : this.StartRecTime.ToUniversalTime();
            }
            this.RecInt = new byte[2];
            this.RecInt = structure.read_ByteArray(2).bytes;
            // DeviceNo is a 16-bit word here, unlike the 32-bit serial SmpIdentify can hold.
            this.DeviceNo = structure.read_u16_BE();
            this.NoteBookSize = structure.read_u8();
            this.DeviceType = structure.read_u8();
            this.SoftVersion = structure.read_u8();
            structure.counter++;
            this.THDConf = structure.read_u32_BE();
        }

        #endregion

        #region Properties

        private byte _RamErr;

        public byte RamErr
        {
            get { return _RamErr; }
            set { SetPropertyValue<byte>("RamErr", ref _RamErr, value); }
        }

        private byte _WHDafs;

        /// <summary>
        /// (Bit) Automatic selection of a network frequency
        /// </summary>
        [NonPersistent]
        public byte WHDafs
        {
            get { return _WHDafs; }
            set { SetPropertyValue<byte>("WHDafs", ref _WHDafs, value); }
        }

        private byte _PWOffs;
        public byte PWOffs
        {
            get { return _PWOffs; }
            set { SetPropertyValue<byte>("PWOffs", ref _PWOffs, value); }
        }

        private byte _RecordMode;

        /// <summary>
        /// Recording Mode
        /// </summary>
        public byte RecordMode
        {
            get { return _RecordMode; }
            set { SetPropertyValue<byte>("RecordMode", ref _RecordMode, value); }
        }

        private UInt16 _PwrConf;
        /// <summary>
        /// Power value on configuration
        /// </summary>
        /// <value>0x0000</value>
        /// <value>0x1000</value>
        /// <value>0x2000</value>
        /// <value>0x3000</value>
        public UInt16 PwrConf
        {
            get { return _PwrConf; }
            set { SetPropertyValue<UInt16>("PwrConf", ref _PwrConf, value); }
        }

        private UInt32 _IConf;

        /// <summary>
        /// I configuration
        /// </summary>
        public UInt32 IConf
        {
            get { return _IConf; }
            set { SetPropertyValue<UInt32>("IConf", ref _IConf, value); }
        }


        private byte _UConf;

        /// <summary>
        /// U configuration
        /// </summary>
        public byte UConf
        {
            get { return _UConf; }
            set { SetPropertyValue<byte>("UConf", ref _UConf, value); }
        }

        private byte _FrConf;

        /// <summary>
        /// F configuration
        /// </summary>
        public byte FrConf
        {
            get { return _FrConf; }
            set { SetPropertyValue<byte>("FrConf", ref _FrConf, value); }
        }

        
        private byte _TConf;

        /// <summary>
        /// T Configuration
        /// </summary>
        public byte TConf
        {
            get { return _TConf; }
            set { SetPropertyValue<byte>("TConf", ref _TConf, value); }
        }

        private byte _AuxConf;

        /// <summary>
        /// AUX Configuration
        /// </summary>
        public byte AuxConf
        {
            get { return _AuxConf; }
            set { SetPropertyValue<byte>("AuxConf", ref _AuxConf, value); }
        }

        private byte _HDOTrigLevel;

        /// <summary>
        /// HDO threshold level
        /// </summary>
        [NonPersistent]
        public byte HDOTrigLevel
        {
            get { return _HDOTrigLevel; }
            set { SetPropertyValue<byte>("HDOTrigLevel", ref _HDOTrigLevel, value); }
        }

        private UInt32 _MaxRecs;

        /// <summary>
        /// The maximally possible number of records in archives
        /// </summary>
        [NonPersistent]
        public UInt32 MaxRecs
        {
            get { return _MaxRecs; }
            set { SetPropertyValue<UInt32>("MaxRecs", ref _MaxRecs, value); }
        }

        private UInt32 _NoRecs;

        /// <summary>
        /// An actual number of records in archives
        /// </summary>
        [NonPersistent]
        public UInt32 NoRecs
        {
            get { return _NoRecs; }
            set { SetPropertyValue<UInt32>("NoRecs", ref _NoRecs, value); }
        }

        private UInt32 _CurrRecNo;

        /// <summary>
        /// Current record number
        /// </summary>
        [NonPersistent]
        public UInt32 CurrRecNo
        {
            get { return _CurrRecNo; }
            set { SetPropertyValue<UInt32>("CurrRecNo", ref _CurrRecNo, value); }
        }

        private DateTime _LastRecTime;

        /// <summary>
        /// Last record time
        /// </summary>
        [NonPersistent]
        public DateTime LastRecTime
        {
            get { return _LastRecTime; }
            set { SetPropertyValue<DateTime>("LastRectime", ref _LastRecTime, value); }
        }

        private DateTime _StartRecTime;

        /// <summary>
        /// Start record time
        /// </summary>
        [NonPersistent]
        public DateTime StartRecTime
        {
            get { return _StartRecTime; }
            set { SetPropertyValue<DateTime>("StartRectime", ref _StartRecTime, value); }
        }

        /// <summary>
        /// Two bytes that RecorPeriod reads nibble by nibble; RecIntU16 views the same pair as one
        /// big-endian word.
        /// </summary>
        private byte[] _RecInt; //Record interval
        /// <summary>
        /// Record interval
        /// </summary>
        [NonPersistent]
        public byte[] RecInt
        {
            get { return this._RecInt; }
            set { SetPropertyValue<byte[]>("RecInt", ref _RecInt, value); }
        }
        /// <summary>
        /// Record interval
        /// </summary>
        public UInt16 RecIntU16
        {
            // Needs RecInt to hold at least two bytes; the setter replaces the array rather than
            // changing it in place.
            get { return (UInt16)((this.RecInt[0] << 8) + this.RecInt[1]); }
            set { this.RecInt = new byte[2];
                  this.RecInt[0] = (byte)(value >> 8);
                  this.RecInt[1] = (byte)(value & 0xFF); 
                }
        }

        #region Device, Boot Info

        private UInt16 _DeviceNo;

        public UInt16 DeviceNo
        {
            get { return _DeviceNo; }
            set { SetPropertyValue<UInt16>("DeviceNo", ref _DeviceNo, value); }
        }

        private byte _NoteBookSize;

        public byte NoteBookSize
        {
            get { return _NoteBookSize; }
            set { SetPropertyValue<byte>("NoteBookSize", ref _NoteBookSize, value); }
        }

        /// <summary>
        /// Stores device type
        /// </summary>
        private byte _DeviceType;

        /// <summary>
        /// Device type
        /// </summary>
        public byte DeviceType
        {
            get { return _DeviceType; }
            set { SetPropertyValue<byte>("DeviceType", ref _DeviceType, value); }
        }

        private byte _SoftVersion;

        /// <summary>
        /// Software version number
        /// </summary>
        public byte SoftVersion
        {
            get { return _SoftVersion; }
            set { SetPropertyValue<byte>("SoftVersion", ref _SoftVersion, value); }
        }

        /// <summary>
        /// Boot sector size and THD format
        /// 
        /// Smyz version >3.2
        /// </summary>
        private UInt32 _THDConf;

        /// <summary>
        /// Boot sector size and THD format
        /// 
        /// Smyz version >3.2
        /// </summary>
        public UInt32 THDConf
        {
            get { return _THDConf; }
            set { SetPropertyValue<UInt32>("THDConf", ref _THDConf, value); }
        }

        #endregion // Device, Boot Info

        #endregion

        #region Function

        /// <summary>
        /// Writes fields in the order fromByteArray reads them into a Length-sized buffer, stepping
        /// over the reserved bytes at offsets 15 and 47 without writing them.
        /// </summary>
        public override ByteArray toByteArray()
        {
            ByteArray result = new ByteArray(Length);
            result.counter = 0;
            result.append_u8(this.RamErr);
            result.append_u8(this.WHDafs);
            result.append_u8(this.PWOffs);

            result.append_u8(this.RecordMode);

            result.append_u16_BE(this.PwrConf);
            result.append_u32(this.IConf);
            result.append_u8(this.UConf);
            result.append_u8(this.FrConf);
            result.append_u8(this.TConf);
            result.append_u8(this.AuxConf);
            result.append_u8(this.HDOTrigLevel);
            result.counter++;
            result.append_u32_BE(this.MaxRecs);
            result.append_u32_BE(this.NoRecs);
            result.append_u32_BE(this.CurrRecNo);
            // Reverses the read adjustment: the time goes to local time, and one hour is removed
            // when it falls in daylight saving time. MinValue goes out as six zero bytes so the
            // layout keeps its width.
            DateTime t = this.LastRecTime;
            if(t == DateTime.MinValue)
            {//meni byt 6 bytu
                byte [] b = new byte[6];
                result.append_ByteArray(b);
            }
            else
            {
                t = t.ToLocalTime();
                if(t.IsDaylightSavingTime() == true)
                {
                    t = t.AddHours(-1);
                }
                result.append_ByteArray(QUADETOR.Types.QUADETORTime.dateTimeToSMYZtime(t));
            }
            t = this.StartRecTime;
            if(t == DateTime.MinValue)
            {//meni byt 6 bytu
                byte [] b = new byte[6];
                result.append_ByteArray(b);
            }
            else
            {
                t = t.ToLocalTime();
                if(t.IsDaylightSavingTime() == true)
                {
                    t = t.AddHours(-1);
                }
                result.append_ByteArray(QUADETOR.Types.QUADETORTime.dateTimeToSMYZtime(t));
            }
            // A RecInt of any length other than two bytes would shift every later field and push
            // THDConf past offset 48.
            result.append_ByteArray(this.RecInt);
            result.append_u16_BE(this.DeviceNo);
            result.append_u8(this.NoteBookSize);
            result.append_u8(this.DeviceType);
            result.append_u8(this.SoftVersion);
            result.counter++;
            result.append_u32_BE(this.THDConf);

            return result;
        }

        /// <summary>
        /// Metoda ktora precita porebne data pre zapis zadanych parametrov, z hodnot ktore sa nezadavali.
        /// </summary>
        /// <returns></returns>
        public ByteArray SETSIMON()
        {
            // Packs 26 bytes: IConf, UConf, FrConf, TConf, AuxConf and HDOTrigLevel, then a
            // skipped byte at 9, RecInt at 10, StartRecTime at 12, RecordMode at 18, PwrConf at
            // 19, a skipped byte at 21 and THDConf at 22. The start time gets the same
            // daylight-saving handling as in toByteArray.
            ByteArray bytes = new ByteArray(26);
            bytes.counter = 0;
            bytes.append_u32(this.IConf);
            bytes.append_u8(this.UConf);
            bytes.append_u8(this.FrConf);
            bytes.append_u8(this.TConf);
            bytes.append_u8(this.AuxConf);
            bytes.append_u8(this.HDOTrigLevel);
            bytes.counter++;
            bytes.append_ByteArray(this.RecInt);
            DateTime t = this.StartRecTime;
            if(t == DateTime.MinValue)
            {//meni byt 6 bytu
                byte [] b = new byte[6];
                bytes.append_ByteArray(b);
            }
            else
            {
                t = t.ToLocalTime();
                if(t.IsDaylightSavingTime() == true)
                {
                    t = t.AddHours(-1);
                }
                bytes.append_ByteArray(QUADETOR.Types.QUADETORTime.dateTimeToSMYZtime(t));
            }
            bytes.append_u8(this.RecordMode);
            bytes.append_u16_BE(this.PwrConf);
            bytes.counter++;
            bytes.append_u32_BE(this.THDConf);
            return bytes;
        }
      
        /// <summary>
        /// Record period in seconds
        /// </summary>
        public int RecorPeriod
        {
            get
            {
                // Reads RecInt as decimal digit nibbles: tens and units of minutes in the first
                // byte, tens and units of seconds in the second. Example: {0x15, 0x30} gives 1 ×
                // 600 + 5 × 60 + 3 × 10 + 0 = 930 seconds.
                int recordPeroidSeconds = (this.RecInt[0] >> 4) * 10 * 60;
                recordPeroidSeconds += (this.RecInt[0] & 0x0f) * 60;
                recordPeroidSeconds += (this.RecInt[1] >> 4) * 10;
                recordPeroidSeconds += (this.RecInt[1]  & 0x0f);
                return recordPeroidSeconds;
            }
        }

        public DateTime GetTimeOfRec(int rec)
        {
            // MaxRecs equal to NoRecs is the full case, where record numbers wrap. The int and
            // UInt32 operands are combined as long, so offsets can go negative. Example with
            // RecorPeriod 60, CurrRecNo 10 and MaxRecs 100: rec 9 gives LastRecTime, rec 10 gives
            // LastRecTime + 60 s, and rec 50 gives 60 × (50 − 100 − 10 + 1) = −3540 s from
            // LastRecTime.
            if (this.MaxRecs == this.NoRecs)
            {
                if (rec <= this.CurrRecNo)
                    return this.LastRecTime.AddSeconds (this.RecorPeriod * (rec - this.CurrRecNo + 1));
                else
                    return this.LastRecTime.AddSeconds(this.RecorPeriod * (rec - this.MaxRecs - this.CurrRecNo + 1));
            }
            else
            {
                // When not full, rec is offset by rec − CurrRecNo + 1 periods from LastRecTime.
                return this.LastRecTime.AddSeconds(this.RecorPeriod * (rec - this.CurrRecNo + 1));
            }
        }

        /// <summary>
        /// Presna metoda
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public int GetRecByTime(DateTime time)
        {
            TimeSpan diference = this.LastRecTime - time;
            // The time difference divided by RecorPeriod, truncated toward zero, gives how many
            // records back from CurrRecNo the time lies. Example: time 600 s before LastRecTime,
            // period 60 and CurrRecNo 25 give moveRecord 10 and cRec 15. A time after LastRecTime
            // yields a number above CurrRecNo, which is not clamped.
            int moveRecord = (int)((float)diference.TotalSeconds / this.RecorPeriod);
            int cRec = (int)this.CurrRecNo - moveRecord;
            if (this.MaxRecs == this.NoRecs)
            {
                // In a full archive a negative result wraps by adding MaxRecs. If it then lands at
                // or below CurrRecNo, it becomes CurrRecNo + 1, or 0 when that reaches MaxRecs.
                // Example with MaxRecs 100 and CurrRecNo 10: cRec −5 becomes 95, while −95 becomes
                // 5 and is then replaced by 11.
                if(cRec < 0)
                {
                    cRec += (int)this.MaxRecs;
                    if (cRec <= this.CurrRecNo)
                    { //zaznam je preat
                        cRec = (int)this.CurrRecNo + 1;
                        if (cRec >= this.MaxRecs)
                            cRec = 0;
                    }
                }
                return cRec;
            }
            else
            {
                // When not full, times before the first record clamp to record 0.
                if (cRec < 0)
                    cRec = 0;
                return cRec;
            }
        }

        public ushort getHarmLength()
        {
            int chCount = 0;
            // Channel count: with bit 25 set it is the low five bits of THDConf, otherwise the
            // number of set bits among bits 0 to 23.
            if ((this.THDConf & (0x01 << 25)) > 0)
                chCount = (int)(this.THDConf & 0x1f);
            else
                for (int i = 0; i < 24; i++)
                    if ((this.THDConf & (0x01 << i)) > 0)
                        chCount++;

            // Bits 28–29 and bits 30–31 each give a count where the value 2 is counted as 3, and
            // 0, 1 and 3 count as themselves. Example: bit 25 set, low bits 3, bits 28–29 = 2 and
            // bits 30–31 = 1 give (3 + 1) × 3 = 12.
            int harmCount = (int)(this.THDConf >> 28)& 3;
            if (harmCount == 2)
                harmCount = 3;
            int thdCount = (int)(this.THDConf >> 30) & 3;
            if (thdCount == 2)
                harmCount += 3;
            else
                harmCount += thdCount;

            return (ushort)(harmCount * chCount);
        }

        public int GetArchiveLength(byte archiveType)
        {
            // Any non-zero archive type returns the fixed length 17; only type 0 is computed from
            // the configuration.
            if (archiveType > 0) return 17;
            int result = 0;
            uint iConfig = this.IConf & 7;
            int nI = (int)iConfig;
            result += nI;
            int ColoumCount = this.UConf & 7;
            result += ColoumCount;
            result *= 2;
            if ((this.IConf & 8) == 8)
            {
                if (iConfig < 4)
                    result += nI;
                else
                    result += 3;
            }
            // FrConf bit 0 adds one, and the low four bits of TConf add that many.
            result += this.FrConf & 1;
            result += this.TConf & 0xf;
            int nPwr;
            // PwrConf bit 2 forces one power group; otherwise its low two bits give the count.
            // PwrConf bit 3 doubles it unless RecordMode bit 7 is set, and each group adds 4.
            nPwr = (this.PwrConf & 4) != 4 ? this.PwrConf & 3 : 1;
            if (((this.RecordMode & 0x80) != 0x80) && ((this.PwrConf & 0x08) == 0x08)) nPwr *= 2;
            result += nPwr * 4;

            nPwr = 0;
            if ((this.THDConf & (0x01 << 25)) > 0)
                nPwr = (int)(this.THDConf & 0x1f);
            else
                for (int i = 0; i < 24; i++)
                    if ((this.THDConf & (0x01 << i)) > 0)
                        nPwr++;

            int nHarm = 0;
            nHarm = (int)(this.THDConf >> 28 & 3);
            if (nHarm == 2)
                nHarm = 3;
            int nthd=(int) (this.THDConf >> 30 & 3);
            if (nthd == 2)
                nHarm += 3;
            else nHarm += nthd;

            // Channel and harmonic counts are recomputed as in getHarmLength, and nHarm is added
            // once more on top of their product. Example: IConf 3, UConf 3, FrConf 1, TConf 0,
            // PwrConf 3, RecordMode 0x80 and THDConf 0 give 12 + 1 + 0 + 12 + 0 = 25.
            result += (nPwr * nHarm) + nHarm;  
            return result;
        }
        #endregion
    }
}
