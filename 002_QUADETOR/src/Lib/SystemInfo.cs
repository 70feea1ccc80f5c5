/*
 * Gathers diagnostic text about the running program and the machine, mostly from WMI queries. It
 * also names the OS, formats part of the call stack, reads free disk space and checks UI languages
 * against a fixed list. GetSystemInfo() builds its report by calling the two-argument overload
 * once per WMI class, and that overload reads each property through getProperty.
 * GetSupportedLanguage tries candidates in a fixed order and asks IsSupported about each one.
 * Errors in the report and language paths are logged and turned into empty text or en-GB, while
 * GetDiskFreeSpace lets them through.
 */
using System;
using System.Management;
using System.Diagnostics;

namespace QUADETOR.Lib
{
    public class SystemInfo
    {
        /// <summary>
        /// IsSupported compares only the part before the hyphen, so any region of these languages
        /// is accepted.
        /// </summary>
        public static readonly string[] SupportedLanguage = new string[] {"en-GB", "cs-CZ", "hu-HU", "tr-TR", "de-DE", "ru-RU", "fa-IR"};

        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(SystemInfo));



        public static string GetAppInfo()
        {
            // IntPtr.Size is 4 only in a 32-bit process, so this reports the bitness of the
            // process, not of the OS.
            return System.Windows.Forms.Application.ProductName + " " + System.Windows.Forms.Application.ProductVersion + ((IntPtr.Size == 4)?" 32-bit":" 64-bit");
        }

        public static string GetSystemInfo()
        {
            try
            {
                string info = "";
                // The overload below catches its own errors, so a failing WMI class leaves only
                // its own part empty and the rest of the report survives.
                info += GetSystemInfo(new string[]{ "Name", "OSArchitecture", "Manufacturer","FreePhysicalMemory","SystemDirectory" }, "Win32_OperatingSystem");
                info += GetSystemInfo(new string[] { "TotalPhysicalMemory" }, "Win32_ComputerSystem");
                info += "\r\n";
                info += "CPU Info:\t";
                info += GetSystemInfo(new string[] { "Name", "NumberOfCores", "AddressWidth", "DataWidth", "CurrentClockSpeed" }, "Win32_Processor");
                return info;

            }
            catch (Exception ex)
            {
                log.Error("Error in GetSystemInfo", ex);
            }
            return "";
        }

        public static string GetSystemInfo(string[] info, string what)
        {
            string ret = "";
            try
            {
                // The class name goes straight into the WQL query. Each requested property becomes
                // name, colon, tab, value, tab, with N/A when the property is missing or null.
                ManagementObjectSearcher search = new ManagementObjectSearcher("SELECT * FROM " + what);
                ManagementObjectCollection collection = search.Get();
                foreach (string inf in info)
                {
                    PropertyData pr = getProperty(collection, inf);
                    object val = (pr == null)?null:pr.Value;
                    ret += inf + ":  \t" + ((val == null)?"N/A":val.ToString()) + "\t";
                }
            }
            catch (Exception ex)
            {
                log.Error("Error in GetSystemInfo", ex);
            }
            return ret;
        }

        /// <summary>
        /// Returns the named property from the first object in the collection whose lookup does not
        /// throw. For a class with several instances, such as several processors, only the first
        /// instance is reported. An empty collection gives null.
        /// </summary>
        static PropertyData getProperty(ManagementObjectCollection col,string property)
        {
            foreach(ManagementObject m in col)
            {
                try
                {
                    return m.Properties[property];
                }
                catch{}
            }
            return null;            
        }

        public static String GetOSName()
        {
            
            // Maps the platform and version numbers to a name, and any combination not listed
            // keeps UNKNOWN. Major version 6 with any non-zero minor is named Windows 7. The full
            // VersionString is appended in parentheses in every case.
            OperatingSystem osInfo = Environment.OSVersion;
            String os = "UNKNOWN";
            switch (osInfo.Platform)
            {
                case PlatformID.Win32NT:
                    switch (osInfo.Version.Major)
                    {
                        case 3:
                            os = "Windows NT 3.51";
                            break;
                        case 4:
                            os = "Windows NT 4.0";
                            break;
                        case 5:
                            if (osInfo.Version.Minor == 0)
                                os = "Windows 2000";
                            else if (osInfo.Version.Minor == 1)
                                os = "Windows XP";
                            else if (osInfo.Version.Minor == 2)
                                os = "Windows Server 2003";
                            break;
                        case 6:
                            if (osInfo.Version.Minor == 0)
                                os = "Windows Vista";
                            else
                                os = "Windows 7";
                            break;
                    }
                break;
                case PlatformID.Win32Windows:
                    switch (osInfo.Version.Minor)
                    {
                        case 0:
                            os = "Windows 95";
                            break;
                        case 10:
                            if (osInfo.Version.Revision.ToString() == "2222A")
                                os = "Windows 98 Second Edition";
                            else
                                os = "Windows 98";
                            break;
                        case 90:
                            os = "Windows Me";
                            break;
                    }
                    break;
            }
            if (osInfo.ServicePack != "")
                os += " " + osInfo.ServicePack;

            return os + " (" + Environment.OSVersion.VersionString + ")";
        }

        /// <summary>
        /// Frame 0 is this method itself, so the loop starts at 1, and Count is clamped so the
        /// index stays in range. Example: with 5 frames and Count 10, Count becomes 4 and frames 1
        /// to 4 are listed. A Count of 0 or less gives only the header. File name and line are
        /// added only when the frame carries them.
        /// </summary>
        public static string getCallStack(int Count)
        {
            StackTrace st = new StackTrace(true);
            StackFrame[] frames = st.GetFrames();
            String txt = "StackTrace:\r\n";
            if (Count >= frames.Length) Count = frames.Length-1;
            for (int i = 1; i <= Count; i++)
            {
                string fil = frames[i].GetFileName();
                if (fil != null) txt += fil + ":  ";
                txt += frames[i].GetMethod().ToString();
                int l = frames[i].GetFileLineNumber();
                if (l>0) txt += ":line " + frames[i].GetFileLineNumber() + "";
                txt += "\r\n";
            }
            return txt;
        }

        public static long GetDiskFreeSpace(string disk)
        {
            // disk is a drive id such as C:, placed inside the WMI object path. The method returns
            // -1 when FreeSpace is not a UInt64, and WMI exceptions are not caught here.
            ManagementObject numFreeBytes = new ManagementObject("win32_logicaldisk.deviceid=\"" + disk + "\"");
            numFreeBytes.Get();
            object o = numFreeBytes["FreeSpace"];
            if (!(o is UInt64)) return -1;
            return (long)(UInt64)o;
        }

        //osetri jazyk proti pameti nepovolenych jazyku
        public static string GetSupportedLanguage(string language)
        {
            try
            {
                // Candidates are tried in this order: the given name if supported, then the
                // current UI culture, then en-GB. A supported name is returned unchanged, region
                // included. Exceptions, such as a name CultureInfo rejects, also end in en-GB.
                if (language == null || language == "" || !IsSupported(language))
                {
                    language = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
                    if (!IsSupported(language))
                    {
                        language = "en-GB";
                    }
                }
                return language;
            }
            catch(Exception ex)
            {
                log.Debug(ex.Message, ex);
                return "en-GB";
            }
        }

        public static bool IsSupported(string language)
        {
            string languageFirstPart = language;
            System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo(language);
            // Compares the parent culture's name, so de-AT becomes de and matches de-DE. A neutral
            // name such as de has the invariant culture as its parent, whose name is empty, so it
            // matches no entry.
            if (ci.Parent != null) languageFirstPart = ci.Parent.Name;
            foreach (string lang in SupportedLanguage)
            {
                string[] lc = lang.Split('-');
                if (lc != null && lc.Length > 0 && lc[0] == languageFirstPart) {
                    return true;                   
               }               
            }
            return false;
        }
    }
}
