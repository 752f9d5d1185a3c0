/*
 * Holds two helpers for the desktop client. Validaciones sorts files from an output folder by name
 * and decides whether each may be transmitted, and Mail sends an HTML e-mail through an SMTP host.
 * ValidoParaTransmitir runs its checks in a fixed order: already transmitted in the database, zero
 * length, Julian day in the name, AAA mode, image, PDF, then XML. It hands the name to a single
 * private validator, which for automatic transmission returns the matching AppConfig flag and
 * otherwise returns true. Mail fills From from the web service before it checks its fields, and it
 * reports problems through message boxes instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using GarvelixCore;
using GarvelixCore.GarvelixWS;
using GarvelixCore.Clases;
using GarvelixCore.Clases.DB;
using System.Xml;
using System.Xml.Schema;
using System.Net.Mail;
using System.Windows.Forms;
using FendaLia.Clases.Data;

namespace FendaLia.Clases
{
    
    public class Validaciones
    {
        /// <summary>
        /// Returns one entry per schema error or warning, each formatted with its line and
        /// position; an empty list means the file passed. A file that is not well-formed makes
        /// LoadXml throw before validation starts, so the caller gets an exception instead of a
        /// list.
        /// </summary>
        public static List<string> ValidarXML_COVE(string FileName)
        {
            List<string> erroresXML_COVE = new List<string> ();

            string strData = System.IO.File.ReadAllText(FileName);
            // The schema is read from Resources under the executable's folder, so it must be
            // deployed with the application.
            string StrRoot = Application.StartupPath + @"\Resources\Esquema.xsd";

			XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities while parsing.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(strData);

			XmlReaderSettings settings = new XmlReaderSettings();
            settings.CloseInput = true;

            
            // Because a handler is attached, validation problems are passed here instead of being
            // thrown, so reading goes on and every problem is collected.
            settings.ValidationEventHandler += (s, e) =>
            {
                    if (e.Severity == XmlSeverityType.Error || e.Severity == XmlSeverityType.Warning)
                    {
                        erroresXML_COVE.Add(string.Format("Line: {0}, Position: {1} \"{2}\"",
                        e.Exception.LineNumber, e.Exception.LinePosition, e.Exception.Message));                        
                    }
            };
            
            settings.ValidationType = ValidationType.Schema;
            // A null target namespace makes the schema set use the namespace declared inside the
            // schema file itself.
            settings.Schemas.Add(null,StrRoot);
            settings.ValidationFlags = XmlSchemaValidationFlags.ProcessInlineSchema | XmlSchemaValidationFlags.ProcessSchemaLocation
            | XmlSchemaValidationFlags.ReportValidationWarnings | XmlSchemaValidationFlags.ProcessIdentityConstraints;

            StringReader tempReader = new StringReader(strData);
            // Validation happens only as the reader advances, so the empty loop reads to the end
            // of the document to drive it.
            using (XmlReader xhtmlReader = XmlReader.Create(tempReader, settings))
                while (xhtmlReader.Read()) { }

            return erroresXML_COVE;
        }

        public static void SetTipoArchivo(ref FendaLia.Clases.Data.Archivo tmpArchivo)
        {
            string extension = Path.GetExtension(tmpArchivo.Nombre_archivo).Replace(".","").ToLower();
            
            // Order matters, because the first entry found anywhere in the lower-cased name wins,
            // not only at its end. For "x.r1ped" the first match is "ped", giving Trafico/ped. For
            // "a.pdf.xml" it is "pdf", giving COVE/pdf.
            List<string> extensiones = new List<string> (new string[] { "pdf", "cove", "ped", "muf", "r1ped", "pedcom", "r1pedcom", "cc", "r1cc", "ban", "sag", "aviso", "bod", "noped", "con", "recf", "aes", "jpeg", "jpg", "jpe", "png", "gif", "bmp", "xml"  });
            
            foreach (string ext in extensiones)
            {
                if (tmpArchivo.Nombre_archivo.ToLower().IndexOf(ext) != -1)
                {
                    switch (ext)
                    {
                        case "cove":
                            tmpArchivo.Tipo_archivo="COVE";
                            tmpArchivo.SubTipo="COVE";
                            break;
                        case "pdf":
                            tmpArchivo.Tipo_archivo="COVE";
                            tmpArchivo.SubTipo="pdf";
                            break;
                        case "jpeg":
                            tmpArchivo.Tipo_archivo="Imagen";
                            tmpArchivo.SubTipo="img";
                            break;
                        case "jpg":
                            tmpArchivo.Tipo_archivo="Imagen";
                            tmpArchivo.SubTipo="img";
                            break;
                        case "jpe":
                            tmpArchivo.Tipo_archivo="Imagen";
                            tmpArchivo.SubTipo="img";
                            break;
                        case "png":
                            tmpArchivo.Tipo_archivo="Imagen";
                            tmpArchivo.SubTipo="img";
                            break;
                        case "gif":
                            tmpArchivo.Tipo_archivo="Imagen";
                            tmpArchivo.SubTipo="img";
                            break;
                        case "bmp":
                            tmpArchivo.Tipo_archivo="Imagen";
                            tmpArchivo.SubTipo="img";
                            break;
                        case "ped":
                            tmpArchivo.Tipo_archivo="Trafico";
                            tmpArchivo.SubTipo = "ped";
                            break;
                        case "con":
                            tmpArchivo.Tipo_archivo="Trafico";
                            tmpArchivo.SubTipo = "con";
                            break;
                        case "xml":
                            tmpArchivo.Tipo_archivo="Trafico";
                            tmpArchivo.SubTipo = ext;
                            break;
                    }
                    // Leaves the loop after the first entry found, whether or not the switch
                    // handled it. For "abc.muf" the match "muf" has no case, so both fields keep
                    // their previous values.
                    break;
                }
            }
        }

        /// <summary>
        /// Returns true only if the file is not recorded as transmitted for its name, year and
        /// route, is not empty, and passes the one validator its name selects. The checks run in
        /// order and the first one that decides returns.
        /// </summary>
        public static bool ValidoParaTransmitir(FendaLia.Clases.Data.Archivo tmpArchivo, TipoTransmision tipoTransmision)
        {
            //VALIDO QUE EL ARCHIVO TENGA TAMAÑO
            //NOTA: SIN ESTA VALIDACIÓN SE INTENTA LEER EL ARCHIVO Y AL NO PODER LEERLO POR ESTAR VACÍO O ESTAR BLOQUEADO SE ENTRA A UN LOOP INFINITO
            //      QUE NO PERMITE CONTINUAR CON EL PROCESO (HE TENIDO FUERZA RUDA EN MI SERVIDOR Y ESTA ES LA ÚNICA VALIDACIÓN QUE ME HA PERMITIDO EVITAR ESTE PROBLEMA)

            tblArchivos tArchivos = new tblArchivos(DBInfo.EvriRiaConnectionString);
            string rutaYNombreArchivo = tmpArchivo.Ruta.RutaOut + "\\" + tmpArchivo.Nombre_archivo;
            // Checked before the file is opened, so an already transmitted file is rejected
            // without touching the disk.
            if (tArchivos.Transmitido(tmpArchivo.Nombre_archivo, tmpArchivo.Año, tmpArchivo.IdRuta))
                return false;
            // FileInfo.Length throws FileNotFoundException when the file does not exist.
            FileInfo fi = new FileInfo(rutaYNombreArchivo);
            if (fi.Length == 0)
            {
                Notifications.Add(NotificationType.Asterisk, "No se pudo leer el archivo '" + fi.FullName + "'. El archivo pudiera estar bloqueado o vacío." +
                    "Favor de actualizar la lista de archivos o revisar que el archivo no está vacío.");
                return false;
            }

            if (tmpArchivo.Nombre_archivo == "" && tmpArchivo.Dia_juliano == "0")
                return false;

            // Validators receive true only for automatic transmission, and for any other type they
            // accept the file whatever the AppConfig flags say. The next test searches only from
            // the third-last character, so the Julian day must sit in the last three characters of
            // the name, e.g. "m1234567.488" with day "488".
            bool transmition = tipoTransmision == TipoTransmision.Automatico ? true : false;

            //VALIDO SI EL NOMBRE DEL ARCHIVO CONTIENE EL DÍA CORRESPONDIENTE PARA LUEGO VALIDAR LOS BITS (m,n,e,d,x,s)

            if (tmpArchivo.Nombre_archivo.ToLower().IndexOf(tmpArchivo.Dia_juliano, tmpArchivo.Nombre_archivo.Length - 3) != -1)
                return ValidarArchivoValidación(tmpArchivo.Nombre_archivo, transmition);

            //VERIFICO SI ES MÓDULO AAA, SI POR RARO ACCIDENTE ESTÁ APUNTANTO A UN WS AAA NO SE PERMITIRÁ LA TRANSMISION
            if (WebServiceConfig.EsAAA)
            {
               // This runs after the Julian-day test, so in AAA mode only image, PDF and XML files
               // are refused here.
               return false;
            }

            //VALIDO SI EL ARCHIVO ES DE IMAGEN (SEA EL TIPO DE EXTENSIÓN QUE FUERE)
            List<string> TiposImagenes = new List<string>(new string[] { "jpeg", "jpg", "jpe", "png", "gif", "bmp" });
            // Looks for the extension anywhere in the name, and does so before the PDF and XML
            // tests, so a name containing both "png" and "pdf" is treated as an image.
            foreach (string ext in TiposImagenes)
            {
                if (tmpArchivo.Nombre_archivo.ToLower().IndexOf(ext) != -1)
                {
                    // Sets SubTipo on the passed object as a side effect of validating it.
                    tmpArchivo.SubTipo = "img";
                    return ValidarArchivoImagen(tmpArchivo.Nombre_archivo, transmition);
                }
            }

            //VALIDO SI EL ARCHIVO CUMPLE CON LAS CONVENCIONES PARA SER CONSIDERADO COMO ARCHIVO COVE
            if (tmpArchivo.Nombre_archivo.ToLower().IndexOf("pdf") != -1)
            {
                tmpArchivo.SubTipo = "pdf";
                return ValidarArchivoCOVE_PDF(tmpArchivo.Nombre_archivo, transmition);
            }

            // Uses the Tipo_archivo already stored on the object; ValidarArchivoXML accepts only
            // "Digitalizacion", "COVE" or "Trafico".
            if (tmpArchivo.Nombre_archivo.ToLower().IndexOf("xml") != -1)
                return ValidarArchivoXML(tmpArchivo.Tipo_archivo, tmpArchivo.Ruta.RutaOut + "\\" + tmpArchivo.Nombre_archivo, transmition);
            
            // No test matched, so the file is not transmitted.
            return false;
        }

        /// <summary>
        /// Chooses the AppConfig flag from the first letter of the name, and for 'e' also from the
        /// second. "eb…" uses Archivos_EB, "ea…" uses Archivos_EA, and any other "e…" uses
        /// Archivos_e. An unknown first letter gives false in every mode.
        /// </summary>
        private static bool ValidarArchivoValidación(string NombreArchivo, bool Transmision)
        {
            switch (NombreArchivo.ToLower().ToCharArray()[0])
            {
                case 'm':
                    // With Transmision false this is always true, and with true it equals the
                    // flag. For example, Archivos_m false with automatic transmission gives false.
                    return (AppConfig.Archivos_m & Transmision) || Transmision == false;
                case 'n':
                    return (AppConfig.Archivos_n & Transmision) || Transmision == false;
                case 'e':
                    switch (NombreArchivo.ToLower().ToCharArray()[1])
                    { 
                        case 'b':
                            return (AppConfig.Archivos_EB & Transmision) || Transmision == false;
                        case 'a':
                            return (AppConfig.Archivos_EA & Transmision) || Transmision == false;
                        default:
                            return (AppConfig.Archivos_e & Transmision) || Transmision == false;                            
                    }
                case 'd':
                    return (AppConfig.Archivos_d & Transmision) || Transmision == false;
                case 'x':
                    return (AppConfig.Archivos_x & Transmision) || Transmision == false;
                case 's':
                    return (AppConfig.Archivos_s & Transmision) || Transmision == false;
                default:
                    return false;
            }            
        }

        private static bool ValidarArchivoXML(string TipoArchivo, string RutaNombreArchivo, bool Transmision)
        {
            // The file must parse as XML before its type is considered; any other type, or a
            // malformed file, ends in false.
            if (XML.IsWellFormedXml(RutaNombreArchivo))
            {
                switch (TipoArchivo)
                { 
                    // Both types share the COVE flag.
                    case "Digitalizacion":
                    case "COVE":
                        return (AppConfig.Archivos_COVE & Transmision) || Transmision == false;
                    case "Trafico":
                        return (AppConfig.Archivos_Trafico & Transmision) || Transmision == false;
                        
                }
                
            }

            return false;
        }

        /// <summary>
        /// Requires at least 18 characters, then reads fixed fields: four characters at 0, three at
        /// 5 and seven at 9, skipping the characters at 4 and 8 without checking them. For example,
        /// "1207 488 0000063.pdf" has 20 characters and yields 1207, 488 and 0000063.
        /// </summary>
        private static bool ValidarArchivoCOVE_PDF(string NombreArchivo, bool Transmision)
        {
            if (NombreArchivo.Length < 18)
                return false;

            string Anho = NombreArchivo.Substring(0, 4);
            string DiaJuliano = NombreArchivo.Substring(5, 3);
            string Secuencia = NombreArchivo.Substring(9, 7);

            if (Anho.Length != 4)
                return false;
            
            if (DiaJuliano.Length != 3)
                return false;
            
            if (Secuencia.Length != 7)
                return false;

            return (AppConfig.Archivos_COVE & Transmision) || Transmision == false;
        }

        /// <summary>
        /// The minimum of 16 is exactly where the seven-character field that starts at 9 ends; the
        /// example above yields "1207", "488" and "0000063".
        /// </summary>
        private static bool ValidarArchivoImagen(string NombreArchivo, bool Transmision)
        {
            //1207 488 0000063Abc.doc
            if (NombreArchivo.Length < 16)
                return false;

            string Anho = NombreArchivo.Substring(0, 4);
            string DiaJuliano = NombreArchivo.Substring(5, 3);
            string Secuencia = NombreArchivo.Substring(9, 7);

            if (Anho.Length != 4)
                return false;

            if (DiaJuliano.Length != 3)
                return false;

            if (Secuencia.Length != 7)
                return false;

            return (AppConfig.Archivos_Imagen & Transmision) || Transmision == false;
        }
    }

    public class Mail
    {
        #region Atributos públicos

        public string To
        {
            get { return to; }
            set { to = value; }
        }
        public string From
        {
            get { return from; }
            set { from = value; }
        }
        public string Subject
        {
            get { return subject; }
            set { subject = value; }
        }
        public string Body
        {
            get { return body; }
            set { body = value; }
        }
        /// <summary>
        /// Holds the SMTP host name that SendMessage passes to System.Net.Mail.SmtpClient, not a
        /// client object.
        /// </summary>
        public string SmtpClient
        {
            get { return smtpClient; }
            set { smtpClient = value; }
        }

        #endregion

        #region Atributos privados

        private string to = "";
        private string from = "";
        private string subject = "";
        private string body = "";
        private string smtpClient = "";
        private string userToken = "";

        #endregion

        #region Constructores
        
        /// <summary>
        /// Starts Body with the HTML prologue and the opening DIV and FONT tags. Callers append
        /// their content to Body, and SendMessage adds the closing tags, so Body is never empty
        /// unless a caller replaces it.
        /// </summary>
        public Mail()
        {
            Body = "<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.0 Transitional//EN\">";
            Body += "<HTML><HEAD><META http-equiv=Content-Type content=\"text/html; charset=UTF-8\">";
            Body += "</HEAD><BODY><DIV><FONT face=Arial size=2>";
        }

        #endregion

        #region Metodos públicos

        /// <summary>
        /// Fetches the sender, validates, builds the message and sends it. Returns true only when
        /// Send completes without an exception.
        /// </summary>
        public bool SendMessage()
        {
            // Runs before validation and replaces From, so any From set by the caller is
            // overwritten by the web service value or by the user's input.
            if (!GetUserEmail())
            {
                MessageBox.Show("No se pudo enviar el mensaje","No se pudo enviar el mensaje", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            if (InputValidation())
            {
                var message = new MailMessage();
                // The argument is the SmtpClient string property, used as the host; the local
                // variable hides the private field of the same name inside this method.
                SmtpClient smtpClient = new SmtpClient(SmtpClient);

                message.IsBodyHtml = true;
                message.BodyEncoding = Encoding.UTF8;

                message.Subject = Subject;
                try
                {
                    // Add and MailAddress throw FormatException on a malformed address; the user
                    // sees it and the send is cancelled.
                    message.To.Add(To);
                    message.From = new MailAddress(From);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }

                message.Body = Body;
                // The closing tags are added only to the message, so Body keeps its open tags and
                // repeated calls do not stack closing tags.
                message.Body += "</FONT></DIV></BODY></HTML>";
                try
                {
                    smtpClient.Send(message);
                    return true;
                }
                catch (System.Exception ex)
                {
                    // Shows the inner exception as well, and reports false instead of rethrowing.
                    MessageBox.Show("Error inesparado al tratar de enviar mensaje | " + ex.Message + "  " + ex.InnerException, "Error inesparado", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }

            }
            return false;
        }
        #endregion

        #region Metodos privados
        /// <summary>
        /// Checks the fields in order and stops at the first failure, with a message box. A missing
        /// subject only asks the user, and answering Yes lets the send go on.
        /// </summary>
        private bool InputValidation()
        {
            if (To == "")
            {
                MessageBox.Show("No se ha establecido el correo electrónico destino (To)", "Correo electrónico destino", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }

            if (Subject == "")
                if (DialogResult.No == MessageBox.Show("El mensaje no contiene asunto, ¿desea enviar el mensaje?", "El mensaje no contiene asunto", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                    return false;
            
            if (From == "")
            {
                MessageBox.Show("No se ha establecido el correo electrónico origen (From)", "Correo electrónico origen", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }

            if (SmtpClient == "")
            {
                MessageBox.Show("No se ha establecido el cliente SMTP", "No se ha establecido el cliente SMTP", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }

            if (Body == "")
            {
                MessageBox.Show("El mensaje no debe ir vacío", "Mensaje vacío", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Asks the web service for the user's address, and any exception gives false. An empty
        /// answer opens an InputBox that writes straight into the from field. Cancel gives false,
        /// while OK with blank text returns true and leaves From empty for InputValidation to
        /// reject.
        /// </summary>
        private bool GetUserEmail()
        {
            // The service address is the configured URL with the token appended, and the same
            // token is passed again to the call.
            garvelixm3 garvelixWS = new garvelixm3(WebServiceConfig.ServicioURL + WebServiceConfig.Token);
            try
            {
                From = garvelixWS.getUsuarioEmail(WebServiceConfig.Token);
            }
            catch (Exception)
            {
                return false;
            }
            if (String.IsNullOrEmpty(From))
				if (!(InputBox.Show("Correo electrónico", "Por favor, ingresa tu correo electrónico", ref from) == DialogResult.OK))
                    return false;

            return true;
        }
        #endregion
    }



    
}
