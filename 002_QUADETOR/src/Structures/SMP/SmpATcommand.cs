/*
 * Holds a zero-terminated AT command or reply in a fixed 1000-byte buffer. The buffer is filled
 * from text by StringToATCommand or from received bytes by fromByteArray, and GetString reads it
 * back as text. StringToATCommand returns the same instance, so one object can be rewritten and
 * passed on repeatedly.
 */
using System;

namespace QUADETOR.Structures.SMP
{
    [DevExpress.Xpo.NonPersistent]
    public class SmpATcommand:QuadetorStructure
    {
        /// <summary>
        /// Reads bytes up to the first zero. When a carriage return sits after the first character
        /// and more than three characters before the end, only the text after it is kept:
        /// "AT\rOK\r\n" has its return at 2 of length 7, so it becomes "OK\r\n". Returning at a
        /// zero waits one second first.
        /// </summary>
        public string GetString()
        {
            string s = "";
            for (int i = 0; i < Data.Length; i++)
            {
                if (Data[i] == 0)
                {
                    int index;
                    if ((index=s.IndexOf('\r')) != -1)
                    {
                        if (index!=0 && index<s.Length -3)
                            s = s.Substring(index+1);
                    }
                    System.Threading.Thread.Sleep(1000);
                    return s;
                }
                s += (char)Data[i];
            }
            return s;
        }
        public byte[] Data=new byte[1000];
        public SmpATcommand(ByteArray ba)
        {
            fromByteArray(ba);
        }

        public SmpATcommand(string s)
        {
            StringToATCommand(s);
        }

        /// <summary>
        /// Copies each character's low byte and writes a zero right after the text; bytes beyond
        /// that zero keep whatever an earlier command left there.
        /// </summary>
        public SmpATcommand StringToATCommand(string s)
        {
            if (String.IsNullOrEmpty(s))
            {
                Data[0] = 0;
                return this;
            }
            for (int i = 0; i < s.Length; i++)
            {
                Data[i] = (byte)s[i];
            }
            Data[s.Length] = 0;
            return this;
        }

        public override void fromByteArray(ByteArray ba)
        {
            ByteArray.checkNullAndLength(ba, this.ClassInfo.FullName, 1000);
            for (int i = 0; i < ba.bytes.Length; i++)
            {
                this.Data[i] = ba.read_u8();
                if (Data[i]==0)
                    return;
            }
        }

        public override ByteArray toByteArray()
        {
            return new ByteArray(Data);
        }
    }
}
