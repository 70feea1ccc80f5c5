/*
 * Decodes and encodes a device status record made of an error-code word with four flag bits, a
 * sequence of archive descriptors and a trailing archive-configuration block parsed by
 * SmpArcConfig. Each descriptor holds a maximum record count, a current record number and two
 * timestamps, which is 24 bytes on the wire going by the u32, u32, u64, u64 that toByteArray
 * writes. fromByteArray accepts only 203- or 275-byte buffers, the longer one carrying three extra
 * descriptors, while toByteArray always writes all ten descriptors. Every timestamp setter
 * converts through QUADETORTime.QuadetorDateTimeToSqlTime, and serializing converts back with
 * QUADETORTime.timeToMiliseconds.
 */
using System;
using System.ComponentModel;

using DevExpress.Xpo;

using QUADETOR.Types;
using QUADETOR.Communication;

namespace QUADETOR.Structures.SMP
{
    /// <summary>
    /// NonPersistent keeps XPO from mapping this class to a table; the Category attributes group
    /// the properties by archive when they are shown in a property grid.
    /// </summary>
    [NonPersistent]
    public class SmpStatus : QuadetorStructure
    {
        private UInt16 _ErrCode;
        /// <summary>
        /// ErrCode goes through SetPropertyValue; the four flag properties below are derived from
        /// it on each read and store nothing.
        /// </summary>
        [Category("Device Status")]
        public UInt16 ErrCode
        {
            get { return _ErrCode; }
            set { SetPropertyValue("ErrCode", ref _ErrCode, value); }
        }


        /// <summary>
        /// Bit 0x02. With ErrCode 0x0096 the bits 0x80, 0x10, 0x04 and 0x02 are all set, so all
        /// four flags read true; bits 0x01, 0x08, 0x20 and 0x40 and the whole high byte have no
        /// flag property.
        /// </summary>
        public Boolean ErrCodeSetup
        {
            get { return !((ErrCode & 0x02) == 0); }
        }

        public Boolean ErrCodeCalibration
        {
            get { return !((ErrCode & 0x04) == 0); }
        }

        public Boolean ErrCodeTime
        {
            get { return !((ErrCode & 0x10) == 0); }
        }

        public Boolean ErrCodeCRC
        {
            get { return !((ErrCode & 0x80) == 0); }
        }


        /// <summary>
        /// The main archive's counters are the only MaxRec/CurRec pair set through
        /// SetPropertyValue; the other archives assign their fields directly.
        /// </summary>
        private UInt32 _MaxRecs;
        [Category("Main Archive Status")]
        public UInt32 MainMaxRecs
        {
            get { return _MaxRecs; }
            set { SetPropertyValue("MainMaxRecs", ref _MaxRecs, value); }
        }

        /// <summary>
        /// Read as u32 and cast to Int32, so wire values above 0x7FFFFFFF become negative;
        /// toByteArray casts back to UInt32, which restores the same bits. The other CurRec fields
        /// behave the same way.
        /// </summary>
        private Int32 _CurRecNo;
        [Category("Main Archive Status")]
        public Int32 MainCurRecNo
        {
            get { return _CurRecNo; }
            set { SetPropertyValue("MainCurRecNo", ref _CurRecNo, value); }
        }

        private DateTime _LastRecTime;
        [Category("Main Archive Status")]
        public DateTime MainLastRecTime
        {
            get { return _LastRecTime; }
            // Every archive time setter stores the value after QuadetorDateTimeToSqlTime, so the
            // getter may not return exactly what was assigned.
            set { SetPropertyValue("MainLastRecTime", ref _LastRecTime, QUADETORTime.QuadetorDateTimeToSqlTime(value)); }
        }

        private DateTime _MainStartRecTime;
        [Category("Main Archive Status")]
        public DateTime MainStartRecTime
        {
            get { return _MainStartRecTime; }
            set { SetPropertyValue("MainStartRecTime", ref _MainStartRecTime, QUADETORTime.QuadetorDateTimeToSqlTime(value)); }
        }



        /// <summary>
        /// The declaration order below differs from the wire order; only fromByteArray and
        /// toByteArray define the order of the archive blocks.
        /// </summary>
        private UInt32 _PQMainMaxRec;
        [Category("PQ Main Archive Status")]
        public UInt32 PQMainMaxRec
        {
            get { return _PQMainMaxRec; }
            set { _PQMainMaxRec = value; }
        }

        /// <summary>
        /// PQ main descriptor, fifth on the wire, after the log block.
        /// </summary>
        private Int32 _PQMainCurRec;
        [Category("PQ Main Archive Status")]
        public Int32 PQMainCurRec
        {
            get { return _PQMainCurRec; }
            set { _PQMainCurRec = value; }
        }

        private DateTime _PQMainStartRecTime;
        [Category("PQ Main Archive Status")]
        public DateTime PQMainStartRecTime
        {
            get { return _PQMainStartRecTime; }
            set { SetPropertyValue("PQMainStartRecTime", ref _PQMainStartRecTime, QUADETORTime.QuadetorDateTimeToSqlTime(value)); }
        }

        private DateTime _PQMainLastRecTime;
        [Category("PQ Main Archive Status")]
        public DateTime PQMainLastRecTime
        {
            get { return _PQMainLastRecTime; }
            set { SetPropertyValue("PQMainLastRecTime", ref _PQMainLastRecTime, QUADETORTime.QuadetorDateTimeToSqlTime(value)); }
        }



        /// <summary>
        /// System log descriptor: fourth on the wire, after the main block and the two profile
        /// blocks.
        /// </summary>
        private UInt32 _LogMaxRec;
        [Category("System LOG Archive Status")]
        public UInt32 LogMaxRec
        {
            get { return _LogMaxRec; }
            set { _LogMaxRec = value; }
        }

        private Int32 _LogCurRec;
        [Category("System LOG Archive Status")]
        public Int32 LogCurRec
        {
            get { return _LogCurRec; }
            set { _LogCurRec = value; }
        }

        private DateTime _LogStartRecTime;
        [Category("System LOG Archive Status")]
        public DateTime LogStartRecTime
        {
            get { return _LogStartRecTime; }
            set { SetPropertyValue("LogStartRecTime", ref _LogStartRecTime, QUADETORTime.QuadetorDateTimeToSqlTime(value)); }
        }

        private DateTime _LogLastRecTime;
        [Category("System LOG Archive Status")]
        public DateTime LogLastRecTime
        {
            get { return _LogLastRecTime; }
            set { SetPropertyValue("LogLastRecTime", ref _LogLastRecTime, QUADETORTime.QuadetorDateTimeToSqlTime(value)); }
        }



        /// <summary>
        /// PQ event descriptor: sixth on the wire, after PQ main.
        /// </summary>
        private UInt32 _PQEventMaxRec;
        [Category("PQ Event Archive Status")]
        public UInt32 PQEventMaxRec
        {
            get { return _PQEventMaxRec; }
            set { _PQEventMaxRec = value; }
        }

        private Int32 _PQEventCurRec;
        [Category("PQ Event Archive Status")]
        public Int32 PQEventCurRec
        {
            get { return _PQEventCurRec; }
            set { _PQEventCurRec = value; }
        }

        private DateTime _PQEventStartRecTime;
        [Category("PQ Event Archive Status")]
        public DateTime PQEventStartRecTime
        {
            get { return _PQEventStartRecTime; }
            set { SetPropertyValue("PQEventStartRecTime", ref _PQEventStartRecTime, QUADETORTime.QuadetorDateTimeToSqlTime(value)); }
        }

        private DateTime _PQEventLastRecTime;
        [Category("PQ Event Archive Status")]
        public DateTime PQEventLastRecTime
        {
            get { return _PQEventLastRecTime; }
            set { SetPropertyValue("PQEventLastRecTime", ref _PQEventLastRecTime, QUADETORTime.QuadetorDateTimeToSqlTime(value)); }
        }



        /// <summary>
        /// Electricity meter descriptor: seventh and last of the 203-byte layout, directly before
        /// ArcConfig in that layout.
        /// </summary>
        private UInt32 _ElmerMaxRec;
        [Category("Electricity Meter Archive Status")]
        public UInt32 ElmerMaxRec
        {
            get { return _ElmerMaxRec; }
            set { _ElmerMaxRec = value; }
        }

        private Int32 _ElmerCurRec;
        [Category("Electricity Meter Archive Status")]
        public Int32 ElmerCurRec
        {
            get { return _ElmerCurRec; }
            set { _ElmerCurRec = value; }
        }

        private DateTime _ElmerStartRecTime;
        [Category("Electricity Meter Archive Status")]
        public DateTime ElmerStartRecTime
        {
            get { return _ElmerStartRecTime; }
            set { SetPropertyValue("ElmerStartRecTime", ref _ElmerStartRecTime, QUADETORTime.QuadetorDateTimeToSqlTime(value)); }
        }

        private DateTime _ElmerLastRecTime;
        [Category("Electricity Meter Archive Status")]
        public DateTime ElmerLastRecTime
        {
            get { return _ElmerLastRecTime; }
            set { SetPropertyValue("ElmerLastRecTime", ref _ElmerLastRecTime, QUADETORTime.QuadetorDateTimeToSqlTime(value)); }
        }


        /// <summary>
        /// The S_ and M_ profile descriptors come second and third on the wire, right after the
        /// main block.
        /// </summary>
        private UInt32 _S_ProfileMaxRec;
        [Category("Profiles Archive Status")]
        public UInt32 S_ProfileMaxRec { get { return _S_ProfileMaxRec; } set { _S_ProfileMaxRec = value; } }

        private Int32 _S_ProfileCurRec;
        [Category("Profiles Archive Status")]
        public Int32 S_ProfileCurRec { get { return _S_ProfileCurRec; } set { _S_ProfileCurRec = value; } }

        private DateTime _S_ProfileStartRecTime;
        [Category("Profiles Archive Status")]
        public DateTime S_ProfileStartRecTime { get { return _S_ProfileStartRecTime; } set { SetPropertyValue("S_ProfileStartRecTime", ref _S_ProfileStartRecTime, QUADETORTime.QuadetorDateTimeToSqlTime(value)); } }

        private DateTime _S_ProfileLastRecTime;
        [Category("Profiles Archive Status")]
        public DateTime S_ProfileLastRecTime { get { return _S_ProfileLastRecTime; } set { SetPropertyValue("S_ProfileLastRecTime", ref _S_ProfileLastRecTime, QUADETORTime.QuadetorDateTimeToSqlTime(value)); } }


        private UInt32 _M_ProfileMaxRec;
        [Category("Profiles Archive Status")]
        public UInt32 M_ProfileMaxRec { get { return _M_ProfileMaxRec; } set { _M_ProfileMaxRec = value; } }

        private Int32 _M_ProfileCurRec;
        [Category("Profiles Archive Status")]
        public Int32 M_ProfileCurRec { get { return _M_ProfileCurRec; } set { _M_ProfileCurRec = value; } }

        private DateTime _M_ProfileStartRecTime;
        [Category("Profiles Archive Status")]
        public DateTime M_ProfileStartRecTime { get { return _M_ProfileStartRecTime; } set { SetPropertyValue("M_ProfileStartRecTime", ref _M_ProfileStartRecTime, QUADETORTime.QuadetorDateTimeToSqlTime(value)); } }

        private DateTime _M_ProfileLastRecTime;
        [Category("Profiles Archive Status")]
        public DateTime M_ProfileLastRecTime { get { return _M_ProfileLastRecTime; } set { SetPropertyValue("M_ProfileLastRecTime", ref _M_ProfileLastRecTime, QUADETORTime.QuadetorDateTimeToSqlTime(value)); } }


        //pmax
        private UInt32 _PMaxMaxRec;
        /// <summary>
        /// PMax, PQeventWave and PQeventHalfWave are present only in the 275-byte layout, in that
        /// order; a 203-byte parse leaves these properties as they were, which means default values
        /// on a freshly built object.
        /// </summary>
        [Category("Profiles Archive Status")]
        public UInt32 PMaxMaxRec { get { return _PMaxMaxRec; } set { _PMaxMaxRec = value; } }

        private Int32 _PMaxCurRec;
        [Category("Profiles Archive Status")]
        public Int32 PMaxCurRec { get { return _PMaxCurRec; } set { _PMaxCurRec = value; } }

        private DateTime _PMaxStartRecTime;
        [Category("Profiles Archive Status")]
        public DateTime PMaxStartRecTime { get { return _PMaxStartRecTime; } set { SetPropertyValue("PMaxStartRecTime", ref _PMaxStartRecTime, QUADETORTime.QuadetorDateTimeToSqlTime(value)); } }

        private DateTime _PMaxLastRecTime;
        [Category("Profiles Archive Status")]
        public DateTime PMaxLastRecTime { get { return _PMaxLastRecTime; } set { SetPropertyValue("PMaxLastRecTime", ref _PMaxLastRecTime, QUADETORTime.QuadetorDateTimeToSqlTime(value)); } }




        /// <summary>
        /// Wave-event descriptor: ninth on the wire, between PMax and the half-wave block.
        /// </summary>
        private UInt32 _PQeventWaveMaxRec;
        [Category("Profiles Archive Status")]
        public UInt32 PQeventWaveMaxRec { get { return _PQeventWaveMaxRec; } set { _PQeventWaveMaxRec = value; } }

        private Int32 _PQeventWaveCurRec;
        [Category("Profiles Archive Status")]
        public Int32 PQeventWaveCurRec { get { return _PQeventWaveCurRec; } set { _PQeventWaveCurRec = value; } }

        private DateTime _PQeventWaveStartRecTime;
        [Category("Profiles Archive Status")]
        public DateTime PQeventWaveStartRecTime { get { return _PQeventWaveStartRecTime; } set { SetPropertyValue("PQeventWaveStartRecTime", ref _PQeventWaveStartRecTime, QUADETORTime.QuadetorDateTimeToSqlTime(value)); } }

        private DateTime _PQeventWaveLastRecTime;
        [Category("Profiles Archive Status")]
        public DateTime PQeventWaveLastRecTime { get { return _PQeventWaveLastRecTime; } set { SetPropertyValue("PQeventWaveLastRecTime", ref _PQeventWaveLastRecTime, QUADETORTime.QuadetorDateTimeToSqlTime(value)); } }



        /// <summary>
        /// Half-wave descriptor: tenth and last descriptor, directly before ArcConfig in the
        /// 275-byte layout.
        /// </summary>
        private UInt32 _PQeventHalfWaveMaxRec;
        [Category("Profiles Archive Status")]
        public UInt32 PQeventHalfWaveMaxRec { get { return _PQeventHalfWaveMaxRec; } set { _PQeventHalfWaveMaxRec = value; } }

        private Int32 _PQeventHalfWaveCurRec;
        [Category("Profiles Archive Status")]
        public Int32 PQeventHalfWaveCurRec { get { return _PQeventHalfWaveCurRec; } set { _PQeventHalfWaveCurRec = value; } }

        private DateTime _PQeventHalfWaveStartRecTime;
        [Category("Profiles Archive Status")]
        public DateTime PQeventHalfWaveStartRecTime { get { return _PQeventHalfWaveStartRecTime; } set { SetPropertyValue("PQeventHalfWaveStartRecTime", ref _PQeventHalfWaveStartRecTime, QUADETORTime.QuadetorDateTimeToSqlTime(value)); } }

        private DateTime _PQeventHalfWaveLastRecTime;
        [Category("Profiles Archive Status")]
        public DateTime PQeventHalfWaveLastRecTime { get { return _PQeventHalfWaveLastRecTime; } set { SetPropertyValue("PQeventHalfWaveLastRecTime", ref _PQeventHalfWaveLastRecTime, QUADETORTime.QuadetorDateTimeToSqlTime(value)); } }





        /// <summary>
        /// Set from the bytes after the last descriptor; toByteArray calls its toByteArray, so it
        /// must be non-null before serializing or a NullReferenceException follows.
        /// </summary>
        private SmpArcConfig _ArcConfig;
        [Category("Archive Configuration")]
        public SmpArcConfig ArcConfig
        {
            get { return _ArcConfig;}
            set { SetPropertyValue("ArcConfig", ref _ArcConfig, value); }
        }


        /// <summary>
        /// Parses right after base construction, so a buffer of any length other than 203 or 275
        /// makes the constructor throw InvalidStructureException.
        /// </summary>
        public SmpStatus(ByteArray structure)
        {
            this.fromByteArray(structure);
        }
        /// <summary>
        /// Same as above, but it binds the object to the given XPO Session first.
        /// </summary>
        public SmpStatus(ByteArray structure, DevExpress.Xpo.Session session)
            : base(session)
        {
            this.fromByteArray(structure);
        }
        /// <summary>
        /// Leaves every field at its default and ArcConfig null until the fields are assigned.
        /// </summary>
        public SmpStatus()
            : base()
        {
            // This constructor is used when an object is loaded from a persistent storage.
            // Do not place any code here.
        }

        public override void fromByteArray(ByteArray structure)
        {
            // Null is rejected before the length test, which would otherwise dereference
            // structure.bytes.
            if (structure == null){ throw new InvalidStructureException("Invalid SmpStatus structure", structure); }

            // 203 = 2 (ErrCode) + 7 descriptors × 24 + 33 configuration bytes; 275 adds 3 more
            // descriptors, 72 bytes. Any other length, shorter or longer, throws.
            if (structure.bytes.Length == 203 ||  structure.bytes.Length == 275)
            {
                // Reset so that parsing starts at byte 0 wherever the caller left the counter.
                structure.counter = 0;
                // Each value passes through its property setter, so timestamps are converted on
                // the way in.
                this.ErrCode = structure.read_u16_BE();
                // Main descriptor: max, current, then the last time before the start time, the
                // reverse of every other descriptor; toByteArray writes the same order.
                this.MainMaxRecs = structure.read_u32_BE();
                this.MainCurRecNo = (Int32)structure.read_u32_BE();
                //DateTime
                this.MainLastRecTime = structure.read_DateTime_BE();
                //DateTime
                this.MainStartRecTime = structure.read_DateTime_BE();
                // The profile descriptors follow, then log, PQ main, PQ event and meter, each read
                // as max, current, start time, last time.
                this.S_ProfileMaxRec = structure.read_u32_BE();
                this.S_ProfileCurRec = (Int32)structure.read_u32_BE();
                //DateTime
                this.S_ProfileStartRecTime = structure.read_DateTime_BE();
                //DateTime
                this.S_ProfileLastRecTime = structure.read_DateTime_BE();
                this.M_ProfileMaxRec = structure.read_u32_BE();
                this.M_ProfileCurRec = (Int32)structure.read_u32_BE();
                //DateTime
                this.M_ProfileStartRecTime = structure.read_DateTime_BE();
                //DateTime
                this.M_ProfileLastRecTime = structure.read_DateTime_BE();
                this.LogMaxRec = structure.read_u32_BE();
                this.LogCurRec = (Int32)structure.read_u32_BE();
                //DateTime
                this.LogStartRecTime = structure.read_DateTime_BE();
                //DateTime
                this.LogLastRecTime = structure.read_DateTime_BE();
                this.PQMainMaxRec = structure.read_u32_BE();
                this.PQMainCurRec = (Int32)structure.read_u32_BE();
                //DateTime
                this.PQMainStartRecTime = structure.read_DateTime_BE();
                //DateTime
                this.PQMainLastRecTime = structure.read_DateTime_BE();
                this.PQEventMaxRec = structure.read_u32_BE();
                this.PQEventCurRec = (Int32)structure.read_u32_BE();
                //DateTime
                this.PQEventStartRecTime = structure.read_DateTime_BE();
                //DateTime
                this.PQEventLastRecTime = structure.read_DateTime_BE();
                this.ElmerMaxRec = structure.read_u32_BE();
                this.ElmerCurRec = (Int32)structure.read_u32_BE();
                //DateTime
                this.ElmerStartRecTime = structure.read_DateTime_BE();
                //DateTime
                this.ElmerLastRecTime = structure.read_DateTime_BE();

                // The long layout inserts three more descriptors between the meter block and
                // ArcConfig.
                if (structure.bytes.Length == 275)
                {
                    // Same 24-byte shape as every other descriptor: max, current, start time, last
                    // time.
                    this.PMaxMaxRec = structure.read_u32_BE();
                    this.PMaxCurRec = (Int32)structure.read_u32_BE();
                    //DateTime
                    this.PMaxStartRecTime = structure.read_DateTime_BE();
                    //DateTime
                    this.PMaxLastRecTime = structure.read_DateTime_BE();

                    this.PQeventWaveMaxRec = structure.read_u32_BE();
                    this.PQeventWaveCurRec = (Int32)structure.read_u32_BE();
                    //DateTime
                    this.PQeventWaveStartRecTime = structure.read_DateTime_BE();
                    //DateTime
                    this.PQeventWaveLastRecTime = structure.read_DateTime_BE();

                    this.PQeventHalfWaveMaxRec = structure.read_u32_BE();
                    this.PQeventHalfWaveCurRec = (Int32)structure.read_u32_BE();
                    //DateTime
                    this.PQeventHalfWaveStartRecTime = structure.read_DateTime_BE();
                    //DateTime
                    this.PQeventHalfWaveLastRecTime = structure.read_DateTime_BE();

                }

                // counter now sits at 170 in the short layout or 242 in the long one, so the slice
                // up to counter + 33 ends at 203 or 275, the buffer length in each case.
                this.ArcConfig = new SmpArcConfig(structure.read_ByteArray(structure.counter, (UInt16)(structure.counter + 33)));
                
                return;
            }
            else
            {
                // A wrong-length buffer leaves every property untouched.
                throw new InvalidStructureException("Invalid SmpStatus structure", structure);
            }
        }

        /// <summary>
        /// Writes ErrCode and the main block, then the nine other archive blocks in the order
        /// fromByteArray reads them, then ArcConfig. 2 + 24 + 9*24 = 242 bytes come before ArcConfig.
        /// </summary>
        public override ByteArray toByteArray()
        {
            // Buffer for ErrCode and the ten descriptors; ArcConfig's bytes are joined with + at
            // the end instead of being appended.
            ByteArray but = new ByteArray(242);
            but.counter = 0;

            // Written first, matching the first two bytes that fromByteArray reads.
            but.append_u16_BE(ErrCode);
            but.append_u32_BE(MainMaxRecs);
            but.append_u32_BE((UInt32)MainCurRecNo);

            // The last time is written first, then the start time, the same order fromByteArray
            // reads for the main block.
            but.append_u64_BE(QUADETORTime.timeToMiliseconds(MainLastRecTime));
            but.append_u64_BE(QUADETORTime.timeToMiliseconds(MainStartRecTime));


            // Index i across these four arrays forms one descriptor; the arrays must list the
            // archives in fromByteArray's read order, S_ profile first and PQ event half-wave
            // last, or the values would come back in the wrong properties.
            UInt32[] maxRec = { S_ProfileMaxRec, M_ProfileMaxRec, LogMaxRec, PQMainMaxRec, PQEventMaxRec, ElmerMaxRec, PMaxMaxRec, PQeventWaveMaxRec, PQeventHalfWaveMaxRec };
            Int32[] curRec = { S_ProfileCurRec, M_ProfileCurRec, LogCurRec, PQMainCurRec, PQEventCurRec, ElmerCurRec, PMaxCurRec, PQeventWaveCurRec, PQeventHalfWaveCurRec };
            DateTime[] startTime = { S_ProfileStartRecTime, M_ProfileStartRecTime, LogStartRecTime, PQMainStartRecTime, PQEventStartRecTime, ElmerStartRecTime, PMaxStartRecTime, PQeventWaveStartRecTime, PQeventHalfWaveStartRecTime };
            DateTime[] lastTime = { S_ProfileLastRecTime, M_ProfileLastRecTime, LogLastRecTime, PQMainLastRecTime, PQEventLastRecTime, ElmerLastRecTime, PMaxLastRecTime, PQeventWaveLastRecTime, PQeventHalfWaveLastRecTime };

            // Always writes all nine descriptors, so the output follows the 275-byte layout even
            // for an object parsed from 203 bytes; the three extra descriptors then carry whatever
            // those properties hold.
            for (long i = 0; i < 9; i++)
            {
                but.append_u32_BE(maxRec[i]);
                // Casting the signed CurRec back to UInt32 keeps its bit pattern, so a value that
                // parsed as negative returns to its original wire value.
                but.append_u32_BE((UInt32)curRec[i]);
                but.append_u64_BE(QUADETORTime.timeToMiliseconds(startTime[i]));
                but.append_u64_BE(QUADETORTime.timeToMiliseconds(lastTime[i]));
            }
                    
            // The result length is 242 plus whatever ArcConfig.toByteArray returns; with a 33-byte
            // configuration that is 275, the long layout that fromByteArray accepts.
            return  (but + this.ArcConfig.toByteArray());
        }
    }
}
