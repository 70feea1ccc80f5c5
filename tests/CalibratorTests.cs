/*
 * Calibrator drivers run against simulated devices. FlukeKalibrator talks to a loopback TcpPeer
 * that it finds through the registry values IP and Port. MeatestNewKalibrator and CMKalibrator
 * talk to one end of a SerialPair while ScpiPeer answers on the other end. ScpiPeer's task ends
 * once a chosen last command arrives, so waiting on it proves the driver got that far. Driver
 * state sits in static Globls, so each test closes the channel, clears connected and removes its
 * registry values in finally.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NovarKalibrator.Structures;
using QUADETOR.Lib;
using QUADETOR.Structures.Calibrators;
using Xunit;

namespace ENVIS.Tests
{
    public class CalibratorTests
    {
        /// <summary>Reads SCPI lines on the peer end and answers queries from the table.</summary>
        static Task ScpiPeer(SerialPort peer, List<string> heard, string last, Dictionary<string, string> answers)
        {
            // Runs on a pool thread while the driver talks. A line that doesn't come within the
            // peer's 5 s ReadTimeout makes ReadLine throw and faults the task, so the caller's
            // t.Wait throws.
            return Task.Run(() =>
            {
                string line;
                do
                {
                    // NewLine is a bare "\n", so ReadLine leaves any "\r" in the line. Trim drops
                    // it, and a command sent with "\r\n" still matches the table keys and the last
                    // line.
                    line = peer.ReadLine().Trim();
                    lock (heard) heard.Add(line);
                    // Only lines in the table get an answer, followed by the "\n" of WriteLine.
                    // Every other command is recorded and left unanswered.
                    if (answers.ContainsKey(line)) peer.WriteLine(answers[line]);
                } while (line != last);
            });
        }

        /// <summary>How many descriptors of this process are open on the given port (through /proc).</summary>
        static int OpenOn(string port)
        {
            // find -L follows the /proc fd symlinks and the link given as port, and -samefile
            // prints one line per descriptor on the same pseudo-terminal. Errors are discarded, so
            // a path that is gone counts as 0.
            ProcessStartInfo find = new ProcessStartInfo("sh", "-c 'find -L /proc/" + Process.GetCurrentProcess().Id + "/fd -samefile " + port + " 2>/dev/null'") { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process p = Process.Start(find))
                return p.StandardOutput.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Length;
        }

        [Fact]
        public void FlukeOpensOverTcpAtTheAddressSetInTheRegistry()
        {
            // The peer thread sets this before it sends the reply, so once OpenPort has read that
            // reply the value is there to assert.
            string got = null;
            using (TcpPeer peer = new TcpPeer(s =>
            {
                StringBuilder sb = new StringBuilder();
                while (!sb.ToString().EndsWith("\n")) sb.Append((char)TcpPeer.Read(s, 1)[0]);
                got = sb.ToString();
                s.Send(Encoding.ASCII.GetBytes("Fluke,6105A,0,1.0\n"));
                TcpPeer.Read(s, 1); // hold the line until the caller closes
            }))
            {
                RegENVIS.writeStringArray("Fluke", "IP", new[] { "127.0.0.1" });
                RegENVIS.writeInt("Fluke", "Port", peer.Port);
                try
                {
                    Assert.True(FlukeKalibrator.OpenPort(18));
                    Assert.True(FlukeKalibrator.Globls.connected);
                    Assert.Equal("*IDN?\n", got);
                }
                finally
                {
                    FlukeKalibrator.Globls.cm.close();
                    FlukeKalibrator.Globls.connected = false;
                    RegENVIS.RemoveValue("Fluke", "IP");
                    RegENVIS.RemoveValue("Fluke", "Port");
                }
            }
        }

        [Fact]
        public void FlukeWritesTheFrequencyWithAPointUnderEveryCulture()
        {
            StringBuilder got = new StringBuilder();
            using (TcpPeer peer = new TcpPeer(s =>
            {
                while (!got.ToString().EndsWith("\n")) got.Append((char)TcpPeer.Read(s, 1)[0]);
                s.Send(Encoding.ASCII.GetBytes("Fluke,6105A,0,1.0\n"));
                byte[] b = new byte[256];
                // After the identification exchange, every later command is appended until Receive
                // returns 0 when the driver closes the connection.
                for (int n; (n = s.Receive(b)) > 0; ) got.Append(Encoding.ASCII.GetString(b, 0, n));
            }))
            {
                RegENVIS.writeStringArray("Fluke", "IP", new[] { "127.0.0.1" });
                RegENVIS.writeInt("Fluke", "Port", peer.Port);
                CultureInfo culture = Thread.CurrentThread.CurrentCulture;
                try
                {
                    Assert.True(FlukeKalibrator.OpenPort(18));
                    // Set after OpenPort. Under cs-CZ the decimal separator is a comma, so a
                    // frequency formatted with the current culture would read 49,5.
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("cs-CZ");
                    FlukeKalibrator.Gvalues.F = 49.5f;
                    FlukeKalibrator.Gvalues.SlowValues = true; // SetSlowMode, with its two 4 s waits
                    FlukeKalibrator.Gvalues.SlowValues = false;
                    FlukeKalibrator.SetValues(49.5f, 230, 0.5f); // ranges as the slow mode left them: no waits
                    // Closing makes the peer's Receive return 0, which ends its loop and completes
                    // Done.
                    FlukeKalibrator.Globls.cm.close();
                    Assert.True(peer.Done.Wait(5000));
                    // Only lines that are exactly "FREQ 49.5" count, so a comma form gives 0.
                    Assert.Equal(2, got.ToString().Split('\n').Count(l => l == "FREQ 49.5"));
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = culture;
                    FlukeKalibrator.Globls.cm.close();
                    FlukeKalibrator.Globls.connected = false;
                    RegENVIS.RemoveValue("Fluke", "IP");
                    RegENVIS.RemoveValue("Fluke", "Port");
                }
            }
        }

        [Fact]
        public void MeatestIsIdentifiedAndSetUpOverSerial()
        {
            using (SerialPair pair = SerialPair.Start(Path.GetTempPath(), "envis-mt-a-" + Guid.NewGuid().ToString("N"), "envis-mt-b-" + Guid.NewGuid().ToString("N")))
            {
                Assert.NotNull(pair); // socat's pseudo-terminal pair, opened through the preloaded tests/ptyshim.c
                SerialPort peer = pair.Peer;
                List<string> heard = new List<string>();
                Task t = ScpiPeer(peer, heard, "PAC:FREQ 50", new Dictionary<string, string> { { "*IDN?", "MEATEST,M133C,1234,1.0" } });
                try
                {
                    Assert.Equal(CalibratorsBasic.ETyp_Kalibratoru.Meatest_New, MeatestNewKalibrator.OpenPort(pair.A, 9600));
                    Assert.True(t.Wait(5000));
                    // Compared element by element, so the driver must send exactly these four
                    // commands, in this order, before PAC:FREQ 50 ends the peer task.
                    Assert.Equal(new[] { "*REM", "*IDN?", "SYST:REM", "PAC:FREQ 50" }, heard);
                    // Opened again, on a device that gives no reply: no calibrator, and no port left open.
                    heard.Clear();
                    // An empty table: the peer answers nothing and stops once the identification
                    // query arrives.
                    t = ScpiPeer(peer, heard, "*IDN?", new Dictionary<string, string>());
                    Assert.Equal(CalibratorsBasic.ETyp_Kalibratoru.Undefined, MeatestNewKalibrator.OpenPort(pair.A, 9600));
                    Assert.False(MeatestNewKalibrator.Globls.connected);
                    Assert.True(t.Wait(5000));
                    Assert.Equal(0, OpenOn(pair.A));
                }
                finally
                {
                    MeatestNewKalibrator.Close();
                    MeatestNewKalibrator.Globls.connected = false;
                }
            }
        }

        [Fact]
        public void NovarCalibratorTalksOverSerial()
        {
            // The port name goes into a device url, which takes 4 to 16 letters or digits: the
            // link is made in the working directory under such a name, in part in capitals as
            // Windows names its ports.
            string name = "envisNV" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using (SerialPair pair = SerialPair.Start(Environment.CurrentDirectory, name, name + "p"))
            {
                Assert.NotNull(pair); // socat's pseudo-terminal pair, opened through the preloaded tests/ptyshim.c
                SerialPort peer = pair.Peer;
                List<string> heard = new List<string>();
                // The answer carries its own "\r" before WriteLine's "\n", and Comunicate must
                // hand back the text without either.
                Task t = ScpiPeer(peer, heard, "OUT ON", new Dictionary<string, string> { { "*IDN?", "NOVAR,CM,77\r" } });
                CMKalibrator cal = new CMKalibrator();
                Assert.True(cal.Connect(name, 9600));
                Assert.Equal("NOVAR,CM,77", cal.Comunicate("*IDN?"));
                Assert.True(cal.Connect(name, 9600)); // the port already open is found again
                // The name is relative and resolves in the working directory, where the link was
                // made. Exactly one descriptor shows that the second Connect opened nothing new.
                Assert.Equal(1, OpenOn(name));
                // The peer leaves these three commands unanswered, and for each one Comunicate
                // returns the fixed text "Necekam Odpoved".
                Assert.Equal("Necekam Odpoved", cal.Comunicate("*RST"));
                Assert.Equal("Necekam Odpoved", cal.Comunicate("VOLT 230"));
                Assert.Equal("Necekam Odpoved", cal.Comunicate("OUT ON"));
                Assert.True(t.Wait(5000));
                cal.Disconnect();
                Assert.Equal(0, OpenOn(name));
                Assert.Equal(new[] { "*IDN?", "*RST", "VOLT 230", "OUT ON" }, heard);
            }
        }
    }
}
