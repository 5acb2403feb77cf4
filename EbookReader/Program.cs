/*
 * Runs the reader as a single instance. It first installs a server certificate check that accepts
 * a certificate only when its public key string equals the stored constant. If another process
 * with the same name exists, it restores and foregrounds that window and, given an existing file
 * path, waits for that instance's named-pipe service to answer before calling AbreLibro with the
 * path; this process then ends without a form. Otherwise it hosts the pipe service, hooks the
 * unhandled-exception handlers, runs the main form and closes the host when the message loop ends.
 * Unhandled exceptions go to SendError, which offers to send a report and then exits the
 * application.
 */
using System;
using System.Windows.Forms;
using Calderel.Desktop.WcfLibrary.EbookReader;
using System.ServiceModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.IO;
using System.Net;
using EbookReader.Exceptions;
using QuamelioReport = EbookReader.QuamelioReporting;

namespace EbookReader
{
    static class Program
    {
        /// <summary>
        /// nCmdShow values for ShowWindow; SW_RESTORE brings a minimized or maximized window back
        /// to its normal size and position.
        /// </summary>
        const int SW_SHOW = 5;
        const int SW_MINIMIZE = 6;
        const int SW_RESTORE = 9;

        /// <summary>
        /// Clave pública del certificado de identidad del sistema de envío de informes de error a QUAMELIO.
        /// Evita ataques Man In The Middle.
        /// Info sobre ataques MITM: http://es.wikipedia.org/wiki/Ataque_Man_in_the_middle
        /// Info sobre certificados: http://en.wikipedia.org/wiki/Public_key_certificate#X.509_certificates
        /// Generación del certificado para QUAMELIO: http://www.akadia.com/services/ssh_test_certificate.html#ref7
        /// </summary>
        private const string CERT_PUBLIC_KEY = "3082010A0282010100E4AC1CE3A597794D1FF72A41F0497CA8BAFA5CF7CFF271ECCFB1449EF1937028DAF504FC45B6D78ED13D4B605832F62B0B0FAE5F709DC9B6FD7AC6AB901A58F5F9E931A877DEE259EC4371178FA89C29EB67FEC11512117726E02FA981320B26845726E156BEAEFAA761ABCB1A9277E607CEBEFA24C45EF13B0E3EDA9CE156F88ABCE211CD1187DE1A8BB768B5F122B60AEEEB9DA8F2F2B76D1B72B30036871EAE47E0A9211B9637B27A6A2B057AF2C4154E3C73E5BC292E7BFC0B9C9705DFDCB13E9BBC4A54B42534970EC5E538CE5F81ECACF66B8B14A59B42B8CB1405A84034B0E203E4F256D92DA166B2A7AA56F1DC6209B1E4523D206BA0B089D59167F70203010001";

        static RemoteCertificateValidationCallback cd;

        [DllImport("user32.dll")]
        static extern Int32 SetForegroundWindow(IntPtr hWnd);

        [DllImport("User32.DLL")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// Any other process with the same process name counts as a running copy. hWndMain is
        /// IntPtr.Zero when none is found, and also when the other process has no main window yet.
        /// </summary>
        private static bool CheckSameProgramIsRunning(out IntPtr hWndMain)
        {
            Process current = Process.GetCurrentProcess();
            Process[] processes = Process.GetProcessesByName(current.ProcessName);
            foreach (Process p in processes)
            {
                // GetProcessesByName also returns the current process, so its Id is skipped to
                // avoid matching itself.
                if (p.Id != current.Id)
                    if (p.ProcessName == current.ProcessName)
                    {
                        hWndMain = p.MainWindowHandle;
                        return true;
                    }
            }
            hWndMain = IntPtr.Zero;
            return false;
        }
        /// <summary>
        /// Asks the first instance whether it is ready. While its pipe is not open the call fails;
        /// the failed channel is replaced by a new one and the answer is false.
        /// </summary>
        private static bool EstaActivo(ChannelFactory<IOperaciones> factory, ref IOperaciones proxy)
        {
            try
            {
                return proxy.EstaActivo();
            }
            catch (CommunicationException)
            {
                // A faulted channel cannot be reused, so a fresh one replaces the caller's proxy
                // for the next attempt.
                proxy = factory.CreateChannel();
                return false;
            }
        }
        /// <summary>
        /// Criterio: Confíar sólo en los certificados que contengan la clave pública CERT_PUBLIC_KEY, para evitar ataques MITM.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Added for every connection made through ServicePointManager in this process,
            // including the report client. The result depends only on the key comparison; the
            // chain and the policy errors are not consulted.
            ServicePointManager.ServerCertificateValidationCallback += delegate(object se, X509Certificate cert, X509Chain chain, SslPolicyErrors sslerror)
            {
                return (cert.GetPublicKeyString() == CERT_PUBLIC_KEY);
            };

            IntPtr hWnd;
            if (CheckSameProgramIsRunning(out hWnd))
            {
                // Restoring before foregrounding makes a minimized window visible when it is
                // brought to the front.
                ShowWindow(hWnd, SW_RESTORE);
                SetForegroundWindow(hWnd);
                // With no argument, or a path that does not exist, the second process only
                // activates the first one and then ends.
                if (args.Length > 0)
                {
                    if (File.Exists(args[0]))
                    {
                        // Waits up to 5000 ms in steps of 100 ms, which is 50 attempts. The
                        // last answer, not the counter, tells a ready instance apart from a timeout.
                        int milliSecCounter = 0;
                        bool activo;
                        // The address must equal the first instance's base address plus its
                        // relative endpoint name, as set up in the hosting branch below.
                        ChannelFactory<IOperaciones> namedPipeFactory = new ChannelFactory<IOperaciones>(new NetNamedPipeBinding(), new EndpointAddress("net.pipe://localhost/EbookReader/WcfEbookReader"));
                        IOperaciones pipeProxy = namedPipeFactory.CreateChannel();
                        // If the first instance is not listening yet, EstaActivo fails; that counts
                        // as not ready and the wait goes on.
                        while (!(activo = EstaActivo(namedPipeFactory, ref pipeProxy)) && milliSecCounter < 5000)
                        {
                            // If the first instance never answers, the calls at 0, 100, …, 5000 ms
                            // all fail, and the counter check at 5000 ends the loop with activo
                            // false.
                            System.Threading.Thread.Sleep(100);
                            milliSecCounter += 100;
                        }
                        // activo holds the answer from the last call, which the loop condition
                        // evaluates before the counter.
                        if (activo)
                        {
                            // The path is sent exactly as given on the command line.
                            pipeProxy.AbreLibro(args[0]);
                            namedPipeFactory.Close();
                        }
                        else
                        {
                            MessageBox.Show("Error al notificar a la instancia anterior de EbookREader de la apertura de este nuevo libro. NO se puede activar el formulario.", "¡Error!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            // The factory is closed on both outcomes.
                            namedPipeFactory.Close();
                        }
                    }
                }
            }
            else
            {
                // Opened before the main form runs; until Open returns, a second copy's calls fail
                // and it keeps retrying within its wait.
                ServiceHost serviceHost = new ServiceHost(typeof(Operaciones), new Uri[] { new Uri("net.pipe://localhost/EbookReader") });
                serviceHost.AddServiceEndpoint(typeof(IOperaciones), new NetNamedPipeBinding(), "WcfEbookReader");
                serviceHost.Open();
                // Registered after the host opens, so an exception while opening the host does not
                // reach SendError.
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
                // ThreadException covers exceptions escaping the UI message loop; the AppDomain
                // event covers other threads, after which the runtime still ends the process.
                Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                // A missing, empty or whitespace first argument becomes null, so the form starts
                // without a book.
                Application.Run(new FrmPrincipal((args.Length > 0 && !string.IsNullOrWhiteSpace(args[0])) ? args[0] : null));
                // Reached only after the main form's message loop ends.
                serviceHost.Close();            
            }
        }
        /// <summary>
        /// Every path ends in Application.Exit, so any exception routed here closes the application
        /// whether or not a report is sent.
        /// </summary>
        private static void SendError(Exception ex)
        {
            DialogResult envio = MessageBox.Show("Se ha producido un error en la aplicación: " + ex.Message + Environment.NewLine
                    + "Si lo deseas, puedes enviarme automáticamente el informe de error para analizar, detectar y corregir el problema." + Environment.NewLine
                    + "¡Importante! Si no rellenas tus datos personales de forma voluntaria, Este informe de error es totalmente anónimo, no enviándose junto a él ninguna información que pueda identificar al emisor de dicho error." + Environment.NewLine
                    + "¿Deseas enviarme el informe de error?", "¡Error!", MessageBoxButtons.YesNo, MessageBoxIcon.Hand);
            if (envio == DialogResult.Yes)
            {
                QuamelioReport.Report reporte = new QuamelioReport.Report();
                string comentarios = null;
                reporte.Programa = "EbookReader";
                reporte.Version = Application.ProductVersion;
                reporte.Tipo = QuamelioReport.Report.ReportTypes.Error;
                // Name and email come only from the stored configuration and are set only when
                // non-blank; otherwise the report carries neither.
                if (!string.IsNullOrWhiteSpace(BribeRa.ConfigEbookReader.NombreCompleto))
                    reporte.Nombre = BribeRa.ConfigEbookReader.NombreCompleto;
                if (!string.IsNullOrWhiteSpace(BribeRa.ConfigEbookReader.Email))
                    reporte.Email = BribeRa.ConfigEbookReader.Email;
                DialogResult pedirComentario = MessageBox.Show("¿Deseas añadir un comentario sobre este error? Los comentarios pueden ayudar a resolver un problema, si indicas qué estabas haciendo cuando el error se produjo.", "Pregunta", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                if (pedirComentario == DialogResult.Yes)
                {
                    // The returned text is added to the report only when it is not blank.
                    comentarios = InputBox.Show("Comentarios sobre este error", "Comentario: ", FormStartPosition.CenterParent, false);
                }
                reporte.Descripcion = "Se produjo una excepción no controlada en EbookReader: " + Environment.NewLine
                    + "Tipo: " + ex.GetType().ToString() + "." + Environment.NewLine
                    + "Mensaje de error: " + ex.Message + Environment.NewLine
                    + "Origen: " + ex.Source + Environment.NewLine
                    + "Método: " + ex.TargetSite.Name + Environment.NewLine
                    + "Stak trace: " + ex.StackTrace + Environment.NewLine;
                // The loop reassigns ex, appending each inner exception in order from outermost to
                // innermost after the outer details.
                while (ex.InnerException != null)
                {
                    reporte.Descripcion += "InnerException: " + ex.InnerException.GetType().ToString() + ": " + ex.InnerException.Message + Environment.NewLine
                        + "Stak trace: " + ex.InnerException.StackTrace;
                    ex = ex.InnerException;
                }
                // User comments go last, after all stack traces.
                if (!string.IsNullOrWhiteSpace(comentarios))
                {
                    reporte.Descripcion += Environment.NewLine + "Comentarios del usuario: " + comentarios + Environment.NewLine;
                }
                try
                {
                    // The using block disposes the client after the send; a failure in either the
                    // send or the dispose lands in the catch.
                    using (QuamelioReport.OperacionesClient op = new QuamelioReport.OperacionesClient())
                    {
                        op.EnviarReport(reporte);
                    }
                    MessageBox.Show("Gracias por reportar este error. Lo resolveremos lo antes posible.", "¡Gracias!", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch (Exception exEnvio)
                {
                    DialogResult envioManual = MessageBox.Show("¡Ups! Ha habido un error al enviar el error... Sí, suena redundante, pero es así ;)" + Environment.NewLine
                        + "Si no te da mucha pereza, te pediría que me enviases a \"soporte@lectorlibros.example\" el mensaje de error que teh a ocurrido. Si pulsas en sí, se copiará dicho mensaje al portapapeles, y podrás enviarlo manualmente." + Environment.NewLine
                        + "¿Deseas enviarme manualmente el error?", "Envío manual", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                    if (envioManual == DialogResult.Yes)
                    {
                        // The clipboard text is the send failure message followed by the full
                        // report description.
                        Clipboard.SetText("Error al enviar el error: " + exEnvio.Message + Environment.NewLine + reporte.Descripcion);
                        MessageBox.Show("El mensaje de error se ha copiado al portapapeles. Por favor, envíame un e-mail a \"soporte@lectorlibros.example\" con dicho mensaje. ¡Muchísimas gracias!", "¡Gracias!", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                finally
                {
                    // Exits on success, on a failed send, and whichever answer the user gave to
                    // the manual-send question.
                    Application.Exit();
                }
            }
            else
            {
                Application.Exit();
            }
        }
        static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            SendError(e.Exception);
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Both handlers pass the exception straight to SendError.
            SendError((Exception)e.ExceptionObject);
        }
    }
}
