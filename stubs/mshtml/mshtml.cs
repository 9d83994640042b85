// Stand-in for the Internet Explorer DOM interop assembly (the COM interfaces of mshtml), which
// can't be had here. It declares only the interfaces and members the library calls, so that the
// library builds; nothing implements them off Windows, where no Internet Explorer runs.
using System.Runtime.InteropServices;

namespace mshtml
{
    [ComImport, Guid("3050F1FF-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLElement
    {
        void setAttribute(string strAttributeName, object AttributeValue, int lFlags = 1);
        void click();
        string innerHTML { get; set; }
    }

    [ComImport, Guid("3050F5DA-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLDOMNode
    {
        object attributes { get; }
    }

    [ComImport, Guid("3050F4C3-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLAttributeCollection
    {
        int length { get; }
        object item(ref object name);
    }

    [ComImport, Guid("3050F4B0-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLDOMAttribute
    {
        string nodeName { get; }
        object nodeValue { get; set; }
        bool specified { get; }
    }

    [ComImport, Guid("332C4425-26CB-11D0-B483-00C04FD90119"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLDocument2
    {
        IHTMLWindow2 parentWindow { get; }
        IHTMLSelectionObject selection { get; }
    }

    [ComImport, Guid("332C4427-26CB-11D0-B483-00C04FD90119"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLWindow2
    {
        object execScript(string code, string language = "JScript");
    }

    [ComImport, Guid("3050F25A-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLSelectionObject
    {
        object createRange();
    }

    [ComImport, Guid("3050F220-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLTxtRange
    {
        string htmlText { get; }
        string text { get; set; }
    }
}
