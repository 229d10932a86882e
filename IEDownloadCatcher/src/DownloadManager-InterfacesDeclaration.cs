/*
 * Declares two COM interfaces under their fixed interface ids so that managed code can implement
 * them for the browser. IDownloadManager receives a download as a moniker, a bind context, bind
 * flags and header strings, and IObjectWithSite passes and queries the object's site.
 */
namespace IEDownloadCatcher
{
    using System;
    using System.Runtime.InteropServices;


    [ComImport,
    Guid("988934A4-064B-11D3-BB80-00104B35E7F9"),
    InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown),
    ComVisible(false)
    ]
    public interface IDownloadManager
    {
        void Download(
            [MarshalAs(UnmanagedType.Interface)] System.Runtime.InteropServices.ComTypes.IMoniker pmk,
            [MarshalAs(UnmanagedType.Interface)] System.Runtime.InteropServices.ComTypes.IBindCtx pbc, uint dwBindVerb,
            [MarshalAs(UnmanagedType.I4)]
            Int32 grfBINDF,
             IntPtr pBindInfo,
            [MarshalAs(UnmanagedType.LPWStr)] string pszHeaders,
            [MarshalAs(UnmanagedType.LPWStr)] string pszRedir, uint uiCP);
    }

    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("FC4801A3-2BA9-11CF-A229-00AA003D7352")]
    public interface IObjectWithSite
    {
        /// <summary>
        /// PreserveSig keeps the raw HRESULT as the int return, so failures are not turned into
        /// exceptions.
        /// </summary>
        [PreserveSig]
        int SetSite([MarshalAs(UnmanagedType.IUnknown)]Object site);
        [PreserveSig]
        int GetSite(ref Guid guid, // Interface id of the interface that's being queried
            out IntPtr ppvSite
            );

    }
}
