// Stand-in for the mshtml COM interop of the Internet Explorer document (only the members the program calls); no document here implements it.
using System.Collections;

namespace mshtml
{
    public interface IHTMLStyleSheet
    {
        string cssText { get; set; }
    }

    public interface IHTMLElementCollection : IEnumerable
    {
    }

    public interface HTMLHeadElement
    {
    }

    public interface IHTMLDocument2
    {
        bool execCommand(string cmdID, bool showUI, object value);
    }

    public interface DispHTMLDocument
    {
        IHTMLStyleSheet createStyleSheet(string bstrHref, int lIndex);
    }

    public interface HTMLDocument : IHTMLDocument2, DispHTMLDocument
    {
        IHTMLElementCollection getElementsByTagName(string v);
    }
}
