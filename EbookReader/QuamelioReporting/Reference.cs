using System.Runtime.Serialization;

namespace EbookReader.QuamelioReporting
{
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Report", Namespace="http://schemas.datacontract.org/2004/07/QuamelioReporting.Clases")]
    public partial class Report : object
    {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ContenidoExtra { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Descripcion { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Email { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Nombre { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Programa { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public EbookReader.QuamelioReporting.Report.ReportTypes Tipo { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Version { get; set; }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="Report.ReportTypes", Namespace="http://schemas.datacontract.org/2004/07/QuamelioReporting.Clases")]
        public enum ReportTypes : int
        {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Error = 0,
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SesionDebug", Namespace="http://schemas.datacontract.org/2004/07/QuamelioReporting.Clases")]
    public partial class SesionDebug : object
    {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GenericException", Namespace="http://schemas.datacontract.org/2004/07/QuamelioReporting.Clases.Exceptions")]
    public partial class GenericException : object
    {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class OperacionesClient : System.ServiceModel.ClientBase<EbookReader.QuamelioReporting.Operaciones>, EbookReader.QuamelioReporting.Operaciones
    {
        
        public OperacionesClient()
        {
        }
        
        public void EnviarReport(EbookReader.QuamelioReporting.Report r)
        {
            base.Channel.EnviarReport(r);
        }
        
        public void EnviarSesionDebug(EbookReader.QuamelioReporting.SesionDebug s)
        {
            base.Channel.EnviarSesionDebug(s);
        }
    }
}
