// Stand-in for the error-report service (WCF contract EbookReader.QuamelioReporting.Operaciones): keeps what it receives in a file and prints it.
using System;
using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading;
using System.Xml;
using EbookReader.QuamelioReporting;

namespace ServidorReportes
{
    /// <summary>
    /// Una sola instancia que atiende las llamadas de una en una, así los informes no se mezclan en el archivo.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class Servicio : Operaciones
    {
        private readonly string _archivo;

        public Servicio(string archivo)
        {
            _archivo = archivo;
        }

        public void EnviarReport(Report r)
        {
            Guardar(r);
        }

        public void EnviarSesionDebug(SesionDebug s)
        {
            Guardar(s);
        }

        private void Guardar(object o)
        {
            StringWriter sw = new StringWriter();
            using (XmlWriter w = XmlWriter.Create(sw, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true }))
                new DataContractSerializer(o.GetType()).WriteObject(w, o);
            string texto = sw + Environment.NewLine;
            File.AppendAllText(_archivo, texto);
            Console.Write(texto);
        }
    }

    public static class Program
    {
        /// <summary>
        /// Uso: ReportServer.exe puerto archivo
        /// </summary>
        public static void Main(string[] args)
        {
            ServiceHost host = Iniciar(int.Parse(args[0]), args[1]);
            Console.WriteLine("Servidor de informes en " + host.Description.Endpoints[0].Address + ", guardando en " + Path.GetFullPath(args[1]) + ". Ctrl+C para terminar.");
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Iniciar(int puerto, string archivo)
        {
            ServiceHost host = new ServiceHost(new Servicio(Path.GetFullPath(archivo)));
            host.AddServiceEndpoint(typeof(Operaciones), new BasicHttpBinding(), "http://127.0.0.1:" + puerto + "/QuamelioReporting/Operaciones.svc");
            host.Open();
            return host;
        }
    }
}
