// Stand-in for the browser's COM interop assembly SHDocVw, which is not on these machines: only the
// members that IEDownloadCatcher uses.
using System.Runtime.InteropServices;

namespace SHDocVw
{
    [ComVisible(true)]
    [Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E")]
    public interface IWebBrowser2
    {
        object Document { get; }
        string LocationURL { get; }
    }

    public delegate void DWebBrowserEvents2_BeforeNavigate2EventHandler(object pDisp, ref object URL,
        ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers, ref bool Cancel);

    public interface DWebBrowserEvents2_Event
    {
        event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;
    }
}
