/*
 * WCF contract for remote control of the audiobook player, which Operaciones implements by
 * forwarding each call to the registered window.
 */
using System.ServiceModel;

namespace Calderel.Desktop.WcfLibrary.AudiobooksPlayer
{
    [ServiceContract]
    [ServiceKnownType(typeof(Libro))]   
    public interface IOperaciones
    {
        [OperationContract]
        bool HayLibroAbierto();

        [OperationContract]
        Libro GetLibroActual();

        [OperationContract]
        void CierraLibroActual();

        /// <summary>
        /// Only this operation declares the typed WcfException fault, raised whenever opening
        /// fails.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(WcfException))]
        void AbreLibro(string ruta);
    }
}
