/*
 * Maps a block of settings and limits to and from big-endian bytes in two layouts. One is 310
 * bytes; the other is 316 bytes, with a time interval after the setup word and two trigger values
 * at the end. fromByteArray picks the layout from the length and records it in MessageVerzion, and
 * toByteArray then writes the same layout back. Most values sit behind XPO properties that report
 * changes through SetPropertyValue. CheckToZeroes and SetDefaultValues replace an all-zero block
 * with built-in defaults.
 */
using QUADETOR.Communication;

namespace QUADETOR.Structures.SMP
{
    [DevExpress.Xpo.NonPersistent]
    public class SmpPqSettings : QuadetorStructure
    {
        /// <summary>
        /// After parsing this is -1, 0 or 1: 0 for the 310-byte layout and 1 for the 316-byte one.
        /// It starts at 0, so an object not built from bytes serializes in the 310-byte layout.
        /// </summary>
        public int MessageVerzion;
        /// <summary>
        /// Carried only in the 316-byte layout; parsing a 310-byte block leaves it at 10 or at
        /// whatever it held before.
        /// </summary>
        public ushort TimeInterval = 10;
        uint _pqSetup;
        ushort _f_allLowBand;
        ushort _f_allHighBand;
        ushort _f_mostLowBand;
        ushort _f_mostHighBand;

        ushort _U_allLowBand;
        ushort _U_allHighBand;
        ushort _U_mostLowBand;
        ushort _U_mostHighBand;

        ushort _dU_minSpeed;
        ushort _dU_minDifference;
        ushort _dU_hysteresis;
        ushort _dU_endTime;
        /// <summary>
        /// Has four entries when parsed. toByteArray indexes [0] to [3] whenever the array is
        /// non-null, so a shorter non-null array makes serialization throw.
        /// </summary>
        ushort[] _dU_diffClasses;

        ushort _Pst_mostLimit;
        ushort _Plt_mostLimit;
        ushort _THDU_Limit;
        /// <summary>
        /// Each has 64 entries when parsed or defaulted; serialization reads all 64 from both
        /// arrays when both are non-null.
        /// </summary>
        ushort[] _harm_Limit;
        ushort[] _interharm_Limit;

        ushort _UNB_U_allLimit;
        ushort _UNB_U_mostLimit;

        ushort _dipLimit;
        ushort _swellLimit;
        ushort _powerFailLimit;
        ushort _hysteresis;
        /// <summary>
        /// Public fields carried only in the 316-byte layout, set without change notification.
        /// </summary>
        public ushort WaveEnvelopeTrigger;
        public ushort TRMSFloatingTrigger;

        /// <summary>
        /// Returns the 310-byte layout size: a 4-byte setup word plus 153 two-byte values (16 band
        /// and change values, 3 limits, 2 × 64 array entries and 6 trailing limits). The 316-byte
        /// layout adds 2 bytes of time interval and 4 bytes of triggers.
        /// </summary>
        public static ushort GetLength()
        {
            return 310;
        }

        /// <summary>
        /// CheckToZeroes sets this to whether its last check found an all-zero block; while it is
        /// true, CheckToZeroes does nothing.
        /// </summary>
        [DevExpress.Xpo.NonPersistent]
        public bool Zeroes;
        [DevExpress.Xpo.NonPersistent]
        public float NomU = 230;

        /// <summary>
        /// The session constructors attach the object to an XPO session through the base class; the
        /// other constructors build it without one.
        /// </summary>
        public SmpPqSettings(DevExpress.Xpo.Session session) : base(session) { }
        public SmpPqSettings() { }
        public SmpPqSettings(ByteArray structure)
        {
            fromByteArray(structure);
        }

        public SmpPqSettings(ByteArray structure, DevExpress.Xpo.Session session)
            : base(session)
        {
            fromByteArray(structure);
        }
        /// <summary>
        /// The length alone selects the layout: exactly 310 or 316 bytes. Null or any other length
        /// throws before any field is set, and a wrong length leaves MessageVerzion at -1.
        /// </summary>
        public override void fromByteArray(ByteArray structure)
        {
            if (structure == null)
                throw new InvalidStructureException("SmpPqSettings", structure);
            MessageVerzion = -1;
            if (structure.bytes.Length == 310)
                MessageVerzion = 0;
            if (structure.bytes.Length == 316)
                MessageVerzion = 1;
            if (MessageVerzion == -1)
                throw new InvalidStructureException("SmpPqSettings", structure);
            // Resets the read position, so decoding starts at byte 0 whatever earlier reads of
            // this ByteArray advanced it to.
            structure.counter = 0;
            pqSetup = structure.read_u32_BE();
            // In the 316-byte layout the time interval sits right after the 4-byte setup word,
            // shifting every later field by 2 bytes.
            if (MessageVerzion > 0)
                TimeInterval = structure.read_u16_BE();
            f_allLowBand = structure.read_u16_BE();
            f_allHighBand = structure.read_u16_BE();
            f_mostLowBand = structure.read_u16_BE();
            f_mostHighBand = structure.read_u16_BE();

            U_allLowBand = structure.read_u16_BE();
            U_allHighBand = structure.read_u16_BE();
            U_mostLowBand = structure.read_u16_BE();
            U_mostHighBand = structure.read_u16_BE();

            dU_minSpeed = structure.read_u16_BE();
            dU_minDifference = structure.read_u16_BE();
            dU_hysteresis = structure.read_u16_BE();
            dU_endTime = structure.read_u16_BE();
            // Each parse allocates fresh arrays, which replace any previously assigned instances
            // rather than being written into.
            dU_diffClasses = new ushort[4];
            dU_diffClasses[0] = structure.read_u16_BE();
            dU_diffClasses[1] = structure.read_u16_BE();
            dU_diffClasses[2] = structure.read_u16_BE();
            dU_diffClasses[3] = structure.read_u16_BE();

            Pst_mostLimit = structure.read_u16_BE();
            Plt_mostLimit = structure.read_u16_BE();
            THDU_Limit = structure.read_u16_BE();
            harm_Limit = new ushort[64];
            for (int i = 0; i < 64; i++)
                harm_Limit[i] = structure.read_u16_BE();
            interharm_Limit = new ushort[64];
            for (int i = 0; i < 64; i++)
                interharm_Limit[i] = structure.read_u16_BE();
            UNB_U_allLimit = structure.read_u16_BE();
            UNB_U_mostLimit = structure.read_u16_BE();
            dipLimit = structure.read_u16_BE();
            swellLimit = structure.read_u16_BE();
            powerFailLimit = structure.read_u16_BE();
            hysteresis = structure.read_u16_BE();
            // The two triggers are the last 4 bytes of the 316-byte layout; a 310-byte block
            // leaves their previous values in place.
            if (MessageVerzion > 0)
            {
                WaveEnvelopeTrigger = structure.read_u16_BE();
                TRMSFloatingTrigger = structure.read_u16_BE();
            }
        }
        /// <summary>
        /// Each property stores through XPO's SetPropertyValue, which assigns the backing field and
        /// raises a change notification.
        /// </summary>
        public uint pqSetup { get { return _pqSetup; } set { SetPropertyValue("pqSetup", ref _pqSetup, value); } }

        public ushort f_allLowBand { get { return _f_allLowBand; } set { SetPropertyValue("f_allLowBand", ref _f_allLowBand, value); } }
        public ushort f_allHighBand { get { return _f_allHighBand; } set { SetPropertyValue("f_allHighBand", ref _f_allHighBand, value); } }
        public ushort f_mostLowBand { get { return _f_mostLowBand; } set { SetPropertyValue("f_mostLowBand", ref _f_mostLowBand, value); } }
        public ushort f_mostHighBand { get { return _f_mostHighBand; } set { SetPropertyValue("f_mostHighBand", ref _f_mostHighBand, value); } }


        public ushort U_allLowBand { get { return _U_allLowBand; } set { SetPropertyValue("U_allLowBand", ref _U_allLowBand, value); } }
        public ushort U_allHighBand { get { return _U_allHighBand; } set { SetPropertyValue("U_allHighBand", ref _U_allHighBand, value); } }
        public ushort U_mostLowBand { get { return _U_mostLowBand; } set { SetPropertyValue("U_mostLowBand", ref _U_mostLowBand, value); } }
        public ushort U_mostHighBand { get { return _U_mostHighBand; } set { SetPropertyValue("U_mostHighBand", ref _U_mostHighBand, value); } }


        public ushort dU_minSpeed { get { return _dU_minSpeed; } set { SetPropertyValue("dU_minSpeed", ref _dU_minSpeed, value); } }
        public ushort dU_minDifference { get { return _dU_minDifference; } set { SetPropertyValue("dU_minDifference", ref _dU_minDifference, value); } }
        public ushort dU_hysteresis { get { return _dU_hysteresis; } set { SetPropertyValue("dU_hysteresis", ref _dU_hysteresis, value); } }
        public ushort dU_endTime { get { return _dU_endTime; } set { SetPropertyValue("dU_endTime", ref _dU_endTime, value); } }
        /// <summary>
        /// The arrays are marked NonPersistent, so XPO does not store them with the object.
        /// </summary>
        [DevExpress.Xpo.NonPersistent]
        public ushort[] dU_diffClasses { get { return _dU_diffClasses; } set { SetPropertyValue("dU_diffClasses", ref _dU_diffClasses, value); } }
        public ushort Pst_mostLimit { get { return _Pst_mostLimit; } set { SetPropertyValue("Pst_mostLimit", ref _Pst_mostLimit, value); } }
        public ushort Plt_mostLimit { get { return _Plt_mostLimit; } set { SetPropertyValue("Plt_mostLimit", ref _Plt_mostLimit, value); } }
        public ushort THDU_Limit { get { return _THDU_Limit; } set { SetPropertyValue("THDU_Limit", ref _THDU_Limit, value); } }
        [DevExpress.Xpo.NonPersistent]
        public ushort[] harm_Limit { get { return _harm_Limit; } set { SetPropertyValue("harm_Limit", ref _harm_Limit, value); } }
        [DevExpress.Xpo.NonPersistent]
        public ushort[] interharm_Limit { get { return _interharm_Limit; } set { SetPropertyValue("interharm_Limitt", ref _interharm_Limit, value); } }


        public ushort UNB_U_allLimit { get { return _UNB_U_allLimit; } set { SetPropertyValue("UNB_U_allLimit", ref _UNB_U_allLimit, value); } }
        public ushort UNB_U_mostLimit { get { return _UNB_U_mostLimit; } set { SetPropertyValue("UNB_U_mostLimit", ref _UNB_U_mostLimit, value); } }

        public ushort dipLimit { get { return _dipLimit; } set { SetPropertyValue("dipLimit", ref _dipLimit, value); } }
        public ushort swellLimit { get { return _swellLimit; } set { SetPropertyValue("swellLimit", ref _swellLimit, value); } }
        public ushort powerFailLimit { get { return _powerFailLimit; } set { SetPropertyValue("powerFailLimit", ref _powerFailLimit, value); } }
        public ushort hysteresis { get { return _hysteresis; } set { SetPropertyValue("hysteresis", ref _hysteresis, value); } }

        /// <summary>
        /// Writes fields in the same order fromByteArray reads them. The size comes from
        /// MessageVerzion: 310 bytes for 0 and 316 otherwise, while the optional fields are
        /// appended only when it is above 0.
        /// </summary>
        public override ByteArray toByteArray()
        {
            ByteArray structure = new ByteArray((ushort)((MessageVerzion == 0) ? 310 : 316));
            structure.append_u32_BE(pqSetup);
            if (MessageVerzion > 0)
                structure.append_u16_BE(TimeInterval);
            structure.append_u16_BE(f_allLowBand);
            structure.append_u16_BE(f_allHighBand);
            structure.append_u16_BE(f_mostLowBand);
            structure.append_u16_BE(f_mostHighBand);
            structure.append_u16_BE(U_allLowBand);
            structure.append_u16_BE(U_allHighBand);
            structure.append_u16_BE(U_mostLowBand);
            structure.append_u16_BE(U_mostHighBand);
            structure.append_u16_BE(dU_minSpeed);
            structure.append_u16_BE(dU_minDifference);
            structure.append_u16_BE(dU_hysteresis);
            structure.append_u16_BE(dU_endTime);
            // A null diffClasses array is written as four zero values, so the offsets of the later
            // fields stay fixed.
            if (dU_diffClasses != null)
                structure.append_u16_BE(dU_diffClasses[0]);
            else
                structure.append_u16_BE((short)0);
            if (dU_diffClasses != null)
                structure.append_u16_BE(dU_diffClasses[1]);
            else
                structure.append_u16_BE((short)0);
            if (dU_diffClasses != null)
                structure.append_u16_BE(dU_diffClasses[2]);
            else
                structure.append_u16_BE((short)0);
            if (dU_diffClasses != null)
                structure.append_u16_BE(dU_diffClasses[3]);
            else
                structure.append_u16_BE((short)0);
            structure.append_u16_BE(Pst_mostLimit);
            structure.append_u16_BE(Plt_mostLimit);
            structure.append_u16_BE(THDU_Limit);
            // Both harmonic arrays must be non-null for either to be written; if one of them is
            // null, all 128 values go out as zeros.
            if (harm_Limit != null && interharm_Limit != null)
            {
                for (int i = 0; i < 64; i++)
                    structure.append_u16_BE(harm_Limit[i]);
                for (int i = 0; i < 64; i++)
                    structure.append_u16_BE(interharm_Limit[i]);
            }
            else
            {
                for (int i = 0; i < 64; i++)
                    structure.append_u16_BE((short)0);
                for (int i = 0; i < 64; i++)
                    structure.append_u16_BE((short)0);
            }
            structure.append_u16_BE(UNB_U_allLimit);
            structure.append_u16_BE(UNB_U_mostLimit);
            structure.append_u16_BE(dipLimit);
            structure.append_u16_BE(swellLimit);
            structure.append_u16_BE(powerFailLimit);
            structure.append_u16_BE(hysteresis);
            // Mirrors the parse: the triggers are appended only for the 316-byte layout, so a
            // round trip keeps the received length.
            if (MessageVerzion > 0)
            {
                structure.append_u16_BE(WaveEnvelopeTrigger);
                structure.append_u16_BE(TRMSFloatingTrigger);
            }
            return structure;
        }

        //Method that sets default values
        public void SetDefaultValues()
        {
            // New arrays are allocated first, because the chained assignment and the harmonic
            // table below index into them.
            dU_diffClasses = new ushort[4];
            harm_Limit = new ushort[64];
            interharm_Limit = new ushort[64];
            pqSetup = 0;
            // Assigned as a plain field, so unlike the properties it raises no change
            // notification.
            TimeInterval = 10;
            f_allLowBand = 9400;
            f_allHighBand = 10400;
            f_mostLowBand = 9900;
            f_mostHighBand = 10100;
            U_allLowBand = 8500;
            U_allHighBand = 11000;
            U_mostLowBand = 9000;
            U_mostHighBand = 11000;
            dU_minSpeed = dU_minDifference = dU_hysteresis = dU_endTime = dU_diffClasses[0] = dU_diffClasses[1] = dU_diffClasses[2] =
            dU_diffClasses[3] = 0;
            Pst_mostLimit = Plt_mostLimit = 100;
            THDU_Limit = 800;
            // Clears both 64-entry arrays. interharm_Limit stays all zero, and below only
            // harm_Limit entries 1 to 24 get non-zero values.
            for (int i = 0; i < harm_Limit.Length; i++)
            {
                harm_Limit[i] = 0;
                interharm_Limit[i] = 0;
            }
            harm_Limit[0] = 0;
            harm_Limit[1] = 200;
            harm_Limit[2] = 500;
            harm_Limit[3] = 100;
            harm_Limit[4] = 600;
            harm_Limit[5] = 50;
            harm_Limit[6] = 500;
            harm_Limit[7] = 50;
            harm_Limit[8] = 150;
            harm_Limit[9] = 50;
            harm_Limit[10] = 350;
            harm_Limit[11] = 50;
            harm_Limit[12] = 300;
            harm_Limit[13] = 50;
            harm_Limit[14] = 50;
            harm_Limit[15] = 50;
            harm_Limit[16] = 200;
            harm_Limit[17] = 50;
            harm_Limit[18] = 150;
            harm_Limit[19] = 50;
            harm_Limit[20] = 50;
            harm_Limit[21] = 50;
            harm_Limit[22] = 150;
            harm_Limit[23] = 50;
            harm_Limit[24] = 150;
            UNB_U_allLimit = 12000;
            UNB_U_mostLimit = 200;
            dipLimit = 9000;
            swellLimit = 11000;
            powerFailLimit = 500;
            hysteresis = 200;
        }

        /// <summary>
        /// Serializes the current values and loads the defaults if every byte is zero; Zeroes
        /// records the outcome. A fresh parameterless instance has MessageVerzion 0, so its
        /// TimeInterval of 10 is left out and its null arrays are written as zeros. All 310 bytes
        /// are then zero, and the defaults are applied.
        /// </summary>
        public void CheckToZeroes()
        {
            if (!Zeroes)
            {
                bool pom = true;
                // Checking the serialized block tests exactly the bytes that would be produced,
                // including the zeros written for null arrays.
                ByteArray ba = toByteArray();
                for (int i = 0; i < ba.bytes.Length; i++)
                    if (ba.bytes[i] != 0)
                        pom = false;
                if (pom)
                    SetDefaultValues();
                Zeroes = pom;
            }
        }

    }
}
