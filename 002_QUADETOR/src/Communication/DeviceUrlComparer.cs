/*
 * Decides whether two device addresses point to the same device, for use wherever DeviceUrl values
 * are matched through an IEqualityComparer. TCP addresses match on IP and port, and serial
 * addresses match on port name, rate and whether each is DT1_ZPA.
 */
using System;
using System.Collections.Generic;
using QUADETOR.Lib;
using log4net;

namespace QUADETOR.Communication
{
    internal class DeviceUrlComparer : IEqualityComparer<DeviceUrl>
    {
        public Boolean Equals(DeviceUrl url1, DeviceUrl url2)
        {
            if (url1.isTCP != url2.isTCP)
                return false;
            if (url1.isTCP)
            {
                if (url1.IP != url2.IP)
                    return false;
                if (url1.Tcp_Port != url2.Tcp_Port)
                    return false;
            }
            else
            {
                if (url1.ComName != url2.ComName)
                    return false;
                if (url1.BoundRate != url2.BoundRate)
                    return false;
                if (url1.DeviceID == EDeviceType.DT1_ZPA && url2.DeviceID != EDeviceType.DT1_ZPA)
                    return false;
                if (url1.DeviceID != EDeviceType.DT1_ZPA && url2.DeviceID == EDeviceType.DT1_ZPA)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Every url hashes to 0, so hash-based collections put all entries in one bucket and rely
        /// on Equals alone.
        /// </summary>
        public int GetHashCode(DeviceUrl url)
        {
            return 0;
        }
    }
}
