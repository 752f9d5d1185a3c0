/*
 * Stamps and cancels XML invoices through a remote SOAP service from a WinForms screen. The
 * constructor copies folder, certificate, key and requester settings from AppConfig, chooses demo
 * or configured endpoints, and wires one BackgroundWorker for stamping and one for cancelling.
 * Stamping takes the FileInfo items selected in the file list, validates each against a schema,
 * skips files whose MD5 is already stored in the Facturas table, sends the rest, then stores the
 * result and writes the stamped XML. Cancelling takes UUIDs from the selected grid rows. Both
 * workers report through the shared Notifications event, whose handler marshals entries into
 * lstNotificaciones, and each completion handler re-enables the buttons and reloads the grid from
 * the database.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Windows.Forms;
using System.Xml.XPath;
using FendaLia.Clases;
using FendaLia.Clases.Data;
using FendaLia.Finkok;
using FendaLia.Finkok.Timbrado;
using FendaLia.Finkok.Cancelacion;
using GarvelixCore.Clases;
using GarvelixCore.Clases.DB;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Crypto.Parameters;

namespace FendaLia.TFD
{
    public partial class frmTFD : Form
    {

        /// <summary>
        /// User name sent with every stamp, cancel and receipt request, together with Contraseña,
        /// which the constructor picks depending on whether a debugger is attached.
        /// </summary>
        private string _usuario;
        private string Usuario
        {
            get { return _usuario; }
            set { _usuario = value; }
        }

        private string _contraseña;
        private string Contraseña
        {
            get { return _contraseña; }
            set { _contraseña = value; }
        }


        /// <summary>
        /// Base window caption; getArchivosXML appends the folder being listed to it.
        /// </summary>
        private string _formText;
        private string FormText
        {
            get { return _formText; }
            set { _formText = value; }
        }

        /// <summary>
        /// Folder scanned for unstamped XML files; starts from AppConfig.TFDOut and is replaced
        /// when the user picks another folder.
        /// </summary>
        private string _carpetaTFDOut;
        private string CarpetaTFDOut
        {
            get { return _carpetaTFDOut; }
            set { _carpetaTFDOut = value; }
        }


        /// <summary>
        /// Folder that receives stamped copies, named "tfd_" plus the original file name, when
        /// UpdateFile is false.
        /// </summary>
        private string _carpetaTFDIn;
        private string CarpetaTFDIn
        {
            get { return _carpetaTFDIn; }
            set { _carpetaTFDIn = value; }
        }


        /// <summary>
        /// Path of the .cer file whose bytes go into each cancel request; btnCancelarTFD_Click
        /// checks that it is set and exists before starting.
        /// </summary>
        private string _cerFilePath;
        private string CerFilePath
        {
            get { return _cerFilePath; }
            set { _cerFilePath = value; }
        }

        /// <summary>
        /// Path of the .key file sent with cancel requests and decrypted by button1_Click.
        /// </summary>
        private string _keyFilePath;
        private string KeyFilePath
        {
            get { return _keyFilePath; }
            set { _keyFilePath = value; }
        }

        /// <summary>
        /// Password used by button1_Click to decrypt the .key file.
        /// </summary>
        private string _pk_Password;
        private string PK_Password
        {
            get { return _pk_Password; }
            set { _pk_Password = value; }
        }


        /// <summary>
        /// RFC sent as taxpayer_id in cancel and receipt requests.
        /// </summary>
        private string _rfcSolicitante;
        private string RFC_Solicitante
        {
            get { return _rfcSolicitante; }
            set { _rfcSolicitante = value; }
        }

        /// <summary>
        /// When true, a stamped result overwrites the source XML; when false, it is written to
        /// CarpetaTFDIn with a "tfd_" prefix.
        /// </summary>
        private bool _updateFile;
        private bool UpdateFile
        {
            get { return _updateFile; }
            set { _updateFile = value; }
        }



        /// <summary>
        /// Filled by ValidarXML and settings_ValidationEventHandler, then read by StampBW_DoWork.
        /// One list is reused for every file, so it only holds the errors of the file validated
        /// last.
        /// </summary>
        private List<string> _listaErroresValidacionXML;
        private List<string> ListaErroresValidacionXML
        {
            get { return _listaErroresValidacionXML; }
            set { _listaErroresValidacionXML = value; }
        }

        /// <summary>
        /// Text log of exception messages, cancellations and already-cancelled UUIDs; cleared at
        /// the start of each stamp or cancel run.
        /// </summary>
        private List<string> _eventLog;
        private List<string> EventLog
        {
            get { return _eventLog; }
            set { _eventLog = value; }
        }


        /// <summary>
        /// SOAP proxy for stamping; its Url is set in the constructor.
        /// </summary>
        private StampSOAP _servicioStamp;
        private StampSOAP ServicioStamp
        {
            get { return _servicioStamp; }
            set { _servicioStamp = value; }
        }


        /// <summary>
        /// SOAP proxy for cancellation and receipt lookups; its Url is set in the constructor.
        /// </summary>
        private CancelSOAP _servicioCancel;
        private CancelSOAP ServicioCancel
        {
            get { return _servicioCancel; }
            set { _servicioCancel = value; }
        }


        /// <summary>
        /// Single database manager shared by the UI-thread grid reloads and by both worker threads.
        /// </summary>
        private dbManager _conexion;
        private dbManager Conexion
        {
            get { return _conexion; }
            set { _conexion = value; }
        }

        /// <summary>
        /// Runs StampBW_DoWork; btnTimbrarFactura_Click only starts it when it is not busy, so at
        /// most one stamp run exists at a time.
        /// </summary>
        private BackgroundWorker _stampBW;
        private BackgroundWorker StampBW
        {
            get { return _stampBW; }
            set { _stampBW = value; }
        }


        /// <summary>
        /// Runs CancelBW_DoWork; btnCancelarTFD_Click only starts it when it is not busy.
        /// </summary>
        private BackgroundWorker _cancelBW;
        private BackgroundWorker CancelBW
        {
            get { return _cancelBW; }
            set { _cancelBW = value; }
        }

        /// <summary>
        /// Settings are read only here, so changes made to AppConfig while the form is open take
        /// effect only when it is created again.
        /// </summary>
        public frmTFD()
        {
            InitializeComponent();
            FormText = "Timbre Fiscal Digital (TFD)";
            CarpetaTFDOut = AppConfig.TFDOut;
            CarpetaTFDIn = AppConfig.TFDIn;
            KeyFilePath = AppConfig.TFD_KeyFilePath;
            CerFilePath = AppConfig.TFD_CerFilePath;
            Usuario = "usuario@timbrado.example";
            PK_Password = AppConfig.PKPassword;
            RFC_Solicitante = AppConfig.TFD_RFCSolicitante;
            UpdateFile = AppConfig.TFD_UpdateFile;
            // Subscribes to the shared Notifications event. Its handler writes into
            // lstNotificaciones, so it lets go when the form closes.
            Notifications.AddNotification += new EventHandler<NotificationEventArgs>(this.Notifications_AddNotification_TFD);
            this.FormClosed += (s, ev) => Notifications.AddNotification -= this.Notifications_AddNotification_TFD;
            ListaErroresValidacionXML = new List<string>();
            EventLog = new List<string>();
            Conexion = new dbManager(DBInfo.EvriRiaConnectionString);

            // RunWorkerCompleted handlers run on the UI thread, which lets them restore the cursor
            // and buttons directly.
            StampBW = new BackgroundWorker();
            StampBW.DoWork += new DoWorkEventHandler(StampBW_DoWork);
            StampBW.RunWorkerCompleted += new RunWorkerCompletedEventHandler(StampBW_RunWorkerCompleted);
            StampBW.WorkerSupportsCancellation = true;

            CancelBW = new BackgroundWorker();
            CancelBW.DoWork += new DoWorkEventHandler(CancelBW_DoWork);
            CancelBW.RunWorkerCompleted += new RunWorkerCompletedEventHandler(CancelBW_RunWorkerCompleted);
            CancelBW.WorkerSupportsCancellation = true;

            ServicioStamp = new StampSOAP();
            ServicioCancel = new CancelSOAP();

            // With a debugger attached, both proxies point at the demo endpoints and use the demo
            // password; otherwise the URLs come from the application settings.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                Contraseña = "<FINKOK_DEMO_PASSWORD>";
                ServicioStamp.Url = "http://demo-facturacion.finkok.com/servicios/soap/stamp.wsdl";
                ServicioCancel.Url = "http://demo-facturacion.finkok.com/servicios/soap/cancel.wsdl";
            }
            else
            {
                Contraseña = "<FINKOK_PASSWORD>";
                ServicioStamp.Url = Properties.Settings.Default.EvriRia_Finkok_Timbrado_StampSOAP;
                ServicioCancel.Url = Properties.Settings.Default.EvriRia_Finkok_Cancelacion_CancelSOAP;
            }
        }

        /// <summary>
        /// Checks the AppConfig folders, which the constructor copied into the properties. If
        /// either is empty, both button groups are disabled and nothing is listed, so the form
        /// stays inert until it is reopened after the paths are set.
        /// </summary>
        private void frmTFD_Load(object sender, EventArgs e)
        {
            
            if (AppConfig.TFDOut == "" || AppConfig.TFDIn == "")
            {
                MessageBox.Show("No hay rutas configuradas, por favor, ingrese las rutas en el menú opciones en la pantalla TFD");
                buttonGroupAcciones.Enabled = false;
                buttonGroupListaFacturas.Enabled = false;
                return;
            }
            // Fills the file list first, then the grid of stored invoices.
            getArchivosXML();
            getFacturas();

            tblFacturacion fac = new tblFacturacion(DBInfo.EvriRiaConnectionString);
        }

        /// <summary>
        /// The dialog result is not checked. On cancel, SelectedPath keeps its previous value,
        /// which is empty on first use, and getArchivosXML ignores an empty path and leaves the old
        /// list in place.
        /// </summary>
        private void btnBuscarCarpeta_Click(object sender, EventArgs e)
        {
            folderBrowserDialog1.ShowDialog();
            CarpetaTFDOut = folderBrowserDialog1.SelectedPath;
            getArchivosXML();
        }

        private void btnActualizarLista_Click(object sender, EventArgs e)
        {
            getArchivosXML();
        }

        /// <summary>
        /// A click during an active run is ignored. The buttons stay disabled and the wait cursor
        /// shown until StampBW_RunWorkerCompleted restores them. Items are FileInfo because
        /// getArchivosXML binds a FileInfo array. An empty selection starts a run with no files,
        /// which only reloads the grid.
        /// </summary>
        private void btnTimbrarFactura_Click(object sender, EventArgs e)
        {

            if (!StampBW.IsBusy)
            {
                Cursor = Cursors.WaitCursor;
                buttonGroupListaFacturas.Enabled = false;
                buttonGroupAcciones.Enabled = false;
                List<string> RutasArchivos = new List<string>();
                foreach (FileInfo fil in lstFacturas.SelectedItems)
                {
                    RutasArchivos.Add(fil.FullName);
                }
                EventLog.Clear();
                StampBW.RunWorkerAsync(RutasArchivos);
            }

        }

        /// <summary>
        /// Config strings and file existence are checked before any work. Each failure shows a
        /// warning and returns with the buttons still enabled.
        /// </summary>
        private void btnCancelarTFD_Click(object sender, EventArgs e)
        {
            if (CerFilePath == "")
            {
                MessageBox.Show("Por favor, ingresa la ruta del archivo cer en 'Configuración - TFD'", "Falta la ruta de archivo cer", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (KeyFilePath == "")
            {
                MessageBox.Show("Por favor, ingresa la ruta del archivo key en 'Configuración - TFD'", "Falta la ruta de archivo key", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (RFC_Solicitante == "")
            {
                MessageBox.Show("Por favor, ingresa el RFC del solicitante en 'Configuración - TFD'", "Falta RFC del solicitante", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }


            if (!File.Exists(CerFilePath))
            {
                MessageBox.Show("El archivo '" + CerFilePath + "' no existe", "El archivo cer no existe", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (!File.Exists(KeyFilePath))
            {
                MessageBox.Show("El archivo '" + KeyFilePath + "' no existe", "El archivo cer no existe", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // A click while a cancel run is active is ignored.
            if (!CancelBW.IsBusy)
            {
                Cursor = Cursors.WaitCursor;
                buttonGroupListaFacturas.Enabled = false;
                buttonGroupAcciones.Enabled = false;
                List<string> RutasArchivos = new List<string>();
                // "UUID" is the column alias from getFacturas. Empty cells are skipped, including
                // database NULLs, because DBNull.ToString() returns an empty string. The list
                // holds UUIDs despite its name.
                foreach (DataGridViewRow row in dataGridView1.SelectedRows)
                {
                    if(row.Cells["UUID"].Value.ToString() != "")
                       RutasArchivos.Add(row.Cells["UUID"].Value.ToString());
                }
                EventLog.Clear();
                CancelBW.RunWorkerAsync(RutasArchivos);
            }

        }

        /// <summary>
        /// Runs on a worker thread and handles the files one by one. A failure in one file is
        /// reported and the loop moves on, except for exceptions outside the inner try, which end
        /// the run and reach StampBW_RunWorkerCompleted through e.Error.
        /// </summary>
        private void StampBW_DoWork(object sender, DoWorkEventArgs e)
        {
            List<string> RutasArchivos = (List<string>)e.Argument;

            foreach (string RutaArchivo in RutasArchivos)
            {
                // Cancellation is checked before each file, so the file already in progress is
                // finished first.
                if (StampBW.CancellationPending)
                {
                    e.Cancel = true;
                    EventLog.Add("Operación cancelada");
                    return;
                }

                // ValidarXML refills the shared ListaErroresValidacionXML, so the count below
                // reflects only the current file. A file that cannot be read or is not well-formed
                // XML counts as one validation error.
                try
                {
                    ValidarXML(RutaArchivo);
                }
                catch (Exception ex)
                {
                    ListaErroresValidacionXML.Add(ex.Message);
                }

                if (ListaErroresValidacionXML.Count == 0)
                {
                    // The MD5 of the file bytes identifies a file that was already stamped. A
                    // duplicate only produces an Info notice.
                    string md5 = GetMD5HashFromFile(RutaArchivo);
                    if (!ExisteArchivo(md5))
                    {
                        stamp request = new stamp();
                        request.username = Usuario;
                        request.password = Contraseña;
                        request.xml = FileStreams.getByteArrayContenidoArchivo(RutaArchivo);

                        //Variable donde se guarda el Webservice
                        stampResponse response = new stampResponse();

                        //Try - catch para guardar el webservice de respuesta          
                        try
                        {

                            response = ServicioStamp.stamp(request);
                            AcuseRecepcionCFDI respuestaWebServicio = response.stampResult;

                            // An empty incidence list means the service returned a stamped
                            // document.
                            if (respuestaWebServicio.Incidencias.Length == 0)
                            {
                                //El Xml se timbro corectamente...
                                string FechaTimbrado = DateTime.Parse(respuestaWebServicio.Fecha).ToString("yyyy-MM-dd HH:mm:ss");
                                string FechaCreado = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                // Stores status '000' with no incidences, the file name without
                                // its folder, and the MD5, which is hex text and needs no
                                // escaping. The stored MD5 is the hash of the unstamped bytes.
                                string SQLTimbrado = "INSERT INTO Facturas (TFD_FechaTimbrado,TFD_UUID,TFD_noCertificadoSAT,TFD_selloSAT," +
                                                     "TFD_statusCode,TFD_statusCodeDesc,TFD_conIncidencias,TFD_incidencias,XML,NombreArchivo,MD5) " +
                                                     "VALUES ('" + FechaTimbrado + "','" + EscaparSQL(respuestaWebServicio.UUID) + "','" + EscaparSQL(respuestaWebServicio.NoCertificadoSAT) + "','"
                                                     + EscaparSQL(respuestaWebServicio.SatSeal) + "','000','" + EscaparSQL(respuestaWebServicio.CodEstatus) + "',false,'','"+
                                                     EscaparSQL(respuestaWebServicio.xml) + "','" + EscaparSQL(Path.GetFileName(RutaArchivo)) + "','" + md5 + "')";
                                Response resp = Conexion.Query(SQLTimbrado);
                                // If overwritten, the source file now hashes differently from the
                                // MD5 just stored.
                                if (UpdateFile)
                                {
                                    File.WriteAllText(RutaArchivo, respuestaWebServicio.xml);
                                }
                                else
                                {
                                    // Example: source C:\facturas\a.xml with CarpetaTFDIn C:\out
                                    // gives C:\out\tfd_a.xml. The "tfd_" prefix is what
                                    // getArchivosXML filters out.
                                    string RutaSalida = CarpetaTFDIn + "\\tfd_" + Path.GetFileName(RutaArchivo);
                                    File.WriteAllText(RutaSalida, respuestaWebServicio.xml);
                                }
                                // The stamped XML is written even when its row could not be stored, so
                                // the stamp is kept; the failed insert is reported instead of success.
                                if (resp.Error)
                                    Notifications.Add(NotificationType.Error, Path.GetFileName(RutaArchivo) + " : no se pudo guardar el timbre " + respuestaWebServicio.UUID + " en la base de datos. " + resp.Mensaje);
                                else
                                    Notifications.Add(NotificationType.Info, Path.GetFileName(RutaArchivo) + " : " + respuestaWebServicio.CodEstatus);
                            }
                            else
                            {
                                string respuesta = "";
                                // Each incidence message is raised as Info, which
                                // Notifications_AddNotification_TFD shows only to the support
                                // user.
                                foreach (Incidencia inc in respuestaWebServicio.Incidencias)
                                {
                                    respuesta = "CodigoError: " + inc.CodigoError + "\r\n" +
                                                 "FechaRegistro: " + inc.FechaRegistro + "\r\n" +
                                                 "IdIncidencia: " + inc.IdIncidencia + "\r\n" +
                                                 "MensajeIncidencia: " + inc.MensajeIncidencia + "\r\n" +
                                                 "NoCertificadoPac: " + inc.NoCertificadoPac + "\r\n" +
                                                 "RfcEmisor: " + inc.RfcEmisor + "\r\n" +
                                                 "Uuid: " + inc.Uuid + "\r\n" +
                                                 "WorkProcessId: " + inc.WorkProcessId;
                                    Notifications.Add(NotificationType.Info, inc.MensajeIncidencia);
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            // Any failure of the call, the date parse, the insert or the file
                            // write lands here. The message goes to EventLog and Log, and the loop
                            // continues with the next file.
                            EventLog.Add(ex.Message);
                            Log.Write(System.Reflection.MethodBase.GetCurrentMethod(), ex.ToString(), "");
                        }
                    }
                    else
                    {
                        Notifications.Add(NotificationType.Info, "El archivo '" + RutaArchivo + "' ya cuenta con timbre.");
                    }
                }
                else
                {
                    // Example: a.xml gets a.err beside it, with one formatted error per line. An
                    // exception while writing it ends the run through e.Error.
                    string pathErreLog = Path.ChangeExtension(RutaArchivo, "err");
                    File.WriteAllLines(pathErreLog, ListaErroresValidacionXML);
                    Notifications.Add(NotificationType.Info, "El archivo xml está mal formado, favor de consultar el archivo '" + pathErreLog + "' para más información");
                }


            }

        }

        /// <summary>
        /// Runs on the UI thread when DoWork returns, is cancelled or throws. It reports e.Error,
        /// restores the cursor and buttons, and reloads the grid so new rows appear.
        /// </summary>
        private void StampBW_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
                Notifications.Add(NotificationType.Error, "Ocurrió un error al timbrar: " + e.Error.Message);
            Cursor = Cursors.Default;
            buttonGroupListaFacturas.Enabled = true;
            buttonGroupAcciones.Enabled = true;
            getFacturas();
        }


        /// <summary>
        /// Runs on a worker thread. Cancellation is checked only once, before any UUID is handled.
        /// </summary>
        private void CancelBW_DoWork(object sender, DoWorkEventArgs e)
        {
            if (CancelBW.CancellationPending)
            {
                e.Cancel = true;
                Notifications.Add(NotificationType.Info, "Operación cancelada");
                return;
            }

            List<string> UUIDs = (List<string>)e.Argument;
            List<string> UUIDsValidos = new List<string>();


            if (UUIDs.Count > 0)
            {

                foreach (string uuid in UUIDs)
                {
                    // getUUID_StatusCode returns "-1" when there is no row or the query fails.
                    // That value is neither 201, 501 nor 708, so the UUID is still sent.
                    string code = getUUID_StatusCode(uuid);
                    if (code != "201")
                    {
                        // A stored 501 or 708 fetches the receipt for that UUID through getReceipt
                        // instead of asking for a new cancellation, then returns, which ends this
                        // run at that UUID.
                        if (code == "501")
                        {
                            getReceipt(uuid);
                            return;
                        }
                        else if (code == "708")
                        {
                            getReceipt(uuid);
                            return;
                        }
                        UUIDsValidos.Add(uuid);
                    }

                    else
                        EventLog.Add("El UUID '" + uuid + "' ha sido previamente cancelado.");
                }

                if (UUIDsValidos.Count > 0)
                {

                    // A single request carries all collected UUIDs, the raw bytes of the key and
                    // cer files, and the requester RFC.
                    cancel request = new cancel();
                    UUIDS uuids = new UUIDS();
                    uuids.uuids = UUIDsValidos.ToArray();
                    request.UUIDS = uuids;
                    request.username = Usuario;
                    request.password = Contraseña;
                    request.taxpayer_id = RFC_Solicitante;
                    request.key = FileStreams.getByteArrayContenidoArchivo(KeyFilePath);
                    request.cer = FileStreams.getByteArrayContenidoArchivo(CerFilePath);

                    //Try - catch para guardar el webservice de respuesta
                    try
                    {
                        cancelResponse response = ServicioCancel.cancel(request);
                        CancelaCFDResult respuestaWebServicio = response.cancelResult;

                        // A non-empty acuse marks success. Only folios with status 201 update
                        // their row and notify; any other folio in this response is not recorded
                        // here.
                        if (!string.IsNullOrEmpty(respuestaWebServicio.Acuse))
                        {
                            foreach (Folio folio in respuestaWebServicio.Folios)
                            {
                                if (folio.EstatusUUID == "201")
                                {
                                    // Un-escapes angle brackets so the stored acuse is raw XML.
                                    // Later folios repeat the replace and find nothing left to
                                    // change.
                                    respuestaWebServicio.Acuse = respuestaWebServicio.Acuse.Replace("&lt;", "<");
                                    respuestaWebServicio.Acuse = respuestaWebServicio.Acuse.Replace("&gt;", ">");
                                    // Stores the acuse, the response date in "yyyy-MM-dd HH:mm:ss"
                                    // form, the status and its text, clears incidences and sets
                                    // Cancelada, matching the row by the folio UUID.
                                    string SQLCancelado = "UPDATE Facturas SET TFD_Acuse = '" + EscaparSQL(respuestaWebServicio.Acuse) + "', " +
                                                          "TFD_FechaCancelado = '" + DateTime.Parse(respuestaWebServicio.Fecha).ToString("yyyy-MM-dd HH:mm:ss") + "', " +
                                                          "TFD_statusCode = '" + EscaparSQL(folio.EstatusUUID) + "', " +
                                                          "TFD_statusCodeDesc = '" + this.CancelStatusCodeToMsg(folio.EstatusUUID) + "', " +
                                                          "TFD_conIncidencias = false, TFD_incidencias = '', Cancelada = true " +
                                                          "WHERE TFD_UUID = '" + EscaparSQL(folio.UUID) + "'";
                                    Conexion.Query(SQLCancelado);
                                    Notifications.Add(NotificationType.Info, "UUID: " + folio.UUID + " | Mensaje: " + this.CancelStatusCodeToMsg(folio.EstatusUUID));
                                }
                            }
                        }
                        else if (!string.IsNullOrEmpty(respuestaWebServicio.CodEstatus))
                        {
                            Notifications.Add(NotificationType.Info, respuestaWebServicio.CodEstatus);
                        }
                        else
                        {
                            // With neither acuse nor status, each folio is stored as an incidence.
                            // Example: folio X with status 205 gets TFD_statusCode '205', the text
                            // "UUID No existe", and TFD_incidencias "UUID: X | EstatusUUID: 205".
                            foreach (Folio folio in respuestaWebServicio.Folios)
                            {
                                string MensajeIncidencia = "UUID: " + folio.UUID + " | EstatusUUID: " + folio.EstatusUUID;
                                string SQLIncidencia = "UPDATE Facturas SET" +
                                      " TFD_statusCode = '" + EscaparSQL(folio.EstatusUUID) + "', " +
                                      "TFD_conIncidencias = true, " +
                                      "TFD_statusCodeDesc = '" + this.CancelStatusCodeToMsg(folio.EstatusUUID) + "', " +
                                      "TFD_incidencias = '" + EscaparSQL(MensajeIncidencia) + "' WHERE TFD_UUID = '" + EscaparSQL(folio.UUID) + "'";
                                Conexion.Query(SQLIncidencia);
                                Notifications.Add(NotificationType.Danger, "UUID: " + folio.UUID + " | Mensaje: " + this.CancelStatusCodeToMsg(folio.EstatusUUID));
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // On failure no row is changed; the message goes to EventLog and Log.
                        EventLog.Add(ex.Message);
                        Log.Write(System.Reflection.MethodBase.GetCurrentMethod(), ex.ToString(), "");
                    }
                }
                else
                    Notifications.Add(NotificationType.Info, "Por favor, selecciona 1 o varias facturas que no esten previamente cenceladas.");
            }
            else
                Notifications.Add(NotificationType.Info, "Por favor, selecciona 1 o varias facturas para cancelar.");
        }
        /// <summary>
        /// Same UI-thread cleanup as StampBW_RunWorkerCompleted, followed by a grid reload that
        /// shows the new cancel dates.
        /// </summary>
        private void CancelBW_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
                Notifications.Add(NotificationType.Error, "Ocurrió un error al cancelar: " + e.Error.Message);
            Cursor = Cursors.Default;
            buttonGroupListaFacturas.Enabled = true;
            buttonGroupAcciones.Enabled = true;
            getFacturas();
        }


        /// <summary>
        /// Called from the cancel worker thread. It asks the service for the receipt of one UUID
        /// and updates that invoice row from it. When success is true the receipt is parsed, when
        /// null the service error is shown, and when false nothing is reported. Any exception
        /// becomes a Danger notification.
        /// </summary>
        private void getReceipt(string UUID)
        {
            get_receipt request = new get_receipt();
            request.uuid = UUID;
            request.username = Usuario;
            request.password = Contraseña;
            request.taxpayer_id = RFC_Solicitante;

            try
            {
                get_receiptResponse response = ServicioCancel.get_receipt(request);
                ReceiptResult receiptResult = response.get_receiptResult;

                // Un-escapes the receipt before parsing so XmlReader sees real elements.
                receiptResult.receipt = receiptResult.receipt.Replace("&lt;", "<");
                receiptResult.receipt = receiptResult.receipt.Replace("&gt;", ">");

                if (receiptResult.success == true)
                {
                    using (XmlReader reader = XmlReader.Create(new StringReader(receiptResult.receipt)))
                    {
                        // Takes the text of the first EstatusUUID element. A receipt without that
                        // element makes the read throw, and the catch below reports it.
                        reader.ReadToFollowing("EstatusUUID");
                        string EstatusUUID = reader.ReadElementContentAsString();

                        // Trimmed so surrounding whitespace in the element content does not change
                        // the comparison.
                        if (EstatusUUID.Trim() == "201")
                        {
                            string SQLCancelado = "UPDATE Facturas SET TFD_Acuse = '" + EscaparSQL(receiptResult.receipt) + "', " +
                                                  "TFD_FechaCancelado = '" +
                                                  DateTime.Parse(receiptResult.date).ToString("yyyy-MM-dd HH:mm:ss") + "', " +
                                                  "TFD_statusCode = '" + EscaparSQL(EstatusUUID) + "', " +
                                                  "TFD_statusCodeDesc = '" + this.CancelStatusCodeToMsg(EstatusUUID) + "', " +
                                                  "TFD_conIncidencias = false, TFD_incidencias = '', Cancelada = true " +
                                                  "WHERE TFD_UUID = '" + EscaparSQL(receiptResult.uuid) + "'";
                            Conexion.Query(SQLCancelado);
                        }
                        else
                        {
                            // Records the status as an incidence and marks the row as having
                            // incidences, without setting Cancelada.
                            string MensajeIncidencia = "CodigoError: " + EstatusUUID + ", WorkProcessId: get_receipt-EstatusUUID != 201, " +
                                                       "MensajeIncidencia: " + this.CancelStatusCodeToMsg(EstatusUUID) + ", RfcEmisor: " + receiptResult.taxpayer_id;
                            string SQLIncidencia = "UPDATE Facturas SET " +
                                "TFD_statusCode = '" + EscaparSQL(EstatusUUID) + "', " +
                                "TFD_statusCodeDesc = '" + this.CancelStatusCodeToMsg(EstatusUUID) + "', " +
                                "TFD_incidencias = '" + EscaparSQL(MensajeIncidencia) + "', TFD_conIncidencias = true " +
                                "WHERE TFD_UUID = '" + EscaparSQL(receiptResult.uuid) + "'";
                            Conexion.Query(SQLIncidencia);
                        }
                        // Reported as Info for either outcome.
                        Notifications.Add(NotificationType.Info, "UUID: " + UUID + " | Mensaje: " + this.CancelStatusCodeToMsg(EstatusUUID));
                    }
                }
                else if (receiptResult.success == null)
                {
                    Notifications.Add(NotificationType.Info, "UUID: " + UUID + " | Mensaje: " + receiptResult.error);
                }

            }
            catch (Exception ex)
            {
                Notifications.Add(NotificationType.Danger, ex.Message);
            }
        }

        /// <summary>
        /// Runs on the UI thread. An empty CarpetaTFDOut leaves both the caption and the list
        /// untouched.
        /// </summary>
        private void getArchivosXML()
        {
            Cursor = Cursors.WaitCursor;
            if (!string.IsNullOrEmpty(CarpetaTFDOut))
            {
                Text = FormText + " - '" + CarpetaTFDOut + "'";
                DirectoryInfo di = new DirectoryInfo(CarpetaTFDOut);

                // Only top-level *.xml files are listed, and names starting with "tfd_" are
                // excluded so stamped copies written into the same folder are not offered again.
                // The ListBox items are FileInfo objects, which btnTimbrarFactura_Click relies on.
                FileInfo[] facturas = di.GetFiles("*.xml").Where(file => !file.Name.StartsWith("tfd_")).ToArray();
                lstFacturas.DataSource = facturas;
            }
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// The aliases matter: btnCancelarTFD_Click reads the "UUID" column by name. Rows are
        /// ordered newest stamp first.
        /// </summary>
        private void getFacturas()
        {
            string SQLFacturas = "SELECT NombreArchivo, TFD_FechaTimbrado AS Fecha, TFD_UUID AS UUID, TFD_FechaCancelado AS Fecha_Cancelado FROM Facturas ORDER BY TFD_FechaTimbrado DESC";
            dataGridView1.DataSource = Conexion.Query(SQLFacturas).RecordSet;
        }

        /// <summary>
        /// Throws if the file cannot be read or is not well-formed XML; StampBW_DoWork catches that
        /// and counts it as one error. Schema problems do not throw; they arrive through
        /// settings_ValidationEventHandler.
        /// </summary>
        private void ValidarXML(string RutaXML)
        {
            ListaErroresValidacionXML.Clear();
            string txtXML = File.ReadAllText(RutaXML);
            StringReader srXML = new StringReader(txtXML);

            XmlReaderSettings settings = new XmlReaderSettings();

            // URL de esquema
            try
            {
                // The schema is fetched from the web on every call. If loading fails, a Danger
                // notification is raised and validation goes on without it.
                settings.Schemas.Add(null, "http://www.sat.gob.mx/sitio_internet/cfd/3/cfdv32.xsd");
            }
            catch (Exception ex)
            {
                Notifications.Add(NotificationType.Danger, ex.Message);
            }

            settings.ValidationType = ValidationType.Schema;

            // Establecer los indicadores de validacion:   
            settings.ValidationFlags = XmlSchemaValidationFlags.ProcessInlineSchema |
                                        XmlSchemaValidationFlags.ProcessSchemaLocation |
                                        XmlSchemaValidationFlags.ReportValidationWarnings |
                                        XmlSchemaValidationFlags.ProcessIdentityConstraints;

            //add the event handler   
            settings.ValidationEventHandler += new ValidationEventHandler(this.settings_ValidationEventHandler);


            //Utilizando un nuevo XmlReader con los nuevos XmlReaderSettings   
            using (XmlReader reader = XmlReader.Create(srXML, settings))
            {

                //realizar la validacion   
                while (reader.Read()) ;
            }
        }

        /// <summary>
        /// Example entry: Linea: 3, Posición: 5 "message text".
        /// </summary>
        private void settings_ValidationEventHandler(object sender, ValidationEventArgs e)
        {
            ListaErroresValidacionXML.Add(string.Format("Linea: {0}, Posición: {1} \"{2}\"", e.Exception.LineNumber, e.Exception.LinePosition, e.Exception.Message));
        }


        /// <summary>
        /// Returns uppercase hex with the dashes removed. Bytes 0x0A 0x1B become "0A-1B" from
        /// BitConverter, then "0A1B", and a full MD5 gives 32 characters.
        /// </summary>
        private string GetMD5HashFromFile(string fileName)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                using (var stream = File.OpenRead(fileName))
                {
                    return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty);
                }
            }
        }

        /// <summary>
        /// Doubles single quotes for SQL string literals, so O'Brien becomes O''Brien. A null stays
        /// null, and string concatenation then turns it into an empty literal ''.
        /// </summary>
        private string EscaparSQL(string valor)
        {
            if (valor == null) return null;
            return valor.Replace("'", "''");
        }

        /// <summary>
        /// COUNT(*) always returns one row. Any value other than "0" means identical bytes were
        /// stored before.
        /// </summary>
        private bool ExisteArchivo(string MD5)
        {
            string SQLExisteArchivo = "SELECT COUNT(*) AS CUANTOS FROM Facturas WHERE MD5 = '" + EscaparSQL(MD5) + "'";
            Response Respuesta = Conexion.Query(SQLExisteArchivo);
            if (Respuesta.RecordSet.Rows[0]["CUANTOS"].ToString() == "0")
                return false;
            else return true;
        }

        /// <summary>
        /// True when the first row for the UUID has status 201. getUUID_StatusCode does the same
        /// lookup but guards against missing rows and query errors.
        /// </summary>
        private bool UUIDCancelado(string UUID)
        {
            string SQLStatusCode = "SELECT TFD_statusCode FROM Facturas WHERE TFD_UUID = '" + EscaparSQL(UUID) + "'";
            Response Respuesta = Conexion.Query(SQLStatusCode);
            if (Respuesta.RecordSet.Rows[0]["TFD_statusCode"].ToString() == "201")
                return true;
            else return false;
        }

        /// <summary>
        /// Returns "-1" when the query fails or no row matches. CancelBW_DoWork treats that value
        /// like any other code that is not 201, 501 or 708.
        /// </summary>
        private string getUUID_StatusCode(string UUID)
        {
            string SQLStatusCode = "SELECT TFD_statusCode FROM Facturas WHERE TFD_UUID = '" + EscaparSQL(UUID) + "'";
            Response res = Conexion.Query(SQLStatusCode);
            if (!res.Error && res.RecordSet.Rows.Count > 0)
                return res.RecordSet.Rows[0]["TFD_statusCode"].ToString();
            else
                return "-1";
        }

        /// <summary>
        /// Maps service status codes to user texts; unknown codes get the default text. The results
        /// are concatenated unescaped into the cancel SQL, so these texts must not contain single
        /// quotes.
        /// </summary>
        private string CancelStatusCodeToMsg(string code)
        {
            switch (code)
            {
                case "201":
                    return "UUID Cancelado exitosamente";
                case "202":
                    return "UUID Previamente cancelado";
                case "203":
                    return "UUID No corresponde el RFC del Emisor y de quien solicita la cancelación";
                case "205":
                    return "UUID No existe";
                case "300":
                    return "Usuario y contraseña inválidos";
                case "301":
                    return "XML mas formado";
                case "302":
                    return "Sello mal formado o inválido";
                case "303":
                    return "Sello no corresponde a emisor";
                case "304":
                    return "Certificado Revocado o caduco";
                case "305":
                    return "La fecha de emisión no esta dentro de la vigencia del CSD del Emisor";
                case "306":
                    return "El certificado no es de tipo CSD";
                case "307":
                    return "El CFDI contiene un timbre previo";
                case "308":
                    return "Certificado no expedido por el SAT";
                case "501":
                    return "Certificado no expedido por el SAT";
                case "703":
                    return "Autenticación no válida\t";
                case "704":
                    return "Cuenta suspendida";
                case "705":
                    return "XML estructura inválida";
                case "706":
                    return "Socio Inválido";
                case "707":
                    return "XML ya contiene un nodo TimbreFiscalDigital";
                case "708":
                    return "No se pudo conectar al SAT";
                default:
                    return "Codigo no Identificado";

            }
        }

        /// <summary>
        /// May be raised from a worker thread, so the item is inserted through Invoke, which waits
        /// until the UI thread has added it. Non-Info entries are shown to everyone; Info entries
        /// only when WebServiceConfig.Usuario is "usuario_soporte". Newest entries go on top.
        /// </summary>
        private void Notifications_AddNotification_TFD(object sender, NotificationEventArgs e)
        {
            if (e.Type != NotificationType.Info)
            {
                ListViewItem item = new ListViewItem();
                item.Text = "";
                // The numeric value of the notification type indexes lstImagenes, so the enum
                // order must match the image order set in the designer.
                item.ImageIndex = (int)e.Type;
                ListViewItem.ListViewSubItem subItem = new ListViewItem.ListViewSubItem();
                subItem.Text = DateTime.Now.ToString();
                item.SubItems.Add(subItem);
                subItem = new ListViewItem.ListViewSubItem();
                subItem.Text = e.Message;
                item.SubItems.Add(subItem);
                if (lstNotificaciones != null) lstNotificaciones.Invoke(new MethodInvoker(delegate() { lstNotificaciones.Items.Insert(0, item); }));
            }
            else
            {
                if (WebServiceConfig.Usuario == "usuario_soporte")
                {
                    ListViewItem item = new ListViewItem();
                    item.Text = "";
                    item.ImageIndex = (int)e.Type;
                    ListViewItem.ListViewSubItem subItem = new ListViewItem.ListViewSubItem();
                    subItem.Text = DateTime.Now.ToString();
                    item.SubItems.Add(subItem);
                    subItem = new ListViewItem.ListViewSubItem();
                    subItem.Text = e.Message;
                    item.SubItems.Add(subItem);
                    if (lstNotificaciones != null) lstNotificaciones.Invoke(new MethodInvoker(delegate() { lstNotificaciones.Items.Insert(0, item); }));
                }
            }
        }

        /// <summary>
        /// Wired to a button that the designer keeps hidden. It decrypts the .key file with
        /// PK_Password and writes the generated PKCS#8 content bytes next to it as KeyFilePath +
        /// ".pem". A wrong password or an unreadable key throws, and the message is shown in a box.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            using (Stream keyIn = new FileStream(KeyFilePath, FileMode.Open))
            {

                try
                {
                    AsymmetricKeyParameter key =
                        PrivateKeyFactory.DecryptKey(PK_Password.ToCharArray(), keyIn);
                    // A key that is not RSA only shows this message; execution continues to the
                    // generator.
                    if (!(key is RsaPrivateCrtKeyParameters)) MessageBox.Show("Contraseña de archivo .Key invalida");
                    var result = new Pkcs8Generator(key, Pkcs8Generator.PbeSha1_RC4_128);
                    var sw = new BinaryWriter(File.OpenWrite(KeyFilePath + ".pem"));
                    sw.Write(result.Generate().Content);
                    sw.Flush();
                    sw.Close();
                    MessageBox.Show("Archivo "+ KeyFilePath + ".pem creado");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }


    }
}
