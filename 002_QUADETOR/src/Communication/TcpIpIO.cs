/*
 * Carries request/response exchanges with devices over one TCP connection, as an AbstractChannel.
 * Setup accepts an IP literal or a host name; a host name is re-resolved before each connect, and
 * reconnect attempts pause after repeated failures. The framed communicate overloads first read
 * and discard stale bytes, then send the request. They then poll Available in a sleep loop: they
 * read a fixed header, take the body length from it and wait for the rest, restarting the
 * inactivity timer whenever more bytes arrive. The I/O methods share one lock, and sent requests
 * and received data are passed to the Data_Sended and Data_Received events.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;
using System.Threading;

using QUADETOR.Structures;
using QUADETOR.Types;
using QUADETOR.Lib;

namespace QUADETOR.Communication
{
    /// <summary>
    /// Holds one Socket at a time; closing or a failed connect discards it, and the socket property
    /// builds a new one on next access.
    /// </summary>
    public class TcpIpIO : AbstractChannel
    {
        /// <summary>
        /// Receive buffer size for long frames: 4 header bytes + the 10000-byte body cap + 2
        /// trailing bytes = 10006, so a capped frame still fits.
        /// </summary>
        private const uint TCP_BUFLEN = 10006;

        public readonly string ipRegex = @"(([0-1]?[0-9]{1,2}\.)|(2[0-4][0-9]\.)|(25[0-5]\.)){3}(([0-1]?[0-9]{1,2})|(2[0-4][0-9])|(25[0-5]))";

        private Socket _socket;
        /// <summary>
        /// Creates a new IPv4 stream socket whenever the backing field is null, so every access
        /// after close() or a failed connect yields a fresh, unconnected socket.
        /// </summary>
        private Socket socket
        {
            get
            {
                if (_socket == null)
                {
                    _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                }
                return _socket;
            }
        }
        /// <summary>
        /// Target address; becomes null when name resolution fails, after which connects cannot
        /// succeed until a later resolution fills it again.
        /// </summary>
        private IPEndPoint ipEndPoint;

        private string hostNameForDNS = "";
        /// <summary>
        /// True when the constructor got a host name rather than an IP literal; enables
        /// re-resolution before each connect and after a timeout with no bytes received.
        /// </summary>
        private bool UseDNS;
        private ushort portForDNS;
        /// <summary>
        /// Moment the reconnect pause began; open() compares it against a 30-second window.
        /// </summary>
        private DateTime TimeOfLastAttemptToConnect = DateTime.Now;
        /// <summary>
        /// Count of consecutive failed open() attempts; drives the pause logic in open() and is
        /// reset to 0 by a successful connect.
        /// </summary>
        private int ConnectionError;
        /// <summary>
        /// Last value seen in socket.Available while polling; when Available differs, the wait
        /// start is reset, so Timeout_Byte measures silence between arrivals rather than total
        /// time. Shared by the reading methods, each of which resets it to 0 first.
        /// </summary>
        int LastBavailable = 0;
        List<MessageQuadetorLong> _ANSpartial;
        /// <summary>
        /// Lock taken by the I/O methods; Monitor locks are reentrant, so close(), open() and
        /// UpdateHostIpByDNS can run from inside another locked method on the same thread.
        /// </summary>
        object padlock = new object();

        public TcpIpIO(IPAddress address, ushort port)
        {
            if (Log.IsInfoEnabled == true) { Log.Info("Logging started"); }
            ipEndPoint = new IPEndPoint(address, port);
            // Defaults: 5000 ms to establish a connection, 10000 ms of silence allowed while
            // waiting for bytes.
            Timeout_Connection = 5000;
            Timeout_Byte = 10000;
        }

        /// <summary>
        /// Reports whether the string parses as an IPAddress; the parsed value itself is discarded.
        /// </summary>
        public bool IsValidIP(string addr)
        {
            
            IPAddress ip = null;
            //если нет валидного адреса возвращает False
            return IPAddress.TryParse(addr, out ip);
        }
        /// <summary>
        /// Accepts either an IP literal or a host name. A name is resolved at once and the first
        /// returned address is used; any failure leaves ipEndPoint null instead of throwing, and
        /// the object is still built.
        /// </summary>
        public TcpIpIO(String address, ushort port)
        {
            if (Log.IsInfoEnabled == true) { Log.DebugFormat("Creating TCP/IP connection to {0}:{1}.", address, port); }
            IPAddress ip = null;
            UseDNS = false;
            try
            {
                if(IsValidIP(address))
                {
                    ip = IPAddress.Parse(address);
                    ipEndPoint = new IPEndPoint(ip, port);
                }
                else
                {
                    // Name and port are kept so UpdateHostIpByDNS and the timeout handlers can
                    // resolve again later.
                    UseDNS = true;
                    hostNameForDNS = address;
                    portForDNS = port;
                    ipEndPoint = new IPEndPoint(Dns.GetHostEntry(address).AddressList[0], port);    // Чтобы при сбое DNS - не сбиваться
                }
            }
            catch
            {
                ipEndPoint = null;                
            }
            Timeout_Connection = 5000;
            Timeout_Byte = 10000;
        }

        /// <summary>
        /// Re-resolves the host name and replaces the endpoint with the first returned address;
        /// does nothing for IP-literal channels. On failure the endpoint becomes null, so the
        /// following connect attempt fails and is counted as an error in open().
        /// </summary>
        public void UpdateHostIpByDNS()
        {
            if (UseDNS == false) return;
            try
            {
                lock (padlock)
                {
                    ipEndPoint = new IPEndPoint(Dns.GetHostEntry(hostNameForDNS).AddressList[0], portForDNS);
                }
            }
            catch (Exception e)
            {
                Log.Debug("Error while receiving ip with DNS from host name.", e);
                ipEndPoint = null;
            }
        }

        /// <summary>
        /// Connects synchronously within Timeout_Connection, unless already connected. After 10
        /// consecutive failures, the next call starts a 30-second pause and returns without
        /// connecting. Calls during the pause return at once, and the first call after it resets
        /// the counter and tries again. An early return leaves isOpen false, so callers must check
        /// it.
        /// </summary>
        public override void open()
        {
            lock (padlock)
            {
                try
                {
                    if (isOpen == false)
                    {
                        // Example: failures one to ten bring ConnectionError to 10; the next call
                        // raises it to 11, stamps the time and returns; a call 12 s later sees 11
                        // > 10 and under 30 s and returns; a call 31 s later resets it to 0 and
                        // connects.
                        if (ConnectionError > 10)
                        {
                            if ((DateTime.Now - TimeOfLastAttemptToConnect).TotalSeconds < 30)
                                return;
                            else
                                ConnectionError = 0;
                        }
                        if (ConnectionError == 10)
                        {
                            ConnectionError++;
                            TimeOfLastAttemptToConnect = DateTime.Now;
                            return;
                        }

                        // Resolution happens inside the lock on every attempt, so a changed DNS
                        // entry is picked up on reconnect.
                        UpdateHostIpByDNS();

                        IAsyncResult result = socket.BeginConnect(ipEndPoint, null, null);

                        // Waits up to Timeout_Connection ms for the asynchronous connect to
                        // finish.
                        bool success = result.AsyncWaitHandle.WaitOne(Timeout_Connection, true);
                        if (success == false)
                        {
                            // The unconnected socket is discarded so the next attempt starts from
                            // a new Socket; the exception thrown reaches the general catch below,
                            // which counts the failure.
                            socket.Close();
                            _socket = null;
                            throw new ApplicationException("Connection to " + ipEndPoint.ToString() + " failed.");
                        }
                        // EndConnect raises any SocketException the connect produced; the first
                        // catch counts it and rethrows.
                        socket.EndConnect(result);
                        ConnectionError = 0;
                    }
                }
                catch (SocketException e)
                {
                    String message = "Error while opening the socket.";
                    if (UseDNS == true)
                    {
                        message = message + "Host:  " + hostNameForDNS + ":" + portForDNS + "  ";
                    }
                    // Both catches count the failure before rethrowing, which feeds the pause
                    // logic above.
                    ConnectionError++;
                    Log.Debug(message, e);
                    throw e;
                }
                catch (Exception e)
                {
                    String message = "Unexpected exception while opening socket";
                    if (UseDNS == true)
                    {
                        message = message + "Host:  " + hostNameForDNS + ":" + portForDNS + "  ";
                    }
                    ConnectionError++;
                    Log.Fatal(message, e);
                    throw e;
                }
            }
        }

        /// <summary>
        /// Closes and discards the current socket; the next use of the socket property creates a
        /// new one.
        /// </summary>
        public override void close()
        {
            lock (padlock)
            {
                if (socket != null)
                {
                    socket.Close();
                    _socket = null;
                }
                else
                {
                    Log.Error("Trying to close uninitialized socket.");
                }
            }
        }

        /// <summary>
        /// Starts a connect without waiting and returns its IAsyncResult for the caller to
        /// complete. Returns null if already connected or if starting the connect throws; neither
        /// case is logged or counted.
        /// </summary>
        public override IAsyncResult openAsync()
        {
            lock (padlock)
            {
                try
                {
                    if (isOpen == false)
                    {
                        IAsyncResult result;
                        UpdateHostIpByDNS();
                        result = socket.BeginConnect(ipEndPoint, null, null);
                        return result;
                    }
                }
                catch { }
                return null;
            }
        }

        /// <summary>
        /// Unframed exchange: sends the bytes, sleeps the given number of ms, then reads whatever
        /// has arrived by then as a single message, which may be empty or incomplete. Errors are
        /// logged and rethrown; a closed socket yields null.
        /// </summary>
        public override List<MessageRaw> communicate(MessageRaw message, int sleep)
        {
            lock (padlock)
            {
                if (isOpen == true)
                {
                    List<MessageRaw> messages = new List<MessageRaw>(1);

                    // Sending request
                    try
                    {
                        socket.Send(message.bytes);
                        OnData_Sended(new ByteArray(message.bytes));

                        // Waiting answer
                        Thread.Sleep(sleep);

                        // Rseceiving answer
                        byte[] data = new byte[socket.Available];
                        socket.Receive(data);
                        OnData_Received(new ByteArray(data));

                        messages.Add(new MessageRaw(data));
                    }
                    catch (Exception e)
                    {
                        Log.Error("Communication error", e);
                        throw e;
                    }
                    return messages;
                }
                else
                {
                    if (message.checkCrc()) { Log.Error("socket is closed"); }
                    else { Log.Error("message has invalid CRC"); }
                    return null;
                }
            }
        }

        /// <summary>
        /// Holds the frames gathered before a timeout in the long-frame communicate, for callers
        /// that got null back; each such call clears it and sets it to null at the start.
        /// </summary>
        public override List<MessageQuadetorLong> ANSpartial { get { return _ANSpartial; } set { _ANSpartial = value; } }

        /// <summary>
        /// Framed exchange for long messages. Validates the request, discards stale input, sends,
        /// then reads messageCount frames. Each frame is a 4-byte header with a big-endian body
        /// length in bytes 1–2, followed by the body plus 2 bytes. Returns the frames, or null on a
        /// closed socket, a bad request, cancellation or any error; on timeout the frames read so
        /// far go to ANSpartial.
        /// </summary>
        public override List<MessageQuadetorLong> communicate(DeviceUrl deviceUrl, MessageQuadetorLong request, CommunicationControl cmControl)
        {
            lock (padlock)
            {
                // The old list is emptied before being dropped, so a caller still holding the
                // previous ANSpartial reference sees it cleared.
                if (_ANSpartial != null)
                    _ANSpartial.Clear();
                ANSpartial = null;
                if (isOpen == false)
                {
                    Log.Error((deviceUrl == null ? "" : deviceUrl.ToString()) + "socket is closed");
                    return null;
                }
                if (request.checkCrc() == false)
                {
                    Log.Error((deviceUrl == null ? "" : deviceUrl.ToString()) + "Message has bad CRC.");
                    Log.Debug(request.toHexString());
                    return null;
                }
                // Rejects requests whose stated length plus 4 exceeds the actual byte count.
                if (request.messageLength + 4 > request.bytes.Length)
                {
                    Log.Error((deviceUrl == null ? "" : deviceUrl.ToString()) + "Message has bad length.");
                    Log.Debug(request.toHexString());
                    return null;
                }

                // Number of reply frames expected: 1 by default; type 22 adds the count in request
                // byte 11 (3 there gives 4 frames); type 153 expects 10 regardless.
                int messageCount = 1;
                if (request.messageType == 22)
                {
                    messageCount += request.read_u8(11);
                }
                if (request.messageType == 153)
                {
                    messageCount = 10;
                }
                List<MessageQuadetorLong> messages = new List<MessageQuadetorLong>(messageCount);
                ushort n;
                int bytesReceived = 0;
                byte[] data;
                LastBavailable = 0;
                DateTime start = DateTime.Now;

                try
                {
                    // Leftover bytes from earlier exchanges are read and discarded, while still
                    // reported through Data_Received, so they are not taken as the reply; the 500
                    // ms pause lets trailing bytes arrive before Available is checked again.
                    if (socket.Available > 0)
                    {
                        Log.Error((deviceUrl == null ? "" : deviceUrl.ToString()) + "Socket contains unrequested data: ");
                    }

                    // Receiving all data from previous operation.
                    while (socket.Available > 0)
                    {
                        data = new byte[socket.Available];
                        socket.Receive(data);
                        OnData_Received(new ByteArray(data));
                        // Cancellation is one-shot: a set Stop flag is cleared and the call
                        // returns null, here and at each later check.
                        if (cmControl != null)
                            if (cmControl.Stop == true)
                            {
                                cmControl.Stop = false;
                                return null;
                            }
                        Thread.Sleep(500);
                    }

                    socket.Send(request.bytes);
                    OnData_Sended(new ByteArray(request.bytes));

                    for (int i = 0; i < messageCount; ++i)
                    {
                        if (cmControl != null)
                            if (cmControl.Stop == true)
                            {
                                cmControl.Stop = false;
                                return null;

                            }
                        LastBavailable = 0;

                        start = DateTime.Now;

                        data = new byte[TCP_BUFLEN];

                        // Reading header
                        while (socket.Available < 4)
                        {
                            if (cmControl != null)
                                if (cmControl.Stop == true)
                                {
                                    cmControl.Stop = false;
                                    return null;

                                }
                            if (socket.Available != LastBavailable)
                            {
                                LastBavailable = socket.Available;
                                start = DateTime.Now;
                            }
                            if ((DateTime.Now - start).TotalMilliseconds > Timeout_Byte)
                            {
                                throw new TimeoutException("Timed out while waiting for mesage header.");
                            }
                            Thread.Sleep(10);
                        }
                        // Counts received bytes. The timeout handler below only
                        // tries to recover the connection when this is still 0, meaning nothing
                        // was received.
                        bytesReceived += 4;
                        socket.Receive(data, 4, SocketFlags.Partial);
                        // Example: header bytes 1–2 of 0x01 0x2C give n = 1*256 + 44 = 300, so the
                        // loop below waits for 302 more bytes and the frame is 306 bytes long.
                        n = (ushort)(data[1] * 256 + data[2]); // Message body length

                        // Checking for errors.
                        if (n > 10000)
                        {
                            LastBavailable = 0;
                            n = 10000;
                        }

                        // Reading message body.
                        start = DateTime.Now;
                        LastBavailable = 0;
                       
                        // The body plus its 2 trailing bytes must all be buffered before the read.
                        while (socket.Available < n + 2)
                        {
                            if (cmControl != null)
                                if (cmControl.Stop == true)
                                {
                                    cmControl.Stop = false;
                                    return null;
                                }
                            if (socket.Available != LastBavailable)
                            {
                                LastBavailable = socket.Available;
                                start = DateTime.Now;
                            }
                            if ((DateTime.Now - start).TotalMilliseconds > Timeout_Byte)
                            {
                                int av = socket.Available;
                                if (av > 0)
                                {
                                    // On timeout, the partial body goes after the header.
                                    socket.Receive(data, 4, av, SocketFlags.None);
                                    // The partial frame is stored so ANSpartial can return it
                                    // after the timeout.
                                    messages.Add(new MessageQuadetorLong(data, 0, (ushort)(4 + av)));
                                    OnData_Received(new ByteArray(data));
                                }
                                throw new TimeoutException("Timed out while reading message body.");
                            }
                            Thread.Sleep(10);
                        }
                        bytesReceived += n + 2;
                        // The body lands after the header at offset 4, building the whole frame in
                        // one buffer.
                        socket.Receive(data, 4, n + 2, SocketFlags.None);

                        // The frame spans the header, n body bytes and 2 trailing bytes; the whole
                        // 10006-byte buffer is what gets passed to Data_Received.
                        messages.Add(new MessageQuadetorLong(data, 0, (ushort)(6 + n)));
                        OnData_Received(new ByteArray(data));
                    }
                }
                catch (SocketException e)
                {
                    Log.Error((deviceUrl == null ? "" : deviceUrl.ToString()) + "Tcp/IP communication error.", e);
                    return null;
                }
                catch (TimeoutException e)
                {
                    Log.Error((deviceUrl == null ? "" : deviceUrl.ToString()) + "Timeout occured.", e);
                    // Recovery runs only when the first frame's header never fully arrived. A
                    // zero-length non-blocking send lets the socket refresh its Connected state,
                    // and a host-name channel whose name now resolves to a different address is
                    // closed and reopened.
                    if (bytesReceived == 0)
                    {
                        try
                        {
                            socket.Blocking = false;
                            socket.Send(new byte[0]);
                            socket.Blocking = true;
                        }
                        catch (Exception) { }
                        // Blocking is set again here in case the probe threw before the line
                        // inside the try ran.
                        socket.Blocking = true;
                        if (UseDNS == true)
                        {
                            try
                            {
                                IPEndPoint _ipEndPoint = new IPEndPoint(Dns.GetHostEntry(hostNameForDNS).AddressList[0], portForDNS);
                                // Endpoints are compared by their string form; open() re-resolves
                                // on its own, and any failure here is logged at debug level and
                                // swallowed.
                                if (ipEndPoint.ToString() != _ipEndPoint.ToString())
                                {
                                    close();
                                    open();                                    
                                }
                            }
                            catch (Exception ee)
                            {
                                Log.Debug(ee.Message);
                            }
                        }
                    }
                    // Frames completed before the timeout, plus any partial frame, reach the
                    // caller through ANSpartial while the return value is null.
                    ANSpartial = messages;
                    return null;
                }
                catch (Exception e)
                {
                    Log.Error((deviceUrl == null ? "" : deviceUrl.ToString()) + "Unhandled ommunication error.", e);
                    return null;
                }
                finally
                {
                    // Runs after every exit path, early returns included: any bytes still buffered
                    // are read and discarded with an error logged, so they do not precede the next
                    // reply.
                    if (isOpen == true && socket.Available > 0)
                    {
                        try
                        {
                            byte[] data1 = new byte[socket.Available];
                            Log.Error("Socket still contains data.");
                            socket.Receive(data1);

                            if (socket.Available > 0)
                            {
                                Log.Error("Socket still contains data.");
                            }
                        }
                        catch (Exception e)
                        {
                            Log.Fatal((deviceUrl == null ? "" : deviceUrl.ToString()) + "Socket error:", e);
                        }
                    }
                }
                return messages;
            }
        }

        /// <summary>
        /// Reads Connected under the lock; because the socket property builds a socket when none
        /// exists, a closed channel reports false through a new unconnected socket.
        /// </summary>
        public override bool isOpen
        {
            get
            {
                lock (padlock)
                {
                    return socket == null ? false : socket.Connected;
                }
           }

        }

        /// <summary>
        /// Closes and, after 200 ms, reopens a disconnected channel, swallowing every error; a
        /// connected channel is left untouched.
        /// </summary>
        private void ReopenIfClosed()
        {
            lock (padlock)
            {
                if (isOpen == false)
                {
                    try
                    {
                        close();
                        Thread.Sleep(200);
                    }
                    catch { }
                    try
                    {
                        open();
                    }
                    catch
                    { }
                }
            }

        }

        /// <summary>
        /// Framed exchange for short messages: checks the checksum and length, discards stale input
        /// with an error log, and sends. It then reads one reply whose header is 3 bytes, taking
        /// the length from byte 1. Returns a one-element list, or null on a closed socket, a bad
        /// request, cancellation or any error.
        /// </summary>
        public override List<MessageQuadetorShort> communicate(MessageQuadetorShort request, CommunicationControl cmControl)
        {
            lock (padlock)
            {
                DateTime start = DateTime.Now;
                List<MessageQuadetorShort> messages = new List<MessageQuadetorShort>(1);

                if (isOpen == false)
                {
                    Log.Error("socket is closed");
                    return null;
                }
                if (request.checkSum() == false)
                {
                    Log.Error("Message has bad CheckSum.");
                    Log.Debug(request.toHexString());
                    return null;
                }
                // Rejects requests whose stated length plus 1 exceeds the actual byte count.
                if (request.messageLength + 1 > request.bytes.Length)
                {
                    Log.Error("Message has bad length.");
                    Log.Debug(request.toHexString());
                    return null;
                }

                byte[] data;

                LastBavailable = 0;

                try
                {
                    // Receiving all data from previous operation.
                    while (socket.Available > 0)
                    {
                        data = new byte[socket.Available];
                        socket.Receive(data);
                        OnData_Received(new ByteArray(data));
                        Log.Error("Socket contains unrequested data: " + new ByteArray(data).toHexString());
                    }

                    socket.Send(request.bytes);
                    OnData_Sended(new ByteArray(request.bytes));

                    // Unlike the long form, cancellation is checked only after the send and inside
                    // the body wait, not while waiting for the header.
                    if (cmControl != null)
                        if (cmControl.Stop == true)
                        {
                            cmControl.Stop = false;
                            return null;

                        }

                    LastBavailable = 0;

                    start = DateTime.Now;

                    data = new byte[TCP_BUFLEN];

                    while (socket.Available < 3)
                    {
                        if (socket.Available != LastBavailable)
                        {
                            LastBavailable = socket.Available;
                            start = DateTime.Now;
                        }
                        if ((DateTime.Now - start).TotalMilliseconds > Timeout_Byte)
                        {
                            throw new TimeoutException("Timed out while waiting for mesage header.");
                        }
                        Thread.Sleep(10);
                    }

                    socket.Receive(data, 3, SocketFlags.Partial);
                        
                    // Example: a length byte of 10 gives n = 8 bytes to wait for below; a byte
                    // below 2 wraps to a large ushort, so the wait ends in a timeout.
                    ushort n = (ushort)(data[1] - 2); // Message body length
                    start = DateTime.Now;

                    while (socket.Available < n)
                    {
                        if (socket.Available != LastBavailable)
                        {
                            LastBavailable = socket.Available;
                            start = DateTime.Now;
                        }
                        if ((DateTime.Now - start).TotalMilliseconds > Timeout_Byte)
                        {
                            throw new TimeoutException("Timed out while reading message body.");
                        }
                        Thread.Sleep(10);
                        if (cmControl != null)
                            if (cmControl.Stop == true)
                            {
                                cmControl.Stop = false;
                                return null;

                            }
                    }

                    socket.Receive(data, 3, n + 1, SocketFlags.None);

                    messages.Add(new MessageQuadetorShort(data, 0, (ushort)(3 + n)));
                    OnData_Received(new ByteArray(data));
                }
                catch (SocketException e)
                {
                    Log.Error("Tcp/IP communication error.", e);
                    return null;
                }
                catch (TimeoutException e)
                {
                    // Unlike the long form, a timeout here only probes the connection with a
                    // zero-length send; no re-resolution or reconnect follows.
                    Log.Error("Timeout occured.", e);
                    try
                    {
                        socket.Blocking = false;
                        socket.Send(new byte[0]);
                        socket.Blocking = true;
                    }
                    catch (Exception) { }
                    socket.Blocking = true;
                    return null;
                }
                catch (Exception e)
                {
                    Log.Error("Unhandled ommunication error.", e);

                    return null;
                }
                finally
                {
                    if (isOpen == true && socket.Available > 0)
                    {
                        try
                        {
                            byte[] data1 = new byte[socket.Available];
                            Log.Error("Socket still contains data.");
                            Log.Debug(new ByteArray(data1).toHexString());
                            socket.Receive(data1);

                            if (socket.Available > 0)
                            {
                                Log.Error("Socket still contains data.");
                            }
                        }
                        catch (Exception e)
                        {
                            Log.Fatal("Socket error:", e);
                        }
                    }
                }

                return messages;
            }
        }


        /// <summary>
        /// Changes only the inactivity timeout used while waiting for bytes; Timeout_Connection
        /// keeps its value.
        /// </summary>
        public override void setTimeOuts(int ms)
        {
            Timeout_Byte = ms;
        }
        /// <summary>
        /// Sends the request without waiting for a reply; returns false if the socket is closed or
        /// the send throws, true otherwise.
        /// </summary>
        public override bool write(DeviceUrl deviceUrl, MessageQuadetorLong request)
        {
            lock (padlock)
            {
                if (isOpen == false)
                {
                    Log.Error("socket is closed");
                    return false;
                }
                DateTime start = DateTime.Now;
                try
                {
                    socket.Send(request.bytes);
                    OnData_Sended(new ByteArray(request.bytes));
                }
                catch (SocketException e)
                {
                    Log.Error((deviceUrl == null ? "" : deviceUrl.ToString()) + "Tcp/IP communication error.", e);
                    return false;
                }
                catch (TimeoutException e)
                {
                    Log.Error((deviceUrl == null ? "" : deviceUrl.ToString()) + "Timeout occured.", e);
                    return false;
                }
                catch (Exception e)
                {
                    Log.Error((deviceUrl == null ? "" : deviceUrl.ToString()) + "Unhandled ommunication error.", e);
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Waits until at least numberOfBytes are buffered, restarting the timer whenever more
        /// arrive, then returns exactly that many. Returns null on a closed socket, a timeout or an
        /// error. On timeout it tries the same probe and DNS-based reconnect as the long
        /// communicate.
        /// </summary>
        public override ByteArray read(DeviceUrl deviceUrl, int numberOfBytes)
        {
            lock (padlock)
            {
                if (isOpen == false)
                {
                    Log.Error("socket is closed");
                    return null;
                }
                int bytesReceived = 0;
                LastBavailable = 0;
                DateTime start = DateTime.Now;

                try
                {
                LastBavailable = 0;
                start = DateTime.Now;
                byte[] data = new byte[numberOfBytes];
                while (socket.Available < numberOfBytes)
                {
                    if (socket.Available != LastBavailable)
                    {
                        LastBavailable = socket.Available;
                        start = DateTime.Now;
                    }
                    if ((DateTime.Now - start).TotalMilliseconds > Timeout_Byte)
                    {
                        throw new TimeoutException("Timed out while reading message body.");
                    }
                    Thread.Sleep(10);
                }
                // Nothing after this line throws TimeoutException, so in the timeout handler
                // bytesReceived is always 0.
                bytesReceived += numberOfBytes;
                socket.Receive(data, 0, numberOfBytes, SocketFlags.Partial);
                OnData_Received(new ByteArray(data));
                return new ByteArray(data);
                }
                catch (SocketException e)
                {
                    Log.Error((deviceUrl == null ? "" : deviceUrl.ToString()) + "Tcp/IP communication error.", e);
                    return null;
                }
                catch (TimeoutException e)
                {
                    Log.Error((deviceUrl == null ? "" : deviceUrl.ToString()) + "Timeout occured.", e);
                    if (bytesReceived == 0)
                    {
                        try
                        {
                            socket.Blocking = false;
                            socket.Send(new byte[0]);
                            socket.Blocking = true;
                        }
                        catch (Exception) { }
                        socket.Blocking = true;
                        if (UseDNS == true)
                        {
                            try
                            {
                                IPEndPoint _ipEndPoint = new IPEndPoint(Dns.GetHostEntry(hostNameForDNS).AddressList[0], portForDNS);
                                if (ipEndPoint.ToString() != _ipEndPoint.ToString())
                                {
                                    close();
                                    open();
                                }
                            }
                            catch (Exception ee)
                            {
                                Log.Debug(ee.Message);
                            }
                        }

                    }
                    return null;
                }
                catch (Exception e)
                {
                    Log.Error((deviceUrl == null ? "" : deviceUrl.ToString()) + "Unhandled ommunication error.", e);
                    return null;
                }
            }
        }

        /// <summary>
        /// Collects everything that arrives until Timeout_Byte ms pass with nothing new and returns
        /// it, or null if nothing came. With WaitForData false it returns whatever is buffered
        /// after one check. With WaitForData true it first waits up to Timeout_Byte ms in total for
        /// the first byte. Example with the default 10000 ms: data trickling in for 3 s returns
        /// about 10 s after the last byte.
        /// </summary>
        public override ByteArray readAllData(DeviceUrl deviceUrl, bool WaitForData)
        {
            lock (padlock)
            {
                if (isOpen == false)
                {
                    Log.Error((deviceUrl == null ? "" : deviceUrl.ToString()) + "socket is closed");
                    return null;
                }

                DateTime start;
                try
                {
                    if (WaitForData == true)
                    {
                        start = DateTime.Now;
                        while (socket.Available == 0)
                        {
                            if ((DateTime.Now - start).TotalMilliseconds > Timeout_Byte)
                            {
                                throw new TimeoutException("Timed out while reading message body.");
                            }
                            Thread.Sleep(10);
                        }
                    }

                    start = DateTime.Now;

                    List<byte> buf = new List<byte>();

                    while (true)
                    {
                        if (socket.Available > 0)
                        {
                            byte[] data = new byte[socket.Available];
                            socket.Receive(data);
                            OnData_Received(new ByteArray(data));
                            buf.AddRange(data);
                            start = DateTime.Now;
                        }
                        if ((DateTime.Now - start).TotalMilliseconds > Timeout_Byte || WaitForData == false)
                            break;

                        Thread.Sleep(100);
                    }
                    if (buf.Count == 0)
                        return null;
                    byte[] res = new byte[buf.Count];
                    buf.CopyTo(res);
                    return new ByteArray(res);
                }
                catch (SocketException e)
                {
                    Log.Error((deviceUrl == null ? "" : deviceUrl.ToString()) + "Tcp/IP communication error.", e);
                    return null;
                }
                catch (TimeoutException e)
                {
                    Log.Error((deviceUrl == null ? "" : deviceUrl.ToString()) + "Timeout occured.", e);
                    return null;
                }
                catch (Exception e)
                {
                    Log.Error((deviceUrl == null ? "" : deviceUrl.ToString()) + "Unhandled ommunication error.", e);
                    return null;
                }
            }
        }

        #region Data_Received
        public override event EventHandler<DataSendReceivedEventArgs> Data_Received;
        public override event EventHandler<DataSendReceivedEventArgs> Data_Sended;

        /// <summary>
        /// Raises Data_Received; exceptions thrown by handlers are caught and discarded, so a
        /// failing listener does not interrupt the I/O in progress.
        /// </summary>
        public void OnData_Received(ByteArray ba)
        {
            if (Data_Received != null)
            {
                try
                {
                    Data_Received(this, new DataSendReceivedEventArgs(ba));
                }
                catch { }
            }
        }

        /// <summary>
        /// Raises Data_Sended with the same handling of handler exceptions.
        /// </summary>
        public void OnData_Sended(ByteArray ba)
        {
            if (Data_Sended != null)
            {
                try
                {
                    Data_Sended(this, new DataSendReceivedEventArgs(ba));
                }
                catch { }
            }
        }

        #endregion
        #region Poll
        public override event EventHandler<EventArgs> Poll;
        #endregion
        public override void CancelOperation()
        {

        }
    }
}
