using System;
using QUADETOR.Structures;

namespace QUADETOR.Types
{
    /// <summary>
    /// Structure for Float point value with time of record occurrence.
    /// </summary>
    public class FloatMaxValueTime
    {
        // Value
        float _value;

        // Time of value occurrence
        DateTime _Time;

        // Property for accessing value
        public float value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }

        // Property for accessing time of value occurrence
        public DateTime Time
        {
            get
            {
                return _Time;
            }
            set
            {
                _Time = value;
            }
        }

        /// <summary>
        /// Constructor with initializations
        /// </summary>
        /// <param name="value"></param>
        /// <param name="time"></param>
        public FloatMaxValueTime(float value, DateTime time)
        {
            _value = value;
            _Time = time;
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public FloatMaxValueTime() : this(0, DateTime.Now) { }

        /// <summary>
        /// Constructor with initialization from byte array
        /// </summary>
        /// <param name="structure"></param>
        public FloatMaxValueTime(ByteArray structure)
        {
            // Decoding always starts at offset 0, so a reused buffer is read from its beginning
            // regardless of earlier reads.
            structure.counter = 0;
            value  = structure.read_float_be();
            Time = QUADETORTime.milisecondsToTime (structure.read_u64_BE());
        }

        /// <summary>
        /// Transfer function for conversion data from structure to byte array with type <see cref="ByteArray"/>
        /// </summary>
        /// <returns></returns>
        public ByteArray toByteArray()
        {
            // 12 bytes: a 4-byte big-endian float followed by an 8-byte big-endian millisecond
            // timestamp.
            ByteArray result = new ByteArray(12);
            
            result.counter = 0;

            result.append_float_be (value);
            // Time is stored as milliseconds through QUADETORTime, the same conversion the
            // byte-array constructor reverses.
            result.append_u64_BE (QUADETORTime.timeToMiliseconds(Time));

            return result;
        }
    }
}
