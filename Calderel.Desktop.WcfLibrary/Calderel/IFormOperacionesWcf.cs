/*
 * Minimal window surface the Calderel service needs to bring the main window forward.
 */
namespace Calderel.Desktop.WcfLibrary.Calderel
{
    public interface IFormOperacionesWcf
    {
        bool Focus();
    
        bool Visible { get; set; }
    }
}
