/*
 * Tests the WCF operation classes of the reader, the audiobook player and the library, each of
 * which acts on the window stored in its static InfoEstatica. VentanaFalsa implements all three
 * window interfaces and logs Focus, Abre and Cierra calls in order, so the tests can assert which
 * window calls each operation makes. The first test goes through a real BasicHttpBinding service
 * on loopback and checks that an ArgumentException from the window reaches the client as the
 * declared fault. The other tests call Operaciones directly.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using Xunit;
using Lector = global::Calderel.Desktop.WcfLibrary.EbookReader;
using Reproductor = global::Calderel.Desktop.WcfLibrary.AudiobooksPlayer;
using Biblioteca = global::Calderel.Desktop.WcfLibrary.Calderel;

namespace Calderel.Tests
{
    /// <summary>
    /// Ventana que registra un programa en InfoEstatica (la parte del llamador).
    /// </summary>
    class VentanaFalsa : Lector.IFormOperacionesWcf, Reproductor.IFormOperacionesWcf, Biblioteca.IFormOperacionesWcf
    {
        /// <summary>
        /// Null means no book is open; HayLibroAbierto reads it, and AbreLibro and CierraLibro
        /// update it.
        /// </summary>
        public string Ruta;
        public List<string> Llamadas = new List<string>();
        public bool Visible { get; set; }
        public bool EstaActivado { get { return true; } }
        /// <summary>
        /// Logs the visibility at call time, so the log shows whether Visible was already set when
        /// Focus ran.
        /// </summary>
        public bool Focus() { Llamadas.Add("Focus " + Visible); return Visible; }
        public bool HayLibroAbierto() { return Ruta != null; }
        public string GetRutaLibroActual() { return Ruta; }
        public void CierraLibro() { Llamadas.Add("Cierra " + Ruta); Ruta = null; }
        public void AbreLibro(string ruta)
        {
            // The exception message is just "ruta"; the fault is expected to carry it as "Error al
            // cambiar el libro: ruta".
            if (string.IsNullOrEmpty(ruta)) throw new ArgumentException("ruta");
            Llamadas.Add("Abre " + ruta);
            Ruta = ruta;
        }
        /// <summary>
        /// Goes through AbreLibro, so loading a file is logged as Abre and is validated in the same
        /// way.
        /// </summary>
        public void CargaFichero(string ruta) { AbreLibro(ruta); }
        /// <summary>
        /// These are explicit implementations because both interfaces declare GetWcfLibroActual
        /// with different Libro return types.
        /// </summary>
        Lector.Libro Lector.IFormOperacionesWcf.GetWcfLibroActual() { return new Lector.Libro { Titulo = "Título", Ruta = Ruta }; }
        Reproductor.Libro Reproductor.IFormOperacionesWcf.GetWcfLibroActual() { return new Reproductor.Libro { Titulo = "Título", Ruta = Ruta }; }
    }

    public class WcfOperacionesTests
    {
        [Fact]
        public void LectorPorWcfSobreHttpLocal()
        {
            var ventana = new VentanaFalsa();
            Lector.InfoEstatica.VentanaPrincipal = ventana;
            int puerto = ServidoresTests.PuertoLibre();

            // The endpoint's relative address is appended to this base address, giving the URL
            // that the ChannelFactory dials below.
            var host = new ServiceHost(typeof(Lector.Operaciones), new Uri("http://127.0.0.1:" + puerto + "/EbookReader"));
            host.AddServiceEndpoint(typeof(Lector.IOperaciones), new BasicHttpBinding(), "WcfEbookReader");
            host.Open();
            // Mono's channel listener leaves a transaction scope of its own as this thread's ambient
            // transaction and completes it on Close; from then on no database opens on this thread.
            System.Transactions.Transaction.Current = null;
            try
            {
                var factory = new ChannelFactory<Lector.IOperaciones>(new BasicHttpBinding(), new EndpointAddress("http://127.0.0.1:" + puerto + "/EbookReader/WcfEbookReader"));
                var proxy = factory.CreateChannel();
                Assert.True(proxy.EstaActivo());
                Assert.False(proxy.HayLibroAbierto());
                proxy.AbreLibro("/libros/uno.epub");
                Assert.Equal("/libros/uno.epub", proxy.GetRutaLibroActual());
                var libro = proxy.GetLibroActual();
                Assert.Equal("Título", libro.Titulo);
                Assert.Equal("/libros/uno.epub", libro.Ruta);
                proxy.CierraLibroActual();
                Assert.False(proxy.HayLibroAbierto());
                // El fallo llega como el declarado en el contrato.
                var fallo = Assert.Throws<FaultException<Lector.WcfException>>(() => proxy.AbreLibro(""));
                Assert.Equal("Error al cambiar el libro: ruta", fallo.Detail.Message);
                // The factory is closed here and the host in finally, so the host shuts down even
                // when an assertion fails.
                factory.Close();
            }
            finally
            {
                host.Close();
            }
        }

        [Fact]
        public void LectorSoloCierraElLibroAbiertoSiSePideOtro()
        {
            // The window already holds a.epub. Reopening that same path logs only Abre, while
            // switching to b.epub closes a.epub first.
            var ventana = new VentanaFalsa { Ruta = "a.epub" };
            Lector.InfoEstatica.VentanaPrincipal = ventana;
            var op = new Lector.Operaciones();
            op.AbreLibro("a.epub");
            op.AbreLibro("b.epub");
            Assert.Equal(new[] { "Abre a.epub", "Cierra a.epub", "Abre b.epub" }, ventana.Llamadas);
            // A null path fails with the same fault message as an empty one.
            var exc = Assert.Throws<FaultException<Lector.WcfException>>(() => op.AbreLibro(null));
            Assert.Equal("Error al cambiar el libro: ruta", exc.Detail.Message);
        }

        [Fact]
        public void ReproductorCierraSiempreElLibroAbierto()
        {
            // Unlike the reader, reopening the same a.zip still closes it first. After
            // CierraLibroActual nothing is open, so opening b.zip logs no Cierra.
            var ventana = new VentanaFalsa { Ruta = "a.zip" };
            Reproductor.InfoEstatica.VentanaPrincipal = ventana;
            var op = new Reproductor.Operaciones();
            op.AbreLibro("a.zip");
            Assert.True(op.HayLibroAbierto());
            Assert.Equal("a.zip", op.GetLibroActual().Ruta);
            op.CierraLibroActual();
            op.AbreLibro("b.zip");
            Assert.Equal(new[] { "Cierra a.zip", "Abre a.zip", "Cierra a.zip", "Abre b.zip" }, ventana.Llamadas);
            var exc = Assert.Throws<FaultException<Reproductor.WcfException>>(() => op.AbreLibro(""));
            Assert.Equal("Error al cambiar el libro: ruta", exc.Detail.Message);
        }

        [Fact]
        public void BibliotecaVuelveAPrimerPlanoConVentanaYSinElla()
        {
            var op = new Biblioteca.Operaciones();
            // With no window stored, VuelveAPrimerPlano must return without throwing.
            Biblioteca.InfoEstatica.CurrentFrmPrincipal = null;
            op.VuelveAPrimerPlano();
            var ventana = new VentanaFalsa();
            Biblioteca.InfoEstatica.CurrentFrmPrincipal = ventana;
            op.VuelveAPrimerPlano();
            Assert.True(ventana.Visible);
            // The single entry shows that Focus was called once and that Visible was already true
            // when it ran.
            Assert.Equal(new[] { "Focus True" }, ventana.Llamadas);
        }
    }
}
