using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using EbookReader;
using EbookReader.Exceptions;
using EbookReader.QuamelioReporting;
using Xunit;

namespace Calderel.Tests
{
    public class ServidoresTests
    {
        static int PuertoLibre()
        {
            TcpListener t = new TcpListener(IPAddress.Loopback, 0);
            t.Start();
            int puerto = ((IPEndPoint)t.LocalEndpoint).Port;
            t.Stop();
            return puerto;
        }

        /// <summary>
        /// Espera un MessageBox con uno de esos títulos, lo contesta y devuelve su título (null si no aparece).
        /// </summary>
        static string Contestar(DialogResult respuesta, Func<bool> hasta, params string[] titulos)
        {
            for (int i = 0; i < 300 && !hasta(); i++)
            {
                try
                {
                    Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => titulos.Contains(x.Text));
                    if (f != null)
                    {
                        f.Invoke((Action)(() => f.DialogResult = respuesta));
                        return f.Text;
                    }
                }
                catch (InvalidOperationException) { } // La lista cambió al recorrerla o el aviso aún no tiene ventana.
                Thread.Sleep(100);
            }
            return null;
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
        /// Se hace ese cambio ya, para que ninguna otra prueba lo haga a mitad de esta, y se deshace.
        /// </summary>
        static void RestaurarConfiguracion()
        {
            HttpUtility.UrlEncode("");
            typeof(ConfigurationManager).GetMethod("ChangeConfigurationSystem", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null,
                new[] { Activator.CreateInstance(typeof(ConfigurationManager).Assembly.GetType("System.Configuration.ClientConfigurationSystem"), true) });
        }

        [Fact]
        public void ElInformeDeErrorLlegaAlServidorConSusCampos()
        {
            RestaurarConfiguracion();
            string archivo = Path.GetTempFileName();
            Uri direccion;
            using (OperacionesClient op = new OperacionesClient())
                direccion = op.Endpoint.Address.Uri;
            var host = ServidorReportes.Program.Iniciar(direccion.Port, archivo);
            try
            {
                Exception ex;
                try { throw new InvalidOperationException("Fallo de prueba", new EbookLoadException("Capítulo roto", "<p>capítulo</p>")); } catch (Exception e) { ex = e; }
                Task<string> avisos = Task.Run(() => Contestar(DialogResult.Yes, () => false, "Pregunta") + " " + Contestar(DialogResult.OK, () => false, "Enviado.", "¡Error!"));
                Funciones.RealizarEnvioException(ex, "Al abrir el libro.", "Ana Pérez", "ana@example.com", false);
                Assert.Equal("Pregunta Enviado.", avisos.Result);
                string recibido = File.ReadAllText(archivo);
                Assert.Contains("<Nombre>Ana Pérez</Nombre>", recibido);
                Assert.Contains("<Email>ana@example.com</Email>", recibido);
                Assert.Contains("<Programa>EbookReader - Calderel</Programa>", recibido);
                Assert.Contains("<Tipo>Error</Tipo>", recibido);
                Assert.Contains("<Version>" + Application.ProductVersion + "</Version>", recibido);
                Assert.Contains("<Descripcion>Al abrir el libro.", recibido);
                Assert.Contains("Fallo de prueba", recibido);
                Assert.Contains("InnerException: EbookReader.Exceptions.EbookLoadException: Capítulo roto", recibido);
                Assert.Contains("<ContenidoExtra>&lt;p&gt;capítulo&lt;/p&gt;</ContenidoExtra>", recibido);
            }
            finally
            {
                host.Close();
                File.Delete(archivo);
            }
        }

        [Fact]
        public void LaComprobacionDeActualizacionesLeeLaRespuestaDelServidor()
        {
            IWebProxy proxyAnterior = WebRequest.DefaultWebProxy;
            try
            {
                Assert.Equal("¡Nueva actualización disponible!", Comprobar("999.0"));
                Assert.Null(Comprobar(Application.ProductVersion));
            }
            finally
            {
                WebRequest.DefaultWebProxy = proxyAnterior;
            }
        }

        /// <summary>
        /// Lanza la comprobación contra un servidor con esa última versión y devuelve el título del aviso que muestra (null si ninguno).
        /// </summary>
        static string Comprobar(string ultimaVersion)
        {
            int puerto = PuertoLibre();
            HttpListener servidor = ServidorActualizaciones.Program.Iniciar(puerto, ultimaVersion);
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + puerto);
            SynchronizationContext anterior = SynchronizationContext.Current;
            Contexto contexto = new Contexto();
            try
            {
                SynchronizationContext.SetSynchronizationContext(contexto);
                UpdateChecker.CheckUpdate();
                string titulo = Contestar(DialogResult.No, () => contexto.Terminado, "¡Nueva actualización disponible!", "Error comprobando actualización");
                for (int i = 0; i < 100 && !contexto.Terminado; i++) Thread.Sleep(100);
                Assert.True(contexto.Terminado);
                return titulo;
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(anterior);
                servidor.Stop();
            }
        }
    }
}
