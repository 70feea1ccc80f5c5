using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.IO.Ports;
using QUADETOR.Lib;
using QUADETOR.Structures;
using QUADETOR.Structures.ESmodule;


namespace QUADETOR.Communication
{
    public class UdpIO
    {
        /// <summary>
        /// Broadcasts a locate frame on UDP port 23 and returns every reply of at least 20 bytes
        /// that has arrived by the time it reads. Any socket error, including port 23 already being
        /// bound, ends the search and returns what was collected so far, possibly an empty list.
        /// </summary>
        public static List<ESLocator> Locator_Locate()
        {
            List<ESLocator> response = new List<ESLocator>();
            try
            {
                Socket s;
               IPEndPoint localEP = new IPEndPoint( IPAddress.Any,23);
                EndPoint ep = localEP;//komunikace maji probihat na rozvrzku 23
                s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                s.Bind(localEP);
                byte[] Creator = new byte[]{255,4,0x12,235};

                s.ReceiveTimeout = 3000;//timeout na cteni
                s.SendTimeout = 3000;//timeout na zapis
                s.EnableBroadcast = true;// povolit vysilani
                //Odeslani vyzvy na zarizeni s Prvni linkou
                // The target is a registry setting (RegENVIS key "ESmodule", values "LocateIP" and
                // "LocatePort"); without it the broadcast address, port 23.
                s.SendTo(Creator, new IPEndPoint(IPAddress.Parse(RegENVIS.Read("ESmodule", "LocateIP", IPAddress.Broadcast.ToString())), RegENVIS.Read("ESmodule", "LocatePort", 23)));

                // Replies are drained only once after this pause, so later ones are not read.
                Thread.Sleep(1000);


                while (s.Available > 0)
                {

                    byte[] rdbuffer = new byte[1024];//velikost bufferu
                    int l = s.ReceiveFrom(rdbuffer,ref ep );//cteni bude Zprava o delce CM struktury + 20Bytů
                    if (l >= 20)
                    {
                        ESLocator vysledek = new ESLocator(new ByteArray(rdbuffer, 0, (uint)l));
                        response.Add(vysledek);
                    }
                }
                s.Close();
            }
            catch (Exception )
            { }
            return response;
        }

        /// <summary>
        /// Listens on UDP port 23 and returns only after a socket error, so it blocks the calling
        /// thread.
        /// </summary>
        public static void Locator_Lisen()
        {
            List<ByteArray> response = new List<ByteArray>();
            try
            {
                Socket s;
                IPEndPoint localEP = new IPEndPoint(IPAddress.Any, 23);
                EndPoint ep = localEP;//komunikace maji probihat na rozvrzku 23
                s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                s.Bind(localEP);
                s.ReceiveTimeout = 3000;//timeout na cteni
                s.SendTimeout = 3000;//timeout na zapis
                s.EnableBroadcast = true;// povolit vysilani

                Thread.Sleep(1000);

                while (true)
                {
                    while (s.Available > 0)
                    {
                        byte[] rdbuffer = new byte[1024];//velikost bufferu
                        int l = s.ReceiveFrom(rdbuffer, ref ep);//cteni bude Zprava o delce CM struktury + 20Bytů
                        if (l >= 20)
                        {
                            response.Add(new ByteArray(rdbuffer, 0, (uint)l));
                        }
                    }
                    Thread.Sleep(1000);
                }
            }
            catch (Exception )
            { }

        }
    }
}
