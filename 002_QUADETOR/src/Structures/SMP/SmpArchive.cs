/*
 * Decodes archive records read from a device and encodes an optional block of statistics whose
 * layout a config byte selects. SmpArchiveMainP reads and writes up to 24 floats; the bits of
 * configByte decide which of them are present and in what order. SmpArchiveBase holds an archive's
 * status (type, capacity, current record), parsed from a status array, and derives valid record
 * ranges from it. Its static ArchiveListFactory takes the archive type from the first answer and
 * fixes a record length. It then slices every answer into records and builds the matching subclass
 * for each, tallying empty and bad records on the DownloadRequest. checkZeroAndCRC raises the
 * "EMPTY" message that the factory's catch counts as an empty record.
 */
using System;
using System.Collections.Generic;
using DevExpress.Xpo;

namespace QUADETOR.Structures.SMP
{
    /// <summary>
    /// [NonPersistent] keeps XPO from mapping this class to a table, so instances only carry
    /// decoded floats. A field that configByte does not select keeps its previous value, which is 0
    /// on a new object.
    /// </summary>
    [NonPersistent]
	public class SmpArchiveMainP : QuadetorStructureByteConfig
	{
		public SmpArchiveMainP(Session session)
			: base(session)
		{
		}

		public SmpArchiveMainP()
			: base()
		{
		}

		/// <summary>
		/// Builds and fills the object in one step, without a session; data must hold every float
		/// that configByte selects.
		/// </summary>
		public SmpArchiveMainP(ByteArray data, byte configByte)
		{
			fromByteArray(data, configByte);
		}

		public SmpArchiveMainP(ByteArray data, byte configByte, Session session)
			: base(session)
		{
			fromByteArray(data, configByte);
		}

		/// <summary>
		/// Floats are read in a fixed order: averages for phases 1–3, then the sum; if bit 0x10 is
		/// set, the maxima follow in the same phase order, then the minima. Bits 0x1, 0x2, 0x4 and
		/// 0x8 pick the phases that appear in every block, and 0x20 makes each selected value be
		/// followed by its Pminus partner. Example: configByte 0x13 reads avg_P1, avg_P2, max_P1,
		/// max_P2, min_P1 and min_P2, which is six floats. 0x33 reads twelve, with each value
		/// followed by its negative.
		/// </summary>
		public override void fromByteArray(ByteArray data, byte configByte)
		{
			if ((configByte & 0x1) != 0)//Если получили среднее по фазе 1
            {
                avg_P1 = data.read_float_be();
                if ((configByte & 0x20) != 0)//Если получили среднее отрицательное по фазе 1
                {
                    avg_Pminus1 = data.read_float_be();
                }
            }
            if ((configByte & 0x2) != 0)//Если получили среднее по фазе 2
            {
                avg_P2 = data.read_float_be();
                if ((configByte & 0x20) != 0)//Если получили среднее отрицательное по фазе 2
                {
                    avg_Pminus2 = data.read_float_be();
                }
            }
            if ((configByte & 0x4) != 0)//Если получили среднее по фазе 3
            {
                avg_P3 = data.read_float_be();
                if ((configByte & 0x20) != 0)//Если получили среднее отрицательное по фазе 3
                {
                    avg_Pminus3 = data.read_float_be();
                }
            }
            if ((configByte & 0x8) != 0)//Если получили среднее по сумме фаз
            {
                avg_P4 = data.read_float_be();
                if ((configByte & 0x20) != 0)//Если получили среднее отрицательное по сумме фаз
                {
                    avg_Pminus4 = data.read_float_be();
                }
            }
            // When 0x10 is clear, no maxima or minima are read even if phase bits are set, so the
            // data ends after the averages.
            if ((configByte & 0x10) != 0)                           // Если получили минимумы и максимумы
            {
                if ((configByte & 0x1) != 0)//Если получили максимум по фазе 1
                {
                    max_P1 = data.read_float_be();
                    if ((configByte & 0x20) != 0)//Если получили максимум отрицательный по фазе 1
                    {
                        max_Pminus1 = data.read_float_be();
                    }
                }
                if ((configByte & 0x2) != 0)//Если получили максимум по фазе 2
                {
                    max_P2 = data.read_float_be();
                    if ((configByte & 0x20) != 0)//Если получили максимум отрицательный по фазе 2
                    {
                        max_Pminus2 = data.read_float_be();
                    }
                }
                if ((configByte & 0x4) != 0)//Если получили максимум по фазе 3
                {
                    max_P3 = data.read_float_be();
                    if ((configByte & 0x20) != 0)//Если получили максимум отрицательный по фазе 3
                    {
                        max_Pminus3 = data.read_float_be();
                    }
                }
                if ((configByte & 0x8) != 0)//Если получили максимум по сумме фаз
                {
                    max_P4 = data.read_float_be();
                    if ((configByte & 0x20) != 0)//Если получили максимум отрицательный по сумме фаз
                    {
                        max_Pminus4 = data.read_float_be();
                    }
                }
                // The minima come after all the maxima rather than alternating with them phase by
                // phase; toByteArray keeps the same order.
                if ((configByte & 0x1) != 0)//Если получили минимум по фазе 1
                {
                    min_P1 = data.read_float_be();
                    if ((configByte & 0x20) != 0)//Если получили минимум отрицательный по фазе 1
                    {
                        min_Pminus1 = data.read_float_be();
                    }
                }
                if ((configByte & 0x2) != 0)                        //Если получили минимум по фазе 2
                {
                    min_P2 = data.read_float_be();
                    if ((configByte & 0x20) != 0)//Если получили минимум отрицательный по фазе 2
                    {
                        min_Pminus2 = data.read_float_be();
                    }
                }
                if ((configByte & 0x4) != 0)                        //Если получили минимум по фазе 3
                {
                    min_P3 = data.read_float_be();
                    if ((configByte & 0x20) != 0)//Если получили минимум отрицательный по фазе 3
                    {
                        min_Pminus3 = data.read_float_be();
                    }
                }
                if ((configByte & 0x8) != 0)                        //Если получили минимум по сумме фаз
                {
                    min_P4 = data.read_float_be();
                    if ((configByte & 0x20) != 0)//Если получили минимум отрицательный по сумме фаз
                    {
                        min_Pminus4 = data.read_float_be();
                    }
                }
            }
		}

		/// <summary>
		/// Backing fields for the positive values, grouped by statistic and then by phase index.
		/// </summary>
		float _avg_P1;
		float _avg_P2;
		float _avg_P3;
		float _avg_P4;
		float _min_P1;
		float _min_P2;
		float _min_P3;
		float _min_P4;
		float _max_P1;
		float _max_P2;
		float _max_P3;
		float _max_P4;

		public float avg_P1
		{
			get { return _avg_P1; }
			set { _avg_P1 = value; }
		}
		public float avg_P2
		{
			get { return _avg_P2; }
			set { _avg_P2 = value; }
		}
		public float avg_P3
		{
			get { return _avg_P3; }
			set { _avg_P3 = value; }
		}
		public float avg_P4
		{
			get { return _avg_P4; }
			set { _avg_P4 = value; }
		}
		public float min_P1
		{
			get { return _min_P1; }
			set { _min_P1 = value; }
		}
		public float min_P2
		{
			get { return _min_P2; }
			set { _min_P2 = value; }
		}
		public float min_P3
		{
			get { return _min_P3; }
			set { _min_P3 = value; }
		}
		public float min_P4
		{
			get { return _min_P4; }
			set { _min_P4 = value; }
		}
		public float max_P1
		{
			get { return _max_P1; }
			set { _max_P1 = value; }
		}
		public float max_P2
		{
			get { return _max_P2; }
			set { _max_P2 = value; }
		}
		public float max_P3
		{
			get { return _max_P3; }
			set { _max_P3 = value; }
		}
		public float max_P4
		{
			get { return _max_P4; }
			set { _max_P4 = value; }
		}

		/// <summary>
		/// Backing fields for the negative counterparts; each is touched only when 0x20 is set
		/// together with its phase bit.
		/// </summary>
		float _avg_Pminus1;
		float _avg_Pminus2;
		float _avg_Pminus3;
		float _avg_Pminus4;
		float _min_Pminus1;
		float _min_Pminus2;
		float _min_Pminus3;
		float _min_Pminus4;
		float _max_Pminus1;
		float _max_Pminus2;
		float _max_Pminus3;
		float _max_Pminus4;

		public float avg_Pminus1
		{
			get { return _avg_Pminus1; }
			set { _avg_Pminus1 = value; }
		}
		public float avg_Pminus2
		{
			get { return _avg_Pminus2; }
			set { _avg_Pminus2 = value; }
		}
		public float avg_Pminus3
		{
			get { return _avg_Pminus3; }
			set { _avg_Pminus3 = value; }
		}
		public float avg_Pminus4
		{
			get { return _avg_Pminus4; }
			set { _avg_Pminus4 = value; }
		}
		public float min_Pminus1
		{
			get { return _min_Pminus1; }
			set { _min_Pminus1 = value; }
		}
		public float min_Pminus2
		{
			get { return _min_Pminus2; }
			set { _min_Pminus2 = value; }
		}
		public float min_Pminus3
		{
			get { return _min_Pminus3; }
			set { _min_Pminus3 = value; }
		}
		public float min_Pminus4
		{
			get { return _min_Pminus4; }
			set { _min_Pminus4 = value; }
		}
		public float max_Pminus1
		{
			get { return _max_Pminus1; }
			set { _max_Pminus1 = value; }
		}
		public float max_Pminus2
		{
			get { return _max_Pminus2; }
			set { _max_Pminus2 = value; }
		}
		public float max_Pminus3
		{
			get { return _max_Pminus3; }
			set { _max_Pminus3 = value; }
		}
		public float max_Pminus4
		{
			get { return _max_Pminus4; }
			set { _max_Pminus4 = value; }
		}

		//methods
		public override void toByteArray(ref ByteArray data, byte configByte)
		{
			// Mirrors fromByteArray step for step, so bytes written with one configByte read back
			// correctly only through fromByteArray with that same byte. Reordering either method
			// alone breaks the round trip. Unselected values are simply not appended; for example,
			// configByte 0x04 appends avg_P3 alone.
			if ((configByte & 0x1) != 0)//Если получили среднее по фазе 1
            {
                data.append_float_be(avg_P1);
                if ((configByte & 0x20) != 0)//Если получили среднее отрицательное по фазе 1
                {
                    data.append_float_be(avg_Pminus1);
                }
            }
            if ((configByte & 0x2) != 0)//Если получили среднее по фазе 2
            {
                data.append_float_be(avg_P2);
                if ((configByte & 0x20) != 0)//Если получили среднее отрицательное по фазе 2
                {
                    data.append_float_be(avg_Pminus2);
                }
            }
            if ((configByte & 0x4) != 0)//Если получили среднее по фазе 3
            {
                data.append_float_be(avg_P3);
                if ((configByte & 0x20) != 0)//Если получили среднее отрицательное по фазе 3
                {
                    data.append_float_be(avg_Pminus3);
                }
            }
            if ((configByte & 0x8) != 0)//Если получили среднее по сумме фаз
            {
                data.append_float_be(avg_P4);
                if ((configByte & 0x20) != 0)//Если получили среднее отрицательное по сумме фаз
                {
                    data.append_float_be(avg_Pminus4);
                }
            }
            // As in reading, the max block precedes the min block, and both are left out when 0x10
            // is clear.
            if ((configByte & 0x10) != 0)                           // Если получили минимумы и максимумы
            {
                if ((configByte & 0x1) != 0)//Если получили максимум по фазе 1
                {
                    data.append_float_be(max_P1);
                    if ((configByte & 0x20) != 0)//Если получили максимум отрицательный по фазе 1
                    {
                        data.append_float_be(max_Pminus1);
                    }
                }
                if ((configByte & 0x2) != 0)//Если получили максимум по фазе 2
                {
                    data.append_float_be(max_P2);
                    if ((configByte & 0x20) != 0)//Если получили максимум отрицательный по фазе 2
                    {
                        data.append_float_be(max_Pminus2);
                    }
                }
                if ((configByte & 0x4) != 0)//Если получили максимум по фазе 3
                {
                    data.append_float_be(max_P3);
                    if ((configByte & 0x20) != 0)//Если получили максимум отрицательный по фазе 3
                    {
                        data.append_float_be(max_Pminus3);
                    }
                }
                if ((configByte & 0x8) != 0)//Если получили максимум по сумме фаз
                {
                    data.append_float_be(max_P4);
                    if ((configByte & 0x20) != 0)//Если получили максимум отрицательный по сумме фаз
                    {
                        data.append_float_be(max_Pminus4);
                    }
                }
                if ((configByte & 0x1) != 0)//Если получили минимум по фазе 1
                {
                    data.append_float_be(min_P1);
                    if ((configByte & 0x20) != 0)//Если получили минимум отрицательный по фазе 1
                    {
                        data.append_float_be(min_Pminus1);
                    }
                }
                if ((configByte & 0x2) != 0)                        //Если получили минимум по фазе 2
                {
                    data.append_float_be(min_P2);
                    if ((configByte & 0x20) != 0)//Если получили минимум отрицательный по фазе 2
                    {
                        data.append_float_be(min_Pminus2);
                    }
                }
                if ((configByte & 0x4) != 0)                        //Если получили минимум по фазе 3
                {
                    data.append_float_be(min_P3);
                    if ((configByte & 0x20) != 0)//Если получили минимум отрицательный по фазе 3
                    {
                        data.append_float_be(min_Pminus3);
                    }
                }
                if ((configByte & 0x8) != 0)                        //Если получили минимум по сумме фаз
                {
                    data.append_float_be(min_P4);
                    if ((configByte & 0x20) != 0)//Если получили минимум отрицательный по сумме фаз
                    {
                        data.append_float_be(min_Pminus4);
                    }
                }
            }
		}
	}

    /// <summary>
    /// Archive status plus static helpers for sizing and slicing archive answers; each derived
    /// record class supplies its own getArcLen.
    /// </summary>
    [NonPersistent]
    public class SmpArchiveBase : QuadetorStructure
    {
        /// <summary>
        /// Returns the byte length of one record of type arcType. arcConfig is used only for MAIN,
        /// whose length depends on configuration; a null config there yields 0 rather than a
        /// dereference. SMPROFILE and MPROFILE share one length, and the other types are measured
        /// on a throwaway instance of their record class. Unknown types return 0. Unlike
        /// ArchiveListFactory, this method has no 29-byte PQEVENT case and no per-message
        /// PQEVENTARCHIVE length.
        /// </summary>
        public static ushort getArcLength(byte arcType, SmpArcConfig arcConfig)
        {
            if (arcConfig == null && arcType == (byte)eGetRangeFlag.MAIN)
            {
                return 0;
            }
            else
            {
                switch ((eGetRangeFlag)arcType)
                {
                    case eGetRangeFlag.MAIN:
                        return arcConfig.getArchiveLength();
                    case eGetRangeFlag.SMPROFILE:
                    case eGetRangeFlag.MPROFILE:
                        return (new SmpArchiveSMProfileRec()).getArcLen();
                    case eGetRangeFlag.LOG:
                        return (new SmpArchiveLog()).getArcLen();
                    case eGetRangeFlag.PQMAIN:
                        return (new SmpArchivePQMain()).getArcLen();
                    case eGetRangeFlag.PQEVENT:
                        return (new SmpArchivePqEvent()).getArcLen();
                    case eGetRangeFlag.ELMER:
                        return (new SmpArchiveElmer()).getArcLen();
                    case eGetRangeFlag.PMAX:
                        return (new SmpArchivePmax()).getArcLen();
                    case eGetRangeFlag.PQOSCILLOGRAM:
                        return (new SmpArchivePqOscilogram()).getArcLen();
                    case eGetRangeFlag.PQEVENTARCHIVE:
                        return (new SmpArchivePqEventTrendArchive()).getArcLen();
                    case eGetRangeFlag.DEBUG:
                        return (new SmpArchiveDebug()).getArcLen();
                    default:
                        return 0;
                }
            }
        }

        public override ByteArray toByteArray()
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(Communication.AbstractChannel));
        /// <summary>
        /// Ten localized display names, running from the main archive through the PQ event trend
        /// archive.
        /// </summary>
        public static readonly string[] archiveNames = { Lib.Resources.Translation.MainArchive,
                                                           Lib.Resources.Translation.SProfile,
                                                           Lib.Resources.Translation.MProfile,
                                                           Lib.Resources.Translation.LOG,
                                                           Lib.Resources.Translation.PQMainArchive,
                                                           Lib.Resources.Translation.PQEvents, 
                                                           Lib.Resources.Translation.ElmerArchive, 
                                                           Lib.Resources.Translation.PmaxArchive,
                                                           Lib.Resources.Translation.PQOscilogram,
                                                           Lib.Resources.Translation.PQEventTrendArchive };

        /// <summary>
        /// Turns answer messages into archive records. Returns null if the list is null or empty,
        /// the first message is shorter than 20 bytes, or the archive type is unknown; otherwise it
        /// returns a list, which may be empty or partial. Only the first message's header sets the
        /// type, so every answer is treated as part of that one archive.
        /// </summary>
        public static List<SmpArchiveBase> ArchiveListFactory(List<MessageQuadetorLong> answers, Lib.DownloadRequest DR)
        {
            if (answers == null)
            {
                return null;
            }
            if (answers.Count == 0)
            {
                return null;
            }
            if (answers[0].bytes.Length < 20)
            {
                return null;
            }

            // fromBaseStatusArray takes the type from the first byte of this header slice; a slice
            // shorter than 15 bytes sets it to 0xFF instead.
            int archiveType = new SmpArchiveBase(answers[0].read_ByteArray(4, 19)).archiveType;
            List<SmpArchiveBase> archiveBaseList = new List<SmpArchiveBase>();

            // Only PQEVENTARCHIVE leaves this at 0 here, because each of its messages supplies its
            // own length below.
            ushort recordLength = 0;

            switch ((eGetRangeFlag)archiveType)
            {
                case eGetRangeFlag.MAIN:
                    recordLength = DR.arcConfig.getArchiveLength();
                    break;
                case eGetRangeFlag.SMPROFILE:
                    recordLength = (new SmpArchiveSMProfileRec()).getArcLen();
                    break;
                case eGetRangeFlag.MPROFILE:
                    recordLength = (new SmpArchiveSMProfileRec()).getArcLen();
                    break;
                case eGetRangeFlag.LOG:
                    recordLength = (new SmpArchiveLog()).getArcLen();
                    break;
                case eGetRangeFlag.PQMAIN:
                    recordLength = (new SmpArchivePQMain()).getArcLen();
                    break;
                case eGetRangeFlag.PQEVENT:
                    // PQEVENT records come in two sizes. If the payload length, messageLength + 4
                    // - 19, divides evenly by 29, records are taken as 29 bytes: messageLength 73
                    // gives 58, and 58 % 29 == 0, so there are two records. Otherwise the length
                    // from SmpArchivePqEvent is used.
                    if ((answers[0].messageLength + 4 - 19) % 29 == 0)
                    {
                        recordLength = 29;
                    }
                    else
                    {
                      recordLength = (new SmpArchivePqEvent()).getArcLen();
                    }
                    break;
                case eGetRangeFlag.ELMER:
                    recordLength = (new SmpArchiveElmer()).getArcLen();
                    break;
                case eGetRangeFlag.PMAX:
                    recordLength = (new SmpArchivePmax()).getArcLen();
                    break;
                case eGetRangeFlag.PQOSCILLOGRAM:
                    recordLength = (new SmpArchivePqOscilogram()).getArcLen();
                    break;
                case eGetRangeFlag.PQEVENTARCHIVE:
                    // Set for each message below.
                    break;
                case eGetRangeFlag.DEBUG:
                    recordLength = (new SmpArchiveDebug()).getArcLen();
                    break;
                // An unrecognized type is logged and ends the call with null before any message is
                // sliced.
                default:
                    log.Fatal("Wrong argument: unknown archive type.");
                    return null;
            }

            // Each message has its own try. Any exception not handled inside, such as a division
            // by zero when recordLength is 0, abandons the rest of that message; it is logged at
            // Debug level and the next message is processed.
            foreach (MessageQuadetorLong msg in answers)
            {
                try
                {
                    // A short message here is skipped, whereas a short first message made the
                    // method return null above.
                    if (msg.bytes.Length < 20)
                    {
                        continue;
                    }

                    if ((eGetRangeFlag)archiveType == eGetRangeFlag.PQEVENTARCHIVE)
                    {
                        // PQEVENTARCHIVE record length can differ between messages, so it is
                        // recomputed from each message before that message is sliced.
                        recordLength = SmpArchivePqEventTrendArchive.getRecordLength(msg);
                    }

                    // Each message's own status header is passed to every record built from it.
                    // counter is set to 19 before the read_ByteArray(recordLength) calls that
                    // follow.
                    ByteArray structure = msg.read_ByteArray(4, 19);
                    msg.counter = 19;
                    // The record count is the integer quotient of the payload length by
                    // recordLength, and leftover bytes are ignored. Example: messageLength 77
                    // gives 77 + 4 - 19 = 62, and 62 / 29 = 2 records with 4 bytes left over.
                    for (int i = 0; i < (msg.messageLength + 4 - 19) / recordLength; i++)
                    {
                        try
                        {
                            switch ((eGetRangeFlag)archiveType)
                            {
                                case eGetRangeFlag.MAIN:
                                    archiveBaseList.Add(new SmpArchiveMain(structure, msg.read_ByteArray(recordLength), DR.arcConfig));
                                    break;
                                case eGetRangeFlag.SMPROFILE:
                                    // SMPROFILE and MPROFILE build the same record class and
                                    // differ only in the boolean argument.
                                    archiveBaseList.Add(new SmpArchiveSMProfileRec(structure, msg.read_ByteArray(recordLength), true));
                                    break;
                                case eGetRangeFlag.MPROFILE:
                                    archiveBaseList.Add(new SmpArchiveSMProfileRec(structure, msg.read_ByteArray(recordLength), false));
                                    break;
                                case eGetRangeFlag.LOG:
                                    archiveBaseList.Add(new SmpArchiveLog(structure, msg.read_ByteArray(recordLength)));
                                    break;
                                case eGetRangeFlag.PQMAIN:
                                    archiveBaseList.Add(new SmpArchivePQMain(structure, msg.read_ByteArray(recordLength)));
                                    break;
                                case eGetRangeFlag.PQEVENT:
                                    archiveBaseList.Add(new SmpArchivePqEvent(structure, msg.read_ByteArray(recordLength)));
                                    break;
                                case eGetRangeFlag.ELMER:
                                    archiveBaseList.Add(new SmpArchiveElmer(structure, msg.read_ByteArray(recordLength)));
                                    break;
                                case eGetRangeFlag.PMAX:
                                    archiveBaseList.Add(new SmpArchivePmax(structure, msg.read_ByteArray(recordLength)));
                                    break;
                                case eGetRangeFlag.PQOSCILLOGRAM:
                                    archiveBaseList.Add(new SmpArchivePqOscilogram(structure, msg.read_ByteArray(recordLength)));
                                    break;
                                case eGetRangeFlag.PQEVENTARCHIVE:
                                    archiveBaseList.Add(new SmpArchivePqEventTrendArchive(structure, msg.read_ByteArray(recordLength)));
                                    break;
                                case eGetRangeFlag.DEBUG:
                                    archiveBaseList.Add(new SmpArchiveDebug(structure, msg.read_ByteArray(recordLength)));
                                    break;
                            } //switch
                        }
                        catch (Communication.InvalidStructureException ex)
                        {
                            // A record rejected with the message "EMPTY" is counted in
                            // DR.EmptyRecords and skipped; checkZeroAndCRC raises that message for
                            // a block filled with 0xFF. Any other structure error is logged with
                            // the address DR.archiveStartAddress + i, where i restarts at 0 for
                            // each message.
                            if (ex.Message != "EMPTY")
                            {
                                log.Error("invalid archive structure   Rec:[" + (DR.archiveStartAddress + i) + "]");
                                log.Debug(ex);
                                // With AcceptBadRecords, the bad record is counted and skipped.
                                // Otherwise BadRecords is reset to 0 and the records built so far
                                // are returned at once, so no later record or message is read.
                                if (DR.AcceptBadRecords == true)
                                {
                                    DR.BadRecords++;
                                    continue;
                                }
                                else
                                {
                                    DR.BadRecords = 0;
                                    return archiveBaseList;
                                }
                            }
                            else
                            {
                                DR.EmptyRecords++;
                                log.Info("Empty region.  Rec:[" + (DR.archiveStartAddress + i) + "]");
                                continue;
                            }
                        }
                    }
                }
                catch (Exception ex) { log.Debug(ex.Message);}
            } //foreach answers

            return archiveBaseList;
        }

        /// <summary>
        /// Generic counterpart that sizes records from type T. SmpArchiveMain takes its length from
        /// DR.arcConfig; any other T is created through its public parameterless constructor and
        /// asked for getArcLen. T therefore needs such a constructor and must derive from
        /// SmpArchiveBase for getArcLen to be reached.
        /// </summary>
        public static List<SmpArchiveBase> getRangeBase<T>(List<MessageQuadetorLong> answers, Lib.DownloadRequest DR)
        {
            List<SmpArchiveBase> archiveBaseList = new List<SmpArchiveBase>();
            Type archiveType = typeof(T);
            ushort recordLength = 0;

            Type[] typeArray = new Type[0];

            if (archiveType == typeof(SmpArchiveMain))
            {
                recordLength = DR.arcConfig.getArchiveLength();
            }
            else
            {
                recordLength = (archiveType.GetConstructor(typeArray).Invoke(null) as SmpArchiveBase).getArcLen();
            }
            
            // Messages are framed as in ArchiveListFactory: those under 20 bytes are skipped, the
            // header is sliced, counter is set to 19, and the record count is the payload length
            // divided by recordLength.
            foreach (MessageQuadetorLong msg in answers)
            {
                try 
                {
                    if (msg.bytes.Length < 20)
                    {
                        continue;
                    }
                    ByteArray structure = msg.read_ByteArray(4, 19);
                    msg.counter = 19;
                    for (int i = 0; i < (msg.messageLength + 4 - 19) / recordLength; i++)
                    {
                    }
                }
                catch (Exception e) { log.Debug(e.Message);}
            }
            return archiveBaseList;
        }

        /// <summary>
        /// Signed current-record value from the status header; a negative value marks a cycling
        /// archive and counts back from maxRec.
        /// </summary>
        int _curRec;
        [NonPersistent]
        public int curRec
        {
            get { return _curRec; }
            set { _curRec = value; }
        }

        /// <summary>
        /// Record capacity from the status header, or 65535 when the header could not be used.
        /// </summary>
        uint _maxRec;
        [NonPersistent]
        public uint maxRec
        {
            get { return _maxRec; }
            set { _maxRec = value; }
        }

        /// <summary>
        /// Raw archive-type byte, which ArchiveListFactory casts to eGetRangeFlag; it is 0xFF when
        /// the status array was too short.
        /// </summary>
        byte _archiveType;
        [NonPersistent]
        public byte archiveType
        {
            get { return _archiveType; }
            set { _archiveType = value; }
        }

        public bool isCycling { get { return (curRec < 0); } }

        /// <summary>
        /// trueFirstRec1 is always 0, so a non-cycling archive is empty exactly when curRec is 0.
        /// </summary>
        public bool isEmpty { get { return (!isCycling) && (trueFirstRec1 == trueLastRec1); } }

        /// <summary>
        /// These properties define two record ranges: range 1 runs from 0 to trueLastRec1, and
        /// range 2 from trueFirstRec2 to trueLastRec2. For curRec &gt;= 0, range 2 collapses to the
        /// single value curRec. For curRec &lt; 0, the sum with uint maxRec is computed as long
        /// before the cast. Example: maxRec 100 and curRec -30 give range 1 as 0..70 and range 2 as
        /// 71..100.
        /// </summary>
        public uint trueFirstRec1 { get { return (0); } }
        public uint trueLastRec1 { get { return (uint)((curRec >= 0) ? (curRec) : (maxRec + curRec)); } }
        public uint trueFirstRec2 { get { return (uint)((curRec >= 0) ? (curRec) : (maxRec + curRec + 1)); } }
        public uint trueLastRec2 { get { return (uint)((curRec >= 0) ? ((uint)curRec) : (maxRec)); } }

        /// <summary>
        /// Record length in bytes. The base version throws, so getArcLength, ArchiveListFactory and
        /// getRangeBase depend on every record class overriding it.
        /// </summary>
        public virtual ushort getArcLen() { throw new NotImplementedException();}

        public SmpArchiveBase() : base() { }
        public SmpArchiveBase(Session session) : base(session) { }
        public SmpArchiveBase(Session session, DevExpress.Xpo.Metadata.XPClassInfo cInfo) : base(session, cInfo) { }
        
        public SmpArchiveBase(ByteArray ba)
        {
            fromBaseStatusArray(ba);
        }
        public SmpArchiveBase(ByteArray ba, Session session) : base(session)
        {
            fromBaseStatusArray(ba);
        }

        /// <summary>
        /// Needs at least 15 bytes: the type at offset 0, and maxRec and curRec read with
        /// read_u32_BE at offsets 7 and 11. A null or shorter array gives type 0xFF, maxRec 65535
        /// and curRec -1, which reads as a cycling archive; only the non-null short case is logged.
        /// </summary>
        public void fromBaseStatusArray(ByteArray ba)
        {
            if (ba == null || ba.bytes.Length < 15)
            {
                if (ba != null)
                {
                    log.Debug("Incorrect byte array was supplied to fromBaseStatusArray() function.");
                }
                archiveType = 0xFF;
                maxRec = 65535;
                curRec = -1;
            }
            else
            {
                archiveType = ba.read_u8(0);
                maxRec = ba.read_u32_BE(7);
                // The unsigned value is cast to int. In the default unchecked context, a value
                // above int.MaxValue becomes negative and makes isCycling true.
                curRec = (int)ba.read_u32_BE(11);
            }
        }


        public override void fromByteArray(ByteArray structure)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Accepts a record whose first byte is 0 and whose checkCrc passes; anything else throws
        /// InvalidStructureException. If every byte equals the first, a 0xFF fill throws "EMPTY",
        /// which ArchiveListFactory counts as empty; any other uniform fill is logged as an error
        /// and thrown as a bad record. Example: 16 bytes of 0xFF fail the first-byte test, prove
        /// uniform and raise "EMPTY". 16 bytes of 0x00 pass the first-byte test and reach the
        /// uniform check only if the CRC fails.
        /// </summary>
        public static void checkZeroAndCRC(ByteArray structure)
        {
            if (structure.read_u8(0) != (byte)0 || !structure.checkCrc())
            {
                bool bEmpty = true;
                byte check = structure.bytes[0];
                foreach (byte b in structure.bytes)
                {
                    if (b != check)
                    {
                        bEmpty = false;
                        break;
                    }
                }

                if (bEmpty)
                {
                    if (check != 0xFF)
                    {
                        log.Error("Invalid archive bytes");
                    }
                    // In the uniform case only the length and fill byte are logged, such as "16 x
                    // FF", rather than a hex dump.
                    log.Debug(structure.bytes.Length.ToString() + " x " + string.Format("{0:X2}", check));
                    if (check == 0xFF)
                    {
                        throw new Communication.InvalidStructureException("EMPTY");
                    }
                    else
                    {
                        throw new Communication.InvalidStructureException("SM Profile", structure);
                    }
                }
                else
                {
                    // Mixed contents are dumped as hex at Debug level before the bad-record
                    // exception is thrown.
                    log.Error("Invalid archive bytes");
                    log.Debug(structure.toHexString());
                    throw new Communication.InvalidStructureException("SM Profile", structure);
                }
            }
        }
    }
}
