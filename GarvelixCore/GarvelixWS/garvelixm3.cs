/*
 * Calls the SOAP web service through SoapHttpClientProtocol. Each public method passes its
 * arguments in order to Invoke under the operation's name. The base class sends them as a wrapped
 * document/literal request in urn:garvelixm3 and returns the response values, and the method casts
 * the first of those to its return type. Only getDiaJuliano has an event-based async form:
 * InvokeAsync posts completion to a cached callback, which raises getDiaJulianoCompleted with
 * typed args.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace GarvelixCore.GarvelixWS
{
    /// <summary>
    /// Cliente SOAP 1.1 (document/literal) del servicio web de la empresa, al estilo de una
    /// referencia web de wsdl.exe. La URL lleva el token de la sesión.
    /// </summary>
    [DesignerCategory("code")]
    [WebServiceBinding(Name = "garvelixm3Binding", Namespace = N)]
    public class garvelixm3 : SoapHttpClientProtocol
    {
        /// <summary>
        /// N is the namespace for requests, responses and the response types. A prefixes each
        /// SOAPAction, for example "urn:garvelixm3#getDiaJuliano".
        /// </summary>
        private const string N = "urn:garvelixm3";
        private const string A = N + "#";

        /// <summary>
        /// Created on the first async call and reused for all later ones on this instance.
        /// </summary>
        private SendOrPostCallback getDiaJulianoOperationCompleted;

        public event getDiaJulianoCompletedEventHandler getDiaJulianoCompleted;

        public garvelixm3(string url)
        {
            // The URL is used as given; nothing in this class appends the session token.
            Url = url;
        }

        /// <summary>Token de sesión; "" cuando se rechazan las credenciales.</summary>
        [SoapDocumentMethod(A + "getTokenSesion", RequestNamespace = N, ResponseNamespace = N, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string getTokenSesion(string usuario, string contrasena, string idra)
        {
            // Index 0 of Invoke's result array is the return value. SOAP faults and transport
            // errors surface as exceptions from Invoke, not as return values.
            return (string)Invoke("getTokenSesion", new object[] { usuario, contrasena, idra })[0];
        }

        /// <summary>Día juliano de la fecha (vacía = hoy) a 3 dígitos.</summary>
        [SoapDocumentMethod(A + "getDiaJuliano", RequestNamespace = N, ResponseNamespace = N, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string getDiaJuliano(string fecha)
        {
            return (string)Invoke("getDiaJuliano", new object[] { fecha })[0];
        }

        public void getDiaJulianoAsync(string fecha)
        {
            getDiaJulianoAsync(fecha, null);
        }

        public void getDiaJulianoAsync(string fecha, object userState)
        {
            if (getDiaJulianoOperationCompleted == null)
                getDiaJulianoOperationCompleted = new SendOrPostCallback(OngetDiaJulianoOperationCompleted);
            // InvokeAsync returns at once. Completion is posted through the synchronization
            // context captured here, so a call started on a UI thread raises the event on that
            // thread.
            InvokeAsync("getDiaJuliano", new object[] { fecha }, getDiaJulianoOperationCompleted, userState);
        }

        private void OngetDiaJulianoOperationCompleted(object arg)
        {
            // With no subscriber the completion is ignored, whether it holds a result or an error.
            if (getDiaJulianoCompleted != null)
            {
                // Moves the base InvokeCompletedEventArgs' Results, Error, Cancelled and UserState
                // into the typed args.
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                getDiaJulianoCompleted(this, new getDiaJulianoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [SoapDocumentMethod(A + "getSaviHostname", RequestNamespace = N, ResponseNamespace = N, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string getSaviHostname()
        {
            return (string)Invoke("getSaviHostname", new object[0])[0];
        }

        [SoapDocumentMethod(A + "getUsuarioEmail", RequestNamespace = N, ResponseNamespace = N, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string getUsuarioEmail(string token)
        {
            // Here the token also travels as a SOAP argument.
            return (string)Invoke("getUsuarioEmail", new object[] { token })[0];
        }

        /// <summary>Respuesta del prevalidador; campos nulos cuando aún no hay respuesta.</summary>
        [SoapDocumentMethod(A + "getEvriRiaCaaaremBeta", RequestNamespace = N, ResponseNamespace = N, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public RespuestaCaaarem getEvriRiaCaaaremBeta(string nombreArchivo, string aduana)
        {
            // The cast works only if the response element deserializes into RespuestaCaaarem with
            // the XmlType namespace declared below.
            return (RespuestaCaaarem)Invoke("getEvriRiaCaaaremBeta", new object[] { nombreArchivo, aduana })[0];
        }

        /// <summary>Respuesta de la aduana; campos nulos cuando aún no hay respuesta.</summary>
        [SoapDocumentMethod(A + "getEvriRiaRespuestaBeta", RequestNamespace = N, ResponseNamespace = N, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public RespuestaTransmision getEvriRiaRespuestaBeta(string nombreArchivo, string aduana)
        {
            return (RespuestaTransmision)Invoke("getEvriRiaRespuestaBeta", new object[] { nombreArchivo, aduana })[0];
        }

        /// <summary>Envía un archivo (contenido en Base64); regresa "tipo|aduana" o un código 901-904.</summary>
        [SoapDocumentMethod(A + "setEvriRiaTransmisionBeta", RequestNamespace = N, ResponseNamespace = N, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string setEvriRiaTransmisionBeta(string nombreArchivo, string contenido, string prevalidador)
        {
            // contenido must already be Base64 text, such as getBase64ContenidoArchivo produces.
            // The strings are sent unchanged.
            return (string)Invoke("setEvriRiaTransmisionBeta", new object[] { nombreArchivo, contenido, prevalidador })[0];
        }

        [SoapDocumentMethod(A + "setEvriRiaDigital", RequestNamespace = N, ResponseNamespace = N, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string setEvriRiaDigital(string patente, string aduana, string pedimento, string nombreArchivo, string contenido)
        {
            // In wrapped literal style the request's child element names come from the parameter
            // names, so renaming a parameter changes the XML that is sent.
            return (string)Invoke("setEvriRiaDigital", new object[] { patente, aduana, pedimento, nombreArchivo, contenido })[0];
        }

        [SoapDocumentMethod(A + "setCove", RequestNamespace = N, ResponseNamespace = N, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string setCove(string contenido)
        {
            // setCove, setPedimento, setConsolidado and seteDespacho all have the same shape: one
            // contenido string goes in and one string comes back.
            return (string)Invoke("setCove", new object[] { contenido })[0];
        }

        [SoapDocumentMethod(A + "setPedimento", RequestNamespace = N, ResponseNamespace = N, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string setPedimento(string contenido)
        {
            return (string)Invoke("setPedimento", new object[] { contenido })[0];
        }

        [SoapDocumentMethod(A + "setConsolidado", RequestNamespace = N, ResponseNamespace = N, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string setConsolidado(string contenido)
        {
            return (string)Invoke("setConsolidado", new object[] { contenido })[0];
        }

        [SoapDocumentMethod(A + "seteDespacho", RequestNamespace = N, ResponseNamespace = N, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string seteDespacho(string contenido)
        {
            return (string)Invoke("seteDespacho", new object[] { contenido })[0];
        }
    }

    /// <summary>
    /// This XmlType namespace must match N for the response to deserialize.
    /// </summary>
    [XmlType(Namespace = "urn:garvelixm3")]
    public class RespuestaCaaarem
    {
        /// <summary>
        /// Each property name is the element name read from the response, so a renamed property
        /// comes back null.
        /// </summary>
        public string ArchivoCaaaremNombre { get; set; }
        public string ArchivoContenido { get; set; }
        public string ArchivoFechaRespuesta { get; set; }
        public string ConError { get; set; }
    }

    [XmlType(Namespace = "urn:garvelixm3")]
    public class RespuestaTransmision
    {
        /// <summary>
        /// The same name rule applies here; a missing element leaves its property null.
        /// </summary>
        public string ArchivoNombre { get; set; }
        public string ArchivoContenido { get; set; }
        public string ArchivoFechaRespuesta { get; set; }
        public string Justificado { get; set; }
        public string Origen { get; set; }
    }

    public delegate void getDiaJulianoCompletedEventHandler(object sender, getDiaJulianoCompletedEventArgs e);

    public class getDiaJulianoCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;

        internal getDiaJulianoCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public string Result
        {
            get
            {
                // Throws before results is read: TargetInvocationException wrapping the call's
                // error, or InvalidOperationException if the call was cancelled.
                RaiseExceptionIfNecessary();
                return (string)results[0];
            }
        }
    }
}
