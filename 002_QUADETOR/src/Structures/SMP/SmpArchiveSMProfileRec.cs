/*
 * Models one fixed-length archive record of periodic electrical readings as an XPO object that is
 * never stored by XPO, and converts it to and from its big-endian byte form. `getRangeBase` walks
 * a list of long answer messages and slices each into consecutive records of `getArcLen()` bytes.
 * Each slice goes to the constructor together with the message's status block. The constructor
 * stores the profile flag and then calls `fromByteArray`, which checks the bytes and reads the
 * fields in a fixed order. `toByteArray` writes that same order back out, so the two methods must
 * stay in step field for field.
 */
using QUADETOR.Lib;
using QUADETOR.Types;
using DevExpress.Xpo;
using System.Collections.Generic;
using QUADETOR.Communication;
using System;

namespace QUADETOR.Structures.SMP
{
    [NonPersistent]
#pragma warning disable CS0659
    public class SmpArchiveSMProfileRec : SmpArchiveBase
#pragma warning restore CS0659
    {
        /// <summary>
        /// Records are taken as 600 units apart, from 10 * 60.
        /// </summary>
        public override int GetRecordPeriod() { return 10 * 60; }

        /// <summary>
        /// A record covers a single instant, so the range starts and ends at `TimeN`.
        /// </summary>
        public override DateRange GetDateRange() { return new DateRange(this.TimeN, this.TimeN); }
        #region Variables Declaration
        /// <summary>
        /// Backing fields for the properties below, declared in the same order as the byte layout.
        /// </summary>
        DateTime _Time;        
        UInt16 _ULN1;
        UInt16 _ULN2;
        UInt16 _ULN3;
        UInt16 _ULN4;
        UInt16 _ULL1;
        UInt16 _ULL2;
        UInt16 _ULL3;
        UInt16 _I1;
        UInt16 _I2;
        UInt16 _I3;
        UInt16 _I4;
        UInt16 _f;
        UInt16 _analog;
        float _P1;
        float _P2;
        float _P3;
        float _threeP;
        float _P4;
        float _Q1;
        float _Q2;
        float _Q3;
        float _threeQ;
        float _Q4;
        float _S1;
        float _S2;
        float _S3;
        float _threeS;
        float _S4;
        byte _PFLCount;
        byte _MinCycleDuration;
        UInt16 _minute;
        bool _SxMProfile;
        #endregion

        #region Atributos

        /// <summary>
        /// `TimeN` and `SxMProfileN` carry `[NonPersistent]`, so XPO leaves them out of storage
        /// even if the class attribute were removed.
        /// </summary>
        [NonPersistent]
        public DateTime TimeN { get { return _Time; } set { _Time = value; } }
        public UInt16 ULN1 { get { return _ULN1; } set { _ULN1 = value; } }
        public UInt16 ULN2 { get { return _ULN2; } set { _ULN2 = value; } }
        public UInt16 ULN3 { get { return _ULN3; } set { _ULN3 = value; } }
        public UInt16 ULN4 { get { return _ULN4; } set { _ULN4 = value; } }
        public UInt16 ULL1 { get { return _ULL1; } set { _ULL1 = value; } }
        public UInt16 ULL2 { get { return _ULL2; } set { _ULL2 = value; } }
        public UInt16 ULL3 { get { return _ULL3; } set { _ULL3 = value; } }
        public UInt16 I1 { get { return _I1; } set { _I1 = value; } }
        public UInt16 I2 { get { return _I2; } set { _I2 = value; } }
        public UInt16 I3 { get { return _I3; } set { _I3 = value; } }
        public UInt16 I4 { get { return _I4; } set { _I4 = value; } }
        public UInt16 f { get { return _f; } set { _f = value; } }
        public UInt16 analog { get { return _analog; } set { _analog = value; } }
        public float P1 { get { return _P1; } set { _P1 = value; } }
        public float P2 { get { return _P2; } set { _P2 = value; } }
        public float P3 { get { return _P3; } set { _P3 = value; } }
        public float threeP { get { return _threeP; } set { _threeP = value; } }
        public float P4 { get { return _P4; } set { _P4 = value; } }
        public float Q1 { get { return _Q1; } set { _Q1 = value; } }
        public float Q2 { get { return _Q2; } set { _Q2 = value; } }
        public float Q3 { get { return _Q3; } set { _Q3 = value; } }
        public float threeQ { get { return _threeQ; } set { _threeQ = value; } }
        public float Q4 { get { return _Q4; } set { _Q4 = value; } }
        public float S1 { get { return _S1; } set { _S1 = value; } }
        public float S2 { get { return _S2; } set { _S2 = value; } }
        public float S3 { get { return _S3; } set { _S3 = value; } }
        public float threeS { get { return _threeS; } set { _threeS = value; } }
        public float S4 { get { return _S4; } set { _S4 = value; } }
        public byte PFLCount { get { return _PFLCount; } set { _PFLCount = value; } }
        public byte MinCycleDuration { get { return _MinCycleDuration; } set { _MinCycleDuration = value; } }
        public UInt16 minute { get { return _minute; } set { _minute = value; } }
        [NonPersistent]
        public bool SxMProfileN { get { return _SxMProfile; } set { _SxMProfile = value; } }

        #endregion

        #region Structure implementation
        /// <summary>
        /// Total record size in bytes. The type byte and fields written by `toByteArray` before
        /// `genCrc` take 99 of these 101 bytes: 1 + 8 + 13×2 + 15×4 + 2×1 + 2. `getRangeBase` also
        /// uses this value as its slice length.
        /// </summary>
        public override UInt16 getArcLen()
        {
            return 101;
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Empty constructors serve XPO and `getRangeBase`, which builds a throwaway instance only
        /// to ask for the record length.
        /// </summary>
        public SmpArchiveSMProfileRec(Session session) : base(session) { }
        public SmpArchiveSMProfileRec() { }
        public SmpArchiveSMProfileRec(ByteArray baseStatus, ByteArray data, bool SxMProfile, Session session)
            : base(baseStatus, session)
        {
            // The flag is set before parsing because it does not come from the bytes;
            // `toByteArray` never writes it either.
            SxMProfileN = SxMProfile;
            fromByteArray(data);
        }

        public SmpArchiveSMProfileRec(ByteArray baseStatus, ByteArray structure, bool SxMProfile)
            : base(baseStatus)
        {
            SxMProfileN = SxMProfile;
            fromByteArray(structure);
        }
        #endregion

        #region ToFromByteArray
        /// <summary>
        /// Reads fields in exactly the order `toByteArray` appends them; any added or reordered
        /// field must change both methods and `getArcLen`.
        /// </summary>
        public override void fromByteArray(ByteArray data)
        {
            // Validation runs on the whole buffer before any field is read, so a rejected buffer
            // leaves the fields unset.
            checkZeroAndCRC(data);
            // Offset 1 skips the leading type byte, which `toByteArray` writes as 0.
            data.counter = 1;
            // The 8-byte big-endian count is turned into a `DateTime` through `QUADETORTime`, the
            // inverse of the conversion `toByteArray` uses.
            TimeN = QUADETORTime.milisecondsToTime(data.read_u64_BE());
            ULN1 = data.read_u16_BE();
            ULN2 = data.read_u16_BE();
            ULN3 = data.read_u16_BE();
            ULN4 = data.read_u16_BE();
            ULL1 = data.read_u16_BE();
            ULL2 = data.read_u16_BE();
            ULL3 = data.read_u16_BE();
            I1 = data.read_u16_BE();
            I2 = data.read_u16_BE();
            I3 = data.read_u16_BE();
            I4 = data.read_u16_BE();
            f = data.read_u16_BE();
            analog = data.read_u16_BE();
            P1 = data.read_float_be();
            P2 = data.read_float_be();
            P3 = data.read_float_be();
            threeP = data.read_float_be();
            P4 = data.read_float_be();
            Q1 = data.read_float_be();
            Q2 = data.read_float_be();
            Q3 = data.read_float_be();
            threeQ = data.read_float_be();
            Q4 = data.read_float_be();
            S1 = data.read_float_be();
            S2 = data.read_float_be();
            S3 = data.read_float_be();
            threeS = data.read_float_be();
            S4 = data.read_float_be();
            // Two single bytes follow the floats, then a final 16-bit value.
            PFLCount = data.read_u8();
            MinCycleDuration = data.read_u8();
            minute = data.read_u16_BE();
        }

        public override ByteArray toByteArray()
        {
            // The buffer is sized to the full record length, and `counter` starts at 0 so appends
            // begin at the type byte.
            ByteArray b = new ByteArray(getArcLen());
            b.counter = 0;
            b.append_u8(0); // type
            b.append_u64_BE(QUADETORTime.timeToMiliseconds(this.TimeN));
            b.append_u16_BE(this.ULN1);
            b.append_u16_BE(this.ULN2);
            b.append_u16_BE(this.ULN3);
            b.append_u16_BE(this.ULN4);
            b.append_u16_BE(this.ULL1);
            b.append_u16_BE(this.ULL2);
            b.append_u16_BE(this.ULL3);
            b.append_u16_BE(this.I1);
            b.append_u16_BE(this.I2);
            b.append_u16_BE(this.I3);
            b.append_u16_BE(this.I4);
            b.append_u16_BE(this.f);
            b.append_u16_BE(this.analog);
            b.append_float_be(this.P1);        
            b.append_float_be(this.P2);        
            b.append_float_be(this.P3);        
            b.append_float_be(this.threeP);            
            b.append_float_be(this.P4);            
            b.append_float_be(this.Q1);        
            b.append_float_be(this.Q2);        
            b.append_float_be(this.Q3);        
            b.append_float_be(this.threeQ);            
            b.append_float_be(this.Q4);            
            b.append_float_be(this.S1);        
            b.append_float_be(this.S2);        
            b.append_float_be(this.S3);        
            b.append_float_be(this.threeS);            
            b.append_float_be(this.S4);            
            b.append_u8(this.PFLCount);
            b.append_u8(this.MinCycleDuration);
            b.append_u16_BE(this.minute);
            // `genCrc` is called only after every field is appended.
            b.genCrc();
            return b;
        }
        #endregion

        #region Get List from message
        /// <summary>
        /// Returns parsed records from all answers in message order, skipping any record that
        /// throws `InvalidStructureException` and tallying those on `DR`.
        /// </summary>
        public static List<SmpArchiveBase> getRangeBase(List<MessageQuadetorLong> answers, bool SxMProfile, DownloadRequest DR)
        {
            List<SmpArchiveBase> list = new List<SmpArchiveBase>();
            // The slice length comes from `getArcLen`, so the loop below stays in step with the
            // record layout.
            UInt16 archiveLen = new SmpArchiveSMProfileRec().getArcLen();
            foreach (MessageQuadetorLong ml in answers)
            {
                try
                {
                    // Messages under 20 bytes are dropped silently, since records start at byte
                    // 19.
                    if (ml.bytes.Length < 20) continue;
                    ByteArray baseStatus = ml.read_ByteArray(4, 19);
                    // Record data begins at byte 19, after the status block read just above.
                    ml.counter = 19;
                    // Integer division drops any trailing partial record. For example, a
                    // `messageLength` of 217 gives (217 + 4 − 19) / 101 = 202 / 101 = 2 records.
                    for (int i = 0; i < ((ml.messageLength + 4 - 19) / archiveLen); i++)
                    {
                        try
                        {
                            // Every record from one message shares the same `baseStatus`.
                            list.Add(new SmpArchiveSMProfileRec(baseStatus, ml.read_ByteArray(archiveLen), SxMProfile));
                        }
                        catch (InvalidStructureException e)
                        { 
                            // An `"EMPTY"` message counts as an empty region; any other failure
                            // counts as a bad record. Either way the loop goes on to the next
                            // slice.
                            if (e.Message != "EMPTY")
                            {
                                // The logged record number is `archiveStartAddress + i`, and `i`
                                // restarts at 0 for each message.
                                log.Error("invalid archive structure   Rec:[" + (DR.archiveStartAddress + i) + "]");
                                log.Debug(e);
                                DR.BadRecords++;
                            }
                            else { DR.EmptyRecords++; log.Info("Empty region.  Rec:[" + (DR.archiveStartAddress + i) + "]"); }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any other exception abandons the rest of this message but keeps records
                    // already added, and is logged only at debug level.
                    log.Debug(e.Message);
                }
            }
            return list;
        }

        #endregion

        /// <summary>
        /// One log4net logger shared by all instances, named after this type.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(SmpArchiveSMProfileRec));
    }
}
