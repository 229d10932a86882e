// Stand-in for the web browser that loads IEDownloadCatcher: it stands on one page, whose HTML document
// holds a cookie, and raises BeforeNavigate2 when the user clicks a link.
namespace SHDocVw
{
    public class StandInBrowser : IWebBrowser2, DWebBrowserEvents2_Event
    {
        private string locationURL;
        private mshtml.HTMLDocumentClass document = new mshtml.HTMLDocumentClass();

        public StandInBrowser(string locationURL, string cookie)
        {
            this.locationURL = locationURL;
            document.cookie = cookie;
        }

        public object Document
        {
            get { return document; }
        }

        public string LocationURL
        {
            get { return locationURL; }
        }

        public event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;

        public void Click(string url)
        {
            object target = url, none = null;
            bool cancel = false;
            if (BeforeNavigate2 != null)
                BeforeNavigate2(this, ref target, ref none, ref none, ref none, ref none, ref cancel);
        }
    }
}
