// Stand-in: the declaration of Internet Explorer's mshtml.IHTMLElement COM interface (its type library
// cannot be had here), with only the properties MsaaElementInfo reads. Compiled into RPF.
using System;
using System.Runtime.InteropServices;

namespace mshtml
{
    [ComImport]
    [Guid("3050f1ff-98b5-11cf-bb82-00aa00bdce0b")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    internal interface IHTMLElement
    {
        string id { get; }
        string innerText { get; }
        string outerText { get; }
        string innerHTML { get; }
        string outerHTML { get; }
        string tagName { get; }
    }
}
