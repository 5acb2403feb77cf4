using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using EbookReader;
using EbookReader.QuamelioReporting;
using Xunit;

namespace Calderel.Tests
{
    /// <summary>
    /// El servidor de informes escucha en el puerto fijo del App.config: sin otras pruebas a la vez.
    /// </summary>
    [CollectionDefinition("Servidores", DisableParallelization = true)]
    public class ColeccionServidores { }

    [Collection("Servidores")]
    public class ServidoresTests
    {
        /// <summary>
        /// Un puerto libre de 127.0.0.1 para los servidores de las pruebas.
        /// </summary>
        internal static int PuertoLibre()
        {
            TcpListener t = new TcpListener(IPAddress.Loopback, 0);
            t.Start();
            int puerto = ((IPEndPoint)t.LocalEndpoint).Port;
            t.Stop();
            return puerto;
        }

        /// <summary>
        /// Marca el fin de un método async void arrancado con este contexto.
        /// </summary>
        class Contexto : SynchronizationContext
        {
            public volatile bool Terminado;
            public override void OperationCompleted() { Terminado = true; }
        }

        /// <summary>
        /// En Mono, lo primero que usa System.Web en un dominio que no es el principal, como el de las pruebas, cambia el
        /// sistema de configuración por el de ASP.NET, que no lee Calderel.Tests.dll.config y deja al cliente sin endpoint.
        /// Se hace ese cambio, si no se ha hecho ya, y se deshace.
        /// </summary>
        static void RestaurarConfiguracion()
        {
            HttpUtility.UrlEncode("");
            typeof(ConfigurationManager).GetMethod("ChangeConfigurationSystem", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null,
                new[] { Activator.CreateInstance(typeof(ConfigurationManager).Assembly.GetType("System.Configuration.ClientConfigurationSystem"), true) });
        }

        /// <summary>
        /// El informe se construye como en Program.SendError; el aviso que lo precede en el lector no entra en la prueba.
        /// </summary>
        [Fact]
        public void ElInformeDeErrorLlegaAlServidorConSusCampos()
        {
            RestaurarConfiguracion();
            string archivo = Path.GetTempFileName();
            Uri direccion;
            using (OperacionesClient op = new OperacionesClient())
                direccion = op.Endpoint.Address.Uri;
            var host = ServidorReportes.Program.Iniciar(direccion.Port, archivo);
            // Mono deja en este hilo una transacción propia de WCF que cierra con el servidor: sin ella no se abriría luego aquí ninguna base de datos.
            System.Transactions.Transaction.Current = null;
            try
            {
                Report reporte = new Report();
                reporte.Programa = "EbookReader";
                reporte.Version = Application.ProductVersion;
                reporte.Tipo = Report.ReportTypes.Error;
                reporte.Nombre = "Ana Pérez";
                reporte.Email = "ana@example.com";
                reporte.Descripcion = "Se produjo una excepción no controlada en EbookReader.";
                reporte.ContenidoExtra = "<p>capítulo</p>";
                using (OperacionesClient op = new OperacionesClient())
                    op.EnviarReport(reporte);

                string recibido = File.ReadAllText(archivo);
                Assert.Contains("<Nombre>Ana Pérez</Nombre>", recibido);
                Assert.Contains("<Email>ana@example.com</Email>", recibido);
                Assert.Contains("<Programa>EbookReader</Programa>", recibido);
                Assert.Contains("<Tipo>Error</Tipo>", recibido);
                Assert.Contains("<Version>" + Application.ProductVersion + "</Version>", recibido);
                Assert.Contains("<Descripcion>Se produjo una excepción no controlada en EbookReader.</Descripcion>", recibido);
                Assert.Contains("<ContenidoExtra>&lt;p&gt;capítulo&lt;/p&gt;</ContenidoExtra>", recibido);
            }
            finally
            {
                host.Close();
                File.Delete(archivo);
            }
        }

        /// <summary>
        /// Con la misma versión, CheckUpdate lee la respuesta y termina sin aviso. Con una más nueva, lo que sigue a la
        /// respuesta es el MessageBox que ofrece la descarga: la prueba llega hasta la respuesta que recibe el lector.
        /// </summary>
        [Fact]
        public void LaComprobacionDeActualizacionesLlegaAlServidorYLeeSuRespuesta()
        {
            IWebProxy proxyAnterior = WebRequest.DefaultWebProxy;
            TextWriter salidaAnterior = Console.Out;
            StringWriter registro = new StringWriter();
            int puerto = PuertoLibre();
            string version = Application.ProductVersion;
            HttpListener servidor = ServidorActualizaciones.Program.Iniciar(puerto, version);
            SynchronizationContext anterior = SynchronizationContext.Current;
            try
            {
                Console.SetOut(TextWriter.Synchronized(registro));
                WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + puerto);

                Contexto contexto = new Contexto();
                SynchronizationContext.SetSynchronizationContext(contexto);
                UpdateChecker.CheckUpdate();
                SynchronizationContext.SetSynchronizationContext(anterior);
                for (int i = 0; i < 100 && !contexto.Terminado; i++) Thread.Sleep(100);
                Assert.True(contexto.Terminado);
                Assert.Contains("GET /api/ActualizacionesApi/EbookREader?version=" + version + "&operacion=check -> {\"Update\":false,\"Version\":\"" + version + "\"}", registro.ToString());

                servidor.Stop();
                servidor = ServidorActualizaciones.Program.Iniciar(puerto, "999.0");
                UpdateChecker.CheckUpdate();
                string esperado = "version=" + version + "&operacion=check -> {\"Update\":true,\"Version\":\"999.0\"}";
                for (int i = 0; i < 100 && !registro.ToString().Contains(esperado); i++) Thread.Sleep(100);
                Assert.Contains(esperado, registro.ToString());
                // El aviso de la nueva versión se contesta que no, para que el hilo que lo muestra termine.
                Form aviso = null;
                for (int i = 0; i < 100 && aviso == null; i++)
                {
                    Thread.Sleep(100);
                    try { foreach (Form f in Application.OpenForms) if (f.Text == "¡Nueva actualización disponible!") aviso = f; }
                    catch (InvalidOperationException) { } // La lista cambió mientras se recorría.
                }
                Assert.NotNull(aviso);
                aviso.BeginInvoke((Action)(() => aviso.DialogResult = DialogResult.No));
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(anterior);
                Console.SetOut(salidaAnterior);
                WebRequest.DefaultWebProxy = proxyAnterior;
                servidor.Stop();
            }
        }
    }
}
