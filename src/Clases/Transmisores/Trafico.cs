/*
 * Sends one traffic file to the garvelixm3 web service and picks the method by SubTipo: "ped" uses
 * setPedimento, "con" uses setConsolidado and "muf" uses seteDespacho. When the call returns, the
 * file is marked finished and stored through tblArchivos. The decoded reply is then saved as an
 * .err file in the route's reply folder. Other subtypes are skipped with no notification.
 */
using System;
using System.Xml.Linq;
using System.Xml.Schema;
using GarvelixCore.Clases;
using GarvelixCore.GarvelixWS;
using System.Windows.Forms;
using GarvelixCore.Clases.DB;
using System.IO;
using FendaLia.Clases.Data;
using FendaLia;
using System.Reflection;
namespace FendaLia.Clases.Transmisores
{
    public class Trafico
    {
        public static void Enviar(Archivo tmpArchivo)
        {
            // Becomes true only after a web call returns, so an exception or an unmatched SubTipo
            // leaves the file unsent and unrecorded.
            Boolean tmpTransmite = false;
            garvelixm3 ws = new garvelixm3(WebServiceConfig.ServicioURL + WebServiceConfig.Token);

            String respText = "";

            // Set before the record is built, so the stored row includes the prevalidator key.
            tmpArchivo.clave_prevalidador = WebServiceConfig.prevalidador.ToString();

            String strContenido = FileStreams.getBase64ContenidoArchivo(tmpArchivo.Ruta.RutaOut + "\\" + tmpArchivo.Nombre_archivo);

            // Null or empty content stops the send with an error notification, and nothing is
            // recorded.
            if (String.IsNullOrEmpty(strContenido))
            {
                Notifications.Add(NotificationType.Error, "El archivo " + tmpArchivo.Ruta.RutaOut + "\\" + tmpArchivo.Nombre_archivo + " no existe o no se pudo leer su contenido");
            }
            else
            {
                // Matching is case-sensitive, so "PED" or any value other than these three matches
                // no case.
                switch (tmpArchivo.SubTipo)
                {
                    case "ped":
                        try
                        {
                            respText = ws.setPedimento(strContenido);
                            tmpTransmite = true;
                        }
                        catch (Exception e)
                        {
                            // Each branch unwraps to the innermost exception for the user message
                            // and logs the full text.
                            while (e.InnerException != null)
                                e = e.InnerException;
                            Log.Write(MethodBase.GetCurrentMethod(), e.ToString(), "");
                            Notifications.Add(NotificationType.Problem, "Error en servidor al enviar el archivo " + tmpArchivo.Nombre_archivo + ". " + e.Message);
                        }
                        break;
                    case "con":
                        try
                        {
                            respText = ws.setConsolidado(strContenido);
                            tmpTransmite = true;
                        }
                        catch (Exception e)
                        {
                            while (e.InnerException != null)
                                e = e.InnerException;
                            Log.Write(MethodBase.GetCurrentMethod(), e.ToString(), "");
                            Notifications.Add(NotificationType.Problem, "Error en servidor al enviar el archivo " + tmpArchivo.Nombre_archivo + ". " + e.Message);
                        }
                        break;
                    case "muf":
                        try
                        {
                            respText = ws.seteDespacho(strContenido);
                            tmpTransmite = true;
                        }
                        catch (Exception e)
                        {
                            while (e.InnerException != null)
                                e = e.InnerException;
                            Log.Write(MethodBase.GetCurrentMethod(), e.ToString(), "");
                            Notifications.Add(NotificationType.Problem, "Error en servidor al enviar el archivo " + tmpArchivo.Nombre_archivo + ". " + e.Message);
                        }
                        break;
                }
                // The reply's content is not checked; any value returned by the call counts as a
                // completed send.
                if (tmpTransmite)
                {
                    tmpArchivo.Finalizado = true;
                    tmpArchivo.Porcentaje = 100;

                    // Builds its own Jet connection string from the path and password, instead of
                    // using DBInfo.EvriRiaConnectionString as COVE does.
                    String strConexion = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + DBInfo.EvriRia.Path + ";Jet OLEDB:Database Password = " + DBInfo.EvriRia.Password;
                    Data.tblArchivos dbArchivos = new tblArchivos(strConexion);
                    XElement elemento = XML.CrearXML(tmpArchivo, "insert");
                    dbArchivos.xml(elemento);
                    // Decoding runs after the insert, so the stored record does not depend on the
                    // reply text.
                    respText = StringEncoder.Base64Decode(respText);
                    String rutaDestino = tmpArchivo.Ruta.RutaIn != "" ? tmpArchivo.Ruta.RutaIn : tmpArchivo.Ruta.RutaOut + "\\Respuestas";
                    if (!Directory.Exists(rutaDestino))
                        Directory.CreateDirectory(rutaDestino);
                    // Only the trailing extension becomes ".err", as in COVE; a name without one
                    // gets ".err" added.
                    String archivoErrorXML = System.IO.Path.ChangeExtension(tmpArchivo.Nombre_archivo, ".err");
                    // The whole decoded reply is written as a single line and replaces any
                    // existing file of that name.
                    System.IO.File.WriteAllLines(rutaDestino + "\\" + archivoErrorXML, new String[]{respText});
                    // Reported as sent rather than accepted, since the reply is not interpreted
                    // here.
                    Notifications.Add(NotificationType.Success, tmpArchivo.Nombre_archivo + " : Ha sido enviado");
                }
            }
        }
    }
}
