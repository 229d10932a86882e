using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Net;
using System.Windows.Forms;
using SHDocVw;

namespace IEDownloadCatcher
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("AECB3C96-189C-35F9-9C0B-A3832B3C1839")]
    [ComVisible(true)]
    public partial class DownloadManager : IObjectWithSite, IDownloadManager
    {
        /// <summary>
        /// Called by the browser in place of its own download handling; every failure below is
        /// swallowed so the browser is never handed an exception.
        /// </summary>
        public void Download(
			IMoniker pmk, 
			IBindCtx pbc, 
			uint dwBindVerb, 
			Int32 grfBINDF, 
            IntPtr pBindInfo, 
			[MarshalAs(UnmanagedType.LPWStr)] string pszHeaders,
            [MarshalAs(UnmanagedType.LPWStr)] string pszRedir, 
			uint uiCP)
        {
            try
            {
				DownloadObject dl = new DownloadObject();
				string url; 
				// The moniker's display name is the download address.
				pmk.GetDisplayName(pbc, null, out url);				
				dl.Url = url;

                //Use the referer saved on navigation, if any
                dl.Referer = RegistryManager.GetFromRegistry("Referer");
                // A saved referer is deleted after use, so a later download without a fresh
                // navigation falls back to the guess below.
                if (dl.Referer != null)
                {
                    RegistryManager.DeleteFromRegistry("Referer");
                }
                else
                {
                    dl.Referer = dl.Url.Substring(0, dl.Url.LastIndexOf('/') + 1) + "index.html";
                }

                //Use the cookie saved on navigation, if any
                dl.Cookies = RegistryManager.GetFromRegistry("Cookie");
                // Cookies are consumed the same way as the referer, so each navigation's cookies
                // go to at most one download.
                if (dl.Cookies != null)
                {
                    RegistryManager.DeleteFromRegistry("Cookie");
                }

                dl.StartDownload();
            }
            catch
            {

            }
        }

        int IObjectWithSite.SetSite(object site)
        {
            // The browser hands its site on load and null when it lets go of the object; only a
            // kept browser raises BeforeNavigate2 to the handler below.
            if (site != null)
            {
                m_pIWebBrowser = (IWebBrowser2)site;
                ((DWebBrowserEvents2_Event)m_pIWebBrowser).BeforeNavigate2 +=
                    new DWebBrowserEvents2_BeforeNavigate2EventHandler(this.BeforeNavigateEventHandler);
            }
            else
            {
                ((DWebBrowserEvents2_Event)m_pIWebBrowser).BeforeNavigate2 -=
                    new DWebBrowserEvents2_BeforeNavigate2EventHandler(this.BeforeNavigateEventHandler);
                m_pIWebBrowser = null;
            }
            return 0;
        }

        int IObjectWithSite.GetSite(ref Guid riid, out IntPtr ppvSite)
        {
            // Queries the stored browser for the requested interface and returns the query's
            // status; the temporary IUnknown reference is released right after.
            IntPtr pUnk = Marshal.GetIUnknownForObject(m_pIWebBrowser);
            int hr = Marshal.QueryInterface(pUnk, ref riid, out ppvSite);
            Marshal.Release(pUnk);
            return hr;
        }

        private IWebBrowser2 m_pIWebBrowser;

        /// <summary>
        /// Runs before each navigation and records the page being left, so the following download
        /// can use it as referer.
        /// </summary>
        private void BeforeNavigateEventHandler(object pDisp, ref object URL, ref object Flags,
                    ref object TargetFrameName, ref object PostData,
                    ref object Headers, ref bool Cancel)
        {
            try
            {
                mshtml.HTMLDocumentClass myDocument;
                // Null when the current document is not an HTML document; cookies are then not
                // saved.
                myDocument = m_pIWebBrowser.Document as mshtml.HTMLDocumentClass;

                //So that we get them when we open them, useful to manage the referer afterwards
                RegistryManager.SaveToRegistry("Referer",m_pIWebBrowser.LocationURL);

                //Save current cookie data for current page if any
                if (myDocument != null && myDocument.cookie != null)
                {
                    RegistryManager.SaveToRegistry("Cookie", myDocument.cookie);
                }
                // A page without cookies, or a document that is not HTML, clears the ones saved
                // from the page before.
                else if (RegistryManager.GetFromRegistry("Cookie") != null)
                {
                    RegistryManager.DeleteFromRegistry("Cookie");
                }
            }
            catch
            {
            }
        }
    }
}
