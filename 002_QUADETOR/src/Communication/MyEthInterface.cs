/*
 * Holds one network interface's description, MAC and addresses, and formats them as labelled lines
 * for display.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace QUADETOR.Communication
{
    public class MyEthInterface
    {
        public String Description;
        public PhysicalAddress MAC;
        public List<MyIP> gateway = new List<MyIP>();
        public List<MyIP> unicast = new List<MyIP>();

        public new String ToString()
        {
            String macstr = MAC.ToString();
            String tmpMAC = "";
            // Inserts a colon after every pair of hex digits except the last: 001122AABBCC becomes
            // 00:11:22:AA:BB:CC, and an odd final digit stays alone.
            for (int i = 0; i < macstr.Length; i += 2)
            {
                tmpMAC += macstr[i];
                if (i < (macstr.Length - 1)) tmpMAC += macstr[i + 1];
                if (i < (macstr.Length - 2)) tmpMAC += ":";
            }
            String tmp = Lib.Resources.Translation.Description + ": " + Description + "\n\r";
            tmp += Lib.Resources.Translation.MAC + ": " + tmpMAC + "\n\r";

            // Only unicast entries are printed, each as an IP line and a mask line; gateways are
            // not shown.
            for (int i = 0; i < unicast.Count; i++)
            {
                tmp += Lib.Resources.Translation.IP+": " + unicast[i].IPs + "\n\r" + Lib.Resources.Translation.Mask+": " + unicast[i].Masks + "\n\r";
            }
            return tmp;
        }

    }
}
