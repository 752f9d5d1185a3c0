using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace FendaLia.Finkok.Timbrado
{
    /// <summary>Referencia web del servicio de timbrado de Finkok (stamp.wsdl), al estilo de wsdl.exe.</summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [WebServiceBinding(Name = "StampSOAP", Namespace = Espacios.Timbrado)]
    public partial class StampSOAP : SoapHttpClientProtocol
    {
        public StampSOAP()
        {
            this.Url = global::FendaLia.Properties.Settings.Default.EvriRia_FinkokDemoFacturacion_StampSOAP;
        }

        [SoapDocumentMethod("stamp", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("stampResponse", Namespace = Espacios.Timbrado)]
        public stampResponse stamp([XmlElement("stamp", Namespace = Espacios.Timbrado)] stamp request)
        {
            object[] results = this.Invoke("stamp", new object[] { request });
            return (stampResponse)results[0];
        }
    }

    [XmlType(Namespace = Espacios.Timbrado)]
    public partial class stamp
    {
        public byte[] xml { get; set; }
        public string username { get; set; }
        public string password { get; set; }
    }

    [XmlType(Namespace = Espacios.Timbrado)]
    public partial class stampResponse
    {
        public AcuseRecepcionCFDI stampResult { get; set; }
    }

    [XmlType(Namespace = Espacios.Timbrado)]
    public partial class AcuseRecepcionCFDI
    {
        public string xml { get; set; }
        public string UUID { get; set; }
        public string Fecha { get; set; }
        public string CodEstatus { get; set; }
        public string SatSeal { get; set; }
        public string NoCertificadoSAT { get; set; }
        public Incidencia[] Incidencias { get; set; }
    }

    [XmlType(Namespace = Espacios.Timbrado)]
    public partial class Incidencia
    {
        public string CodigoError { get; set; }
        public string FechaRegistro { get; set; }
        public string IdIncidencia { get; set; }
        public string MensajeIncidencia { get; set; }
        public string NoCertificadoPac { get; set; }
        public string RfcEmisor { get; set; }
        public string Uuid { get; set; }
        public string WorkProcessId { get; set; }
    }
}
