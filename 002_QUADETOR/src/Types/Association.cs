/*
 * Reads and writes Windows file-type associations in the registry. AssociateApplication registers
 * an extension under the current user's Software\Classes. GetAssociatedApplication looks up the
 * open command, first in the user hive and then in HKEY_CLASSES_ROOT. Failures are logged at Debug
 * level and reported as false or null.
 */
using System;
namespace QUADETOR.Types
{	
	/// <summary>
	/// Provides methods to associate an application to files of a certain extension.
	/// </summary>
	public class Association
	{
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(Association));

		public static bool AssociateApplication(string extension, string progID, string description, string icon, string application)
		{
            try
            {
		        // A null progID makes SetValue throw, so the method logs the error and returns
		        // false. An empty progID writes an empty default value and skips the progID key.
		        Microsoft.Win32.Registry.CurrentUser.CreateSubKey(
			        @"Software\Classes\" + extension).SetValue("", progID);

                if (progID != null && progID.Length > 0)
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Classes\" + progID))
                {
                    if (description != null)
                        key.SetValue("", description);
                    if (icon != null)
                        key.CreateSubKey("DefaultIcon").SetValue("", icon);
                    // The shell replaces %1 with the opened file's path, so for app.exe the stored
                    // command is app.exe "%1".
                    if (application != null)
                        key.CreateSubKey(@"Shell\Open\Command").SetValue("", application + " \"%1\"");
                }

			    return true;
            }
            catch (Exception e)
            {
                log.Debug("Error while associate file", e);
                return false;
            }
		}


        public static string GetAssociatedApplication(string extension)
        {
            String result = GetAssociatedApplication(extension, true);
            if (result != null)
                return result;
            return GetAssociatedApplication(extension, false);
        }

        /// <summary>
        /// Makes two lookups. The extension key's default value names the progID, and the default
        /// value of progID\Shell\Open\Command is the command line returned. A missing key or a
        /// non-string default at either step returns null.
        /// </summary>
        public static string GetAssociatedApplication(string extension, bool user)
        {
            try
            {
                Microsoft.Win32.RegistryKey registryKey1;
                // The user flag picks either HKCU\Software\Classes or HKEY_CLASSES_ROOT, which
                // also includes machine-wide entries.
                if (user)
                    registryKey1 = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Classes\" + extension);
                else
                    registryKey1 = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@extension);

                if (registryKey1 == null)
                    return null;

                object appNameKey1 = registryKey1.GetValue("");
                if (!(appNameKey1 is string))
                {
                    return null;
                }

                if (user)
                    registryKey1 = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(String.Format(@"Software\Classes\{0}\Shell\Open\Command", appNameKey1));
                else
                    registryKey1 = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(String.Format(@"{0}\Shell\Open\Command", appNameKey1));

                if (registryKey1 == null)
                    return null;

                return registryKey1.GetValue("") as string;
            }
            catch (Exception e)
            {
                log.Debug("Error while get associatet file", e);
                return null;
            }
        }
	}
}
