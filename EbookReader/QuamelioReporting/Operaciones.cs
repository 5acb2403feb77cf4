using System.ServiceModel;

namespace EbookReader.QuamelioReporting
{
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="QuamelioReporting.Operaciones")]
    public interface Operaciones
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Operaciones/EnviarReport", ReplyAction="http://tempuri.org/Operaciones/EnviarReportResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.Net.Mail.SmtpException), Action="http://tempuri.org/Operaciones/EnviarReportSmtpExceptionFault", Name="SmtpException", Namespace="http://schemas.datacontract.org/2004/07/System.Net.Mail")]
        [System.ServiceModel.FaultContractAttribute(typeof(GenericException), Action="http://tempuri.org/Operaciones/EnviarReportGenericExceptionFault", Name="GenericException", Namespace="http://schemas.datacontract.org/2004/07/QuamelioReporting.Clases.Exceptions")]
        void EnviarReport(Report r);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Operaciones/EnviarSesionDebug", ReplyAction="http://tempuri.org/Operaciones/EnviarSesionDebugResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(GenericException), Action="http://tempuri.org/Operaciones/EnviarSesionDebugGenericExceptionFault", Name="GenericException", Namespace="http://schemas.datacontract.org/2004/07/QuamelioReporting.Clases.Exceptions")]
        [System.ServiceModel.FaultContractAttribute(typeof(System.Net.Mail.SmtpException), Action="http://tempuri.org/Operaciones/EnviarSesionDebugSmtpExceptionFault", Name="SmtpException", Namespace="http://schemas.datacontract.org/2004/07/System.Net.Mail")]
        void EnviarSesionDebug(SesionDebug s);
    }
}
