/*
 * Parses a block of actual and extreme values from a Comar device. The block holds the reset time,
 * limits, current readings, maxima and minima with their times, switch counters and total on-time.
 * It is read in one fixed order, 100 bytes by the size comments, starting from wherever the
 * buffer's counter stands. There is no length check and no counter reset, so the caller must
 * position the buffer.
 */
using System;

namespace QUADETOR.Structures.Comar
{
    public class ComarActData : QuadetorStructure
    {
        /// <summary>
        /// Not set by fromByteArray, so it keeps its default of 0 unless assigned elsewhere.
        /// </summary>
        public int DeviceNumber;
        public DateTime ResetTime;
        public float MaxTemperatur;
        public DateTime MaxTemperaturTime;
        public float MaxCurrent;
        public DateTime MaxCurrentTime;
        public float MaxVoltage;
        public DateTime MaxVoltageTime;
        public float MinVoltage;
        public DateTime MinVoltageTime;
        public UInt32 Switch_Overtemperature;
        public UInt32 Switch_OverCurrent;
        public UInt32 Switch_ONOFFsupply;
        public UInt32 Switch_All;
        public UInt64 TotalOnTime;
        public float TMPLimit;
        public UInt32 OnOffDelayTime;
        public float ILimit;

        public float ActTMP;
        public float ActI;

        public ComarActData() { }
        public ComarActData(ByteArray structure)
        {
            fromByteArray(structure);
        }

        public override void fromByteArray(ByteArray ba)
        {
            ResetTime = ba.read_DateTime_BE();//8B
            OnOffDelayTime = ba.read_u32_BE();//4B
            // The read order differs from the field declarations: OnOffDelayTime and both limits
            // come before the actual values.
            ILimit = ba.read_float_be();//4B
            TMPLimit = ba.read_float_be();//4B
            ActTMP = ba.read_float_be();//4B
            ActI = ba.read_float_be();//4B
            MaxTemperatur = ba.read_float_be();//4B
            MaxTemperaturTime = ba.read_DateTime_BE();//8B
            MaxCurrent = ba.read_float_be();//4B
            MaxCurrentTime = ba.read_DateTime_BE();//8B
            MaxVoltage = ba.read_float_be();//4B
            MaxVoltageTime = ba.read_DateTime_BE();//8B
            MinVoltage = ba.read_float_be();//4B
            MinVoltageTime = ba.read_DateTime_BE();//8B
            Switch_Overtemperature = ba.read_u32_BE();//4B
            Switch_OverCurrent = ba.read_u32_BE();//4B
            Switch_ONOFFsupply = ba.read_u32_BE();//4B
            Switch_All = ba.read_u32_BE();//4B
            TotalOnTime = ba.read_u64_BE();//8B
        }

        public override ByteArray toByteArray()
        {
            return null;
        }
    }
}
