/*
 * Drives a serial port as an AbstractChannel that sends Quadetor frames and collects their
 * replies. The long-frame communicate checks the request, drains stale input and writes the frame.
 * It then reads one or more replies, each made of an address byte, a big-endian two-byte length, a
 * type byte and a body. The short-frame communicate does the same with a one-byte length and a
 * single reply. Both exchanges hold a static lock, so only one runs at a time across all
 * instances, and a caller can cancel one through CommunicationControl.Stop, which is polled
 * between reads. Bytes sent and received are reported through the Data_Sended and Data_Received
 * events.
 */
using System;
using System.Collections.Generic;
using QUADETOR.Types;
using System.IO.Ports;
using QUADETOR.Structures;
using QUADETOR.Structures.SMP;
using System.Security.Cryptography.X509Certificates;
using System.Net.Sockets;
using System.Net.Security;
using System.Threading;



namespace QUADETOR.Communication
{
    public class CommIO : AbstractChannel
    {
        SerialPort serialPort;
        /// <summary>
        /// Any exception from SerialPortFixer is only logged, so construction goes on and the port
        /// is created closed. Timeout_Byte (10000 ms) becomes the port's ReadTimeout and
        /// WriteTimeout and is also the stall limit the read loops below use.
        /// </summary>
        public CommIO(string portName, int portSpeed, Parity parity, int dataBits, StopBits stopBits)
        {

            try
            {
                SerialPortFixer.Execute(portName);
            }
            catch (Exception SException)
            {
                Log.Error(SException.Message);
            }
            serialPort = new SerialPort(portName, portSpeed, parity, dataBits, stopBits);
            Timeout_Connection = 5000;
            Timeout_Byte = 10000;
            ReadTimeout = Timeout_Byte;
            WriteTimeout = Timeout_Byte;
        }
        /// <summary>
        /// Static, so every CommIO instance shares this one lock: exchanges on different ports also
        /// wait for each other.
        /// </summary>
        private static readonly object padlock = new object();

        /// <summary>
        /// Passes straight through to the SerialPort; unlike setTimeOuts, setting it does not
        /// change Timeout_Byte.
        /// </summary>
        public int ReadTimeout
        {
            get { return serialPort.ReadTimeout; }
            set
            {
                serialPort.ReadTimeout = value;
            }
        }

        public int WriteTimeout
        {
            get { return serialPort.WriteTimeout; }
            set
            {
                serialPort.WriteTimeout = value;
            }
        }


        /// <summary>
        /// Opens only when closed, because SerialPort.Open throws InvalidOperationException on a
        /// port that is already open.
        /// </summary>
        public override void open()
        {
            if (!isOpen)
                serialPort.Open();
        }

        /// <summary>
        /// Any exception from closing is swallowed, so catch and finally blocks can call this
        /// unconditionally.
        /// </summary>
        public override void close()
        {
            try
            {
                if (serialPort != null && isOpen)
                {
                    serialPort.Close();

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// This channel does not handle raw messages; only the Quadetor long and short frames are
        /// supported.
        /// </summary>
        public override System.Collections.Generic.List<Structures.MessageRaw> communicate(Structures.MessageRaw message, int sleep)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Reset to null at the start of each long exchange. After a timeout it holds the replies
        /// received so far, including a truncated last one if its buffer was filled past index 19.
        /// </summary>
        override public System.Collections.Generic.List<Structures.MessageQuadetorLong> ANSpartial
        {
            get;
            set;
        }
        override public System.Collections.Generic.List<Structures.MessageQuadetorLong> communicate(DeviceUrl deviceUrl, Structures.MessageQuadetorLong request, Lib.CommunicationControl cmControl)
        {
            lock (padlock)
            {
                ANSpartial = null;
                MessageQuadetorLong ret = null;
                // An invalid request is rejected before the port is touched. The null result looks
                // the same to callers as a cancelled or failed exchange.
                if (!request.checkCrc())
                {
                    Log.Error((deviceUrl == null ? "" : deviceUrl.ToString()) + "Message has bad CRC.");
                    Log.Debug((deviceUrl == null ? "" : deviceUrl.ToString()) + request.toHexString());
                    return null;
                }

                // Rejects a request whose declared messageLength plus 4 exceeds the number of
                // bytes the request actually holds.
                if (request.messageLength + 4 > request.bytes.Length)
                {
                    Log.Error((deviceUrl == null ? "" : deviceUrl.ToString()) + "Message has bad length.");
                    Log.Debug((deviceUrl == null ? "" : deviceUrl.ToString()) + request.toHexString());
                    return null;
                }

                // Set only when this call opened the port, so the finally block closes it again
                // and leaves a port that was already open still open.
                bool opened = false;
                var numReplies = 1;
                // For type 0x16, the request byte at offset 11 adds extra expected replies: a
                // value of 3 there means 4 replies are read.
                if (request.messageType == 0x16) //SML_MN_DATA (Service Message)
                {
                    numReplies += request.read_u8((ushort)11);
                }

                List<MessageQuadetorLong> messages = new List<MessageQuadetorLong>(numReplies);

                try
                {
                    if (!isOpen)
                    {
                        opened = true;
                        open();
                    }

                    if (!isOpen)
                    {
                        Log.Error((deviceUrl == null ? "" : deviceUrl.ToString()) + "socket is closed");
                        return null;
                    }



                    // Drains bytes left from an earlier exchange so they are not taken as the
                    // reply. Each pass reads what is buffered and waits 500 ms, until the line
                    // stays quiet for that long; cancellation is checked on each pass.
                    while (serialPort.BytesToRead != 0)
                    {
                        if (cmControl != null && cmControl.Stop)
                        {
                            // Stop is cleared when it is honoured, so setting the flag cancels
                            // only one exchange.
                            cmControl.Stop = false;
                            return null;
                        }
                        serialPort.ReadExisting();
                        System.Threading.Thread.Sleep(500);
                    }
                    serialPort.DiscardInBuffer();
                    serialPort.DiscardOutBuffer();
                    int timeOut = Timeout_Byte;
                    // Sends messageLength + 6 bytes, the same size as the reply buffers built
                    // below.
                    serialPort.Write(request.bytes, 0, request.messageLength + 6);
                    OnData_Sended(new ByteArray(request.bytes));
                    // Each iteration reads one complete reply; a failure in any iteration ends the
                    // whole exchange.
                    for (var replyIdx = 0; replyIdx < numReplies; ++replyIdx)
                    {
                        if (cmControl != null && cmControl.Stop)
                        {
                            cmControl.Stop = false;
                            return null;
                        }
                        // ReadByte blocks for up to ReadTimeout and throws TimeoutException if
                        // nothing arrives. That exception goes to the timeout handler together
                        // with the replies gathered so far.
                        int Answ_DevAddress = serialPort.ReadByte();
                        if (Answ_DevAddress != request.deviceAddress)
                        {
                            Log.Error((deviceUrl == null ? "" : deviceUrl.ToString()) + "Invalid reply address. (" + Answ_DevAddress + ")");
                            return null;
                        }
                        // The length is big-endian: bytes 0x01 then 0x2C give (1 << 8) + 44 = 300.
                        // C# evaluates the two ReadByte calls left to right, so the high byte is
                        // read first.
                        int Answ_Length = ((serialPort.ReadByte() << 8) + serialPort.ReadByte());
                        // Lengths above SmpDevice.CommBufLength are rejected before any buffer is
                        // allocated.
                        if (Answ_Length > SmpDevice.CommBufLength)
                        {
                            Log.Error((deviceUrl == null ? "" : deviceUrl.ToString()) + "Reply too long. (" + Answ_Length + ")");
                            return null;
                        }

                        int Answ_MessageType = serialPort.ReadByte();
                        // The buffer holds Answ_Length + 6 bytes and filling starts at index 4.
                        // That leaves room for the four header bytes already read, which are not
                        // copied in but set on the message fields afterwards. For Answ_Length 300
                        // the loop fills indices 4 to 305, which is 302 bytes.
                        byte[] msgBuf = new byte[Answ_Length + 6];
                        int LastTotalRead = 0;
                        DateTime Answer_Timestart = DateTime.Now;

                        int theByte = 4;
                        for (; theByte < Answ_Length + 6; )
                        {
                            if (cmControl != null && cmControl.Stop)
                            {
                                cmControl.Stop = false;
                                return null;
                            }
                            // Read returns whatever is available, possibly fewer bytes than asked,
                            // so the loop adds them up. It may also throw TimeoutException when
                            // nothing arrives within ReadTimeout. The stall timer restarts
                            // whenever progress is made, so timeOut limits the silence between
                            // chunks, not the total reply time.
                            theByte += serialPort.Read(msgBuf, theByte, ((Answ_Length + 6) - theByte));
                            if (LastTotalRead != theByte)
                            {
                                LastTotalRead = theByte;
                                Answer_Timestart = DateTime.Now;
                            }
                            if ((DateTime.Now - Answer_Timestart).TotalMilliseconds >= timeOut)
                            {
                                break;
                            }
                        }
                        // After a short read, the truncated reply is kept only if its buffer was
                        // filled past index 19. TimeoutException is then thrown so the handler
                        // moves the list into ANSpartial.
                        if (theByte != Answ_Length + 6)
                        {
                            if (theByte > 19)
                            {
                                ret = new MessageQuadetorLong(msgBuf);
                                ret.deviceAddress = (byte)Answ_DevAddress;
                                ret.messageLength = (ushort)Answ_Length;
                                ret.messageType = (byte)Answ_MessageType;
                                OnData_Received(new ByteArray(ret.bytes));
                                messages.Add(ret);
                            }

                            throw new TimeoutException("Timeout while receiving answer");
                        }
                        else
                        {
                            // The header values read from the port are set on the message object,
                            // because msgBuf does not contain them.
                            ret = new MessageQuadetorLong(msgBuf);
                            ret.deviceAddress = (byte)Answ_DevAddress;
                            ret.messageLength = (ushort)Answ_Length;
                            ret.messageType = (byte)Answ_MessageType;
                            OnData_Received(new ByteArray(ret.bytes));
                            messages.Add(ret);
                        }
                    }  // REPLY
                }
                catch (TimeoutException hd)
                {
                    // On a timeout the port stays open, the partial replies are exposed through
                    // ANSpartial and the method returns null.
                    Log.Error(serialPort.PortName + " :" + (deviceUrl == null ? "" : deviceUrl.ToString()) + "Timeout while receiving answer.", hd);
                    string dump = "Request:" + request.toHexString();
                    if (messages != null && ret != null)
                    {
                        dump += "\nReply(" + messages.Count + "):" + ret.toHexString();
                    }
                    Log.Debug(dump);
                    ANSpartial = messages;
                    messages = null;
                }
                catch (Exception hd)
                {
                    // Any other failure closes the port, even one that was open before the call,
                    // and discards all replies.
                    Log.Fatal(serialPort.PortName + " :" + (deviceUrl == null ? "" : deviceUrl.ToString()) + "Unsupported exception", hd);
                    string dump = "Request:" + request.toHexString();
                    if (messages != null && ret != null)
                    {
                        dump += "\nReply(" + messages.Count + "):" + ret.toHexString();
                    }
                    Log.Debug(dump);
                    close();
                    messages = null;
                }
                finally
                {
                    if (opened)
                        close();
                }

                return messages;
            }
        }
        /// <summary>
        /// Short-frame exchange with a single reply. cykly starts at 2 and either exception handler
        /// raises it to 3, so the loop makes exactly one attempt; a successful attempt leaves
        /// through break.
        /// </summary>
        override public System.Collections.Generic.List<Structures.MessageQuadetorShort> communicate(Structures.MessageQuadetorShort request, Lib.CommunicationControl cmControl)
        {
            lock (padlock)
            {
                int cykly = 2;
                List<MessageQuadetorShort> messages = null;
                MessageQuadetorShort ret = null;
                while (cykly < 3)
                {


                    // Each attempt waits 100 ms before checking and sending the request.
                    System.Threading.Thread.Sleep(100);
                    ret = null;
                    if (!request.checkSum())
                    {
                        Log.Error("Message has bad CheckSum.");
                        Log.Debug(request.toHexString());
                        return null;
                    }
                    // messageLength + 1 bytes are sent below, so that many must exist in the
                    // buffer.
                    if (request.messageLength + 1 > request.bytes.Length)
                    {
                        Log.Error("Message has bad length.");
                        Log.Debug(request.toHexString());
                        return null;
                    }


                    bool opened = false;

                    try
                    {
                        if (!isOpen)
                        {
                            opened = true;
                            open();
                        }
                        serialPort.DiscardInBuffer();
                        serialPort.DiscardOutBuffer();
                        int timeOut = Timeout_Byte;
                        // Created before sending. If a later step throws, the method returns this
                        // list, still empty.
                        messages = new List<MessageQuadetorShort>(1);
                        serialPort.Write(request.bytes, 0, request.messageLength + 1);
                        OnData_Sended(new ByteArray(request.bytes));
                        if (cmControl != null && cmControl.Stop)
                        {
                            cmControl.Stop = false;
                            return null;
                        }
                        // An unexpected address or an oversized length is only logged; reading
                        // continues with the values received.
                        int Answ_DevAddress = serialPort.ReadByte();
                        if (Answ_DevAddress != request.deviceAddress)
                        {
                            Log.Error("Invalid reply address");
                        }
                        int Answ_Length = serialPort.ReadByte(); ;
                        if (Answ_Length > SmpDevice.CommBufLength)
                        {
                            Log.Error("Reply too long.");
                        }

                        int Answ_MessageType = serialPort.ReadByte();
                        // Three header bytes are already read, so filling starts at index 3 of a
                        // buffer of Answ_Length + 1 bytes. A length of 20 gives a 21-byte buffer
                        // and fills indices 3 to 20, which is 18 bytes.
                        byte[] msgBuf = new byte[Answ_Length + 1];
                        int LastTotalRead = 0;
                        DateTime Answer_Timestart = DateTime.Now;
                        int i = 0x3;
                        // Stops when the buffer is full or no byte has arrived for timeOut ms;
                        // Stop is polled after each read.
                        while ((DateTime.Now - Answer_Timestart).TotalMilliseconds < timeOut && i < Answ_Length + 1)
                        {
                            i += serialPort.Read(msgBuf, i, ((Answ_Length + 1) - i));
                            if (LastTotalRead != i)
                            {
                                LastTotalRead = i;
                                Answer_Timestart = DateTime.Now;
                            }
                            if (cmControl != null && cmControl.Stop)
                            {
                                cmControl.Stop = false;
                                return null;
                            }
                        }

                        // An incomplete reply throws a general Exception, not TimeoutException, so
                        // it reaches the handler that closes the port.
                        if (i != Answ_Length + 1)
                        {
                            throw new Exception("TimeOut receiving answer");
                        }
                        Log.Info(i + " bytes read.");
                        ret = new MessageQuadetorShort(msgBuf);
                        ret.deviceAddress = (byte)Answ_DevAddress;
                        ret.messageLength = (byte)Answ_Length;
                        ret.messageType = (byte)Answ_MessageType;
                        messages.Add(ret);
                        OnData_Received(new ByteArray(ret.bytes));
                        break;
                    }
                    catch (TimeoutException hd)
                    {
                        cykly++;
                        Log.Error(serialPort.PortName + " :Timeout while receiving answer.", hd);
                        if (cykly == 2)
                            close();
                    }
                    catch (Exception hd)
                    {
                        cykly++;
                        Log.Fatal(serialPort.PortName + " :Unsupported exception", hd);
                        close();
                    }
                    finally
                    {
                        if (opened)
                            close();
                    }
                }
                return messages;
            }

        }

        public override bool isOpen
        {
            get { return serialPort != null && serialPort.IsOpen; }
        }


        /// <summary>
        /// When the port is open it is closed, given the new timeouts and reopened. Timeout_Byte is
        /// updated in both cases, which changes the stall limit the read loops use.
        /// </summary>
        public override void setTimeOuts(int ms)
        {
            if (serialPort.IsOpen)
            {
                serialPort.Close();

                serialPort.ReadTimeout = ms;
                serialPort.WriteTimeout = ms;

                serialPort.Open();
            }
            else
            {
                serialPort.ReadTimeout = ms;
                serialPort.WriteTimeout = ms;
            }
            Timeout_Byte = ms;
        }

        /// <summary>
        /// Reads until numberOfBytes have arrived or the line has been silent for Timeout_Byte ms.
        /// A short read is still returned, with the unfilled bytes left zero: asking for 100 and
        /// receiving 60 gives a 100-byte array ending in 40 zeros. Null is returned only when an
        /// exception is caught.
        /// </summary>
        public override ByteArray read(DeviceUrl deviceUrl, int numberOfBytes)
        {
            try
            {
                if (!isOpen)
                    open();
                int timeOut = Timeout_Byte;
                byte[] msgBuf = new byte[numberOfBytes];
                DateTime Answer_Timestart = DateTime.Now;
                int totalRead = 0; int LastTotalRead = 0;
                while ((DateTime.Now - Answer_Timestart).TotalMilliseconds < timeOut && totalRead < numberOfBytes)
                {
                    totalRead += serialPort.Read(msgBuf, totalRead, (numberOfBytes) - totalRead);
                    if (LastTotalRead != totalRead)
                    {
                        LastTotalRead = totalRead;
                        Answer_Timestart = DateTime.Now;
                    }
                }
                OnData_Received(new ByteArray(msgBuf));
                return new ByteArray(msgBuf);

            }
            catch (TimeoutException hd)
            {
                Log.Error(serialPort.PortName + " :" + (deviceUrl == null ? "" : deviceUrl.ToString()) + "Timeout while receiving answer.", hd);
            }
            catch (Exception hd)
            {
                Log.Fatal(serialPort.PortName + " :" + (deviceUrl == null ? "" : deviceUrl.ToString()) + "Unsupported exception", hd);
                close();
            }

            return null;

        }

        /// <summary>
        /// Returns only the bytes already buffered when reading starts, which can be none when
        /// WaitForData is false. With WaitForData it polls every 10 ms until at least one byte is
        /// pending; after Timeout_Byte ms it throws TimeoutException, which is logged and gives
        /// null. Unlike read, this method does not open a closed port.
        /// </summary>
        public override ByteArray readAllData(DeviceUrl deviceUrl, bool WaitForData)
        {
            try
            {
                if (!isOpen)
                {
                    Log.Error("socket is closed");
                    return null;
                }
                if (WaitForData)
                {
                    DateTime startWaitingForBody = DateTime.Now;
                    while (serialPort.BytesToRead == 0)
                    {
                        if ((DateTime.Now - startWaitingForBody).TotalMilliseconds > Timeout_Byte)
                        {
                            throw new TimeoutException("Timed out while reading message body.");
                        }
                        System.Threading.Thread.Sleep(10);
                    }
                }

                int nBytes = serialPort.BytesToRead;
                byte[] replyBytes = new byte[nBytes];
                for (int nIndex = 0; nIndex < nBytes; nIndex++)
                {
                    replyBytes[nIndex] = (byte)serialPort.ReadByte();
                }

                ByteArray ret = new ByteArray(replyBytes);
                OnData_Received(ret);
                return ret;

            }
            catch (TimeoutException hd)
            {
                Log.Error(serialPort.PortName + " :" + (deviceUrl == null ? "" : deviceUrl.ToString()) + "Timeout while receiving answer.", hd);
            }
            catch (Exception hd)
            {
                Log.Fatal(serialPort.PortName + " :" + (deviceUrl == null ? "" : deviceUrl.ToString()) + "Unsupported exception", hd);
                close();
            }
            return null;
        }



        /// <summary>
        /// Sends the whole bytes array, not the messageLength-based count that communicate uses.
        /// Returns false on any failure; only failures other than timeouts close the port.
        /// </summary>
        public override bool write(DeviceUrl deviceUrl, MessageQuadetorLong request)
        {
            try
            {
                if (!isOpen)
                    open();
                serialPort.Write(request.bytes, 0, request.bytes.Length);

                OnData_Sended(new ByteArray(request.bytes));

            }
            catch (TimeoutException hd)
            {
                Log.Error(serialPort.PortName + " :" + (deviceUrl == null ? "" : deviceUrl.ToString()) + "Timeout while receiving answer.", hd);
                string dump = "Request:" + request.toHexString();

                Log.Debug(dump);

                return false;
            }
            catch (Exception hd)
            {
                Log.Fatal(serialPort.PortName + " :" + (deviceUrl == null ? "" : deviceUrl.ToString()) + "Unsupported exception", hd);
                string dump = "Request:" + request.toHexString();

                Log.Debug(dump);
                close();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens synchronously and returns null, so there is no asynchronous result to wait on.
        /// </summary>
        public override System.IAsyncResult openAsync()
        {
            if (!isOpen)
                serialPort.Open();
            return null;
        }
        /// <summary>
        /// The events use explicit accessors over private delegate fields, which give the
        /// overridden events their storage. The On methods below raise them.
        /// </summary>
        private System.EventHandler<DataSendReceivedEventArgs> Data_ReceivedEvent;
        override public event EventHandler<DataSendReceivedEventArgs> Data_Received
        {
            add
            {
                Data_ReceivedEvent += value;
            }
            remove
            {
                Data_ReceivedEvent -= value;
            }
        }
        private System.EventHandler<DataSendReceivedEventArgs> Data_SendedEvent;
        override public event EventHandler<DataSendReceivedEventArgs> Data_Sended
        {
            add
            {
                Data_SendedEvent += value;
            }
            remove
            {
                Data_SendedEvent -= value;
            }
        }
        /// <summary>
        /// Exceptions thrown by subscribers are swallowed, so a failing handler cannot abort the
        /// exchange that reported the data.
        /// </summary>
        public void OnData_Received(ByteArray ba)
        {
            if (Data_ReceivedEvent != null)
            {
                try
                {
                    Data_ReceivedEvent(this, new DataSendReceivedEventArgs(ba));
                }
                catch { }
            }
        }
        public void OnData_Sended(ByteArray ba)
        {
            if (Data_SendedEvent != null)
            {
                try
                {
                    Data_SendedEvent(this, new DataSendReceivedEventArgs(ba));
                }
                catch { }
            }
        }

        private System.EventHandler<EventArgs> PollEvent;
        override public event EventHandler<EventArgs> Poll
        {
            add
            {
                PollEvent += value;
            }
            remove
            {
                PollEvent -= value;
            }
        }

        public override void CancelOperation()
        {
        }
    }

}
