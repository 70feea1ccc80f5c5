/*
 * Wraps a DeviceRequest for a calibrator on a serial port and tracks whether it is connected.
 * Connect opens the port with 8N1 framing, a 4000 ms timeout and address 1; Comunicate passes
 * command lines through.
 */
using System;
using System.IO.Ports;


namespace NovarKalibrator.Structures
{
    public class CMKalibrator
    {
        private QUADETOR.Communication.DeviceUrl deviceUrl;
        public bool Connected;
        private DeviceRequest DevRequest=new DeviceRequest(4000);
        public void CreateDeviceUrl(string Com, int Speed)
        {
            int DeviceAddres = 1;
            deviceUrl = null;
            try
            {
                deviceUrl = new QUADETOR.Communication.DeviceUrl("Com://" + Com + ":" + Speed + "/" + DeviceAddres);
            }
            catch { deviceUrl = null; }

        }
        /// <summary>
        /// Any failure to set up or open the port clears Connected and closes the port before
        /// returning false.
        /// </summary>
        public bool Connect(string Com, int Speed)
        {
            try
            {
                DevRequest.CreateDeviceUrl(Com, Speed, Parity.None, 8, StopBits.One, 4000,1);
                DevRequest.Open();
                
                
                Connected = true;
                return true;
            }
            catch (Exception)
            {
                Connected = false;
                Disconnect(); 
                return false;
            }
        }
        public void Disconnect()
        {
            DevRequest.Close();
            Connected = false;
        }
        public string Comunicate(string s)
        {
            return DevRequest.Comunicate(s);
        }

    }
}
