using System;
using System.Collections.Generic;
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
using Xunit;

namespace Calderel.Tests
{
    /// <summary>
    /// Sin otras pruebas a la vez: ninguna cambia la configuración ni abre ventanas mientras se contestan los avisos.
    /// </summary>
    [CollectionDefinition("Servidores", DisableParallelization = true)]
    public class ColeccionServidores { }

    [Collection("Servidores")]
    public class ServidoresTests
    {
        /// <summary>
        /// Marca el fin de un método async void arrancado con este contexto.
        /// </summary>
        class Contexto : SynchronizationContext
        {
            public volatile bool Terminado;
            public override void OperationCompleted() { Terminado = true; }
        }

        /// <summary>
        /// Hace la llamada (un async void del lector) como desde la ventana: este hilo atiende sus mensajes hasta que termina,
        /// pues tras un MessageBox las continuaciones vuelven a él. Mientras, contesta cada MessageBox con uno de esos títulos.
        /// Devuelve los títulos contestados, en orden.
        /// </summary>
        static string Ejecutar(Action llamada, DialogResult respuesta, params string[] titulos)
        {
            Contexto contexto = new Contexto();
            Task<string> avisos = Task.Run(() =>
            {
                List<Form> contestados = new List<Form>();
                for (int i = 0; i < 900 && !contexto.Terminado; i++)
                {
                    try
                    {
                        Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => titulos.Contains(x.Text) && !contestados.Contains(x));
                        if (f != null)
                        {
                            f.Invoke((Action)(() => f.DialogResult = respuesta));
                            contestados.Add(f);
                        }
                    }
                    catch (InvalidOperationException) { } // La lista cambió al recorrerla o el aviso aún no tiene ventana.
                    Thread.Sleep(100);
                }
                return string.Join(" | ", contestados.Select(f => f.Text));
            });
            SynchronizationContext anterior = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(contexto);
            try
            {
                llamada();
                while (!avisos.IsCompleted)
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(anterior);
            }
            Assert.True(contexto.Terminado);
            return avisos.Result;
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

        [Fact]
        public void ElInformeDeErrorLlegaAlServidorConSusCampos()
        {
            RestaurarConfiguracion();
            string archivo = Path.GetTempFileName();
            int puerto;
            using (var op = new EbookReader.QuamelioReporting.OperacionesClient())
                puerto = op.Endpoint.Address.Uri.Port;
            var host = ServidorReportes.Program.Iniciar(puerto, archivo);
            // Mono deja en este hilo una transacción propia de WCF que cierra con el servidor: sin ella no se abriría luego aquí ninguna base de datos.
            System.Transactions.Transaction.Current = null;
            try
            {
                Exception ex;
                try { throw new InvalidOperationException("Fallo de prueba", new EbookLoadException("Capítulo roto", "<p>capítulo</p>")); } catch (Exception e) { ex = e; }
                Assert.Equal("Pregunta | Enviado.", Ejecutar(() => Funciones.RealizarEnvioException(ex, "Al abrir el libro.", "Ana Pérez", "ana@example.com", true),
                    DialogResult.Yes, "Pregunta", "Enviado.", "¡Error!"));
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
                Assert.Equal("", Comprobar(Application.ProductVersion));
            }
            finally
            {
                WebRequest.DefaultWebProxy = proxyAnterior;
            }
        }

        /// <summary>
        /// Comprueba contra un servidor, alcanzado como proxy, con esa última versión; devuelve el título del aviso mostrado
        /// (contestado que no), o "" si ninguno.
        /// </summary>
        static string Comprobar(string ultimaVersion)
        {
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            int puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            HttpListener servidor = ServidorActualizaciones.Program.Iniciar(puerto, ultimaVersion);
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + puerto);
            try
            {
                return Ejecutar(UpdateChecker.CheckUpdate, DialogResult.No, "¡Nueva actualización disponible!", "Error comprobando actualización");
            }
            finally
            {
                servidor.Stop();
            }
        }
    }
}
