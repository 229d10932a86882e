// Plays the browser that loads IEDownloadCatcher: hands a DownloadManager the stand-in browser as its
// site, then for each download link raises the click's BeforeNavigate2 and hands the download over.
using System;
using IEDownloadCatcher;
using SHDocVw;

class BrowserHost
{
    static void Main(string[] args)
    {
        if (args.Length < 3)
        {
            Console.WriteLine("usage: BrowserHost.exe <page-url> <cookie> <download-url>...");
            return;
        }
        StandInBrowser browser = new StandInBrowser(args[0], args[1]);
        DownloadManager manager = new DownloadManager();
        ((IObjectWithSite)manager).SetSite(browser);
        for (int i = 2; i < args.Length; i++)
        {
            browser.Click(args[i]);
            ((IDownloadManager)manager).Download(new UrlMoniker(args[i]), null, 0, 0, IntPtr.Zero, null, null, 0);
        }
        ((IObjectWithSite)manager).SetSite(null);
    }
}
