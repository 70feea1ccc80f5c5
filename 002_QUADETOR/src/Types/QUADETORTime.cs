using System;
using QUADETOR.Structures;

namespace QUADETOR.Types
{
    public class QUADETORTime
    {
        protected static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(QUADETORTime));


        //Invalid time value (one second before 2000/1/1)
        public static readonly DateTime QuadetorInvalidTime = new DateTime(2000, 1, 1, 0, 0, 0) - new TimeSpan(0, 0, 1);

        /// <summary>
        /// Replaces erroneus QUADETOR time for SQL Server acceptable equivalents 
        /// </summary>
        /// <param name="value">QUADETOR time to be converted</param>
        /// <returns>SQL Server acceptable time</returns>
        public static DateTime QuadetorDateTimeToSqlTime(DateTime value)
        {

            //SQL server supports dates larger than 1753/01/01
            //To keep QUADETOR "Never time"
            if (value < QuadetorInvalidTime)
            {
                // Anything earlier, including DateTime.MinValue, collapses to the invalid-time
                // marker, so it round-trips as "never".
                return QuadetorInvalidTime;
            }

            //SQL supports to 9999/12/31.
            if (value.Year >= 9999)
            {
                // Any date in year 9999 is clamped to 9999/1/1, not only those that overflow.
                return new DateTime(9999, 1, 1);
            }
           return value;
         }

        /// <summary>
        /// Converts QUADETOR/MD5/SMYZ packed time format to DateTime.
        /// Used for time formats in MD5, SMYZ and QUADETOR devices.
        /// </summary>
        /// <param name="TPTime">packed time as four bytes</param>
        /// <param name="second">seconds value, set 0 if none</param>
        /// <returns></returns>
        public static DateTime packedTimeToDateTime(Byte[] TPTime, Byte second)
        {
            // All bytes 0xFF is the device's "no time" marker and maps to QuadetorInvalidTime.
            if (TPTime[0] == 255 && TPTime[1] == 255 && TPTime[2] == 255 && TPTime[3] == 255)
                return QuadetorInvalidTime;

            int year = TPTime[2] + 2000;
            int month = TPTime[1] & 0x0f;
            int day = TPTime[0] & 0x1f;
            int hours = TPTime[3];
            // The minute is split: bits 5-7 of byte 0 shifted right by one give the high part
            // (multiples of 16), and the high nibble of byte 1 gives the low 4 bits. For example,
            // 0x40 and 0x21 give 32 + 2 = 34 minutes, with a month of 1.
            int minute = ((TPTime[0] & 0xe0) >> 1) + ((TPTime[1] & 0xf0) >> 4);


            //FIX for bug in NULL_PACKED_TIME.
            //NULL_PACKED_TIME used to occupy 0x00 day and 0x00 month which is invalid date.

            if (month == 0 || day == 0)
            {
                // Day or month zero cannot form a DateTime, so it is treated as "no time" instead
                // of being logged as an error.
                return QuadetorInvalidTime;
            }
            try
            {
                // Out-of-range fields, such as hour 25 or day 31 in a 30-day month, throw here and
                // are caught below.
                return new DateTime(year, month, day, hours, minute, second);
            }
            catch (Exception e)
            {
                Log.Error("Time conversion error", e);
                return QuadetorInvalidTime;
            }
        }

        public static byte[] dateTimeToPackedTime(DateTime time, bool withSeconds)
        {
            // Only the exact marker value is written back as 0xFF bytes; other times before 2000
            // still pack with a wrapped year byte.
            if (time == QuadetorInvalidTime)
                return new byte[] { 255, 255, 255, 255 };

            if (withSeconds)
            {
                byte[] bytes = new byte[5];
                bytes[4] = (byte)time.Second;
                bytes[2] = (byte)(time.Year - 2000);
                // The byte cast keeps only the low 4 bits of the minute in the high nibble, with
                // the month in the low nibble.
                bytes[1] = (byte)((time.Minute << 4) + time.Month);
                // Bits 4-5 of the minute are shifted into bits 5-6 of byte 0 above the 5-bit day.
                // This mirrors the >> 1 used when decoding.
                bytes[0] = (byte)(((time.Minute & 0xf0) << 1) + time.Day);
                bytes[3] = (byte)time.Hour;
                return bytes;
            }
            else
            {
                byte[] bytes = new byte[4];
                bytes[2] = (byte)(time.Year - 2000);
                bytes[1] = (byte)((time.Minute << 4) + time.Month);
                bytes[0] = (byte)(((time.Minute & 0xf0) << 1) + time.Day);
                bytes[3] = (byte)time.Hour;
                return bytes;
            }
        }

        /// <summary>
        /// Converts DateTime to miliseconds from start of the third millennium. (2000/1/1)
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static ulong timeToMiliseconds(DateTime time)
        {
            DateTime thirdMilleniumStarts = new DateTime(2000, 1, 1, 0, 0, 0);
            TimeSpan timeSpanSinceThirdMillenniumStarts = new TimeSpan();
            // Times before 2000 cannot be expressed as an unsigned offset, so UInt64.MaxValue is
            // returned as the "invalid" sentinel.
            if (time.Ticks >= thirdMilleniumStarts.Ticks)
            {
                timeSpanSinceThirdMillenniumStarts =  time - thirdMilleniumStarts;
                return (ulong)timeSpanSinceThirdMillenniumStarts.TotalMilliseconds;
            }
            else {
                return UInt64.MaxValue;
            }
        }

        public static DateTime milisecondsToTime(ulong miliseconds)
        {
            // The same sentinel comes back as QuadetorInvalidTime, so the two conversions are
            // inverses for invalid times.
            if (miliseconds == UInt64.MaxValue)
            {
                return QuadetorInvalidTime;
            }

            try
            {
                DateTime thirdMilleniumStarts = new DateTime(2000, 1, 1, 0, 0, 0);
                // There are 10,000 ticks per millisecond. Very large values overflow the long or
                // exceed DateTime.MaxValue, and the resulting exception lands in the catch.
                long longMiliseconds = checked((long)miliseconds * 10000);
                longMiliseconds = longMiliseconds + thirdMilleniumStarts.Ticks;
                return new DateTime(longMiliseconds);
            }
            catch (Exception e)
            {
                Log.Error("Invalid time value " + miliseconds);
                Log.Debug(e.Message, e);
                return QuadetorInvalidTime;
            }
        }

        /// <summary>
        /// Converts SMYZ date time to .NET DateTime format
        /// </summary>
        /// <param name="SMYZtime">6 bytes of the time in SMYZ-like format</param>
        /// <returns></returns>
        public static DateTime SMYZtimeToDateTime(Byte[] SMYZtime)
        {

            try
            {
                int year, day, month, hour, minute, second;
                DateTime output;

                year = ByteArray.BCDToDec(SMYZtime[0]) + 2000;
                month = ByteArray.BCDToDec(SMYZtime[1]);
                day = ByteArray.BCDToDec(SMYZtime[2]);
                hour = ByteArray.BCDToDec(SMYZtime[3]);
                minute = ByteArray.BCDToDec(SMYZtime[4]);
                second = ByteArray.BCDToDec(SMYZtime[5]);

                // An all-zero BCD record means "no time" and yields DateTime.MinValue, not
                // QuadetorInvalidTime.
                if (year == 2000 && month == 0 && day == 0 && hour == 0 && minute == 0 && second == 0)
                {
                    output = DateTime.MinValue;
                }
                else
                {
                    output = new DateTime(year, month, day, hour, minute, second);
                    // The device value is treated as local time and converted to UTC.
                    output = output.ToUniversalTime();
                }
                return output;
            }
            catch (ArgumentOutOfRangeException e)
            {
                Log.Error(e.Message);
                return DateTime.MinValue;
            }
            catch (Exception e)
            {
                Log.Error("Unexpected exception", e);
                return DateTime.MinValue;
            }
        }
        public static byte[] dateTimeToSMYZtime(DateTime time)
        {
            if (time == DateTime.MinValue)
                return new byte[6];
            time = time.ToLocalTime();
            // Year - 2000 is expected to fit in two BCD digits (0-99).
            return new Byte[] { ByteArray.decToBCD(time.Year - 2000), 
                               ByteArray.decToBCD(time.Month),
                               ByteArray.decToBCD(time.Day), 
                               ByteArray.decToBCD(time.Hour),
                               ByteArray.decToBCD(time.Minute), 
                               ByteArray.decToBCD(time.Second) };

        }

        /// <summary>
        /// Get the first day of the week belonging to a specified date, may be not from the same month
        /// </summary>
        /// <param name="time">DateTime object</param>
        /// <returns>DateTime object set to the first day of the week that the specified date belongs to</returns>
        public static DateTime GetStartOfWeek(DateTime time)
        {
            time = time.Date;
            int currentFirstDayOfWeek = (int)(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek);
            // Within the first week after DateTime.MinValue, stepping back could go below
            // MinValue, so the date is returned unchanged.
            if ((time - DateTime.MinValue).TotalDays < 7)
            {
                return time;
            }
            else
            {
                // The +7 before % 7 keeps the offset non-negative. For example, on a Sunday (0)
                // with Monday (1) as the culture's first day, (0 + 7 - 1) % 7 = 6 days back.
                return time.AddDays(-(((Convert.ToInt32(time.DayOfWeek)) + 7 - currentFirstDayOfWeek) % 7));
            }
        }
    }

}
