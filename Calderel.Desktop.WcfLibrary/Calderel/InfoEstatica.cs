/*
 * Static slot holding the Calderel main window; while it is null, VuelveAPrimerPlano silently does
 * nothing.
 */
using System.Windows.Forms;

namespace Calderel.Desktop.WcfLibrary.Calderel
{
    public static class InfoEstatica
    {
        private static IFormOperacionesWcf currentFrmPrincipal;

        public static IFormOperacionesWcf CurrentFrmPrincipal
        {
            get { return InfoEstatica.currentFrmPrincipal; }
            set { InfoEstatica.currentFrmPrincipal = value; }
        }




    }
}
