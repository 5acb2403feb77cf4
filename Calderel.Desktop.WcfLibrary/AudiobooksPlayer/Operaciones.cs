/*
 * Implements the audiobook service by delegating each operation to the window in
 * InfoEstatica.VentanaPrincipal. That window must be assigned first; while it is null every call
 * throws, and in AbreLibro that error becomes the typed fault.
 */
using System;
using System.ServiceModel;

namespace Calderel.Desktop.WcfLibrary.AudiobooksPlayer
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
                // Any open book is closed before loading, even when the same path is requested
                // again, unlike the ebook service which keeps an identical path open.
                if (InfoEstatica.VentanaPrincipal.HayLibroAbierto())
                    InfoEstatica.VentanaPrincipal.CierraLibro();
                // Runs after the close, so a load failure leaves no book open; either failure ends
                // in the catch below.
                InfoEstatica.VentanaPrincipal.CargaFichero(ruta);
            }
            catch (Exception exc)
            {
                // Thrown as the declared fault contract, so clients receive it typed instead of a
                // generic fault.
                throw new FaultException<WcfException>(new WcfException("Error al cambiar el libro: " + exc.Message, null), "Error al cambiar el libro.");
            }
        }
    }
}
