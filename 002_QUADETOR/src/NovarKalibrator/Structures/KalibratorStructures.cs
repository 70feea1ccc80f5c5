/*
 * Exchanges lines of text with devices on serial ports. DeviceRequest keeps one SerialPort per
 * port name in a list, so setting up the same port again reuses the existing object. Open, Close
 * and Comunicate act on the port chosen by the latest CreateDeviceUrl call, so that call must come
 * first.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace NovarKalibrator.Structures
{
    public class MyDevice
    {
        public QUADETOR.Communication.DeviceUrl device;
        public System.IO.Ports.SerialPort serialPort;
    }
    public class DeviceRequest
    {
        
        private int DeviceAddress = 1;
        private List<MyDevice> deviceList = new List<MyDevice>();
        SerialPort serialPort;


        int ReadTimeout = 4000;
        int WriteTimeout = 4000;
        public DeviceRequest(int Timeout)
        {
            ReadTimeout = Timeout;
            WriteTimeout = Timeout;
        }
        /// <summary>
        /// Finds a port by comparing each stored URL's ComName with the lowercased portName. On a
        /// match the stored port is reused unchanged, so new speed, framing and timeout arguments
        /// have no effect on it.
        /// </summary>
        public void CreateDeviceUrl(string portName, int portSpeed, Parity parity, int dataBits, StopBits stopBits, int Timeout, int DeviceAddress)
        {
            this.DeviceAddress = DeviceAddress;
            foreach (MyDevice d in deviceList)
            {
                if (d.device.ComName == portName.ToLower())
                {
                    serialPort = d.serialPort;
                    return;
                }
            }

            MyDevice newDevice = new  MyDevice();
            newDevice.device = new QUADETOR.Communication.DeviceUrl("Com://" + portName + ":" + portSpeed + "/" + DeviceAddress);
            newDevice.serialPort = new SerialPort(portName, portSpeed, parity, dataBits, stopBits);
            newDevice.serialPort.ReadTimeout = Timeout;
            newDevice.serialPort.WriteTimeout = Timeout;
            deviceList.Add(newDevice);
            serialPort = newDevice.serialPort;
            

        }


        

        public void Open()
        {

            if (!serialPort.IsOpen)
                serialPort.Open();
        }
        public void Close()
        {
            if (serialPort != null)
                serialPort.Close();        
        }
        /// <summary>
        /// Only commands ending in '?' wait for a reply line; other commands return the literal
        /// "Necekam Odpoved". A failed read gives "Zadna Odpoved" and a failed write gives "Nejde
        /// Zapsat". Input buffered before sending is discarded first, so an old line is not taken
        /// as the reply.
        /// </summary>
        public string Comunicate(string s)
        {
            string ReceivedData = "";
            try
            {
                s = s.Trim();
                serialPort.DiscardInBuffer();
                serialPort.WriteLine(s);
                if (s.Length > 0 && s[s.Length - 1] == '?')
                {
                    try
                    {
                        ReceivedData = serialPort.ReadLine();
                    }
                    catch { ReceivedData = "Zadna Odpoved"; }
                }
                else { ReceivedData = "Necekam Odpoved"; }
            }
            catch { ReceivedData = "Nejde Zapsat"; }
            // Removes carriage returns at either end. With the default "\n" NewLine, ReadLine
            // leaves the '\r' of a CR LF line ending in place.
            ReceivedData = ReceivedData.Trim(new char[] { '\r' });
            return ReceivedData;

        }
    }
}
