/*
 * Parses device address strings into DeviceUrl, checks the fields read, writes them back through
 * UrlString and compares devices with isSameDevice, for TCP and serial forms and two malformed
 * strings.
 */
using QUADETOR.Communication;
using QUADETOR.Lib;
using Xunit;

namespace ENVIS.Tests
{
    public class DeviceUrlTests
    {
        [Fact]
        public void UrlIsParsedWrittenBackAndCompared()
        {
            // The -ID: prefix sets DeviceID, and the path gives address 7 and then two numbers,
            // the second read as TimeOut_Byte.
            DeviceUrl u = new DeviceUrl("-ID:KWZ$TCP://127.0.0.1:2101/7/3000/4000");
            Assert.True(u.isTCP);
            Assert.Equal("127.0.0.1", u.IP);
            Assert.Equal(2101, u.Tcp_Port);
            Assert.Equal(7, u.deviceAddress);
            Assert.Equal(EDeviceType.DT1_KWZ, u.DeviceID);
            Assert.Equal(4000, u.TimeOut_Byte);

            DeviceUrl back = new DeviceUrl(u.UrlString);
            Assert.Equal(u.UrlString, back.UrlString);
            Assert.True(back.isSameDevice(u));
            Assert.False(new DeviceUrl("tcp://127.0.0.1:2101/8").isSameDevice(u));
            // Timeouts changed after parsing must appear in UrlString, so a reparse reads them.
            u.TimeOut_Connection = 70000;
            u.TimeOut_Byte = 40000;
            back = new DeviceUrl(u.UrlString);
            Assert.Equal(70000, back.TimeOut_Connection);
            Assert.Equal(40000, back.TimeOut_Byte);

            DeviceUrl com = new DeviceUrl("Com://COM3:9600/1");
            Assert.False(com.isTCP);
            // The scheme is case-insensitive and the port name comes back lower case.
            Assert.Equal("com3", com.ComName);
            Assert.Equal(9600, com.BoundRate);
            // It differs from com only by the missing baud rate, and that makes it another device.
            Assert.False(new DeviceUrl("com://com3/1").isSameDevice(com));
            Assert.True(new DeviceUrl("tcp://127.0.0.1/1").isSameDevice(new DeviceUrl("tcp://127.0.0.1/1")));

            // An unknown scheme and a non-numeric address are both refused.
            Assert.Throws<InvalidStructureException>(() => new DeviceUrl("udp://127.0.0.1/1"));
            Assert.Throws<InvalidStructureException>(() => new DeviceUrl("tcp://127.0.0.1:2101/x"));
        }
    }
}
