/*
 * Keeps connection timeouts, receive and repeat counters, a Modbus type and a history string of
 * device connections, and converts them to and from one text string. AddUrl encodes a DeviceUrl as
 * a '~'-separated entry and passes it with the history to Zapamatuj.Pridej. GetLastUrls parses the
 * history through Zapamatuj.Zpracuj and decodes Output[0] into the L-prefixed fields.
 */
using System;
using QUADETOR.Communication;
using QUADETOR.Lib;

namespace QUADETOR.Lib
{
	public class DAQConnectionSetting
	{
	    public int ConnectionTimeout = 10000;
		public int ReceiveTimeout = 10000;
		public int RecInMesgMA;
		public int RecInMesgOA;
		public int RecRepeatMA;
		public int RecRepeatOA;
		public int ModbusType;

	    public string LastDeviceUrls= "";
	    /// <summary>
	    /// The L fields are filled by GetLastUrls. Ltc is 0 for a T entry and 1 otherwise, Lip
	    /// holds an IP or COM name, Lport a port or baud rate, Ldid a device index 0 to 5, and Ldmt
	    /// is 0, 1 for RS_485 or 2 for TCP.
	    /// </summary>
	    public int Ltc = 0;
	    public string Lip = "";
		public int Lport = 2101;	
		public int Ldadr = 1;
		public string LAdadr = "";
		public int Ldid = 0;
		public int Ldmt = 0;

		/// <summary>
		/// With the defaults this gives "10000|10000|0|0|0|0|0!" followed by the history. A '!'
		/// inside the history would cut LastDeviceUrls short when StringToSetting reads it back.
		/// </summary>
		public string SettingToString()
	    {   string s = string.Format("{0}|{1}|{2}|{3}|{4}|{5}|{6}", ConnectionTimeout, ReceiveTimeout, RecInMesgMA, RecInMesgOA, RecRepeatMA, RecRepeatOA, ModbusType);
	        s = s + "!" + LastDeviceUrls;
	        return s;
	    }

	    public void StringToSetting(string s)
	    {
	        try
	        {
	            // Any failure, such as null input, a missing '!' or a non-numeric field, is
	            // swallowed. Fields assigned before it keep their new values: without a '!', all
	            // seven numbers load but LastDeviceUrls stays unchanged.
	            string[] a = s.Split(new char[] { '!' });
	            string[] b = a[0].Split(new char[] { '|' });
	            ConnectionTimeout = Convert.ToInt32(b[0]);
	            ReceiveTimeout = Convert.ToInt32(b[1]);
	            RecInMesgMA = Convert.ToInt32(b[2]);
	            RecInMesgOA = Convert.ToInt32(b[3]);
	            RecRepeatMA = Convert.ToInt32(b[4]);
	            RecRepeatOA = Convert.ToInt32(b[5]);
	            ModbusType = Convert.ToInt32(b[6]);
	            LastDeviceUrls = a[1];
	        }
	        catch (Exception)
	        {        }
	    }


		public void AddUrl(DeviceUrl DevUrl)
	    {
	        if (DevUrl == null)
	            return;
	        
			string s = "";
	        string typ = "QUADETOR";
			string adr = DevUrl.deviceAddress.ToString();
	        if(DevUrl.DeviceID == EDeviceType.DT1_QUADETOR_SHORT)
	            typ = "QUADETOR_SHORT";
	        if (DevUrl.DeviceID == EDeviceType.DT1_KWZ)
	            typ = "KWZ";
	        // ZPA uses the text AltDevAddr instead of the numeric address, so GetLastUrls routes
	        // it to LAdadr.
	        if (DevUrl.DeviceID == EDeviceType.DT1_ZPA)
			{   typ = "ZPA"; adr = DevUrl.AltDevAddr;   }
			if (DevUrl.DeviceID == EDeviceType.DT4_CM_EL_MBUS)
	            typ = "MBUS";
	        if (DevUrl.DeviceID == EDeviceType.DT4_CM_MODBUS)
	            typ = "MODBUS";
	        // Gives six fields, e.g. T~IP~port~adr~KWZ~ModbusType, which GetLastUrls reads as p[0]
	        // to p[5]. Serial entries put the COM name and baud rate where TCP puts the IP and
	        // port.
	        if (DevUrl.isTCP)
	            s = String.Format("T~{0}~{1}~{2}~{3}~{4}", DevUrl.IP, DevUrl.Tcp_Port, adr, typ, DevUrl.ModbusType);
			else
	            s = String.Format("C~{0}~{1}~{2}~{3}~{4}", DevUrl.ComName, DevUrl.BoundRate, adr, typ, DevUrl.ModbusType);
			LastDeviceUrls = Zapamatuj.Pridej(LastDeviceUrls, s, 10);
	    }

	    public string[] GetLastUrls()
	    {
	        try
	        {
	            Zapamatuj.Zpracuj(LastDeviceUrls);
	            if (Zapamatuj.Output != null && Zapamatuj.Output.Length > 0)
	            {
	                string[] p = Zapamatuj.Output[0].Split(new char[] { '~' });
	                // Any first field other than "T" takes the serial branch, which differs only
	                // in setting Ltc to 1.
	                if (p[0] == "T")
	                {
	                    Ltc = 0;
	                    Lip = p[1];
	                    Lport = Convert.ToInt32(p[2]);
						if(p[4] == "ZPA")
							LAdadr = p[3];
						else
	                        Ldadr = Convert.ToInt32(p[3]);
	                    // Mapping: QUADETOR_SHORT 1, KWZ 2, ZPA 3, MBUS 4, MODBUS 5, anything else
	                    // 0.
	                    Ldid = 0;
	                    if (p[4] == "QUADETOR_SHORT")
	                        Ldid = 1;
	                    if (p[4] == "KWZ")
	                        Ldid = 2;
	                    if (p[4] == "ZPA")
	                        Ldid = 3;
	                    Ldmt = 0;
	                    if (p[4] == "MBUS")
	                        Ldid = 4;
	                    if (p[4] == "MODBUS")
	                        Ldid = 5;
	                    if (p[5] == "RS_485")
	                        Ldmt = 1;
	                    if (p[5] == "TCP")
	                        Ldmt = 2;
	                }
	                else
	                {
	                    Ltc = 1;
	                    Lip = p[1];
						Lport = Convert.ToInt32(p[2]);
						if(p[4] == "ZPA")
							LAdadr = p[3];
						else
	                        Ldadr = Convert.ToInt32(p[3]);
	                    Ldid = 0;
	                    if (p[4] == "QUADETOR_SHORT")
	                        Ldid = 1;
	                    if (p[4] == "KWZ")
	                        Ldid = 2;
	                    if (p[4] == "ZPA")
	                        Ldid = 3;
	                    Ldmt = 0;
	                    if (p[4] == "MBUS")
	                        Ldid = 4;
	                    if (p[4] == "MODBUS")
	                        Ldid = 5;
	                    if (p[5] == "RS_485")
	                        Ldmt = 1;
	                    if (p[5] == "TCP")
	                        Ldmt = 2;
	                }
	            }
	        }
	        catch (Exception)
	        {
	            // Reached when an entry has too few fields or a non-numeric port or address. L
	            // fields set before the failure keep their values.
	            return null;
	        }
	        return Zapamatuj.Output;
	    }
	};
}
