/*
 * Collects a download's URL, referer and cookies, then starts an external downloader executable
 * with them as quoted command-line switches. The executable's location comes from the registry
 * through RegistryManager.GetMyPath. The process is started and its handle released at once, so
 * nothing here waits for it to finish.
 */
using System;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Diagnostics;

namespace IEDownloadCatcher
{
    [ComVisible(true)]
    [ProgId("IEDownloadCatcher.DownloadObject")]
    [Guid("04044344-12B5-4c2b-9EEB-D34BF904EF24")]

    public class DownloadObject
    {
        public string Url;
        public string Referer;

        string cookies;
        public string Cookies {
            get
            {
                return cookies;
            }
            set
            {
                // Null is ignored and the previous value is kept. Spaces are removed, so "a=1;
                // b=2" is stored as "a=1;b=2".
                if (value != null)
                    cookies = value.Replace(" ", "");
                
            }
        }
        
        public void StartDownload()
        {
            try
            {
                string path = RegistryManager.GetMyPath();
                
                // A stored path that already names the executable (in any case) is used as is;
                // otherwise it is treated as a folder.
                if (path.ToLower().IndexOf("faster downloader.exe") == -1)
                {
                    path += "\\Faster Downloader.exe";
                }

                ProcessStartInfo process_info = new ProcessStartInfo(path);

                process_info.WindowStyle = ProcessWindowStyle.Normal;
                process_info.UseShellExecute = false;
                process_info.RedirectStandardInput = true;
                process_info.RedirectStandardError = true;
                process_info.RedirectStandardOutput = true;
                process_info.Arguments = GetArguments();

                Process.Start(process_info).Dispose();

            }
            catch
            {
                MessageBox.Show("Unable to start Faster Downloader. Please reinstall the" +
                    " application.");
            }

            
        }

        private string GetArguments()
        {
            string str = "";

            if (Url != null)
                str += "-url " + Quote(Url) + " ";

            if (Referer != null)
                str += "-referer " + Quote(Referer) + " ";

            if (Cookies != null)
                str += "-cookie " + Quote(cookies);

            return str;
        }

        private static string Quote(string value)
        {
            // Backslashes before a quote are doubled and the quote is escaped, and trailing
            // backslashes are doubled, so the closing quote survives command-line parsing. For
            // example, a\"b becomes "a\\\"b".
            string escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            escaped = Regex.Replace(escaped, @"(\\+)$", @"$1$1");
            return "\"" + escaped + "\"";
        }
    }
}
