/*
 * Sends one COVE-route file to the garvelixm3 web service and records the result. Enviar reads the
 * file as base64 from the route's outgoing folder, then branches on SubTipo. For pdf, xml and img
 * files it calls setEvriRiaDigital with identifiers cut from the file name. Any other file is
 * first checked by ValidarXML_COVE and goes through setCove only when no errors come back. A
 * successful send is stored through tblArchivos as an insert built by XML.CrearXML, every outcome
 * is reported through Notifications, and server exceptions are also written to Log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaLia.Clases.Data;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Windows.Forms;
using GarvelixCore.Clases;
using GarvelixCore.GarvelixWS;
using GarvelixCore.Clases.DB;
using System.IO;
using System.Xml.XPath;
using System.Reflection;
using FendaLia;
namespace FendaLia.Clases.Transmisores
{
    public class COVE
    {
        public static void Enviar(Archivo tmpArchivo)
        {
           
            // The service address is the configured URL with the token appended directly, with no
            // separator added.
            garvelixm3 ws = new garvelixm3(WebServiceConfig.ServicioURL+WebServiceConfig.Token);
            
            String respText = "";
            
            // Set before any send, so the record later built by XML.CrearXML carries the
            // prevalidator key.
            tmpArchivo.clave_prevalidador = WebServiceConfig.prevalidador.ToString();

            String strContenido = FileStreams.getBase64ContenidoArchivo(tmpArchivo.Ruta.RutaOut + "\\" + tmpArchivo.Nombre_archivo);
            // Null or empty content is reported as a missing or unreadable file: nothing is sent
            // and no record is stored.
            if (String.IsNullOrEmpty(strContenido))
            {
                Notifications.Add(NotificationType.Error, "El archivo " + tmpArchivo.Ruta.RutaOut + "\\" + tmpArchivo.Nombre_archivo + " no existe o no se pudo leer su contenido");
            }
            else
            {
                if (tmpArchivo.SubTipo == "pdf" || tmpArchivo.SubTipo == "xml" || tmpArchivo.SubTipo == "img")
                {
                    // The name is cut at fixed positions, skipping characters 4 and 8, e.g.
                    // "1234-567-8901234.pdf" gives patente "1234", aduana "567" and pedimento
                    // "8901234". A name shorter than 16 characters throws here, before the try
                    // block.
                    string patente = tmpArchivo.Nombre_archivo.Substring(0, 4);
                    string aduana = tmpArchivo.Nombre_archivo.Substring(5, 3);
                    string pedimento = tmpArchivo.Nombre_archivo.Substring(9, 7);
                    try
                    {
                        respText = ws.setEvriRiaDigital(patente, aduana, pedimento, tmpArchivo.Nombre_archivo, strContenido);
                    }
                    catch (Exception e)
                    {
                        // Walks to the innermost exception so the notification shows the root
                        // message, while the full text goes to the log.
                        while (e.InnerException != null)
                            e = e.InnerException;
                        Log.Write(MethodBase.GetCurrentMethod(), e.ToString(), "");
                        Notifications.Add(NotificationType.Problem, "Error en servidor al enviar el archivo " + tmpArchivo.Nombre_archivo + ". " + e.Message);
                    }
                    // Set whatever the outcome, including when the call threw and respText is
                    // still empty; only the 9600 reply stores a record.
                    tmpArchivo.Finalizado = true;
                    tmpArchivo.Porcentaje = 100;
                    Data.tblArchivos dbArchivos = new tblArchivos(GarvelixCore.Clases.DB.DBInfo.EvriRiaConnectionString);
                    // Any reply other than these three codes, including the empty string left by a
                    // failed call, produces no notification.
                    switch (respText)
                    {
                        case "9600":
                            XElement elemento = XML.CrearXML(tmpArchivo, "insert");
                            dbArchivos.xml(elemento);

                            Notifications.Add(NotificationType.Success, tmpArchivo.Nombre_archivo + " : Ha sido ingresado");
                            break;
                        case "9601":
                            Notifications.Add(NotificationType.Error, tmpArchivo.Nombre_archivo + " : Pedimento no encontrado");
                            break;
                        case "9602":
                            Notifications.Add(NotificationType.Error, tmpArchivo.Nombre_archivo + " : Archivo inválido");
                            break;
                    }
                }
                else
                {
                    List<string> erroresXML_COVE = ValidarXML_COVE(tmpArchivo.Ruta.RutaOut + "\\" + tmpArchivo.Nombre_archivo);
                    if (erroresXML_COVE.Count > 0)
                    {
                        // An empty RutaIn falls back to a Respuestas folder under RutaOut, created
                        // if needed; Trafico uses the same rule for its reply files.
                        String rutaDestino = tmpArchivo.Ruta.RutaIn != "" ? tmpArchivo.Ruta.RutaIn : tmpArchivo.Ruta.RutaOut + "\\Respuestas";
                        if (!Directory.Exists(rutaDestino))
                            Directory.CreateDirectory(rutaDestino);
                        // Only the trailing extension is swapped, so "a.xml.xml" becomes "a.xml.err".
                        String archivoErrorXML = System.IO.Path.ChangeExtension(tmpArchivo.Nombre_archivo, ".err");
                        // Writes one validation message per line and replaces any earlier .err
                        // file of that name; the invalid file is not sent.
                        System.IO.File.WriteAllLines(rutaDestino + "\\" + archivoErrorXML, erroresXML_COVE);
                        Notifications.Add(NotificationType.Error, tmpArchivo.Nombre_archivo + " : XML MAL FORMADO, consulte el archivo de respuesta para más información");
                    }
                    else
                    {
                        try
                        {
                            respText = ws.setCove(strContenido);
                        }
                        catch (Exception e)
                        {
                            while (e.InnerException != null)
                                e = e.InnerException;
                            Log.Write(MethodBase.GetCurrentMethod(), e.ToString(), "");
                            Notifications.Add(NotificationType.Problem, "Error en servidor al enviar el archivo " + tmpArchivo.Nombre_archivo + ". " + e.Message);
                        }
                        // Success is recognised by the substring "operacion" anywhere in the
                        // reply. After a failed call respText is "", so the generic branch runs
                        // and logs an empty reply. Unlike the digital branch, Finalizado and
                        // Porcentaje change here only on success.
                        if (respText.Contains("operacion"))
                        {
                            tmpArchivo.Finalizado = true;
                            tmpArchivo.Porcentaje = 100;
                            Data.tblArchivos dbArchivos = new tblArchivos(GarvelixCore.Clases.DB.DBInfo.EvriRiaConnectionString);
                            XElement elemento = XML.CrearXML(tmpArchivo, "insert");
                            dbArchivos.xml(elemento);
                            Notifications.Add(NotificationType.Success, tmpArchivo.Nombre_archivo + " : Ha sido ingresado");
                        }
                        else
                        {
                            // Exact match only; any other text gets the generic message and is
                            // logged.
                            if (respText == "XML MAL GENERADO")
                            {
                                Notifications.Add(NotificationType.Error, "El archivo " + tmpArchivo.Nombre_archivo + " está mal formado, favor de verificarlo.");
                            }
                            else
                            {
                                Notifications.Add(NotificationType.Error, "Ocurrió un error al enviar el archivo '" + tmpArchivo.Nombre_archivo + "'");
                                Log.Write(MethodBase.GetCurrentMethod(), "Respuesta: " + respText, "");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty list when the file is well-formed and passes schema validation,
        /// otherwise one "Line: n, Position: m" entry per problem. Enviar sends the file only when
        /// the list is empty.
        /// </summary>
        private static List<string> ValidarXML_COVE(string FileName)
        {
            List<string> erroresXML_COVE = new List<string>();
            String textoXML = System.IO.File.ReadAllText(FileName);
            XmlDocument doc = new XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities.
            doc.XmlResolver = null;
            // This load only checks well-formedness. Malformed XML is the one error returned.
            try
            {
                doc.LoadXml(textoXML);
            }
            catch (XmlException ex)
            {
                erroresXML_COVE.Add(string.Format("Line: {0}, Position: {1} \"{2}\"", ex.LineNumber, ex.LinePosition, ex.Message));
                return erroresXML_COVE;
            }

            XmlReaderSettings settings = new XmlReaderSettings();
            settings.CloseInput = true;
            settings.ValidationEventHandler += (s, e) =>
            {
                // Both severities are kept, so a warning alone is enough for Enviar to refuse the
                // file.
                if (e.Severity == XmlSeverityType.Error || e.Severity == XmlSeverityType.Warning)
                {
                    erroresXML_COVE.Add(string.Format("Line: {0}, Position: {1} \"{2}\"", e.Exception.LineNumber, e.Exception.LinePosition, e.Exception.Message));
                }
            };
            settings.ValidationType = ValidationType.Schema;


            // Validación de Schemas
            try
            {
                // The schema is loaded from Resources under the application's startup folder. If
                // it cannot be added, the error is shown and validation still runs without it.
                String schemaFile = Application.StartupPath + "\\Resources\\Esquema.xsd";
                settings.Schemas.Add(null, schemaFile);
            }
            catch (Exception e)
            {
                Notifications.Add(NotificationType.Error, e.Message);
            }

            // Inline schemas and schemaLocation hints inside the document are also honoured.
            // Warnings are reported so they reach the handler above.
            settings.ValidationFlags = XmlSchemaValidationFlags.ProcessInlineSchema | XmlSchemaValidationFlags.ProcessSchemaLocation |
                                        XmlSchemaValidationFlags.ReportValidationWarnings | XmlSchemaValidationFlags.ProcessIdentityConstraints;

            // Because CloseInput is set, disposing the reader also closes this StringReader.
            var stringReader = new StringReader(textoXML);
            // create a validating reader around the text
            using (XmlReader reader = XmlReader.Create(stringReader, settings))
            {
                // parse the file and report errors
                while (reader.Read());
            }
            return erroresXML_COVE;
        }
    }
}
