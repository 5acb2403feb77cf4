/*
 * Brings the registered main window forward, ignoring the request when no window is registered.
 */
namespace Calderel.Desktop.WcfLibrary.Calderel
{
    public class Operaciones : IOperaciones
    {
        public void VuelveAPrimerPlano()
        {
            if (InfoEstatica.CurrentFrmPrincipal != null)
            {
                // Shown before focus is requested.
                InfoEstatica.CurrentFrmPrincipal.Visible = true;
                InfoEstatica.CurrentFrmPrincipal.Focus();
            }
        }
    }
}
