/*
 * Reads a fixed 369-byte big-endian record into meter values and writes a shorter 224-byte form
 * back. fromByteArray checks the length, rewinds the buffer and reads every field in one fixed
 * order, with each value passing through its property setter and so through SetPropertyValue under
 * the property's name. toByteArray writes only the four ushort values, the sixteen three-element
 * arrays and three of the times, keeping their relative order. NonPersistent keeps XPO from
 * mapping this class to a table, so the object only carries data between a buffer and its callers.
 */
using System;
using System.Net.NetworkInformation;
using DevExpress.Xpo;
using QUADETOR.Remoting.Structures;
using QUADETOR.Types;

namespace QUADETOR.Structures.SMP
{
    [NonPersistent]
    public class SmpElmerActData : QuadetorStructure
    {
        #region Variables

        /// <summary>
        /// Read from byte 0 but not written back by toByteArray.
        /// </summary>
        private byte _recordAddress;  

        private ushort _MTN;	//! Instantanous NP electric meter related variables

        private ushort _MTNN;

        private ushort _MTP;	//! Instantanous PP electric meter related variables

        private ushort _MTPN;

        /// <summary>
        /// Every uint[] field is replaced by a new three-element array on each fromByteArray call;
        /// each stays null until then.
        /// </summary>
        private uint[] _I;	//! Instantanous 1/2 electric meter related variables

        private uint[] _E;

        private uint[] _L;

        private uint[] _C;

        private uint[] _IT;	//! Instantanous I,E,L,C electric meter accumulators

        private uint[] _ET;

        private uint[] _LT;

        private uint[] _CT;

        private uint[] _LM_I;	//! Last Midnight 1/2 electric meter values

        private uint[] _LM_E;

        private uint[] _LM_L;

        private uint[] _LM_C;

        private uint[] _LM_IT;	//! Last Midnight I,E,L,C electric meter accumulators

        private uint[] _LM_ET;

        private uint[] _LM_LT;

        private uint[] _LM_CT;

        private DateTime _Time;	//! Time of accumulation trough

        private DateTime _TimeClearElmer;

        /// <summary>
        /// Four rows of three entries, each entry a float paired with a time.
        /// </summary>
        private FloatMaxValueTime[][] _PavgMax;	//! P avg max and 1/2 min

        private DateTime _TimeClearPavgMax;

        #endregion


        #region Constructors

        /// <summary>
        /// Leaves all arrays and PavgMax null; toByteArray indexes the arrays, so they must be set
        /// before it is called.
        /// </summary>
        public SmpElmerActData()
        {
        }

        /// <summary>
        /// The session goes to the base constructor first, so the base is built with it before
        /// fromByteArray calls the setters.
        /// </summary>
        public SmpElmerActData(ByteArray structure, DevExpress.Xpo.Session session)
            : base(session)
        {
            fromByteArray(structure);
        }

        /// <summary>
        /// Parses without a session, using the base class's parameterless constructor.
        /// </summary>
        public SmpElmerActData(ByteArray structure)
        {
            fromByteArray(structure);
        }
        #endregion

        public override void fromByteArray(ByteArray structure)
        {
            // Expected size traced from the reads below: 1 + 4×2 + 16×3×4 + 2×8 + 12×(4+8) + 8 =
            // 369 bytes.
            ByteArray.checkNullAndLength(structure, "SmpElmerActData",(ushort)369);

            // Rewinding makes parsing start at byte 0 even if the buffer was read before; each
            // read then continues where the previous one stopped.
            structure.counter = 0;
            recordAddress = structure.read_u8();
            // The four ushort values occupy bytes 1 to 8.
            MTN = structure.read_u16_BE();
            MTNN = structure.read_u16_BE();
            MTP = structure.read_u16_BE();
            MTPN = structure.read_u16_BE();

            I = new uint[3];
            I[0] = structure.read_u32_BE();
            I[1] = structure.read_u32_BE();
            I[2] = structure.read_u32_BE();

            E = new uint[3];
            E[0] = structure.read_u32_BE();
            E[1] = structure.read_u32_BE();
            E[2] = structure.read_u32_BE();

            L = new uint[3];
            L[0] = structure.read_u32_BE();
            L[1] = structure.read_u32_BE();
            L[2] = structure.read_u32_BE();

            C = new uint[3];
            C[0] = structure.read_u32_BE();
            C[1] = structure.read_u32_BE();
            C[2] = structure.read_u32_BE();

            // IT, ET, LT and CT follow straight on from byte 57, so the order of these blocks
            // decides every later offset; moving one shifts all fields after it.
            IT = new uint[3];
            IT[0] = structure.read_u32_BE();
            IT[1] = structure.read_u32_BE();
            IT[2] = structure.read_u32_BE();

            ET = new uint[3];
            ET[0] = structure.read_u32_BE();
            ET[1] = structure.read_u32_BE();
            ET[2] = structure.read_u32_BE();

            LT = new uint[3];
            LT[0] = structure.read_u32_BE();
            LT[1] = structure.read_u32_BE();
            LT[2] = structure.read_u32_BE();

            CT = new uint[3];
            CT[0] = structure.read_u32_BE();
            CT[1] = structure.read_u32_BE();
            CT[2] = structure.read_u32_BE();

            // The last-midnight arrays follow at byte 105, again 12 bytes each, ending at byte
            // 200.
            LM_I = new uint[3];
            LM_I[0] = structure.read_u32_BE();
            LM_I[1] = structure.read_u32_BE();
            LM_I[2] = structure.read_u32_BE();

            LM_E = new uint[3];
            LM_E[0] = structure.read_u32_BE();
            LM_E[1] = structure.read_u32_BE();
            LM_E[2] = structure.read_u32_BE();

            LM_L = new uint[3];
            LM_L[0] = structure.read_u32_BE();
            LM_L[1] = structure.read_u32_BE();
            LM_L[2] = structure.read_u32_BE();

            LM_C = new uint[3];
            LM_C[0] = structure.read_u32_BE();
            LM_C[1] = structure.read_u32_BE();
            LM_C[2] = structure.read_u32_BE();

            LM_IT = new uint[3];
            LM_IT[0] = structure.read_u32_BE();
            LM_IT[1] = structure.read_u32_BE();
            LM_IT[2] = structure.read_u32_BE();

            LM_ET = new uint[3];
            LM_ET[0] = structure.read_u32_BE();
            LM_ET[1] = structure.read_u32_BE();
            LM_ET[2] = structure.read_u32_BE();

            LM_LT = new uint[3];
            LM_LT[0] = structure.read_u32_BE();
            LM_LT[1] = structure.read_u32_BE();
            LM_LT[2] = structure.read_u32_BE();

            LM_CT = new uint[3];
            LM_CT[0] = structure.read_u32_BE();
            LM_CT[1] = structure.read_u32_BE();
            LM_CT[2] = structure.read_u32_BE();

            // Times are 64-bit big-endian millisecond counts converted by QUADETORTime.
            Time = Types.QUADETORTime.milisecondsToTime(structure.read_u64_BE());
            // TimeClearElmer sits at byte 209, right after Time at byte 201.
            TimeClearElmer = Types.QUADETORTime.milisecondsToTime(structure.read_u64_BE());

            // Each row is allocated before filling, since new FloatMaxValueTime[4][] creates only
            // the outer array.
            PavgMax = new FloatMaxValueTime[4][];
            for (int i = 0; i < 4; i++)
                PavgMax[i] = new FloatMaxValueTime[3];

            // Entries are read row by row from byte 217, y outer and ph inner, so entry [1][0]
            // starts at 217 + 3×12 = 253.
            for (int y = 0; y < 4; y++)
            {
                for (int ph = 0; ph < 3; ph++)
                {
                    // C# evaluates arguments left to right, so the 4-byte float is read before its
                    // 8-byte time, matching the record order.
                    PavgMax[y][ph] = new FloatMaxValueTime(structure.read_float_be(), Types.QUADETORTime.milisecondsToTime(structure.read_u64_BE()));
                }
            }

            // The last field, at bytes 361 to 368.
            TimeClearPavgMax = Types.QUADETORTime.milisecondsToTime(structure.read_u64_BE());
        }
        #region Properties

        public byte recordAddress
        {
            get { return _recordAddress; }
            // Each setter passes its own property name to SetPropertyValue together with a
            // reference to its backing field.
            set { SetPropertyValue<byte>("recordAddress", ref _recordAddress, value); }
        }

        public ushort MTN
        {
            get { return _MTN; }
            set { SetPropertyValue<ushort>("MTN", ref _MTN, value); }
        }

        public ushort MTNN
        {
            get { return _MTNN; }
            set { SetPropertyValue<ushort>("MTNN", ref _MTNN, value); }
        }

        public ushort MTP
        {
            get { return _MTP; }
            set { SetPropertyValue<ushort>("MTP", ref _MTP, value); }
        }

        public ushort MTPN
        {
            get { return _MTPN; }
            set { SetPropertyValue<ushort>("MTPN", ref _MTPN, value); }
        }

        /// <summary>
        /// Array getters hand out the stored array itself, so writing an element changes this
        /// object without going through SetPropertyValue.
        /// </summary>
        public uint[] I
        {
            get { return _I; }
            set { SetPropertyValue<uint[]>("I", ref _I, value); }
        }

        public uint[] E
        {
            get { return _E; }
            set { SetPropertyValue<uint[]>("E", ref _E, value); }
        }

        public uint[] L
        {
            get { return _L; }
            set { SetPropertyValue<uint[]>("L", ref _L, value); }
        }

        public uint[] C
        {
            get { return _C; }
            set { SetPropertyValue<uint[]>("C", ref _C, value); }
        }

        public uint[] IT
        {
            get { return _IT; }
            set { SetPropertyValue<uint[]>("IT", ref _IT, value); }
        }

        public uint[] ET
        {
            get { return _ET; }
            set { SetPropertyValue<uint[]>("ET", ref _ET, value); }
        }

        public uint[] LT
        {
            get { return _LT; }
            set { SetPropertyValue<uint[]>("LT", ref _LT, value); }
        }

        public uint[] CT
        {
            get { return _CT; }
            set { SetPropertyValue<uint[]>("CT", ref _CT, value); }
        }

        public uint[] LM_I
        {
            get { return _LM_I; }
            set { SetPropertyValue<uint[]>("LM_I", ref _LM_I, value); }
        }

        public uint[] LM_E
        {
            get { return _LM_E; }
            set { SetPropertyValue<uint[]>("LM_E", ref _LM_E, value); }
        }

        public uint[] LM_L
        {
            get { return _LM_L; }
            set { SetPropertyValue<uint[]>("LM_L", ref _LM_L, value); }
        }

        public uint[] LM_C
        {
            get { return _LM_C; }
            set { SetPropertyValue<uint[]>("LM_C", ref _LM_C, value); }
        }

        public uint[] LM_IT
        {
            get { return _LM_IT; }
            set { SetPropertyValue<uint[]>("LM_IT", ref _LM_IT, value); }
        }

        public uint[] LM_ET
        {
            get { return _LM_ET; }
            set { SetPropertyValue<uint[]>("LM_ET", ref _LM_ET, value); }
        }

        public uint[] LM_LT
        {
            get { return _LM_LT; }
            set { SetPropertyValue<uint[]>("LM_LT", ref _LM_LT, value); }
        }

        public uint[] LM_CT
        {
            get { return _LM_CT; }
            set { SetPropertyValue<uint[]>("LM_CT", ref _LM_CT, value); }
        }

        public DateTime Time
        {
            get { return _Time; }
            set { SetPropertyValue<DateTime>("Time", ref _Time, value); }
        }

        public DateTime TimeClearElmer
        {
            get { return _TimeClearElmer; }
            set { SetPropertyValue<DateTime>("TimeClearElmer", ref _TimeClearElmer, value); }
        }

        /// <summary>
        /// The same holds for the jagged array: its rows and entries can be replaced in place.
        /// </summary>
        public FloatMaxValueTime[][] PavgMax
        {
            get { return _PavgMax; }
            set { SetPropertyValue<FloatMaxValueTime[][]>("PavgMax", ref _PavgMax, value); }
        }

        public DateTime TimeClearPavgMax
        {
            get { return _TimeClearPavgMax; }
            set { SetPropertyValue<DateTime>("TimeClearPavgMax", ref _TimeClearPavgMax, value); }
        }
        #endregion

        #region ToByteArray

        /// <summary>
        /// Writes a different layout from the one fromByteArray reads: recordAddress and PavgMax
        /// are left out and TimeClearPavgMax follows TimeClearElmer directly, so the output is not
        /// in the 369-byte form fromByteArray expects.
        /// </summary>
        public override ByteArray toByteArray()
        {
            // The appended fields total 2 * 4 + 48 * 4 + 3 * 8 = 224 bytes.
            ByteArray str = new ByteArray((ushort)224);
                               
            // The first field written is MTN; no recordAddress byte comes before it.
            str.append_u16_BE(MTN);
            str.append_u16_BE(MTNN);
            str.append_u16_BE(MTP);
            str.append_u16_BE(MTPN);

            // Arrays go out in the same block and element order as they are read, filling bytes 8
            // to 199 of the output.
            str.append_u32_BE(I[0]);
            str.append_u32_BE(I[1]);
            str.append_u32_BE(I[2]);

            str.append_u32_BE(E[0]);
            str.append_u32_BE(E[1]);
            str.append_u32_BE(E[2]);

            str.append_u32_BE(L[0]);
            str.append_u32_BE(L[1]);
            str.append_u32_BE(L[2]);

            str.append_u32_BE(C[0]);
            str.append_u32_BE(C[1]);
            str.append_u32_BE(C[2]);

            str.append_u32_BE(IT[0]);
            str.append_u32_BE(IT[1]);
            str.append_u32_BE(IT[2]);

            str.append_u32_BE(ET[0]);
            str.append_u32_BE(ET[1]);
            str.append_u32_BE(ET[2]);

            str.append_u32_BE(LT[0]);
            str.append_u32_BE(LT[1]);
            str.append_u32_BE(LT[2]);

            str.append_u32_BE(CT[0]);
            str.append_u32_BE(CT[1]);
            str.append_u32_BE(CT[2]);

            str.append_u32_BE(LM_I[0]);
            str.append_u32_BE(LM_I[1]);
            str.append_u32_BE(LM_I[2]);

            str.append_u32_BE(LM_E[0]);
            str.append_u32_BE(LM_E[1]);
            str.append_u32_BE(LM_E[2]);

            str.append_u32_BE(LM_L[0]);
            str.append_u32_BE(LM_L[1]);
            str.append_u32_BE(LM_L[2]);

            str.append_u32_BE(LM_C[0]);
            str.append_u32_BE(LM_C[1]);
            str.append_u32_BE(LM_C[2]);

            str.append_u32_BE(LM_IT[0]);
            str.append_u32_BE(LM_IT[1]);
            str.append_u32_BE(LM_IT[2]);

            str.append_u32_BE(LM_ET[0]);
            str.append_u32_BE(LM_ET[1]);
            str.append_u32_BE(LM_ET[2]);

            str.append_u32_BE(LM_LT[0]);
            str.append_u32_BE(LM_LT[1]);
            str.append_u32_BE(LM_LT[2]);

            str.append_u32_BE(LM_CT[0]);
            str.append_u32_BE(LM_CT[1]);
            str.append_u32_BE(LM_CT[2]);

            // Times are converted back to millisecond counts and fill the last 24 bytes.
            str.append_u64_BE(QUADETORTime.timeToMiliseconds(Time));
            str.append_u64_BE(QUADETORTime.timeToMiliseconds(TimeClearElmer));
            str.append_u64_BE(QUADETORTime.timeToMiliseconds(TimeClearPavgMax));

            return str;
        }
        #endregion
    }
}
