using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using IEDownloadCatcher;
using Microsoft.Win32;
using SHDocVw;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CatcherTests
{
    const string History = @"SOFTWARE\CallaLia\FasterDownloader\history";
    // The stand-in downloader is built beside the tests and writes downloads.txt there. Under Mono the
    // folder needs a trailing slash before the backslash that StartDownload appends.
    static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory + "/";
    static readonly string Log = Path.Combine(Folder, "downloads.txt");

    public CatcherTests()
    {
        Registry.CurrentUser.DeleteSubKeyTree(History, false);
        File.Delete(Log);
        RegistryManager.SetMyPath(Folder);
    }

    // Waits for the downloader to write its line number n, each start being a process of its own.
    static string DownloaderLine(int n)
    {
        // Polls up to 300 times at 100 ms, about 30 seconds, because each downloader start is its
        // own process and writes later. Every line ends with a newline, so Split leaves an empty
        // last element: one written line gives two elements, and line n is complete once there are
        // more than n + 1.
        for (int i = 0; i < 300; i++)
        {
            string[] lines = File.Exists(Log) ? File.ReadAllText(Log).Split('\n') : new string[0];
            if (lines.Length > n + 1)
                return lines[n];
            Thread.Sleep(100);
        }
        throw new TimeoutException("the downloader wrote no line " + n);
    }

    static void Download(IDownloadManager manager, string url)
    {
        manager.Download(new UrlMoniker(url), null, 0, 0, IntPtr.Zero, null, null, 0);
    }

    [Fact]
    public void SetSiteTracksNavigationUntilTheBrowserLetsGo()
    {
        StandInBrowser browser = new StandInBrowser("http://example.test/page.html", "id=7");
        IObjectWithSite manager = new DownloadManager();
        // Zero is S_OK, and hooking the site must also make a click write the page address and the
        // page cookie to the history key.
        Assert.Equal(0, manager.SetSite(browser));
        browser.Click("http://example.test/file.zip");
        RegistryKey history = Registry.CurrentUser.OpenSubKey(History);
        Assert.Equal("http://example.test/page.html", history.GetValue("Referer"));
        Assert.Equal("id=7", history.GetValue("Cookie"));

        Guid iid = typeof(IWebBrowser2).GUID;
        IntPtr site;
        manager.GetSite(ref iid, out site);
        Assert.Same(browser, Marshal.GetObjectForIUnknown(site));

        // The key is removed before the site is released, so its absence after the next click
        // shows that SetSite(null) unhooked the manager from the browser's BeforeNavigate2.
        Registry.CurrentUser.DeleteSubKeyTree(History);
        manager.SetSite(null);
        browser.Click("http://example.test/file.zip");
        Assert.Null(Registry.CurrentUser.OpenSubKey(History));
    }

    [Fact]
    public void DownloadHandsTheAddressWithTheNavigationsRefererAndCookiesToTheDownloader()
    {
        StandInBrowser browser = new StandInBrowser("http://example.test/page.html", "a=1; b=2");
        DownloadManager manager = new DownloadManager();
        ((IObjectWithSite)manager).SetSite(browser);
        browser.Click("http://example.test/files/x.zip");
        Download(manager, "http://example.test/files/x.zip");
        // The page cookie "a=1; b=2" is expected to arrive as "a=1;b=2", with the space after the
        // separator dropped.
        Assert.Equal("-url http://example.test/files/x.zip -referer http://example.test/page.html -cookie a=1;b=2",
            DownloaderLine(0));

        // Without a new navigation the referer is guessed and no cookie is sent.
        Download(manager, "http://other.test/dir/y.zip");
        Assert.Equal("-url http://other.test/dir/y.zip -referer http://other.test/dir/index.html", DownloaderLine(1));

        // A page without cookies, reached from one with cookies, hands on none of the earlier page's.
        browser.Click("http://other.test/page.html");
        ((IObjectWithSite)manager).SetSite(null);
        StandInBrowser noCookies = new StandInBrowser("http://other.test/page.html", null);
        ((IObjectWithSite)manager).SetSite(noCookies);
        noCookies.Click("http://other.test/z.zip");
        Download(manager, "http://other.test/z.zip");
        Assert.Equal("-url http://other.test/z.zip -referer http://other.test/page.html", DownloaderLine(2));
    }

    [Fact]
    public void StartDownloadFromTheDownloadersFullPathPassesQuotesAndTrailingBackslashesUnchanged()
    {
        // A full path with a space in its file name replaces the folder set in the constructor,
        // and the downloader found there is expected to write into the same log.
        RegistryManager.SetMyPath(Path.Combine(Folder, "Faster Downloader.exe"));
        DownloadObject dl = new DownloadObject();
        dl.Url = "http://example.test/a\"b\\";
        dl.Referer = "http://example.test/";
        dl.Cookies = "c=3";
        dl.StartDownload();
        // The expected line carries the URL's quote and trailing backslash exactly as set, so the
        // arguments reach the downloader unchanged.
        Assert.Equal("-url http://example.test/a\"b\\ -referer http://example.test/ -cookie c=3", DownloaderLine(0));
    }
}
