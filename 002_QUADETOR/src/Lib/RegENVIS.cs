/*
 * Static helpers that read, write and delete values under HKEY_CURRENT_USER\SOFTWARE\ENVIS or one
 * of its subkeys. The key and name overloads build the path by adding a backslash and the key to
 * the root path; the name-only overloads use the root itself. Every method catches exceptions and
 * logs them via log4net, then returns false or the caller's default, so callers never see registry
 * exceptions. Writers use CreateSubKey, which creates missing keys, while readers use OpenSubKey
 * and fall back to the default when the key is absent.
 */
using System;
using Microsoft.Win32;


using log4net;

namespace QUADETOR.Lib
{
    public static class RegENVIS
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(RegENVIS));

        /// <summary>
        /// Root path for every method. An empty or null subkey argument means this key itself, e.g.
        /// "Dev" becomes SOFTWARE\ENVIS\Dev.
        /// </summary>
        public static readonly string EnvisRegKey = @"SOFTWARE\ENVIS";

        public static bool writeInt(string name, int value)
        {
            try
            {
                RegistryKey rk = Registry.CurrentUser.CreateSubKey(EnvisRegKey);
                if (rk != null)
                {
                    // DWord stores the int as a 32-bit value, which the int Read overloads get
                    // back as an int.
                    rk.SetValue(name, value, RegistryValueKind.DWord);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error in RegENVIS", ex);
            }
            return false;
        }

        /// <summary>
        /// A null array is written as an empty multi-string. Null elements are replaced with ""
        /// inside the caller's own array before the write, so the caller sees that change.
        /// </summary>
        public static bool writeStringArray(string key, string name, string[] value)
        {
            try
            {
                if (!String.IsNullOrEmpty(key))
                    key = @"\" + key;
                RegistryKey rk = Registry.CurrentUser.CreateSubKey(EnvisRegKey + key);

                if (value == null)
                    value = new string[] { };

                int i, count = value.Length;
                for (i = 0; i < count; i++)
                    if (value[i] == null)
                        value[i] = "";

                if (rk != null)
                {
                    rk.SetValue(name, value, RegistryValueKind.MultiString);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error in RegENVIS", ex);
            }
            return false;
        }

        public static bool writeString(string name, string value)
        {
            try
            {
                RegistryKey rk = Registry.CurrentUser.CreateSubKey(EnvisRegKey);
                if (rk != null)
                {
                    // Unlike the key-taking overload, a null value is passed straight to SetValue,
                    // which rejects it. The call then logs and returns false.
                    rk.SetValue(name, value, RegistryValueKind.String);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error in RegENVIS", ex);
            }
            return false;
        }

        public static bool writeString(string key, string name, string value)
        {
            try
            {
                if (!String.IsNullOrEmpty(key))
                    key = @"\" + key;
                RegistryKey rk = Registry.CurrentUser.CreateSubKey(EnvisRegKey + key);
                if (rk != null)
                {
                    // A null value is stored as an empty string, so it reads back as "" rather
                    // than the default.
                    rk.SetValue(name, (value == null ? "" : value), RegistryValueKind.String);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error in RegENVIS", ex);
            }
            return false;
        }

        public static bool writeInt(string key, string name, int value)
        {
            try
            {
                if (!String.IsNullOrEmpty(key))
                    key = @"\" + key;
                RegistryKey rk = Registry.CurrentUser.CreateSubKey(EnvisRegKey + key);
                if (rk != null)
                {
                    rk.SetValue(name, value, RegistryValueKind.DWord);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error in RegENVIS", ex);
            }
            return false;
        }

        public static bool writeBytes(string key, string name, byte[] value)
        {
            try
            {
                if (!String.IsNullOrEmpty(key))
                    key = @"\" + key;
                RegistryKey rk = Registry.CurrentUser.CreateSubKey(EnvisRegKey + key);
                if (rk != null)
                {
                    // A null array is stored as an empty binary value.
                    rk.SetValue(name, (value == null ? new byte[] { } : value), RegistryValueKind.Binary);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error in RegENVIS", ex);
            }
            return false;
        }

        public static string[] Read(string key, string name, string[] defVal)
        {
            try
            {
                if (!String.IsNullOrEmpty(key))
                    key = @"\" + key;
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(EnvisRegKey + key);
                if (rk != null)
                {
                    object o = rk.GetValue(name);
                    // Only a multi-string value passes this check; a single string or a number of
                    // the same name yields defVal.
                    if (o is string[])
                        return o as string[];
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error in RegENVIS", ex);
            }
            return defVal;
        }
        /// <summary>
        /// Returns the raw stored object of any kind, or null when the root key or the value is
        /// absent.
        /// </summary>
        public static object Read(string name)
        {
            try
            {
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(EnvisRegKey);
                if (rk != null)
                {   return rk.GetValue(name);                        }
            }
            catch (Exception ex)
            {
                Log.Error("Error in RegENVIS", ex);
            }
            return null;
        }

        public static string Read(string name, string defVal)
        {
            try
            {
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(EnvisRegKey);
                if (rk != null)
                {
                    object o = rk.GetValue(name);
                    // String and expandable-string values come back as string; multi-string,
                    // binary or DWord values fall through to defVal.
                    if (o is string)
                        return o as string;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error in RegENVIS", ex);
            }
            return defVal; 
        }

        public static int Read(string name, int defVal)
        {
            try
            {
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(EnvisRegKey);
                if (rk != null)
                {
                    object o = rk.GetValue(name);
                    // Only DWord values unbox to int; a QWord comes back as long and yields
                    // defVal.
                    if (o is int)
                        return (int)o;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error in RegENVIS", ex);
            }
            return defVal;
        }

        public static int Read(string key, string name, int defVal)
        {
            try
            {
                if (!String.IsNullOrEmpty(key))
                    key = @"\" + key;
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(EnvisRegKey + key);
                if (rk != null)
                {
                    object o = rk.GetValue(name);
                    if (o is int)
                        return (int)o;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error in RegENVIS", ex);
            }
            return defVal; 
        }

        /// <summary>
        /// Same type rule as the root-level string Read, but applied inside the given subkey.
        /// </summary>
        public static string Read(string key, string name, string defVal)
        {
            try
            {
                if (!String.IsNullOrEmpty(key))
                    key = @"\" + key;
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(EnvisRegKey + key);
                if (rk != null)
                {
                    object o = rk.GetValue(name);
                    if (o is string)
                        return (string)o;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error in RegENVIS", ex);
            }
            return defVal;
        }

        public static byte[] Read(string key, string name, byte[] defVal)
        {
            try
            {
                if (!String.IsNullOrEmpty(key))
                    key = @"\" + key;
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(EnvisRegKey + key);
                if (rk != null)
                {
                    object o = rk.GetValue(name);
                    // Only binary values come back as byte[]; others yield defVal.
                    if (o is byte[])
                        return (byte[])o;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error in RegENVIS", ex);
            }
            return defVal;
        }

        public static bool RemoveKey(string key)
        {
            try
            {
                if (!String.IsNullOrEmpty(key))
                    key = @"\" + key;
                key = EnvisRegKey + key;
                // Opening first means a missing key returns false instead of letting
                // DeleteSubKeyTree throw. An empty key deletes the whole ENVIS tree.
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(key);
                if (rk != null)
				{   Registry.CurrentUser.DeleteSubKeyTree(key); return true;  } 
            }
            catch (Exception ex)
            {
                Log.Error("Error in RegENVIS", ex);
            }
            return false;
        }

        public static bool RemoveValue(string key, string name)
        {
            try
            {
                if (!String.IsNullOrEmpty(key))
                    key = @"\"+key;
                key = EnvisRegKey + key;
                
				// The key is opened writable because DeleteValue needs write access.
				RegistryKey rk = Registry.CurrentUser.OpenSubKey(key, true);
                if (rk != null)
                {   rk.DeleteValue(name, false);     return true;   }
            }
            catch (Exception ex)
            {
                Log.Error("Error in RegENVIS", ex);
            }
            return false;
        }

        /// <summary>
        /// Names and Values are parallel arrays: Values[i] is the data of Names[i].
        /// </summary>
        public static bool ReadAllValuesFromKey(string key, out string[] Names, out object[] Values)
        {
            Names = null;
            Values = null;
            try
            {
                if (!String.IsNullOrEmpty(key))
                    key = @"\" + key;
                key = EnvisRegKey + key;
                
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(key, true);
                // A missing key counts as success with both outputs left null, so callers must
                // check for null as well as the return value.
                if (rk == null)
                    return true;
                Names = rk.GetValueNames();
                if (Names == null)
                    return true;
                int i, count = Names.Length;
                Values = new object[count];
                for(i=0; i<count; i ++)
                    Values[i] = rk.GetValue(Names[i]);
                return true;
            }
            catch (Exception ex)
            {
                Log.Error("Error in RegENVIS", ex);
            }
            // On an exception Names may already be filled while Values is null or partly filled.
            return false;
        }
	}
}
