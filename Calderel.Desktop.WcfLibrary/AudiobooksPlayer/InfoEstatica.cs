/*
 * Process-wide slot for the window the audiobook service forwards to, which must be assigned
 * before any service call arrives.
 */
namespace Calderel.Desktop.WcfLibrary.AudiobooksPlayer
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
