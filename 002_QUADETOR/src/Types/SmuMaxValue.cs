/*
 * Represents a maximum float reading with its timestamp, decoded from and encoded to a 9-byte
 * record: a big-endian float, a 4-byte packed time and a seconds byte.
 */
using System;
using System.ComponentModel;
using QUADETOR.Structures;

namespace QUADETOR.Types
{
    [TypeConverter(typeof(SmuMaxValueArrayConverter))]
    [Description("Expand to see the property types.")]
    public class SmuMaxValue
    {
        /// <summary>
        /// 9 = 4 bytes of float + 4 bytes of packed time + 1 seconds byte.
        /// </summary>
        public static readonly UInt16 Length = 9;
        private float _value;
        private DateTime _Time;

        public float value
        {
            get { return _value; }
            set { _value = value; }
        }

        public DateTime Time
        {
            get { return _Time; }
            set { _Time = value; }
        }

        public SmuMaxValue(ByteArray structure)
        {
            structure.counter = 0;
            value = structure.read_float_be();
            // The trailing byte holds the seconds, which the 4-byte packed time lacks.
            Time = QUADETORTime.packedTimeToDateTime(structure.read_ByteArray(4).bytes, structure.read_u8());
        }

        public ByteArray toByteArray()
        {
            ByteArray output = new ByteArray(Length);
            output.counter = 0;
            output.append_float_be(value);
            // Seconds go in a separate byte because the 4-byte packed form has none.
            // QuadetorInvalidTime packs to four 0xFF bytes plus 59 seconds, which reads back as
            // QuadetorInvalidTime.
            output.append_ByteArray(QUADETORTime.dateTimeToPackedTime(Time, false));
            output.append_u8((byte)Time.Second);
            return output;
        }
    }
}
