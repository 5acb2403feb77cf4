/*
 * Members a window exposes so the audiobook WCF service can query and drive its current book.
 */
namespace Calderel.Desktop.WcfLibrary.AudiobooksPlayer
{
    public interface IFormOperacionesWcf
    {
        Libro GetWcfLibroActual();
 
        bool HayLibroAbierto();

        void CierraLibro();

        void CargaFichero(string ruta);

        bool Focus();
   
        bool Visible { get; set; }
    }
}
