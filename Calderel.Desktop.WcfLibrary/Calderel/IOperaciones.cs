/*
 * Single-operation WCF contract that asks the running Calderel instance to return to the
 * foreground.
 */
using System.ServiceModel;

namespace Calderel.Desktop.WcfLibrary.Calderel
{
    [ServiceContract]
    public interface IOperaciones
    {
        [OperationContract]
        void VuelveAPrimerPlano();
    }
}
