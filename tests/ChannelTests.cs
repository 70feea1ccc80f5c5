/*
 * Framed device channels are tested end to end against simulated devices. TcpPeer runs a dialogue
 * on one loopback TCP connection in a background task, and SerialPair links two pseudo-terminals
 * through socat. LongFrame builds valid long frames. The tests check that TcpIpIO and CommIO
 * return the peers' answers, refuse frames whose CRC or checksum fails, keep to their own timeout
 * and keep a frame that is cut short. Further tests cover channel sharing, a refused connect, UDP
 * discovery pointed at a local socket through the registry, and the listing of local network
 * cards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using QUADETOR.Communication;
using QUADETOR.Lib;
using QUADETOR.Structures;
using QUADETOR.Structures.ESmodule;
using QUADETOR.Structures.SMP;
using Xunit;

namespace ENVIS.Tests
{
    /// <summary>A loopback TCP device: accepts one connection and runs the given dialogue on it.</summary>
    sealed class TcpPeer : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free loopback port, which Port reads back once the
        /// listener has started.
        /// </summary>
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        public readonly Task Done;
        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        public TcpPeer(Action<Socket> dialogue)
        {
            listener.Start();
            // Accepts exactly one connection. Done faults if the dialogue throws, a failed Assert
            // included, and the 5 s ReceiveTimeout turns a silent client into such an exception
            // instead of a hang.
            Done = Task.Run(() => { using (Socket s = listener.AcceptSocket()) { s.ReceiveTimeout = 5000; dialogue(s); } });
        }

        /// <summary>
        /// Loops because Receive may return fewer bytes than asked. A return of 0 means the other
        /// side closed, and is turned into an IOException that ends the dialogue.
        /// </summary>
        public static byte[] Read(Socket s, int n)
        {
            byte[] b = new byte[n];
            for (int got = 0; got < n; )
            {
                int r = s.Receive(b, got, n - got, SocketFlags.None);
                if (r == 0) throw new IOException("closed");
                got += r;
            }
            return b;
        }

        public void Dispose() { listener.Stop(); }
    }

    /// <summary>
    /// Two linked pseudo-terminals from socat, the peer end B already open. Null when socat is not
    /// installed or when this runtime's SerialPort cannot open a pseudo-terminal (Mono 6.8 asks a
    /// pty for its modem lines, which Linux refuses unless tests/ptyshim.c is preloaded).
    /// </summary>
    sealed class SerialPair : IDisposable
    {
        readonly Process socat;
        public readonly string A, B;
        public SerialPort Peer;

        SerialPair(string a, string b)
        {
            A = a; B = b;
            // Both ends are raw with echo off, so bytes pass unchanged and nothing sent comes back
            // to its sender. link= makes socat create a symlink at each given path.
            socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + a + " pty,raw,echo=0,link=" + b) { UseShellExecute = false });
            // Waits up to 50 × 100 ms = 5 s for both links. If they don't appear, construction
            // still returns and the Open in Start is left to fail.
            for (int i = 0; i < 50 && !(File.Exists(a) && File.Exists(b)); i++) Thread.Sleep(100);
        }

        public static SerialPair Start(string dir, string nameA, string nameB)
        {
            if (!new[] { "/usr/bin/socat", "/bin/socat", "/usr/local/bin/socat" }.Any(File.Exists)) return null;
            SerialPair pair = new SerialPair(Path.Combine(dir, nameA), Path.Combine(dir, nameB));
            // NewLine "\n" matches the line ends ScpiPeer reads and writes, and ReadTimeout bounds
            // each peer read at 5 s.
            pair.Peer = new SerialPort(pair.B, 9600, Parity.None, 8, StopBits.One) { ReadTimeout = 5000, NewLine = "\n" };
            try { pair.Peer.Open(); }
            catch (IOException) { pair.Dispose(); return null; }
            return pair;
        }

        public void Dispose()
        {
            if (Peer != null) Peer.Dispose();
            try { socat.Kill(); socat.WaitForExit(2000); } catch { }
            File.Delete(A); File.Delete(B);
        }
    }

    public class ChannelTests
    {
        /// <summary>
        /// Layout: address, body length high byte, body length low byte, type, body, then two bytes
        /// that genCrc fills. A 3-byte body makes a 9-byte frame and a 1-byte body a 7-byte one,
        /// the sizes the serial peer and the bad-CRC test expect.
        /// </summary>
        static MessageQuadetorLong LongFrame(byte addr, byte type, params byte[] body)
        {
            byte[] b = new byte[body.Length + 6];
            b[0] = addr; b[1] = (byte)(body.Length >> 8); b[2] = (byte)body.Length; b[3] = type;
            body.CopyTo(b, 4);
            MessageQuadetorLong m = new MessageQuadetorLong(b);
            m.genCrc();
            return m;
        }

        /// <summary>The peer answers a long frame with its body reversed, a short frame with a 3-byte body.</summary>
        static void AnswerLongThenShort(Socket s)
        {
            // The 4-byte header gives the body length in bytes 1 and 2, and the CRC's two bytes
            // follow the body. An 8000-byte body has 0x1F and 0x40 there, so 31 × 256 + 64 + 2 =
            // 8002 bytes remain to read.
            byte[] head = TcpPeer.Read(s, 4);
            MessageQuadetorLong req = new MessageQuadetorLong(head.Concat(TcpPeer.Read(s, (head[1] << 8) + head[2] + 2)).ToArray());
            Assert.True(req.checkCrc());
            s.Send(LongFrame(req.deviceAddress, req.messageType, req.getMessageBodyQUADETORLong().Reverse().ToArray()).bytes);

            MessageQuadetorShort sreq = new MessageQuadetorShort(TcpPeer.Read(s, 4));
            Assert.True(sreq.checkSum());
            MessageQuadetorShort ans = new MessageQuadetorShort(MessageQuadetorShort.makeMessage(sreq.deviceAddress, sreq.messageType, new byte[] { 9, 8, 7 }));
            ans.genSum();
            s.Send(ans.bytes);
        }

        [Fact]
        public void TcpChannelExchangesLongAndShortFrames()
        {
            using (TcpPeer peer = new TcpPeer(AnswerLongThenShort))
            {
                TcpIpIO ch = new TcpIpIO("127.0.0.1", (ushort)peer.Port);
                ch.open();
                // 8000 needs both length bytes, and the values repeat 0 to 255, so a reversed or
                // shortened body would not match.
                byte[] body = Enumerable.Range(0, 8000).Select(i => (byte)i).ToArray();
                List<MessageQuadetorLong> ans = ch.communicate(null, LongFrame(5, 0x01, body), null);
                Assert.Single(ans);
                Assert.Equal(body.Reverse(), ans[0].getMessageBodyQUADETORLong());
                Assert.Equal(8000, ans[0].messageLength);
                Assert.True(ans[0].isAnswer());

                List<MessageQuadetorShort> sans = ch.communicate(MessageQuadetorShort.getIdentify(5), null);
                Assert.Single(sans);
                Assert.Equal(new byte[] { 9, 8, 7 }, sans[0].getMessageBodyQUADETORShort());
                Assert.True(sans[0].isAnswer());
                ch.close();
                // Waiting on Done surfaces any failed Assert inside the peer dialogue, since Wait
                // throws when the task has faulted.
                Assert.True(peer.Done.Wait(5000));
            }
        }

        [Fact]
        public void BadCrcOrChecksumIsRefusedAndSilentPeerTimesOut()
        {
            int received = -1;
            // After 1.5 s the peer records how many bytes sit unread in its socket, which counts
            // every frame the channel actually sent by then.
            using (TcpPeer peer = new TcpPeer(s => { Thread.Sleep(1500); received = s.Available; }))
            {
                TcpIpIO ch = new TcpIpIO("127.0.0.1", (ushort)peer.Port);
                ch.open();
                ch.setTimeOuts(300);
                MessageQuadetorLong bad = LongFrame(5, 0x01, 1, 2, 3);
                // Flips a body byte after the CRC was made, so isAnswer fails and communicate
                // returns null.
                bad.bytes[5] ^= 0xFF;
                Assert.False(bad.isAnswer());
                Assert.Null(ch.communicate(null, bad, null));
                // Recomputing the CRC over the changed frame makes it valid again. Flipping the
                // byte back and using genCrc_BE gives a CRC that isAnswer also accepts.
                bad.genCrc(0, 7);
                Assert.True(bad.isAnswer());
                bad.bytes[5] ^= 0xFF;
                bad.genCrc_BE();
                Assert.True(bad.isAnswer());
                MessageQuadetorShort badSum = MessageQuadetorShort.getIdentify(5);
                badSum.bytes[3] ^= 0xFF;
                Assert.Null(ch.communicate(badSum, null));

                Stopwatch sw = Stopwatch.StartNew();
                // A valid 7-byte frame that the peer never answers, so communicate gives up after
                // the 300 ms set above.
                Assert.Null(ch.communicate(null, LongFrame(5, 0x01, 1), null));
                Assert.InRange(sw.ElapsedMilliseconds, 250, 5000); // the channel's own 300 ms, not its default 10 s
                Assert.Empty(ch.ANSpartial);
                ch.close();
                Assert.True(peer.Done.Wait(5000));
                // The 1-byte body plus 6 makes 7. The corrupted long frame would have added 9
                // bytes, and the short one 4.
                Assert.Equal(7, received); // only the good frame went out
            }
        }

        [Fact]
        public void BodyTimeOutKeepsThePartialFrame()
        {
            byte[] partial = { 7, 0, 10, 1, 1, 2, 3 }; // header of a 10-byte body, then 3 of its bytes
            // The peer reads the 7-byte request, sends the partial frame and keeps the connection
            // open past the channel's 300 ms, so the body read times out instead of seeing a
            // close.
            using (TcpPeer peer = new TcpPeer(s => { TcpPeer.Read(s, 7); s.Send(partial); Thread.Sleep(1000); }))
            {
                TcpIpIO ch = new TcpIpIO("127.0.0.1", (ushort)peer.Port);
                ch.open();
                ch.setTimeOuts(300);
                Assert.Null(ch.communicate(null, LongFrame(7, 0x01, 1), null));
                // The channel keeps exactly the bytes that arrived, the header and 3 body bytes,
                // as one entry in ANSpartial.
                Assert.Equal(partial, Assert.Single(ch.ANSpartial).bytes);
                ch.close();
                Assert.True(peer.Done.Wait(5000));
            }
        }

        [Fact]
        public void RefusedConnectionFailsTheConnect()
        {
            // A port just freed by a stopped listener is very likely unused, so the connect to it
            // is refused.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            DeviceManager devM = new DeviceManager();
            devM.AssignDevice(new DeviceUrl("tcp://127.0.0.1:" + port + "/1"));
            Assert.False(devM.Connect(false, false));
            Assert.Equal(DeviceManager.EConnectionState.Disconect, devM.ConnectedState);
            // Before any device is assigned, a connect in the background fails the same way.
            devM = new DeviceManager();
            Assert.False(devM.Connect(true, false));
            Assert.Equal(DeviceManager.EConnectionState.Disconect, devM.ConnectedState);
        }

        [Fact]
        public void ShortFrameCarriesSelectionAndOneChecksumByte()
        {
            // The 4-byte body holds the value's bytes in big-endian order. With 4 more frame bytes
            // the frame is 8 long, and its checksum is the last byte, index 7.
            MessageQuadetorShort m = MessageQuadetorShort.getActualData(5, new SmpMsgCfgInt(0x0A0B0C1F));
            Assert.Equal(new byte[] { 0x0A, 0x0B, 0x0C, 0x1F }, m.getMessageBodyQUADETORShort());
            Assert.True(m.isAnswer());
            Assert.Equal(m.bytes[7], m.messageCheckSum);
            // The setter writes byte 7 in place without resizing the frame, so the checksum no
            // longer matches until genSum(0, 7) makes it valid again.
            m.messageCheckSum = 0x42;
            Assert.Equal(8, m.bytes.Length);
            Assert.Equal(0x42, m.bytes[7]);
            m.genSum(0, 7);
            Assert.True(m.isAnswer());
        }

        [Fact]
        public void SerialChannelExchangesLongAndShortFrames()
        {
            using (SerialPair pair = SerialPair.Start(Path.GetTempPath(), "envis-comm-a-" + Guid.NewGuid().ToString("N"), "envis-comm-b-" + Guid.NewGuid().ToString("N")))
            {
                Assert.NotNull(pair); // socat's pseudo-terminal pair, opened through the preloaded tests/ptyshim.c
                SerialPort peer = pair.Peer;
                Task t = Task.Run(() =>
                {
                    byte[] req = new byte[9];
                    // SerialPort.Read returns whatever has arrived, so it loops until all 9 bytes
                    // of the request with its 3-byte body are in.
                    for (int i = 0; i < req.Length; ) i += peer.Read(req, i, req.Length - i);
                    MessageQuadetorLong m = new MessageQuadetorLong(req);
                    Assert.True(m.checkCrc());
                    byte[] ans = LongFrame(m.deviceAddress, m.messageType, m.getMessageBodyQUADETORLong().Reverse().ToArray()).bytes;
                    peer.Write(ans, 0, ans.Length);

                    byte[] sreq = new byte[4];
                    for (int i = 0; i < sreq.Length; ) i += peer.Read(sreq, i, sreq.Length - i);
                    MessageQuadetorShort sans = new MessageQuadetorShort(MessageQuadetorShort.makeMessage(sreq[0], sreq[2], new byte[] { 4, 4 }));
                    sans.genSum();
                    peer.Write(sans.bytes, 0, sans.bytes.Length);
                });

                CommIO ch = new CommIO(pair.A, 9600, Parity.None, 8, StopBits.One);
                ch.setTimeOuts(3000);
                ch.open();
                List<MessageQuadetorLong> ans1 = ch.communicate(null, LongFrame(3, 0x01, 1, 2, 3), null);
                Assert.Single(ans1);
                Assert.Equal(new byte[] { 3, 2, 1 }, ans1[0].getMessageBodyQUADETORLong());
                Assert.True(ans1[0].isAnswer());

                List<MessageQuadetorShort> ans2 = ch.communicate(MessageQuadetorShort.getIdentify(3), null);
                Assert.Single(ans2);
                Assert.Equal(new byte[] { 4, 4 }, ans2[0].getMessageBodyQUADETORShort());
                Assert.True(ans2[0].isAnswer());
                ch.close();
                Assert.True(t.Wait(5000));
            }
        }

        [Fact]
        public void DevicesOnOneAddressShareOneChannel()
        {
            // Channels are looked up by transport address. The device number after the slash
            // doesn't give a new channel, while another port does, and so does another baud rate
            // for serial.
            AbstractChannel a = CommunicationChannelFactory.GetAbstractChannel(new DeviceUrl("tcp://127.0.0.1:47011/1"));
            Assert.IsType<TcpIpIO>(a);
            Assert.Same(a, CommunicationChannelFactory.GetAbstractChannel(new DeviceUrl("tcp://127.0.0.1:47011/2")));
            Assert.NotSame(a, CommunicationChannelFactory.GetAbstractChannel(new DeviceUrl("tcp://127.0.0.1:47012/1")));
            AbstractChannel c = CommunicationChannelFactory.GetAbstractChannel(new DeviceUrl("com://envisX1:9600/1"));
            Assert.IsType<CommIO>(c);
            Assert.Same(c, CommunicationChannelFactory.GetAbstractChannel(new DeviceUrl("com://envisX1:9600/4")));
            Assert.NotSame(c, CommunicationChannelFactory.GetAbstractChannel(new DeviceUrl("com://envisX1:19200/1")));
        }

        [Fact]
        public void EsModuleDiscoveryRepliesAreParsed()
        {
            // The test runs only where UDP port 23 can be bound on all addresses. The probe socket
            // is closed at once, so the port is free again.
            try { using (new UdpClient(new IPEndPoint(IPAddress.Any, 23))) { } }
            catch (SocketException) { return; } // port 23 is not ours to bind here

            using (UdpClient module = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                RegENVIS.writeString("ESmodule", "LocateIP", "127.0.0.1");
                RegENVIS.writeInt("ESmodule", "LocatePort", ((IPEndPoint)module.Client.LocalEndPoint).Port);
                try
                {
                    Task t = Task.Run(() =>
                    {
                        module.Client.ReceiveTimeout = 5000;
                        IPEndPoint from = null;
                        Assert.Equal(new byte[] { 255, 4, 0x12, 235 }, module.Receive(ref from));
                        // The reply is 37 bytes: 4 + 3 × 2 + 1 + 2 + 1 for the network part, 15
                        // for the identity and 8 for the MAC value.
                        ByteArray r = new ByteArray((ushort)37);
                        r.append_u32_BE(0x0A000107); r.append_u16_BE((ushort)80); r.append_u16_BE((ushort)2101); r.append_u16_BE((ushort)502);
                        r.append_u8(9); r.append_u16_BE((ushort)1234); r.append_u8(2);
                        // identity, 15 bytes: number, device type SML, props 0, versions, modules, address, bootloader
                        r.append_u16_BE((ushort)1234); r.append_u16_BE((ushort)0x1000); r.append_u16_BE((ushort)0);
                        r.append_u16_BE((ushort)0x0102); r.append_u16_BE((ushort)1); r.append_u16_BE((ushort)0); r.append_u8(9); r.append_u8(2); r.append_u8(0);
                        // Eight big-endian bytes, 00 00 00 11 22 33 44 55, whose last six make the
                        // MAC asserted below.
                        r.append_u64_BE(0x001122334455UL);
                        module.Send(r.bytes, r.bytes.Length, from);
                    });
                    List<ESLocator> found = UdpIO.Locator_Locate();
                    Assert.True(t.Wait(5000));
                    ESLocator es = Assert.Single(found);
                    Assert.Equal("10.0.1.7", es.IPs);
                    Assert.Equal(2101, es.Port_Quadetor_Long);
                    Assert.Equal(9, es.DeviceAddr);
                    Assert.Equal(1234, es.DeviceNumber);
                    Assert.NotNull(es.Ident);
                    Assert.Equal(1234u, es.Ident.DeviceNo);
                    Assert.Equal("00:11:22:33:44:55", es.MAC);
                }
                finally
                {
                    RegENVIS.RemoveValue("ESmodule", "LocateIP");
                    RegENVIS.RemoveValue("ESmodule", "LocatePort");
                }
            }
        }

        [Fact]
        public void LocalNicsAndMacsAreListed()
        {
            MyETH eth = new MyETH();
            foreach (var ni in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
            {
                if (ni.OperationalStatus != System.Net.NetworkInformation.OperationalStatus.Up || ni.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Ethernet)
                    continue;
                Assert.True(eth.IsMyMAC(ni.GetPhysicalAddress().ToString()));
                foreach (var ua in ni.GetIPProperties().UnicastAddresses.Where(u => u.Address.AddressFamily == AddressFamily.InterNetwork))
                {
                    Assert.Contains(eth.IPlist, ip => ip.IPs == ua.Address.ToString());
                    Assert.True(eth.CompareIPwithMines(new MyIP(ua.Address)));
                }
            }
            Assert.DoesNotContain(eth.IPlist, ip => ip.IPs == "127.0.0.1");
        }
    }
}
