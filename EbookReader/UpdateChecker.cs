/*
 * Asks a remote update service whether a newer build exists for the running product version, and
 * offers to open the download page. The version is sent in the query string and the blocking
 * request runs off the calling thread. The JSON reply drives the dialog, which appears only when
 * "Update" is true and "Version" is present. Any failure, such as a timeout or bad JSON, is
 * reported in an error dialog instead of being thrown.
 */
using System;
using System.Web;
using System.Net;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Diagnostics;

namespace EbookReader
{
    /// <summary>
    /// Clase que comprueba si se encuentra disponible una actualización en el API de actualizaciones.
    /// </summary>
    public static class UpdateChecker
    {
        /// <summary>
        /// Being async void, callers cannot await it; it returns at the first await and the rest
        /// continues later.
        /// </summary>
        public async static void CheckUpdate()
        {
            try
            {
                HttpWebRequest rq = WebRequest.Create("http://www.reader-updates.example/api/ActualizacionesApi/EbookREader?version=" + Application.ProductVersion + "&operacion=check") as HttpWebRequest;
                // Timeout is in milliseconds; on expiry GetResponse throws and the catch below
                // reports it.
                rq.Timeout = 10000; //10 segundos
                HttpWebResponse resp = null;
                // GetResponse blocks, so it runs on a pool thread; resp is read only after this
                // await completes.
                await TaskEx.Run(() =>
                {
                    resp = rq.GetResponse() as HttpWebResponse;
                });
                using (Stream s = resp.GetResponseStream())
                using (StreamReader sr = new StreamReader(s))
                {
                    string respStream = sr.ReadToEnd();
                    JObject o = JObject.Parse(respStream);
                    JToken update = o.SelectToken("Update");
                    // A missing "Update" key counts as no update.
                    if (update != null && update.Value<bool>())
                    {
                        //Actualización disponible
                        JToken version = o.SelectToken("Version");
                        if (version != null)
                        {
                            DialogResult result = MessageBox.Show("Existe una nueva versión de EbookReader (" + version + "). ¿Deseas ir al sitio de EbookReader para descargarla?", "¡Nueva actualización disponible!", MessageBoxButtons.YesNo, MessageBoxIcon.Information);
                            if (result == DialogResult.Yes)
                            {
                                Process p = new Process();
                                ProcessStartInfo i = new ProcessStartInfo();
                                i.FileName = "http://www.reader-updates.example/EbookReader";
                                // Shell execution lets the system open the address in the default
                                // browser.
                                i.UseShellExecute = true;
                                p.StartInfo = i;
                                p.Start();
                            }
                        }
                    }
            }
            }
            catch (Exception e)
            {
                MessageBox.Show("Error al comprobar las actualizaciones del programa: " + e.Message + ".", "Error comprobando actualización", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
