using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using log4net;
using QUADETOR.Lib;

namespace QUADETOR.Communication
{
    /// <summary>
    /// Instance of this class describes communication with cm/KNZ device by its URL.
    /// </summary>
    [Serializable]
    public class DeviceUrl
    {
        /// <summary>
        /// Log4Net logger
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(typeof(DeviceUrl));

        #region URL parsing

        /// <summary>
        /// Transport chosen by a "-MODBUS:" token. A new instance holds Auto, the first enum value,
        /// so the getter then writes "-MODBUS:AUTO$".
        /// </summary>
        public enum EModbusType { Auto, RS_485, TCP }
        public EModbusType ModbusType;

        /// <summary>
        /// Scheme before "://", lowercased by the setter, so "CoM" and "com" compare equal in
        /// isTCP.
        /// </summary>
        private string _protocol;
        /// <summary>
        /// Text between the second and third '/', lowercased, for example "com1" or "com1:115200".
        /// IP, Tcp_Port, ComName and BoundRate all split it on ':'.
        /// </summary>
        private string _communicationChannel;
        /// <summary>
        /// The setter resets this to 250 before the optional address segment, so an earlier value
        /// never survives a url without one. byte.Parse limits given values to 0..255.
        /// </summary>
        private byte _deviceAddress;

        /// <summary>
        /// The getter writes an "-ID:" token only for types other than DT1_None, so "QUADETOR" and
        /// unknown names both come back out as no token.
        /// </summary>
        public EDeviceType DeviceID = EDeviceType.DT1_None;
        /// <summary>
        /// Written into UrlString only when DeviceID is DT1_ZPA. For other types it still affects
        /// isSameDevice but is left out of the output.
        /// </summary>
        public string AltDevAddr = "";
        /// <summary>
        /// Both timeouts keep these values unless the url has segments after the address. The
        /// getter always writes them, so a parsed url gains them on output.
        /// </summary>
        public int TimeOut_Connection = 5000;
        public int TimeOut_Byte = 10000;
        /// <summary>
        /// Consumes one "-ID:name$" token from url. An unknown name maps to DT1_None, the same as
        /// "QUADETOR", and a missing token leaves DeviceID unchanged.
        /// </summary>
        private void GetID(ref string url)
        {
            string param = FindParameter(ref url, "-ID:");
            if (param == null)
                return;

            switch (param) 
            {
                case "QUADETOR": 
                    DeviceID = EDeviceType.DT1_None;
                    break;
                case "QUADETOR_SHORT": 
                    DeviceID = EDeviceType.DT1_QUADETOR_SHORT;
                    break;
                case "KWZ": 
                    DeviceID = EDeviceType.DT1_KWZ;
                    break;
                case "ZPA": 
                    DeviceID = EDeviceType.DT1_ZPA;
                    break;
                case "MBUS": 
                    DeviceID = EDeviceType.DT4_CM_EL_MBUS;
                    break;
                case "MODBUS": 
                    DeviceID = EDeviceType.DT4_CM_MODBUS;
                    break;
                default:
                    DeviceID = EDeviceType.DT1_None;
                    break;
            }  
        }

        /// <summary>
        /// Consumes one "-MODBUS:value$" token. "RS485" and "TCP" select those types, any other
        /// value including "AUTO" gives Auto, and a missing token leaves ModbusType unchanged.
        /// </summary>
        private void GetMODBUS(ref string url)
        {
            string param = FindParameter(ref url, "-MODBUS:");
            if (param == null)
                return;

            switch (param)
            {
                case "RS485":
                    ModbusType = EModbusType.RS_485;
                    break;
                case "TCP":
                    ModbusType = EModbusType.TCP;
                    break;
                default:
                    ModbusType = EModbusType.Auto;
                    break;
            }
        }

        /// <summary>
        /// Consumes one "-AADR:value$" token into AltDevAddr verbatim. "-AADR:$" yields an empty
        /// string, and a missing token keeps the old value.
        /// </summary>
        private void GetAAddr(ref string url)
        {
            string param = FindParameter(ref url, "-AADR:");
            if (param == null)
                return;

            this.AltDevAddr = param;
        }

        /// <summary>
        /// Uses the same name-to-DeviceID mapping as GetID, but works on a copy and returns the url
        /// with the "-ID:...$" token removed. The input comes back unchanged when "-ID:" or its
        /// closing '$' is absent.
        /// </summary>
        private string GetID2(string url)
        {
            int iIDPos = url.IndexOf("-ID:");
            int iStripPos = -1;
            if (iIDPos != -1)
            {
                iStripPos = url.IndexOf('$', iIDPos);
                if (iStripPos != -1)
                {
                    string types = url.Substring(iIDPos + 4, iStripPos - iIDPos - 4);
                    switch (types)
                    {
                        case "QUADETOR": DeviceID = EDeviceType.DT1_None; break;
                        case "QUADETOR_SHORT": DeviceID = EDeviceType.DT1_QUADETOR_SHORT; break;
                        case "KWZ": DeviceID = EDeviceType.DT1_KWZ; break;
                        case "ZPA": DeviceID = EDeviceType.DT1_ZPA; break;
                        case "MBUS": DeviceID = EDeviceType.DT4_CM_EL_MBUS; break;
                        case "MODBUS": DeviceID = EDeviceType.DT4_CM_MODBUS; break;
                        default: DeviceID = EDeviceType.DT1_None; break;
                    }
                    return url.Remove(iIDPos, iStripPos - iIDPos + 1);
                }
            }

            return url;
        }

        private string FindParameter(ref string url, string param)
        {
            int iIDPos = url.IndexOf(param);
            int iStripPos = -1;
            if (iIDPos != -1)
            {
                iStripPos = url.IndexOf('$', iIDPos);
                if (iStripPos != -1)
                {
                    string str = url.Substring(iIDPos + param.Length, iStripPos - iIDPos - param.Length);
                    // имя/номер параметра, кот стоит после -ID удаляем из исходного параметра
                    url = url.Remove(iIDPos, iStripPos - iIDPos + 1);

                    return str;
                }
            }

            return null;
        }
        #endregion

        #region constructor

        /// <summary>
        /// communicationChannel stays null here, so IP, Tcp_Port, ComName and BoundRate throw until
        /// UrlString is assigned.
        /// </summary>
        public DeviceUrl()
        {
        }

        /// <summary>
        /// Create and initialize the instance.
        /// </summary>
        /// <param name="url">Valida CMD ot LK/RK url like CoM://com1/1</param>
        public DeviceUrl(string url)
        {
            // The tokens are stripped before the regex test because the pattern is anchored at the
            // start and expects the scheme there. Only this constructor applies the test, so
            // assigning UrlString directly skips it.
            this.GetID(ref url);
            this.GetMODBUS(ref url);
            this.GetAAddr(ref url);

            if (re.IsMatch(url))
            {
                this.UrlString = url;
            }
            else
            {
                throw new InvalidStructureException(
                    string.Format("The url ({0}) is not valid.", url));
            }
        }

        #endregion

        #region URL property

        /// <summary>
        /// Get URL string
        /// </summary>
        public string UrlString
        {
            get
            {
                string url = string.Format("{0}://{1}/{2}/{3}/{4}", _protocol, _communicationChannel, _deviceAddress, this.TimeOut_Connection, this.TimeOut_Byte);
                switch (this.DeviceID)
                {
                    case EDeviceType.DT1_QUADETOR_SHORT: url = "-ID:QUADETOR_SHORT$" + url; break;
                    case EDeviceType.DT1_KWZ: url = "-ID:KWZ$" + url; break;
                    case EDeviceType.DT1_ZPA:
                        {
                            url = "-ID:ZPA$" + url;
                            url = "-AADR:" + this.AltDevAddr + "$" + url;
                            break;
                        }
                    case EDeviceType.DT4_CM_EL_MBUS: url = "-ID:MBUS$" + url; break;
                    case EDeviceType.DT4_CM_MODBUS: url = "-ID:MODBUS$" + url; break;
                }
                // Each of the three EModbusType values adds a token, so GetMODBUS restores
                // ModbusType when this output is parsed again.
                switch (this.ModbusType)
                {
                    case EModbusType.Auto: url = "-MODBUS:AUTO$" + url; break;
                    case EModbusType.RS_485: url = "-MODBUS:RS485$" + url; break;
                    case EModbusType.TCP: url = "-MODBUS:TCP$" + url; break;
                }
                return url;
            }
            set
            {
                // The token parsers run again so that a string with prefixes, such as the getter's
                // own output, can be assigned directly. After the constructor has run they find
                // nothing left to strip.
                this.GetID(ref value);
                this.GetMODBUS(ref value);
                this.GetAAddr(ref value);
                string[] parts = value.Split(separator);
                this._protocol = parts[0].TrimEnd(':').ToLower();
                // Fewer than three parts means there is no channel. By then _protocol and the
                // token fields have already been overwritten.
                if (parts.Length > 2)
                {
                    this._communicationChannel = parts[2].ToLower();
                }
                else
                {
                    log.Debug(string.Format("Invalid device address in {0}.", value));
                    throw new InvalidStructureException(value);
                }
                this._deviceAddress = 250;
                if (parts.Length > 3)
                {
                    try
                    {
                        this._deviceAddress = byte.Parse(parts[3]);
                    }
                    catch (Exception ex)
                    {
                        log.Debug(string.Format("Invalid device address in {0}.", value), ex);
                        throw new InvalidStructureException(value, ex);
                    }
                }
                if (parts.Length > 4)
                {
                    try
                    {
                        TimeOut_Connection = Convert.ToInt32(parts[4]);
                    }
                    catch (Exception ex)
                    {
                        log.Debug(string.Format("Invalid TimeOut_Connection in {0}.", value), ex);
                        throw new InvalidStructureException(value, ex);
                    }
                }
                if (parts.Length > 5)
                {
                    try
                    {
                        TimeOut_Byte = Convert.ToInt32(parts[5]);
                    }
                    catch (Exception ex)
                    {
                        log.Debug(string.Format("Invalid TimeOut_Byte in {0}.", value), ex);
                        throw new InvalidStructureException(value, ex);
                    }
                }
            }
        }
        #endregion

        #region fast access to URL

        /// <summary>
        /// Return communication device parameter.
        /// </summary>
        public string protocol
        {
            get { return this._protocol; }
        }

        /// <summary>
        /// Return communication device parameter.
        /// </summary>
        public string communicationChannel
        {
            get { return this._communicationChannel; }
        }

        /// <summary>
        /// Return communication device parameter.
        /// </summary>
        public byte deviceAddress
        {
            get { return this._deviceAddress; }
        }
        public bool isTCP
        {
            get { return protocol == "tcp"; }
        }
        /// <summary>
        /// IP and Tcp_Port expect a channel of the form "host:port". Without a ':', IP returns the
        /// whole channel and Tcp_Port's index 1 is out of range. Convert.ToUInt16 rejects ports
        /// above 65535.
        /// </summary>
        public string IP
        {
            get
            {
                string[] Tcp_Parts = this.communicationChannel.Split(':');
                return Tcp_Parts[0];

            }
        }
        public ushort Tcp_Port
        {
            get
            {
                string[] Tcp_Parts = this.communicationChannel.Split(':');
                return Convert.ToUInt16(Tcp_Parts[1]);
            }
        }
        /// <summary>
        /// ComName and BoundRate read the channel as "name:baud", so "com1:115200" gives "com1" and
        /// 115200.
        /// </summary>
        public string ComName
        {
            get
            {
                string[] Com_Parts = this.communicationChannel.Split(':');
                return Com_Parts[0];
            }
        }
        public int BoundRate
        {
            get
            {
                string[] Com_Parts = this.communicationChannel.Split(':');
                return Convert.ToInt32(Com_Parts[1]);
            }
        }
        
        private static readonly char[] separator = { '/' };
        
        
        #endregion

        #region url

        /// <summary>
        /// Return communication url string contained in this instance.
        /// </summary>
        /// <returns>Valid url of cm/KNZ device</returns>
        public override string ToString()
        {
            // Returns the full url with tokens and timeouts, so the output of an instance built by
            // the string constructor can be passed back to that constructor.
            return this.UrlString;
        }

        #endregion

        #region testing

        //  COM: com1/1, com10/233, com7/255, com3/33
        //  TCP: 192.168.1.21/1, 10.30.30.133/3, localhost/127

        private static readonly string strRegexUrl = "(^(((c|C)(o|O)(m|M))://)([a-zA-Z0-9]{4,16}))|(^(((t|T)(c|C)(p|P))://)(([0-9]{1,3}\\.){3}[0-9]{1,3}|([0-9a-zA-Z_!~*'()-]+\\.)*([0-9a-zA-Z][0-9a-zA-Z-]{0,61})?[0-9a-zA-Z]\\.[a-zA-Z]{2,6}))(:[0-9]{1,5})?((/?)|((/[0-9]+)?))";

        /// <summary>
        /// .NET Regexp pattern fo valid URL character chain.
        /// </summary>
        private static readonly Regex re = new Regex(strRegexUrl);

        /// <summary>
        /// Test this class on selected data.
        /// </summary>
        public static void testDeviceUrl()
        {
            DeviceUrl device;
            device = new DeviceUrl("CoM://com1/1");
            Console.WriteLine(device);
            device = new DeviceUrl("CoM://COM1:115200/");
            Console.WriteLine(device);
            device = new DeviceUrl("Com://COMMMUN/233");
            Console.WriteLine(device);
            device = new DeviceUrl("tCP://WWW.DEVICE.EXAMPLE/1");
            Console.WriteLine(device);
            device = new DeviceUrl("tcp://192.168.1.22/1");
            Console.WriteLine(device);
            device = new DeviceUrl("tcp://192.168.258.22:65535/1");
            Console.WriteLine(device);
            device = new DeviceUrl("tcp://192.168.1.22");
            Console.WriteLine(device);
        }
        #endregion

        #region SameDevice

        /// <summary>
        /// Return TRUE if 'u' is the same device as this instance
        /// </summary>
        /// <param name="u">Device to be compared with</param>
        /// <returns>TRUE if the devices points to the same device</returns>
        public bool isSameDevice(DeviceUrl u)
        {
            // ModbusType, DeviceID and the timeouts are never compared.
            bool ret = false;

            // When only one side is TCP, the check falls to the COM branch, which compares the
            // whole channel.
            if (u.isTCP && this.isTCP)
            {
                if (u.IP == this.IP)
                {
                    if (u.communicationChannel == this.communicationChannel)
                    {
                        // When both alternate addresses are null or empty, the numeric device
                        // address decides. Otherwise the alternate strings must match exactly, so
                        // an empty one against a set one gives false.
                        if (String.IsNullOrEmpty(u.AltDevAddr) && String.IsNullOrEmpty(this.AltDevAddr))
                        {
                            if (u.deviceAddress == this.deviceAddress)
                                ret = true;
                        }
                        else if (u.AltDevAddr == this.AltDevAddr)
                            ret = true;

                    }

                }
            }
            else if (u.communicationChannel == this.communicationChannel)
            {
                if (String.IsNullOrEmpty(u.AltDevAddr) && String.IsNullOrEmpty(this.AltDevAddr))
                {
                    if (u.deviceAddress == this.deviceAddress)
                        ret = true;
                }
                else if (u.AltDevAddr == this.AltDevAddr)
                    ret = true;
            }

            return ret;
        }

        #endregion

    }
}
