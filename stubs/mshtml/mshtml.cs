// Stand-in for the mshtml interop assembly (Internet Explorer's engine, not served): the types and members the reader calls, compile-only.
using System.Collections;

namespace mshtml
{
    /// <summary>
    /// Unlike the interfaces of the mshtml interop assembly, none of these types carries ComImport,
    /// Guid or InterfaceType attributes, so a real Internet Explorer document object cannot be cast
    /// to them; code built against this stub compiles but cannot reach a live document.
    /// </summary>
    public interface IHTMLElement
    {
        string id { get; set; }
        string innerHTML { get; set; }
        int sourceIndex { get; }
        int offsetLeft { get; }
        int offsetTop { get; }
        IHTMLElement offsetParent { get; }
    }

    public interface IHTMLElementCollection : IEnumerable
    {
    }

    public interface IHTMLTxtRange
    {
        string text { get; set; }
        void collapse(bool Start = true);
        bool expand(string Unit);
        void select();
        void scrollIntoView(bool fStart = true);
        bool findText(string String, int count = 1073741823, int Flags = 0);
    }

    public interface IHTMLSelectionObject
    {
        object createRange();
        void empty();
    }

    public interface IHTMLBodyElement
    {
        IHTMLTxtRange createTextRange();
    }

    public interface IHTMLEventObj
    {
        bool altKey { get; }
        bool ctrlKey { get; }
        bool shiftKey { get; }
        object returnValue { get; set; }
        int keyCode { get; set; }
    }

    public interface IHTMLWindow2
    {
        IHTMLEventObj @event { get; }
    }

    public interface IHTMLDocument2
    {
        IHTMLElementCollection all { get; }
        IHTMLSelectionObject selection { get; }
        IHTMLElement elementFromPoint(int x, int y);
    }

    public interface DispHTMLDocument
    {
        IHTMLElement body { get; }
        IHTMLElementCollection anchors { get; }
        IHTMLElement getElementById(string v);
        IHTMLElementCollection getElementsByName(string v);
    }

    public interface HTMLDocument : DispHTMLDocument
    {
        IHTMLWindow2 parentWindow { get; }
    }

    public interface HTMLBody : IHTMLElement, IHTMLBodyElement
    {
        string contentEditable { get; set; }
        void focus();
    }

    public struct tagPOINT
    {
        public int x;
        public int y;
    }

    public enum _FINDOPTIONS
    {
        FINDOPTIONS_BACKWARDS = 1,
        FINDOPTIONS_WHOLEWORD = 2,
        FINDOPTIONS_MATCHCASE = 4
    }

    public enum _COORD_SYSTEM
    {
        COORD_SYSTEM_GLOBAL = 0,
        COORD_SYSTEM_PARENT = 1,
        COORD_SYSTEM_CONTAINER = 2,
        COORD_SYSTEM_CONTENT = 3,
        COORD_SYSTEM_FRAME = 4,
        COORD_SYSTEM_CLIENT = 5
    }

    public enum _CARET_DIRECTION
    {
        CARET_DIRECTION_INDETERMINATE = 0,
        CARET_DIRECTION_SAME = 1,
        CARET_DIRECTION_BACKWARD = 2,
        CARET_DIRECTION_FORWARD = 3
    }

    public interface IMarkupPointer
    {
    }

    public interface IMarkupServices
    {
        void CreateMarkupPointer(out IMarkupPointer ppPointer);
    }

    public interface IDisplayPointer
    {
        void moveToPoint(tagPOINT ptPoint, _COORD_SYSTEM eCoordSystem, IHTMLElement pElementContext, uint dwHitTestOptions, out uint pdwHitTestResults);
    }

    public interface IHTMLCaret
    {
        void MoveCaretToPointerEx(IDisplayPointer pDispPointer, int fVisible, int fScrollIntoView, _CARET_DIRECTION eDir);
        void MoveMarkupPointerToCaret(IMarkupPointer pIMarkupPointer);
        void MoveDisplayPointerToCaret(IDisplayPointer pDispPointer);
        void Show(int fScrollIntoView);
        void scrollIntoView();
        void GetLocation(out tagPOINT pPoint, int fTranslate);
    }

    public interface IDisplayServices
    {
        void CreateDisplayPointer(out IDisplayPointer ppDispPointer);
        void GetCaret(out IHTMLCaret ppCaret);
    }
}
