/*
 * Builds a snapshot of the host's active Ethernet and Wi-Fi interfaces and answers whether a given
 * address or MAC belongs to this host. The constructor calls Refresh, which rebuilds ETH from the
 * operating system and then derives IPlist from it, so IPlist is current only after a Refresh.
 * CompareIPwithMines and IsMyMAC read that snapshot and do not query the system again.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace QUADETOR.Communication
{
    public class MyETH
    {

        /// <summary>
        /// One entry per interface that passed the filter in Refresh, in the order the system
        /// reports them.
        /// </summary>
        public List<MyEthInterface> ETH = new List<MyEthInterface>();
        public List<MyIP> IPlist = new List<MyIP>();
        public MyETH()
        {
            Refresh();
        }
        
        /// <summary>
        /// Both lists are cleared first so repeated calls do not accumulate entries; interfaces
        /// that are down or of any type outside the listed Ethernet and wireless kinds are skipped.
        /// </summary>
        public void Refresh()
        {
            ETH.Clear();
            IPlist.Clear();

            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface ni in nics)
            {
                if (ni.OperationalStatus == OperationalStatus.Up)
                {
                    if ((ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet) ||
                        (ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet3Megabit) ||
                        (ni.NetworkInterfaceType == NetworkInterfaceType.FastEthernetFx) ||
                        (ni.NetworkInterfaceType == NetworkInterfaceType.FastEthernetT) ||
                        (ni.NetworkInterfaceType == NetworkInterfaceType.GigabitEthernet) ||
                        (ni.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                        )
                    {
                        MyEthInterface eth = new MyEthInterface();
                        eth.Description = ni.Description;
                        eth.MAC = ni.GetPhysicalAddress();
                        MyIP add = null;
                        MyIP mask = null;
                        List<MyIP> gw = new List<MyIP>();
                        List<MyIP> un = new List<MyIP>();
                        // Only IPv4 gateways are kept, because MyIP leaves every other address
                        // family marked invalid.
                        foreach (GatewayIPAddressInformation gwa in ni.GetIPProperties().GatewayAddresses)
                        {
                            add = new MyIP(gwa.Address);
                            if (add.Valid)
                                gw.Add(add);                            
                        }

                        foreach (UnicastIPAddressInformation uni in ni.GetIPProperties().UnicastAddresses)
                        {
                            add = new MyIP(uni.Address);
                            if (add.Valid)
                            {
                                // The mask is attached only to valid IPv4 unicast addresses, so
                                // later comparisons can use its prefix.
                                mask = new MyIP(uni.IPv4Mask);
                                add.SetMask(mask);
                                un.Add(add);
                            }
                        }
                        eth.gateway = gw;
                        eth.unicast = un;
                        ETH.Add(eth);
                    }
                }
            }


            // Must run after ETH is filled, since the list is built from each interface's unicast
            // entries.
            IPlist = GetMyIpAddress();


        }



        public List<MyIP> GetMyIpAddress()
        {
            List<MyIP> tmp = new List<MyIP>();

            foreach (MyEthInterface eth in ETH)
            {
                foreach (MyIP ip in eth.unicast)
                {
                    tmp.Add(ip);
                }
            }


            return tmp;
        }


        public String[] GetMACs()
        {
            String[] tmp = new String[ETH.Count];
            for (int i = 0; i < tmp.Length; i++)
            {
                tmp[i] = ETH[i].MAC.ToString();
            }

            return tmp;
        }


        /// <summary>
        /// Each own address is passed as the first argument, so its mask takes part in deciding the
        /// match; see MyIP.Compare for the octet rules.
        /// </summary>
        public bool CompareIPwithMines(MyIP ip)
        {
            foreach (MyIP i in this.IPlist)
            {
                if (MyIP.Compare(i, ip)) return true;

            }
            return false;
        }

        /// <summary>
        /// Matches by exact string against PhysicalAddress.ToString, which yields uppercase hex
        /// without separators, so callers must pass a form like 001122AABBCC rather than the colon
        /// form.
        /// </summary>
        public bool IsMyMAC(String mac)
        {
            String[] macs = GetMACs();
            foreach (String m in macs)
            {
                if (m == mac) return true;
            }
            return false;
        }




        /// <summary>
        /// Each interface block is followed by "\n\r"; declared with new, so it runs only when
        /// called through a MyETH-typed reference.
        /// </summary>
        public new String ToString()
        {
            String tmp = "";
            foreach (MyEthInterface nic in ETH)
            {
                tmp += nic.ToString();
                tmp += "\n\r";
            }
            return tmp;
        }


    }
}
