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


        /// <summary>
        /// CreateSubKey makes the history key exist first; DeleteValue throws if the value is
        /// missing, which ends in a message box.
        /// </summary>
        internal static void DeleteFromRegistry(string subKey)
        {
            try
            {
                RegistryKey regCU = Registry.CurrentUser;
                using (RegistryKey keySIRegisteryClass =
                    regCU.CreateSubKey(baseRegistryHistoryKey))
                    if (keySIRegisteryClass != null)
                    {
						keySIRegisteryClass.DeleteValue(subKey);
					}
            }
            catch (Exception e)
            {
                MessageBox.Show("Delete from registry " +
                    subKey + ":" + e);
            }
        }

        internal static void SaveToRegistry(string subKey, string toSave)
        {
            try
            {
                RegistryKey regCU = Registry.CurrentUser;
                // Any failure here, including a null key, is reported in a message box instead of
                // being thrown.
                using (RegistryKey keySIRegisteryClass =
                    regCU.CreateSubKey(baseRegistryHistoryKey))
                    keySIRegisteryClass.SetValue(subKey, toSave);
            }
            catch (Exception e)
            {
                MessageBox.Show("Writing registry " +
                    subKey + ":" + e);
            }
        }

        /// <summary>
        /// Returns null when the key or value is missing, or when the value cannot be read as a
        /// string.
        /// </summary>
        internal static string GetFromRegistry(string subKey)
        {
            string returnValue = null;
            RegistryKey regCU = Registry.CurrentUser;
            // OpenSubKey opens read-only and returns null if the key does not exist, so nothing is
            // created here.
            using (RegistryKey keySIRegisteryClass =
                regCU.OpenSubKey(baseRegistryHistoryKey))
                if (keySIRegisteryClass != null)
                {
                    try
                    {
                        returnValue = (string)keySIRegisteryClass.GetValue(subKey);
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show("Reading registry " +
                            subKey + ":" + e);
                    }
                }

            return returnValue;
        }

		/// <summary>
		/// Returns null when the downloader's key or "root" value is absent.
		/// </summary>
		internal static string GetMyPath()
        {
			string returnValue = null;
			Microsoft.Win32.RegistryKey regCU =
			   Microsoft.Win32.Registry.CurrentUser;
			using (Microsoft.Win32.RegistryKey keySIRegisteryClass =
				regCU.OpenSubKey(baseRegistryKey))
				if (keySIRegisteryClass != null)
				{
					try
					{
						returnValue = (string)keySIRegisteryClass.GetValue("root");
					}
					catch (Exception e)
					{
						MessageBox.Show("Reading registry root:" + e);
					}
				}
			return returnValue;
        }


		public static void SetMyPath(string path)
		{
			RegistryKey regCU = Registry.CurrentUser;
			using (RegistryKey keySIRegisteryClass =
				regCU.CreateSubKey(baseRegistryKey))
				if (keySIRegisteryClass != null)
				{
					try
					{
						keySIRegisteryClass.SetValue("root", path);
					}
					catch (Exception e)
					{
						MessageBox.Show("Writing registry root:" + e);
					}
				}		
		}
    }
}
