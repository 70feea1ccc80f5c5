using System;
using System.Collections.Generic;
using QUADETOR.Structures;

namespace QUADETOR.Lib
{
    /// <summary>
    /// Small conversions and the list of remembered entries (newest first, '#'-separated), as in
    /// DAQConnectionSetting.LastDeviceUrls.
    /// </summary>
    public static class Zapamatuj
    {
        /// <summary>
        /// Entries of the list last given to Zpracuj.
        /// </summary>
        public static string[] Output;

        /// <summary>
        /// Puts item first, drops its older copy and keeps at most max entries.
        /// </summary>
        public static string Pridej(string list, string item, int max)
        {
            List<string> l = new List<string>(Rozdel(list));
            l.Remove(item);
            l.Insert(0, item);
            if (l.Count > max)
                l.RemoveRange(max, l.Count - max);
            return String.Join("#", l.ToArray());
        }

        public static void Zpracuj(string list)
        {
            Output = Rozdel(list);
        }

        private static string[] Rozdel(string list)
        {
            return (list ?? "").Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public static string ByteArrayToString(ByteArray ba)
        {
            return ByteArray.bytesToString(ba.bytes);
        }

        public static int BCDtoByte(byte b)
        {
            return ByteArray.BCDToDec(b);
        }

        /// <summary>
        /// Upper-case hex, at least digits long.
        /// </summary>
        public static string DecToHex(long value, int digits)
        {
            return value.ToString("X" + digits);
        }

        /// <summary>
        /// The characters of s as bytes, unframed, for AbstractChannel.write.
        /// </summary>
        public static MessageQuadetorLong StringToQuadetorLong(string s)
        {
            return new MessageQuadetorLong(Array.ConvertAll(s.ToCharArray(), Convert.ToByte));
        }
    }
}
