/*
 * Offers to send a report about an exception and, if the user agrees, builds a description from
 * the exception and its whole inner chain and sends it through the reporting service client.
 * SoundProgress is started just before the send and stopped on both success and failure. The user
 * is told of either outcome by a message box.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using EbookReader.Exceptions;
using EbookReader.QuamelioReporting;
using System.Windows.Forms;
using BribeRa;

namespace EbookReader
{
    public static class Funciones
    {
        /// <summary>
        /// With awaitInFunction true the method returns to its caller at the first await, and the
        /// rest finishes later. With it false the whole send runs on the calling thread before
        /// returning. Any exception while building or sending is caught below and shown to the
        /// user, never passed to the caller.
        /// </summary>
        public static async void RealizarEnvioException(Exception ex, string mensajeExplicacion = null, string nombre = null, string email = null, bool awaitInFunction = true)
        {
            DialogResult res = MessageBox.Show("¿Deseas enviar este error para que intentemos ver las causas del mismo?","Pregunta", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
            // Answering No returns before any client is created or progress is started.
            if (res == DialogResult.No) return;
            SoundProgress.Start();
            // Declared outside the try so the catch can abort the channel when creation succeeded
            // but a later step failed.
            QuamelioReporting.OperacionesClient op = null;
            try
            {
                op = new QuamelioReporting.OperacionesClient();
                QuamelioReporting.Report r = new QuamelioReporting.Report();
                StringBuilder sb = new StringBuilder();
                r.Tipo = QuamelioReporting.Report.ReportTypes.Error;
                r.Programa = "EbookReader - Calderel";
                r.Version = Application.ProductVersion;
                if (!string.IsNullOrWhiteSpace(nombre))
                    r.Nombre = nombre;
                if (!string.IsNullOrWhiteSpace(email))
                    r.Email = email;
                // The caller's explanation, when given, leads the description ahead of the
                // exception details.
                if (!string.IsNullOrWhiteSpace(mensajeExplicacion))
                    sb.Append(mensajeExplicacion + Environment.NewLine);
                sb.Append("Se produjo una excepción no controlada en EbookReader: " + Environment.NewLine
                        + "Tipo: " + ex.GetType().ToString() + "." + Environment.NewLine
                        + "Mensaje de error: " + ex.Message + Environment.NewLine
                        + "Origen: " + ex.Source + Environment.NewLine
                        + "Método: " + ex.TargetSite.Name + Environment.NewLine
                        + "Stak trace: " + ex.StackTrace + Environment.NewLine);
                if (ex.InnerException != null)
                    sb.Append("Pila de exceptions: " + Environment.NewLine);
                // The loop reassigns ex, so afterwards ex holds the innermost exception. For an
                // outer exception wrapping an EbookLoadException, ex ends as the
                // EbookLoadException.
                while (ex.InnerException != null)
                {
                    sb.Append("InnerException: " + ex.InnerException.GetType().ToString() + ": " + ex.InnerException.Message + Environment.NewLine
                        + "Stak trace: " + ex.InnerException.StackTrace);
                    ex = ex.InnerException;
                }
                r.Descripcion = sb.ToString();
                // Because ex is now the innermost exception, only an EbookLoadException at the
                // bottom of the chain adds its Html as extra content.
                if (ex is EbookLoadException)
                {
                    EbookLoadException excepcionCarga = (EbookLoadException)ex;
                    r.ContenidoExtra = excepcionCarga.Html;
                }
                // Awaiting runs the blocking send on a pool thread so the UI thread keeps
                // processing messages meanwhile.
                if (awaitInFunction)
                    await TaskEx.Run(delegate() { op.EnviarReport(r); });
                else
                    op.EnviarReport(r);
                // Closed only after a completed send; on failure the catch aborts the channel
                // instead.
                op.Close();
                SoundProgress.Stop(true);
                MessageBox.Show("¡Gracias por enviarnos el error!", "Enviado.", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            catch (Exception)
            {
                if (op != null) op.Abort();
                SoundProgress.Stop(true);
                MessageBox.Show("Se produjo un error al enviar el error. Si lo deseas, envíame un e-mail a: \"soporte@lectorlibros.example\" para informarme de qué estabas haciendo cuando el error ocurrió.", "¡Error!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
    }
}
