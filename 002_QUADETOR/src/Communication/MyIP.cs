/*
 * Parses an IPv4 address into four bytes plus its text, optionally with a subnet mask, and
 * compares two addresses octet by octet under the longer of their two masks.
 */
using System;

namespace QUADETOR.Communication
{
    public class MyIP
    {
        public bool Valid;
        public bool ValidMask;
        public byte[] IP = new byte[4];
        public String IPs = "";
        public byte[] Mask = new byte[4];
        public String Masks = "";

        /// <summary>
        /// Any non-IPv4 address, or text that does not split into four byte-sized parts, leaves
        /// Valid false and all octets zero.
        /// </summary>
        public MyIP(System.Net.IPAddress ip)
        {
            if (ip.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork) return;
            String temp = ip.ToString();
            if (String.IsNullOrEmpty(temp)) return;
            String[] ipg = temp.Split('.');
            if (ipg.Length != 4) return;
            try
            {
                IP[0] = Convert.ToByte(ipg[0]);
                IP[1] = Convert.ToByte(ipg[1]);
                IP[2] = Convert.ToByte(ipg[2]);
                IP[3] = Convert.ToByte(ipg[3]);
                IPs = temp;
                Valid = true;
            }
            catch (Exception)
            {
                IP[0] = IP[1] = IP[2] = IP[3] = 0;
                Valid = false;
            }
        }

        /// <summary>
        /// Copies the mask's octets and text; ValidMask follows the mask's own Valid flag.
        /// </summary>
        public void SetMask(MyIP mask)
        {
            Mask[0] = mask.IP[0];
            Mask[1] = mask.IP[1];
            Mask[2] = mask.IP[2];
            Mask[3] = mask.IP[3];
            Masks = mask.IPs;
            ValidMask = mask.Valid;
        }



        public static bool Compare(MyIP a, MyIP b)
        {
            int cmpbit = 0;
            if (a.ValidMask)
            {
                if (a.Mask[0] != 255) cmpbit = 1;
                else if (a.Mask[1] != 255) cmpbit = 2;
                else if (a.Mask[2] != 255) cmpbit = 3;
                else if (a.Mask[3] != 255) cmpbit = 4;
                else cmpbit = 5;
            }

            int cmpbit2 = 0;
            if (b.ValidMask)
            {
                if (b.Mask[0] != 255) cmpbit2 = 1;
                else if (b.Mask[1] != 255) cmpbit2 = 2;
                else if (b.Mask[2] != 255) cmpbit2 = 3;
                else if (b.Mask[3] != 255) cmpbit2 = 4;
                else cmpbit2 = 5;
            }

            if (cmpbit2 > cmpbit) cmpbit = cmpbit2;
            

            if (a.IP[0] != b.IP[0])
                if (cmpbit < 2) return true; else return false;

            if (a.IP[1] != b.IP[1])
                if (cmpbit < 3) return true; else return false;

            if (a.IP[2] != b.IP[2])
                if (cmpbit < 4) return true; else return false;

            if (a.IP[3] != b.IP[3])
                if (cmpbit < 5) return true; else return false;

            return true;

        }
    }
}
