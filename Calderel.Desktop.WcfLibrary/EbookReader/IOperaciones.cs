/*
 * WCF contract for remote control of the ebook reader, extending the audiobook operations with
 * activation and current-path queries.
 */
using System.ServiceModel;


namespace Calderel.Desktop.WcfLibrary.EbookReader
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
        /// Only this operation declares the typed WcfException fault.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(WcfException))]
        void AbreLibro(string ruta);

        [OperationContract]
        bool EstaActivo();

        [OperationContract]
        string GetRutaLibroActual();
    }
}
