/*
 * Fetches the replies for one transmitted file from the web service, writes them into that file's
 * reply folder and updates the file's stored record. Recibir builds the target folder from the
 * file's route and asks the service for two replies, the association reply and the customs reply.
 * It writes each reply with CrearArchivo and, when the write succeeds, passes the replies to
 * UpdateRespuestas, which merges them into the record and saves it. CrearArchivo refuses any name
 * that DentroDeRuta finds resolves outside the folder. When neither reply arrives, the attempt
 * count and the progress percentage go up and the record is saved instead.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GarvelixCore.GarvelixWS;
using System.Data.OleDb;
using GarvelixCore.Clases;
using GarvelixCore.Clases.DB;
using FendaLia.Clases.Data;

namespace FendaLia.Clases
{
    public class DescargaRespuesta
    {

        /// <summary>
        /// Handles one record and returns nothing; problems surface only through Notifications and
        /// Log. Each service call has its own try block, so one failing call does not stop the
        /// other. A failed call leaves the empty reply object in place, and its name stays null.
        /// </summary>
        public static void Recibir(Data.Archivo tmpArchivo)
        {
            // Both replies start as empty objects so the later null checks on their names work
            // even when a service call throws.
            RespuestaCaaarem RC = new RespuestaCaaarem();
            GarvelixCore.GarvelixWS.RespuestaTransmision RA = new GarvelixCore.GarvelixWS.RespuestaTransmision();

            GarvelixCore.GarvelixWS.garvelixm3 serv = new GarvelixCore.GarvelixWS.garvelixm3(WebServiceConfig.ServicioURL + WebServiceConfig.Token);

            string RutaFinal = "";

            Data.tblArchivos TablaArchivos = new Data.tblArchivos(DBInfo.EvriRiaConnectionString);

            // With no route there is no folder to write to, so only an alert is raised; the
            // record, including its attempt count, is left unchanged.
            if (tmpArchivo.Ruta == null)
            {
                Notifications.Add(NotificationType.Alert, "Favor de verificar la(s) ruta(s) de respuesta. Archivo.Ruta : " + tmpArchivo.IdRuta + ". ");
            }
            else
            {
                // An empty or null RutaIn falls back to the outgoing folder.
                RutaFinal = !String.IsNullOrEmpty(tmpArchivo.Ruta.RutaIn) ? tmpArchivo.Ruta.RutaIn : tmpArchivo.Ruta.RutaOut;

                // The Contains checks stop a subfolder from being appended twice when the
                // configured path already holds it. Example: RutaIn "C:\out" with both flags on
                // and Aduana "ABC" gives "C:\out\Respuestas\ABC". The check is a plain substring
                // match, so "\Respuestas" anywhere in the path counts.
                RutaFinal = AppConfig.CarpetaRespuestas && !RutaFinal.Contains("\\Respuestas") ? RutaFinal + "\\Respuestas" : RutaFinal;
                RutaFinal = AppConfig.CarpetaAduana && !RutaFinal.Contains("\\" + tmpArchivo.Aduana) ? RutaFinal + "\\" + tmpArchivo.Aduana : RutaFinal;

                try
                {
                    RC = serv.getEvriRiaCaaaremBeta(tmpArchivo.Nombre_archivo, tmpArchivo.Aduana);
                }
                catch (Exception ex)
                {
                    // Unwraps to the innermost exception so the log and the notification show the
                    // underlying cause rather than a wrapper.
                    while (ex.InnerException != null) { ex = ex.InnerException; }
                    Log.Write(MethodInfo.GetCurrentMethod(), ex.ToString(), "");
                    Notifications.Add(NotificationType.Error, "Error en servidor al obtener respuesta del archivo " + tmpArchivo.Nombre_archivo + ". " + ex.Message);
                }
                try
                {
                    RA = serv.getEvriRiaRespuestaBeta(tmpArchivo.Nombre_archivo, tmpArchivo.Aduana);
                }
                catch (Exception ex)
                {
                    while (ex.InnerException != null) { ex = ex.InnerException; }
                    Log.Write(MethodInfo.GetCurrentMethod(), ex.ToString(), "");
                    Notifications.Add(NotificationType.Error, "Error en servidor al obtener respuesta del archivo " + tmpArchivo.Nombre_archivo + ". " + ex.Message);
                }

                // A null name means the service had no association reply yet, or the call failed.
                if (RC.ArchivoCaaaremNombre != null)
                {
                    // This branch saves only the association reply; the customs reply is saved by the
                    // next branch once its file is written. A reply whose file could not be written
                    // is dropped, so it is asked for again on the next pass.
                    bool success = CrearArchivo(RC.ArchivoCaaaremNombre, RutaFinal, StringEncoder.Base64Decode(RC.ArchivoContenido), true);

                    if (!success)
                    {
                        Notifications.Add(NotificationType.Alert, "No se pudo escribir el archivo de respuesta " + RC.ArchivoCaaaremNombre + " en la ruta " + RutaFinal);
                        // Resetting to an empty reply makes the rest of the method treat the
                        // association reply as absent: the update in the customs branch keeps the
                        // stored association values, and the check at the end counts it as
                        // missing.
                        RC = new RespuestaCaaarem();
                    }
                    else
                    {
                        string mensaje = "Se obtuvo respuesta de archivo " + tmpArchivo.Nombre_archivo + " en la ruta " + RutaFinal + "\\" + RC.ArchivoCaaaremNombre;

                        // Notificar acuse de recibo si es que no se ha enviado respuesta
                        if (String.IsNullOrEmpty(tmpArchivo.Respuesta_CAAAREM))
                            Notifications.Add(NotificationType.Info, mensaje);

                        // The empty customs reply has null fields, so UpdateRespuestas keeps the
                        // stored customs values. The record is saved here even if the customs
                        // branch below then fails.
                        UpdateRespuestas(tmpArchivo, RC, new RespuestaTransmision());
                    }

                }
                // Runs independently of the branch above. When both replies arrive, the record is
                // updated twice, the second time with both replies.
                if (RA.ArchivoNombre != null)
                {
                    bool success = CrearArchivo(RA.ArchivoNombre, RutaFinal, StringEncoder.Base64Decode(RA.ArchivoContenido), true);


                    if (!success)
                        Notifications.Add(NotificationType.Alert, "No se pudo escribir el archivo de respuesta " + RA.ArchivoNombre + " en la ruta " + RutaFinal);
                    else
                    {


                        // When Justificado is "1", the notice is raised even if a customs reply
                        // was already recorded.
                        string mensaje = "Se obtuvo respuesta de archivo " + (RA.Justificado == "1" ? " justificado " : "") + tmpArchivo.Nombre_archivo + " en la ruta " + RutaFinal + "\\" + RA.ArchivoNombre;


                        // Notificar acuse de recibo, o respuesta justificada,  si es que no se ha enviado respuesta
                        if (String.IsNullOrEmpty(tmpArchivo.Respuesta_Aduanas) || RA.Justificado == "1")
                            Notifications.Add(NotificationType.Info, mensaje);


                        // Passing RC as well lets this update see both names, which is the
                        // condition UpdateRespuestas uses to finish most records.
                        UpdateRespuestas(tmpArchivo, RC, RA);
                    }
                }

                // A customs reply whose write failed still has its name set, so it does not count
                // as missing here.
                if (RC.ArchivoCaaaremNombre == null && RA.ArchivoNombre == null)
                {
                    tmpArchivo.IntentosRespuesta++;
                    // Adds 10 per empty pass only while the value is below 90. Example: 80 becomes
                    // 90 and then stays there; 85 becomes 95 and then stays there.
                    tmpArchivo.Porcentaje += tmpArchivo.Porcentaje < 90 ? 10 : 0;
                    TablaArchivos.xml(XML.CrearXML(tmpArchivo, "update"));
                }
            }
        }

        /// <summary>
        /// Merges the replies into the record: a null field keeps the stored value. ConError comes
        /// from the association reply when there is one, and from the customs content for bancos,
        /// avisos and recintof.
        /// </summary>
        private static void UpdateRespuestas(Data.Archivo tmpArchivo, RespuestaCaaarem RC, RespuestaTransmision RA)
        {
            // The table object is built from the database path and password instead of
            // DBInfo.EvriRiaConnectionString, which Recibir uses.
            string ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + DBInfo.EvriRia.Path + ";Jet OLEDB:Database Password = " + DBInfo.EvriRia.Password;
            Data.tblArchivos TablaArchivos = new Data.tblArchivos(ConnectionString);

            tmpArchivo.Respuesta_CAAAREM = RC.ArchivoCaaaremNombre != null ? RC.ArchivoCaaaremNombre : tmpArchivo.Respuesta_CAAAREM;
            tmpArchivo.Respuesta_Aduanas = RA.ArchivoNombre != null ? RA.ArchivoNombre : tmpArchivo.Respuesta_Aduanas;
            tmpArchivo.Respuesta_CAAAREM_fecha = RC.ArchivoFechaRespuesta != null ? RC.ArchivoFechaRespuesta : tmpArchivo.Respuesta_CAAAREM_fecha;
            tmpArchivo.Respuesta_Aduanas_fecha = RA.ArchivoFechaRespuesta != null ? RA.ArchivoFechaRespuesta : tmpArchivo.Respuesta_Aduanas_fecha;
            // Any value other than "0" counts as an error; with no association reply yet the stored
            // flag is kept.
            tmpArchivo.ConError = RC.ConError != null ? (RC.ConError == "0" ? false : true) : tmpArchivo.ConError;

            // The type checks below overwrite the ConError value set above. For bancos, customs
            // content that starts with "40" marks the record as an error whatever the association
            // reply said.
            if (tmpArchivo.Tipo_archivo == "bancos")
            {
                string Contenido = StringEncoder.Base64Decode(RA.ArchivoContenido);
                tmpArchivo.ConError = Contenido.StartsWith("40") ? true : false;
            }

            if (tmpArchivo.Tipo_archivo == "avisos")
            {
                string Contenido = StringEncoder.Base64Decode(RA.ArchivoContenido);
                // More than five pipe-separated parts counts as an error. Example: "a|b|c|d|e|f"
                // splits into 6 parts, so the result is true; "a|b|c" gives 3, so it is false.
                tmpArchivo.ConError = (Contenido.Split('|').Length > 5) ? true : false;
            }

            if (tmpArchivo.Tipo_archivo == "recintof")
            {
                string Contenido = StringEncoder.Base64Decode(RA.ArchivoContenido);
                tmpArchivo.ConError = Contenido.StartsWith("E") ? true : false;
            }




            tmpArchivo.Origen = RA.Origen != null ? RA.Origen : tmpArchivo.Origen;
            // The stored flag changes only when the reply carries a value; "1" sets it to true and
            // anything else sets it to false.
            if (RA.Justificado != null)
                tmpArchivo.Justificado = RA.Justificado == "1" ? true : false;

            // Finishes on an error, or once both reply names are present in this call. A customs
            // reply alone with no error leaves the record unfinished, so it is picked up again on
            // the next receive pass.
            if (tmpArchivo.ConError || (!String.IsNullOrEmpty(RC.ArchivoCaaaremNombre) && !String.IsNullOrEmpty(RA.ArchivoNombre)))
            {
                tmpArchivo.Porcentaje = 100;
                tmpArchivo.Finalizado = true;
            }

            // For avisos and recintof a customs reply alone finishes the record, whatever the
            // association reply holds.
            if (!String.IsNullOrEmpty(RA.ArchivoNombre) && (tmpArchivo.Tipo_archivo == "avisos" || tmpArchivo.Tipo_archivo == "recintof"))
            {
                tmpArchivo.Porcentaje = 100;
                tmpArchivo.Finalizado = true;
            }


            // The record is stored as an "update" XML document, the same route Recibir uses for
            // empty passes.
            TablaArchivos.xml(XML.CrearXML(tmpArchivo, "update"));
        }

        /// <summary>
        /// Writes Contenido, followed by a line terminator from WriteLine, to Ruta\Nombre and
        /// creates the folder when it is missing. It returns false after logging any failure. With
        /// Overwrite false, an existing file is left alone and the method still returns true; both
        /// callers in this class pass true.
        /// </summary>
        private static bool CrearArchivo(string Nombre, string Ruta, string Contenido, bool Overwrite = true)
        {
            // The path check comes first, so nothing is created, not even the folder, for a name
            // that escapes Ruta.
            if (!DentroDeRuta(Ruta, Nombre))
            {
                Log.Write(MethodInfo.GetCurrentMethod(), "Nombre de archivo fuera de la ruta de respuesta", Ruta + "\\" + Nombre);
                return false;
            }

            if (!Directory.Exists(Ruta))
            {
                try
                {
                    Directory.CreateDirectory(Ruta);
                }
                catch (Exception ex)
                {
                    while (ex.InnerException != null) { ex = ex.InnerException; }
                    Log.Write(MethodInfo.GetCurrentMethod(), ex.ToString(), Ruta);
                    return false;
                }

            }
            // Both write branches do the same thing; File.CreateText truncates an existing file
            // before writing.
            if (!File.Exists(Ruta + "\\" + Nombre))
            {
                try
                {
                    using (StreamWriter sw = File.CreateText(Ruta + "\\" + Nombre))
                    {
                        sw.WriteLine(Contenido);
                        sw.Close();
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    while (ex.InnerException != null) { ex = ex.InnerException; }
                    Log.Write(MethodInfo.GetCurrentMethod(), ex.ToString(), Ruta + "\\" + Nombre);
                    return false;
                }
            }
            else
            {
                if (Overwrite)
                {
                    try
                    {
                        using (StreamWriter sw = File.CreateText(Ruta + "\\" + Nombre))
                        {
                            sw.WriteLine(Contenido);
                            sw.Close();
                        }
                        return true;
                    }
                    catch (Exception ex)
                    {
                        while (ex.InnerException != null) { ex = ex.InnerException; }
                        Log.Write(MethodInfo.GetCurrentMethod(), ex.ToString(), Ruta + "\\" + Nombre);
                        return false;
                    }
                }
                else
                    return true;
            }
        }

        /// <summary>
        /// Resolves both paths and requires the file path to be longer than the folder path and to
        /// start with it plus a trailing "\", ignoring case. Example: Ruta "C:\r" with Nombre
        /// "..\a.txt" resolves to "C:\a.txt", which does not start with "C:\r\", so the result is
        /// false. The trailing "\" keeps "C:\r2\a" from matching "C:\r". An empty name resolves to
        /// the folder itself and fails the length test. Any exception from GetFullPath, such as for
        /// invalid characters, yields false.
        /// </summary>
        private static bool DentroDeRuta(string Ruta, string Nombre)
        {
            try
            {
                string baseCompleta = Path.GetFullPath((Ruta ?? "").TrimEnd('\\') + "\\");
                string archivoCompleto = Path.GetFullPath(Ruta + "\\" + Nombre);
                return archivoCompleto.Length > baseCompleta.Length
                    && archivoCompleto.StartsWith(baseCompleta, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
