/*
 * Parses an 88-byte record made of two groups of four SmuMaxValue entries followed by profile
 * times and flags, and writes the same fields back in the same order. fromByteArray builds the
 * lists from consecutive slices of the buffer and sets the scalar fields through the property
 * setters; toByteArray rebuilds the buffer by asking each entry for its own bytes. Times travel as
 * 4-byte packed values converted through QUADETORTime.
 */
using System;
using System.Collections.Generic;
using DevExpress.Xpo;

namespace QUADETOR.Structures.SMU
{
    public class SmuProfileStatus: QuadetorStructure
    {
        #region Variables

        private List<QUADETOR.Types.SmuMaxValue> _SmaxI;
        private List<QUADETOR.Types.SmuMaxValue> _MmaxI;

        private DateTime _SProfileTime;
        private DateTime _MProfileTime;
        private byte _SProfileCreated;
        private byte _MProfieCreated;
        private byte _CreatingSProfile;

        private DateTime _ProfileClearedTime;

        private byte _CreatingMProfile;

        #endregion

        #region Constructors
        /// <summary>
        /// The only constructor, so an instance always starts from a buffer.
        /// </summary>
        public SmuProfileStatus(ByteArray structure)
        {
            fromByteArray(structure);
        }
        #endregion

        #region ToByteArray

        public override void fromByteArray(ByteArray structure)
        {
            // Of the 88 checked bytes, the scalar fields at the end take 16: three 4-byte packed
            // times and four flag bytes.
            ByteArray.checkNullAndLength(structure, "SmuProfileStatus", (ushort)88);

            structure.counter = 0;


            // Each entry gets its own slice of SmuMaxValue.Length bytes; the lists are assigned to
            // the fields directly, without SetPropertyValue, unlike the fields read after them.
            _SmaxI = new List<QUADETOR.Types.SmuMaxValue>(4);
            for (int i = 0; i < 4; i++)
            {
                _SmaxI.Add(new QUADETOR.Types.SmuMaxValue(structure.read_ByteArray(QUADETOR.Types.SmuMaxValue.Length)));
            }

            // The M group follows straight after the four S entries.
            _MmaxI = new List<QUADETOR.Types.SmuMaxValue>(4);
            for (int i = 0; i < 4; i++)
            {
                _MmaxI.Add(new QUADETOR.Types.SmuMaxValue(structure.read_ByteArray(QUADETOR.Types.SmuMaxValue.Length)));
            }

            // packedTimeToDateTime reads from offset 0 of the 4-byte slice just taken.
            this.SProfileTime = Types.QUADETORTime.packedTimeToDateTime(structure.read_ByteArray(4).bytes, 0);
            this.MProfileTime = Types.QUADETORTime.packedTimeToDateTime(structure.read_ByteArray(4).bytes, 0);
            // The four flag bytes come in S, M, creating-S, creating-M order, which toByteArray
            // repeats.
            this.SProfileCreated = structure.read_u8();
            this.MProfileCreated = structure.read_u8();
            this.CreatingSProfile = structure.read_u8();
            this.CreatingMProfile = structure.read_u8();
            // The clear time is the last field, after the flag bytes.
            ProfileClearTime = Types.QUADETORTime.packedTimeToDateTime(structure.read_ByteArray(4).bytes, 0);
        }

        public List<QUADETOR.Types.SmuMaxValue> SmaxI
        {
            get { return _SmaxI; }
            set { SetPropertyValue<List<QUADETOR.Types.SmuMaxValue>>("SMaxI", ref _SmaxI, value); }
        }

        public List<QUADETOR.Types.SmuMaxValue> MmaxI
        {
            get { return _MmaxI; }
            set { SetPropertyValue<List<QUADETOR.Types.SmuMaxValue>>("MMaxI", ref _MmaxI, value); }
        }


        public DateTime SProfileTime
        {
            get { return _SProfileTime; }
            set { SetPropertyValue<DateTime>("SProfileTime", ref _SProfileTime, value); }
        }

        public DateTime MProfileTime
        {
            get { return _MProfileTime; }
            set { SetPropertyValue<DateTime>("MProfileTime", ref _MProfileTime, value); }
        }

        public byte SProfileCreated
        {
            get { return _SProfileCreated; }
            set { SetPropertyValue<byte>("SProfileTCreated", ref _SProfileCreated, value); }
        }

        public byte MProfileCreated
        {
            get { return _MProfieCreated; }
            set { SetPropertyValue<byte>("MProfileCreated", ref _MProfieCreated, value); }
        }

        public byte CreatingSProfile
        {
            get { return _CreatingSProfile; }
            set { SetPropertyValue<byte>("CreatingSProfile", ref _CreatingSProfile, value); }
        }

        public DateTime ProfileClearTime
        {
            get { return _ProfileClearedTime; }
            set { SetPropertyValue<DateTime>("ProfileClearedTime", ref _ProfileClearedTime, value); }
        }

        public byte CreatingMProfile
        {
            get { return _CreatingMProfile; }
            set { SetPropertyValue<byte>("CreatingMProfile", ref _CreatingMProfile, value); }
        }

        #endregion

        #region ToByteArray

        public override ByteArray toByteArray()
        {
            ByteArray str = new ByteArray((ushort)88);

            // Rewinding the new buffer makes the appends start at its front.
            str.counter = 0;

            // Exactly entries 0 to 3 of each list are written, so a list set through the setter
            // must have at least four entries, and any extra ones are left out.
            for (int i = 0; i < 4; i++)
                str.append_ByteArray(SmaxI[i].toByteArray());
            for (int i = 0; i < 4; i++)
                str.append_ByteArray(MmaxI[i].toByteArray());


            // Times go back through dateTimeToPackedTime in the same order fromByteArray reads
            // them.
            str.append_ByteArray(QUADETOR.Types.QUADETORTime.dateTimeToPackedTime(SProfileTime, false));
            str.append_ByteArray(QUADETOR.Types.QUADETORTime.dateTimeToPackedTime(MProfileTime, false));
            str.append_u8(SProfileCreated);
            str.append_u8(MProfileCreated);

            str.append_u8(CreatingSProfile);
            str.append_u8(CreatingMProfile);

            str.append_ByteArray(QUADETOR.Types.QUADETORTime.dateTimeToPackedTime(ProfileClearTime, false));
          
            return str;
        }
        #endregion
    }
}
