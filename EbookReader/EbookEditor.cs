/*
 * Wraps a WebBrowser as a keyboard-driven reading surface for HTML. The constructor loads an empty
 * page; when DocumentCompleted fires, the handler caches the mshtml document and body, hooks
 * selection and key events, makes the body content-editable and raises EditorLoaded. InnerHTML,
 * SelectStart and the key handler all use those cached fields, so they must only run after loading
 * completes. DocumentKeyPress filters keystrokes: F6 and Tab become events and are swallowed,
 * Ctrl+C passes through, and other keys are reported and then cancelled unless they are plain
 * navigation keys.
 */
using Microsoft.Win32;
using mshtml;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace EbookReader {
    public partial class EbookEditor : UserControl {
        public event EventHandler F6Pressed;

        public event EventHandler TabPressed;

        public event KeyEventHandler KeyPressedInBrowser;

        public event EventHandler TextSelectionChanged;
        public event EventHandler EditorLoaded;

        /// <summary>
        /// Becomes true in DocumentCompleted; callers can check it before using InnerHTML or
        /// SelectStart.
        /// </summary>
        private bool _cargaCompletada = false;

        public bool CargaCompletada {
            get { return _cargaCompletada; }
            set { _cargaCompletada = value; }
        }


        public EbookEditor() {
            InitializeComponent();
            WbContenido.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(WbContenido_DocumentCompleted);
            // Assigning DocumentText loads asynchronously, so document and body stay null until
            // WbContenido_DocumentCompleted runs.
            WbContenido.DocumentText = "<html><head><title></title></head><body></body></html>";
            WbContenido.Document.ContextMenuShowing += new HtmlElementEventHandler(Document_ContextMenuShowing);

        }

        public WebBrowser WebBrowserControl {
            get { return WbContenido; }
        }

        /// <summary>
        /// Establece el contenido HTML del cuerpo de la página que ha cargado el control webbrowser. Esta propiedad es de sólo escritura.
        /// </summary>
        public string InnerHTML {
            // Writes straight into the cached body, so DocumentCompleted must have run first.
            set {
                mshtml.IHTMLElement bodyElement = (mshtml.IHTMLElement)body;
                bodyElement.innerHTML = value;
            }

        }


         private void EbookEditor_Load(object sender, EventArgs e) {
          
        }

        HTMLDocument document;
        HTMLBody body;

        void WbContenido_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
			_cargaCompletada = true;
			document = (HTMLDocument)WbContenido.Document.DomDocument;

            mshtml.DispHTMLDocument dispdocument = (DispHTMLDocument)document;
            body = (HTMLBody)dispdocument.body;

			// Selection changes are forwarded as TextSelectionChanged, and keydown goes through
			// DocumentKeyPress, which can cancel the key.
			WbContenido.Document.AttachEventHandler("onselectionchange", DocumentSelectionChange);
			WbContenido.Document.AttachEventHandler("onkeydown", DocumentKeyPress);

			// The editable body shows a caret for navigation, while DocumentKeyPress cancels most
			// keys that would change the text.
			body.contentEditable = "true";

            this.EditorLoaded?.Invoke(sender,EventArgs.Empty);

        }

        
        void Document_ContextMenuShowing(object sender, HtmlElementEventArgs e) {
            // Suppresses the browser's own menu and shows the control's ContextMenuStrip at a
            // fixed point inside the browser instead.
            e.BubbleEvent = false;
            e.ReturnValue = false;
            ContextMenuStrip.Show(this.WbContenido, new Point(20, 20));
        }

       

        void DocumentSelectionChange(object sender, EventArgs e) {
            if (TextSelectionChanged != null) TextSelectionChanged(sender, e);
        }

        void DocumentKeyPress(object sender, EventArgs e)
        {
            // This is the current DOM event; setting its returnValue and keyCode below cancels the
            // key inside the page.
            IHTMLEventObj evt = document.parentWindow.@event;

            if (evt.keyCode == (int)Keys.F6)
            {
				if (F6Pressed != null) F6Pressed(WebBrowserControl, EventArgs.Empty);
				evt.returnValue = false;
                evt.keyCode = 0;
            }
            else if (evt.keyCode == (int)Keys.Tab)
            {
				if (TabPressed != null) TabPressed(this, EventArgs.Empty);
				evt.returnValue = false;
                evt.keyCode = 0;
            }
			else if (evt.ctrlKey && evt.keyCode == (int)Keys.C) { //CONTROL-C
                return;
			}
			else
            {
				if (KeyPressedInBrowser != null) {
					// Builds a WinForms Keys value from the DOM key code plus modifiers; for
					// example, Ctrl+Shift+S gives Keys.S | Keys.Shift | Keys.Control.
					Keys key = (Keys)evt.keyCode;
					if (evt.shiftKey) key = key | Keys.Shift;
					if (evt.ctrlKey) key = key | Keys.Control;
					if (evt.altKey) key = key | Keys.Alt;
					KeyPressedInBrowser(WebBrowserControl, new KeyEventArgs(key));
				}

				// The key is reported first and only then possibly cancelled; cancelling stops
				// just the browser's default action.
				bool cancelar = false;
				// With Ctrl held, PageDown and PageUp are cancelled.
				if (evt.ctrlKey && (evt.keyCode == (int)Keys.PageDown || evt.keyCode == (int)Keys.PageUp)) //CONTROL-PÁGINAARRIBA o CONTROL-PÁGINAABAJO
					cancelar = true;

                if (evt.ctrlKey && evt.keyCode >= (int)Keys.A && evt.keyCode <= (int)Keys.Z) //Letras con CONTROL
                    cancelar = true;

                // Without Ctrl or Alt, only arrows, PageUp/PageDown, Home and End survive, so
                // letters, Delete or Backspace are cancelled; Shift is not checked, so Shift+arrow
                // still passes.
                if (!evt.ctrlKey && !evt.altKey) { //Que no vaya pulsado el CONTROL o el ALT junto con algunas teclas que sí están permitidas
                    List<Keys> keysPermitidas = new List<Keys>() {
                   Keys.Right,Keys.Left,Keys.Up,Keys.Down,Keys.PageDown,Keys.PageUp,Keys.Home,Keys.End
                };


                    if (!keysPermitidas.Select(ik => (int)ik).Contains(evt.keyCode))
                        cancelar = true; 
                }

                if (cancelar)
                {
					evt.returnValue = 0;
					evt.keyCode = 0;
                }
            }

           
        }

        public void SelectStart()
        {
            // Collapses a range over the whole body to its start and expands it by one character,
            // so the first character is selected and scrolled into view.
            mshtml.IHTMLBodyElement h = document.body as mshtml.IHTMLBodyElement;

            mshtml.IHTMLTxtRange range;
            range = h.createTextRange();
            if (range != null)
            {
                range.collapse(true);
                range.expand("character");
                range.select();
                range.scrollIntoView(true);
            }
        }
        /// <summary>
        /// Hides UserControl.Focus: it returns the base result while also focusing the browser and
        /// the page body, ignoring any error from those two calls.
        /// </summary>
        public new bool Focus()
        {
			bool b = base.Focus();
			try
			{
			    WbContenido.Focus();
                if (body != null) body.focus();
			}
			catch (Exception)
			{ }

            return b;
        }


        private void EbookEditor_Enter(object sender, EventArgs e)
        {
           // Moves focus into the page body whenever the control is entered.
           WbContenido.Document.Body.Focus();
        }
    }
}
