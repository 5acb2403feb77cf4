/*
 * Static holder for the window the ebook service delegates to, which must be assigned before any
 * call because no operation checks it for null.
 */
using System.Windows.Forms;
using System.ServiceModel;

namespace Calderel.Desktop.WcfLibrary.EbookReader
{
    public static class InfoEstatica
    {
        private static IFormOperacionesWcf ventanaPrincipal;

        public static IFormOperacionesWcf VentanaPrincipal
        {
            get { return ventanaPrincipal; }
            set { ventanaPrincipal = value; }
        }
    }
}
