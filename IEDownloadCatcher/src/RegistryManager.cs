/*
 * Reads, writes and deletes string values under the current user's registry hive. A history key
 * carries values between calls, such as a referer or cookie saved at one point and consumed later.
 * A base key holds the "root" install path. Errors in the guarded steps are shown in a message box
 * rather than thrown, and a missing key or value reads as null.
 */
using System;
using Microsoft.Win32;
using System.Windows.Forms;

namespace IEDownloadCatcher
{
    public class RegistryManager
    {
        //related to faster downloader in general
        private const string baseRegistryKey = @"SOFTWARE\CallaLia\FasterDownloader";

        //related to passed informations (cookies...)
        private const string baseRegistryHistoryKey = @"SOFTWARE\CallaLia\FasterDownloader\history";


        internal static void DeleteFromRegistry(string valueName)
        {
            try
            {
                RegistryKey regCU = Registry.CurrentUser;
                // CreateSubKey opens the history key or creates it first, so deleting works before
                // anything was saved. DeleteValue throws when the value is absent, and that error
                // ends up in the message box.
                using (RegistryKey key =
                    regCU.CreateSubKey(baseRegistryHistoryKey))
                    if (key != null)
                    {
						key.DeleteValue(valueName);
					}
            }
            catch (Exception e)
            {
                MessageBox.Show("Delete from registry " +
                    valueName + ":" + e);
            }
        }

        internal static void SaveToRegistry(string valueName, string toSave)
        {
            try
            {
                RegistryKey regCU = Registry.CurrentUser;
                using (RegistryKey key =
                    regCU.CreateSubKey(baseRegistryHistoryKey))
                    key.SetValue(valueName, toSave);
            }
            catch (Exception e)
            {
                MessageBox.Show("Writing registry " +
                    valueName + ":" + e);
            }
        }

        internal static string GetFromRegistry(string valueName)
        {
            string returnValue = null;
            RegistryKey regCU = Registry.CurrentUser;
            // OpenSubKey returns null when the key does not exist, so reading never creates it and
            // the result stays null.
            using (RegistryKey key =
                regCU.OpenSubKey(baseRegistryHistoryKey))
                if (key != null)
                {
                    try
                    {
                        // The cast throws for a value that is not a string, which is shown as a
                        // message. A missing value gives null.
                        returnValue = (string)key.GetValue(valueName);
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show("Reading registry " +
                            valueName + ":" + e);
                    }
                }

            return returnValue;
        }

		internal static string GetMyPath()
        {
			string returnValue = null;
			RegistryKey regCU = Registry.CurrentUser;
			using (RegistryKey key =
				regCU.OpenSubKey(baseRegistryKey))
				if (key != null)
				{
					try
					{
						returnValue = (string)key.GetValue("root");
					}
					catch (Exception e)
					{
						MessageBox.Show("Reading registry root:" + e);
					}
				}
			return returnValue;
        }


		/// <summary>
		/// Writes the folder or executable path that GetMyPath returns and that StartDownload
		/// builds its process path from.
		/// </summary>
		public static void SetMyPath(string path)
		{
			RegistryKey regCU = Registry.CurrentUser;
			using (RegistryKey key =
				regCU.CreateSubKey(baseRegistryKey))
				if (key != null)
				{
					try
					{
						key.SetValue("root", path);
					}
					catch (Exception e)
					{
						MessageBox.Show("Writing registry root:" + e);
					}
				}		
		}
    }
}
