/*
 * Implements the ebook service by forwarding each operation to InfoEstatica.VentanaPrincipal,
 * which must be assigned beforehand. Only AbreLibro adds logic: it closes the current book when a
 * different one is requested, then opens the new one, turning any exception into the contract's
 * typed fault.
 */
using System;
using Calderel.Desktop.WcfLibrary.EbookReader;
using System.ServiceModel;

namespace Calderel.Desktop.WcfLibrary.EbookReader
{
    public class Operaciones : IOperaciones
    {
        public bool HayLibroAbierto()
        {
            return InfoEstatica.VentanaPrincipal.HayLibroAbierto();
        }

        public Libro GetLibroActual()
        {
            return InfoEstatica.VentanaPrincipal.GetWcfLibroActual();
        }

        public void CierraLibroActual()
        {
            InfoEstatica.VentanaPrincipal.CierraLibro();
        }

        public void AbreLibro(string ruta)
        {
            try
            {
                // The close happens only when the open book's path differs, using ordinal,
                // case-sensitive comparison; e.g. with "a.epub" open, requesting "a.epub" skips
                // the close, while requesting "b.epub" closes it first.
                if (InfoEstatica.VentanaPrincipal.HayLibroAbierto() && 
                    InfoEstatica.VentanaPrincipal.GetRutaLibroActual() != ruta)
                    InfoEstatica.VentanaPrincipal.CierraLibro();
                InfoEstatica.VentanaPrincipal.AbreLibro(ruta);
            }
            catch (Exception exc)
            {
                // Thrown as the declared fault contract, so clients receive it typed.
                throw new FaultException<WcfException>(new WcfException("Error al cambiar el libro: " + exc.Message, null), "Error al cambiar el libro.");
            }
        }

        /// <summary>
        /// Reports the window's EstaActivado flag as is.
        /// </summary>
        public bool EstaActivo()
        {
            return InfoEstatica.VentanaPrincipal.EstaActivado;
        }

        public string GetRutaLibroActual()
        {
            return InfoEstatica.VentanaPrincipal.GetRutaLibroActual();
        }
    }
}
