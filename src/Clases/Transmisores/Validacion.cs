/*
 * Sends a file to setEvriRiaTransmisionBeta with the prevalidator key and reads the pipe-separated
 * reply. The first field is stored in Tipo_archivo. Codes 901 to 904 mark the file finished, store
 * it and report an error. Otherwise the second field becomes Aduana, and a non-empty Aduana stores
 * the record and reports success.
 */
using System;
using System.IO;
using GarvelixCore.Clases;
using GarvelixCore.GarvelixWS;
using FendaLia.Clases.Data;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Schema;
using GarvelixCore.Clases.DB;

namespace FendaLia.Clases.Transmisores
{
    public class Validacion
    {
        public static void Enviar(Archivo tmpArchivo)
        {
            garvelixm3 ws = new garvelixm3(WebServiceConfig.ServicioURL + WebServiceConfig.Token);

            String respText = "";

            tmpArchivo.clave_prevalidador = WebServiceConfig.prevalidador.ToString();
            String strContenido = "";
                // Null or empty content returns at once with an error notification: no call is
                // made and nothing is recorded.
                strContenido = FileStreams.getBase64ContenidoArchivo(tmpArchivo.Ruta.RutaOut + "\\" + tmpArchivo.Nombre_archivo);
                if (String.IsNullOrEmpty(strContenido))
                {
                    Notifications.Add(NotificationType.Error, "El archivo " + tmpArchivo.Ruta.RutaOut + "\\" + tmpArchivo.Nombre_archivo + " no existe o no se pudo leer su contenido");
                    return;
                }
            try
            {
                respText = ws.setEvriRiaTransmisionBeta(tmpArchivo.Nombre_archivo, strContenido, tmpArchivo.clave_prevalidador);
                // With at least one pipe the first field is taken, e.g. "abc|240" gives
                // Tipo_archivo "abc". A reply with no pipe, such as "903", is stored whole.
                String[] respTextArray = respText.Split('|');
                if (respTextArray.Length > 1)
                {
                    tmpArchivo.Tipo_archivo = respTextArray[0];
                }
                else
                {
                    tmpArchivo.Tipo_archivo = respText;
                }
            }
            catch (Exception e)
            {
                while (e.InnerException != null) e = e.InnerException;
                // After a failure respText stays "" and Tipo_archivo keeps its earlier value.
                // Unless that value is one of the codes below, Aduana ends up empty and nothing is
                // stored.
                Log.Write(MethodBase.GetCurrentMethod(), e.ToString(), "");
                Notifications.Add(NotificationType.Problem, "Error en servidor al enviar el archivo " + tmpArchivo.Nombre_archivo + ". " + e.Message);
            }
            String strConexion = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + DBInfo.EvriRia.Path + ";Jet OLEDB:Database Password = " + DBInfo.EvriRia.Password;
            Data.tblArchivos dbArchivos = new tblArchivos(strConexion);
            // Each code stores the file as finished but leaves Porcentaje unchanged. It then
            // returns before Aduana is set.
            switch (tmpArchivo.Tipo_archivo)
            {
                case "901":
                    //Finalizado
                    tmpArchivo.Finalizado = true;
                    dbArchivos.xml(XML.CrearXML(tmpArchivo, "insert"));

                    Notifications.Add(NotificationType.Error, "El archivo '" + tmpArchivo.Nombre_archivo + "' ya ha sido enviado previamente el día en curso");
                    return;
                case "902":
                    //Finalizado
                    tmpArchivo.Finalizado = true;
                    dbArchivos.xml(XML.CrearXML(tmpArchivo, "insert"));

                    Notifications.Add(NotificationType.Error, "El archivo '" + tmpArchivo.Nombre_archivo + "' contiene una patente que no esta dada de alta para el usuario en sesión");
                    return;
                case "903":
                    //Finalizado
                    tmpArchivo.Finalizado = true;
                    dbArchivos.xml(XML.CrearXML(tmpArchivo, "insert"));

                    Notifications.Add(NotificationType.Error, "La extensión del archivo '" + tmpArchivo.Nombre_archivo + "' no es del día juliano en curso");
                    return;
                case "904":
                    //Finalizado
                    tmpArchivo.Finalizado = true;
                    dbArchivos.xml(XML.CrearXML(tmpArchivo, "insert"));

                    Notifications.Add(NotificationType.Error, "Validación suspendida");
                    return;
            }
            // The same reply is split again: "abc|240" gives Aduana "240", a reply without a pipe
            // is copied whole, and "abc|" gives an empty Aduana.
            String[] respTextArray2 = respText.Split('|');
            if (respTextArray2.Length > 1)
            {
                tmpArchivo.Aduana = respTextArray2[1];
            }
            else
            {
                tmpArchivo.Aduana = respText;
            }
            // An empty Aduana, from an empty reply or an empty second field, ends the method with
            // no record and no notification. Finalizado is never set on this path.
            if (!String.IsNullOrEmpty(tmpArchivo.Aduana))
            {
                dbArchivos.xml(XML.CrearXML(tmpArchivo, "insert"));
                Notifications.Add(NotificationType.Success, "El archivo '" + tmpArchivo.Nombre_archivo + "' ha sido enviado");
            }
        }
    }
}
