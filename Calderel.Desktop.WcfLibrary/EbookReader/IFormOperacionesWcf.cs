/*
 * Window members the ebook WCF service forwards to, adding the activation state and the current
 * book's path to the audiobook set.
 */
namespace Calderel.Desktop.WcfLibrary.EbookReader
{
    public interface IFormOperacionesWcf
    {
        Libro GetWcfLibroActual();

        bool HayLibroAbierto();

        void CierraLibro();

        void AbreLibro(string ruta);

        bool Focus();

        bool Visible { get; set;}


        bool EstaActivado { get; }

        string GetRutaLibroActual();
    }
}
