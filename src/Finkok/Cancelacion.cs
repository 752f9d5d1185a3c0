using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace FendaLia.Finkok.Cancelacion
{
    /// <summary>Referencia web del servicio de cancelación de Finkok (cancel.wsdl), al estilo de wsdl.exe.</summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [WebServiceBinding(Name = "CancelSOAP", Namespace = Espacios.Cancelacion)]
    public partial class CancelSOAP : SoapHttpClientProtocol
    {
        public CancelSOAP()
        {
            this.Url = global::FendaLia.Properties.Settings.Default.EvriRia_Finkok_Demo_Cancelacion_CancelSOAP;
        }

        [SoapDocumentMethod("cancel", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("cancelResponse", Namespace = Espacios.Cancelacion)]
        public cancelResponse cancel([XmlElement("cancel", Namespace = Espacios.Cancelacion)] cancel request)
        {
            object[] results = this.Invoke("cancel", new object[] { request });
            return (cancelResponse)results[0];
        }

        [SoapDocumentMethod("get_receipt", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("get_receiptResponse", Namespace = Espacios.Cancelacion)]
        public get_receiptResponse get_receipt([XmlElement("get_receipt", Namespace = Espacios.Cancelacion)] get_receipt request)
        {
            object[] results = this.Invoke("get_receipt", new object[] { request });
            return (get_receiptResponse)results[0];
        }
    }

    [XmlType(Namespace = Espacios.Cancelacion)]
    public partial class cancel
    {
        public UUIDS UUIDS { get; set; }
        public string username { get; set; }
        public string password { get; set; }
        public string taxpayer_id { get; set; }
        public byte[] cer { get; set; }
        public byte[] key { get; set; }
    }

    [XmlType(Namespace = Espacios.Cancelacion)]
    public partial class UUIDS
    {
        public string[] uuids { get; set; }
    }

    [XmlType(Namespace = Espacios.Cancelacion)]
    public partial class cancelResponse
    {
        public CancelaCFDResult cancelResult { get; set; }
    }

    [XmlType(Namespace = Espacios.Cancelacion)]
    public partial class CancelaCFDResult
    {
        public Folio[] Folios { get; set; }
        public string Acuse { get; set; }
        public string Fecha { get; set; }
        public string CodEstatus { get; set; }
    }

    [XmlType(Namespace = Espacios.Cancelacion)]
    public partial class Folio
    {
        public string UUID { get; set; }
        public string EstatusUUID { get; set; }
    }

    [XmlType(Namespace = Espacios.Cancelacion)]
    public partial class get_receipt
    {
        public string username { get; set; }
        public string password { get; set; }
        public string taxpayer_id { get; set; }
        public string uuid { get; set; }
    }

    [XmlType(Namespace = Espacios.Cancelacion)]
    public partial class get_receiptResponse
    {
        public ReceiptResult get_receiptResult { get; set; }
    }

    [XmlType(Namespace = Espacios.Cancelacion)]
    public partial class ReceiptResult
    {
        public string receipt { get; set; }
        public string date { get; set; }
        public string uuid { get; set; }
        public string taxpayer_id { get; set; }
        [XmlElement(IsNullable = true)]
        public bool? success { get; set; }
        public string error { get; set; }
    }
}
