/*
 * Holds two 32-byte text fields, objekt and measName, which form the 64-byte notebook structure
 * read and written through the get and set notebook commands. fromByteArray reads both fields,
 * then cleans each string by turning U+FFFD and '?' into spaces, trimming spaces at both ends and
 * using "DEFAULT" when nothing remains. toByteArray writes the two fields' bytes back in the same
 * order. The string properties go through QuadetorString wrappers and fall back to "DEFAULT" when
 * the wrapper rejects a value.
 */
using System;
using DevExpress.Xpo;
using QUADETOR;
using QUADETOR.Types;

namespace QUADETOR.Structures.SMP
{
	/// <summary>
	/// Структурка SMPnotebook описывает информацию о тетрадке,
	/// полученную от командного модуля.
	/// </summary>
    [NonPersistentAttribute]
    public class SmpNotebook : CMstructure
    {
        public SmpNotebook(Session session)
            : base(session)
        {
            // Both wrappers must exist before objekt or measName is read or assigned, since the
            // accessors use them directly.
            this.createArrays();
        }
        private void createArrays()
        {
            _objekt = new QuadetorString(32);
            _measName = new QuadetorString(32);
        }
        /**
         * \return длина структуры в байтах.
         */
        public static new UInt16 GetLength() { return 64; }

        public SmpNotebook()
        {
            this.createArrays();
        }

        public SmpNotebook(ByteArray structure)
        {
            // fromByteArray allocates the wrappers itself, so this constructor needs no
            // createArrays call.
            fromByteArray(structure);
        }

        public SmpNotebook(ByteArray structure, Session session)
            : this(session)
        {
            fromByteArray(structure);
        }

        private QuadetorString _objekt;
        private QuadetorString _measName;

        public override void fromByteArray(ByteArray structure)
        {
            ByteArray.checkNullAndLength(structure, "SmpNotebook", GetLength());
            this.createArrays();
            structure.counter = 0;
            this._objekt = new QuadetorString(structure.read_ByteArray(32));
            this._measName = new QuadetorString(structure.read_ByteArray(32));

            /////////////////////////////////
            // try to parse notebook name
            /////////////////////////////////
            String str = "";
            // Pass 0 cleans objekt and pass 1 cleans measName, using the same steps.
            for (int i = 0; i < 2; i++)
            {
                // 0xFF bytes (decoded as U+FFFD) and '?' become spaces, so unfilled memory and
                // characters that failed to decode are trimmed like padding.
                if (i == 0)
                    str = objekt.Replace((char)0xfffd, ' ');
                else
                    str = measName.Replace((char)0xfffd, ' ');

                str = str.Replace('?', ' ');
                if (str.Length > 0)
                {
                    // remove leading spaces
                    int m;
                    // m stops at the first non-space, and reaching the end means the text was all
                    // spaces. Example: "  Hall A  " (length 10) gives m = 2, n stops at 7, and
                    // Substring(2, 6) yields "Hall A". Only ' ' counts as padding.
                    for (m = 0; m < str.Length; m++)
                        if (str[m] != ' ')
                            break;
                    if (m == str.Length)
                        str = "";
                    else
                    {
                        // remove trailing spaces
                        int n = str.Length - 1;
                        while (str[n] == ' ') n--;
                        str = str.Substring(m, n - m + 1);
                    }
                }

                if (str == "")
                    str = "DEFAULT";

                // Assigning through the property lets its fallback to "DEFAULT" apply to cleaned
                // text as well.
                if (i == 0)
                    this.objekt = str;
                else
                    this.measName = str;
            }
        }
        public string objekt
        {
            get
            {
                return _objekt.Value;
            }
            set
            {
                // Any exception from the wrapper is swallowed, and the field then holds "DEFAULT",
                // not its previous value.
                try
                {
                    _objekt.Value = value;
                }
                catch
                {
                    _objekt.Value = "DEFAULT";
                }
            }
        }
        public string measName
        {
            get
            {
                return _measName.Value;
            }
            set
            {
                try
                {
                    _measName.Value = value;
                }
                catch
                {
                    _measName.Value = "DEFAULT";
                }
            }
        }
        public override ByteArray toByteArray()
        {
            ByteArray newStructure = new ByteArray(GetLength());
            newStructure.counter = 0;

            // The order must match fromByteArray: objekt's bytes first, then measName's.
            newStructure.append_ByteArray(this._objekt.bytes);
            newStructure.append_ByteArray(this._measName.bytes);

            return newStructure;
        }

        /**
         * \return команда для получения структуры.
         */
        public override byte GetCMD() { return Message.SmpMessageCmGetNotebook; }
        /**
         * \return команда для установки структуры.
         */
        public override byte SetCMD() { return Message.SmpMessageCmSetNotebook; }
        /**
         * \return TRUE
         */
        public override bool HasPin() { return true; }
    }

}
