using System.Collections.Generic;
using System.IO.Ports;

namespace QUADETOR.Communication
{
    /// <summary>
    /// One channel per device address: callers that name the same address (DeviceUrlComparer)
    /// share the same TcpIpIO or CommIO and lock it around their exchanges.
    /// </summary>
    public static class CommunicationChannelFactory
    {
        private static readonly Dictionary<DeviceUrl, AbstractChannel> channels = new Dictionary<DeviceUrl, AbstractChannel>(new DeviceUrlComparer());

        public static AbstractChannel GetAbstractChannel(DeviceUrl deviceUrl)
        {
            lock (channels)
            {
                AbstractChannel channel;
                if (!channels.TryGetValue(deviceUrl, out channel))
                {
                    if (deviceUrl.isTCP)
                        channel = new TcpIpIO(deviceUrl.IP, deviceUrl.Tcp_Port);
                    else
                        channel = new CommIO(deviceUrl.ComName, deviceUrl.BoundRate, Parity.None, 8, StopBits.One);
                    channels.Add(deviceUrl, channel);
                }
                return channel;
            }
        }
    }
}
