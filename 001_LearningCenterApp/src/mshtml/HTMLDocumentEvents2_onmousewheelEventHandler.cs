/*
 * COM delegate type for the document mouse-wheel event. Handlers receive the event object
 * marshaled as a COM interface and return a bool.
 */
using System.Runtime.InteropServices;

namespace mshtml
{
    [TypeIdentifier("3050f1c5-98b5-11cf-bb82-00aa00bdce0b", "mshtml.HTMLDocumentEvents2_onmousewheelEventHandler")]
    public delegate bool HTMLDocumentEvents2_onmousewheelEventHandler([In] [MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
}
