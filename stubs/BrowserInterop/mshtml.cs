// Stand-in for the browser's COM interop assembly mshtml, which is not on these machines: an HTML
// document with its cookie.
namespace mshtml
{
    public class HTMLDocumentClass
    {
        public string cookie;
    }
}
