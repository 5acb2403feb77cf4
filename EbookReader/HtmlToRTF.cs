using System;
using StdFormats = System.Windows.Forms.DataFormats;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;

namespace EbookReader
{
    /// <summary>
    /// Clase para convertir código HTML en texto con formato RTF, utilizable en RichTextBox.
    /// </summary>
    public class HtmlToRTF
    {
        /// <summary>
        /// Shared by every Convert call on the same instance. Conversions run one at a time under
        /// _conversiones, so none reads another's result.
        /// </summary>
        string _resultadoRtf = null;

        /// <summary>
        /// Held by a conversion from its start until it has read its result, as each one also
        /// passes through the system clipboard.
        /// </summary>
        static readonly object _conversiones = new object();

        /// <summary>
        /// Convierte el código HTML pasado como parámetro a código RTF.
        /// </summary>
        /// <param name="htmlString">String con código HTML a convertir.</param>
        /// <returns>Un string que contiene el código RTF.</returns>
        public Task<string> Convert(string htmlString)
        {
            // The outer task only waits for the STA thread. The WebBrowser and clipboard work must
            // run on that separate STA thread with its own message loop.
            return TaskEx.Run<string>(delegate
            {
            //Creamos un  nuevo hilo para poder mostrar el control WebBrowser sin que deje de funcionar el programa principal.
                Thread thread = new Thread(
                    () =>
                    {
                        WebBrowser wb = new WebBrowser();
                        wb.DocumentText = htmlString;
                        wb.DocumentCompleted += wb_DocumentCompleted;
                        // Pumps messages until wb_DocumentCompleted calls ExitThread. If
                        // DocumentCompleted never fires, the thread never stops and the polling
                        // loop below spins forever.
                        Application.Run();
                    });
                thread.SetApartmentState(ApartmentState.STA);
                lock (_conversiones)
                {
                    thread.Start();

                    // Polls every 100 ms rather than joining, and holds a pool thread the whole time.
                    while (thread.ThreadState != ThreadState.Stopped)
                        Thread.Sleep(100);

                    return _resultadoRtf;
                }
            });
        }

        //Manejador de eventos del control WebBrowser.
        //Copia el texto con formato del navegador y lo pasa a un RichTextBox.
        private void wb_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            RichTextBox rtb = new RichTextBox();
            WebBrowser wBrw = sender as WebBrowser;

            // Moves the rendered content through the system clipboard, replacing whatever the user
            // had copied.
            wBrw.Document.ExecCommand("SelectAll", false, null);
            wBrw.Document.ExecCommand("Copy", false, null);

            rtb.Paste();

            _resultadoRtf = rtb.Rtf;
            wBrw.Dispose();
            rtb.Dispose();
            // Ends the message loop started by Application.Run, which lets the thread stop and
            // Convert return _resultadoRtf.
            Application.ExitThread();
        }        
    }
}
