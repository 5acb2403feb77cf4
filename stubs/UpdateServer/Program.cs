// Stand-in for the reader's update API (GET /api/ActualizacionesApi/EbookREader?version=...&operacion=check), reached through a proxy setting.
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace ServidorActualizaciones
{
    public static class Program
    {
        /// <summary>
        /// Uso: UpdateServer.exe puerto últimaVersión
        /// </summary>
        public static void Main(string[] args)
        {
            Iniciar(int.Parse(args[0]), args[1]);
            Console.WriteLine("Servidor de actualizaciones en el puerto " + args[0] + ", última versión " + args[1] + ". Ctrl+C para terminar.");
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Iniciar(int puerto, string ultimaVersion)
        {
            Version ultima = Leer(ultimaVersion) ?? throw new ArgumentException("Versión no válida: " + ultimaVersion);
            HttpListener l = new HttpListener();
            // Cualquier host: a través del proxy la petición conserva el nombre del sitio de actualizaciones.
            l.Prefixes.Add("http://*:" + puerto + "/api/ActualizacionesApi/EbookREader/");
            l.Start();
            new Thread(() =>
            {
                try
                {
                    while (true) Responder(l.GetContext(), ultima, ultimaVersion);
                }
                catch (Exception) when (!l.IsListening) { }
            }) { IsBackground = true }.Start();
            return l;
        }

        static void Responder(HttpListenerContext c, Version ultima, string ultimaVersion)
        {
            Version pedida = Leer(c.Request.QueryString["version"]);
            string respuesta = null;
            if (c.Request.QueryString["operacion"] == "check" && pedida != null)
                respuesta = "{\"Update\":" + (pedida < ultima ? "true" : "false") + ",\"Version\":\"" + ultimaVersion + "\"}";
            Console.WriteLine(c.Request.HttpMethod + " " + c.Request.Url.PathAndQuery + " -> " + (respuesta ?? "400"));
            if (respuesta == null)
                c.Response.StatusCode = 400;
            else
            {
                byte[] b = Encoding.UTF8.GetBytes(respuesta);
                c.Response.ContentType = "application/json; charset=utf-8";
                c.Response.OutputStream.Write(b, 0, b.Length);
            }
            c.Response.Close();
        }

        /// <summary>
        /// Sin el sufijo (+revisión, que en la consulta llega como espacio, -beta...); las partes que faltan cuentan como 0,
        /// así 1.2 y 1.2.0.0 son la misma versión. Null si no es una versión.
        /// </summary>
        static Version Leer(string version)
        {
            Version v;
            if (!Version.TryParse((version ?? "").Split('+', ' ', '-')[0], out v)) return null;
            return new Version(v.Major, v.Minor, Math.Max(v.Build, 0), Math.Max(v.Revision, 0));
        }
    }
}
