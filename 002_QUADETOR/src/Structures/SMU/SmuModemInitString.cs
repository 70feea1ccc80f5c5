using System;

namespace QUADETOR.Structures.SMU
{
    /// <summary>
    /// SMU st01 message structure
    /// </summary>
    public class SmuModemInitString : QuadetorStructure
    {
        /// <summary>
        /// Modem Init String (GsmModemInitStr)
        /// { 32 }
        /// </summary>
        private String _modemInitString;

        /// <param name="structure">SMU structure in byte array</param>
        public SmuModemInitString(ByteArray structure)
        {
            fromByteArray(structure);
        }

        /// <summary>
        /// fromByteArray
        /// </summary>
        /// <param name="structure">structure to write data in</param>
        public override void fromByteArray(ByteArray structure)
        {
            // The field is a fixed 32-byte slot at offset 0.
            QUADETOR.Structures.ByteArray.checkNullAndLength(structure, "SmuModemInitString", 32);
            structure.counter = 0;

            modemInitString = ByteArray.bytesToString(structure.read_ByteArray(structure.counter, (ushort)(structure.counter + 32)).bytes);
        }

        /// <summary>
        /// Modem Init String (GsmModemInitStr)
        /// { 32 }
        /// </summary>
        public String modemInitString
        {
            get
            {
                return _modemInitString;
            }
            // Values are truncated to 31 characters, so that they fit the 32-byte record with the
            // terminator; an empty record (null) is kept as an empty string.
            set
            {
                String t = value ?? "";
                if (t.Length > 31) t = t.Substring(0, 31);
                // The change is reported under the property name "Value", not "modemInitString".
                SetPropertyValue("Value", ref _modemInitString, t);
            }
        }

        /// <summary>
        /// toByteArray
        /// </summary>
        public override ByteArray toByteArray()
        {
            ByteArray result = new ByteArray(32);

            result.counter = 0;
            result.append_ByteArray(ByteArray.stringToBytes(modemInitString));

            return result;
        }
    }
}
