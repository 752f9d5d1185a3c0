/*
 * Displays file-transmission records in a grid, sets each row's progress cell colour from its
 * state, and offers a context menu. The menu can refresh, request support by mail, re-queue
 * responses, open the file viewer and show or hide columns. Tipo chooses which AppConfig column
 * list both the menu check marks and the column visibility use, so menu building and binding have
 * to agree on it. History loads run on a BackgroundWorker, and the last date range requested is
 * kept for refreshes. After every bind, OnDataBindingComplete rebuilds the progress column, the
 * headers, the column order, the visibility and the selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using GarvelixCore.Controles;
using System.Linq;
using System.Drawing;
using System.IO;
using FendaLia.Clases.Data;
using GarvelixCore.Clases;
using GarvelixCore.Clases.DB;


namespace FendaLia.Clases
{
    /// <summary>
    /// Rows are expected to be Archivo objects, because the double-click, menu and worker code
    /// casts DataBoundItem and the worker's result to Archivo.
    /// </summary>
    public class EvriRiaDGV : GarvelixCore.Controles.DGV
    {
        #region FIELDS
        /// <summary>
        /// Runs the history query off the UI thread; CargarHistorial drops a new request while one
        /// is still running, so only one query is in flight at a time.
        /// </summary>
        private BackgroundWorker bwTablaArchivos;

        /// <summary>
        /// Menu items are found again by Name in Menu_Opening and mnuColumna_Click, so the names
        /// given in LlenarMenu must stay in step with those lookups.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip ContexMenu;
        #endregion

        #region PROPERTIES
        public string TipoArchivo { get; set; }
        /// <summary>
        /// Chooses between AppConfig.ColumnasGridArchivosTransmitidos and
        /// AppConfig.ColumnasGridHistorial when reading and saving column visibility.
        /// </summary>
        private TipoGrid tipo;
        /// <summary>
        /// Al cambiar el tipo se vuelve a llenar el menú, para que las columnas marcadas sean las de este grid.
        /// </summary>
        public TipoGrid Tipo { get { return tipo; } set { tipo = value; ContexMenu.Items.Clear(); LlenarMenu(); } }

        /// <summary>
        /// Each entry is {column name, menu text}; the name becomes the menu item's Name and
        /// mnuColumna_Click uses it to index Columns, so every first element must match a bound
        /// column name. A new list is built on every get.
        /// </summary>
        private List<string[]> ListaColumnas
        {
            get
            {
                List<string[]> lst = new List<string[]>();
                
                //Nuevas columnas
                lst.Add(new string[] { "Porcentaje", "Progreso" });
                lst.Add(new string[] { "Nombre_archivo", "Archivo" });
                lst.Add(new string[] { "Fecha_transmitido", "Fecha" });
                lst.Add(new string[] { "Tiempo", "Tiempo" });
                lst.Add(new string[] { "Usuario_transmitio", "Usuario" });
                lst.Add(new string[] { "Idra", "IDRA" });
                lst.Add(new string[] { "Respuesta_CAAAREM_fecha", "Fecha de respuesta de Prevalidador" });
                lst.Add(new string[] { "Respuesta_Aduanas_fecha", "Fecha de respuesta de Aduana" });
                lst.Add(new string[] { "Año", "Año" });
                lst.Add(new string[] { "Dia_juliano", "Día juliano" });
                lst.Add(new string[] { "Respuesta_CAAAREM", "Respuesta de Prevalidador" });
                lst.Add(new string[] { "Respuesta_Aduanas", "Respuesta de Aduana" });
                lst.Add(new string[] { "Tipo_transmision", "Transmisión" });
                lst.Add(new string[] { "ConError", "Error" });
                lst.Add(new string[] { "Tipo_archivo", "Tipo de archivo" });
                lst.Add(new string[] { "Aduana", "Aduana" });
                lst.Add(new string[] { "Justificado", "Justificado" });
                lst.Add(new string[] { "clave_prevalidador", "Clave de Prevalidador" });

                return lst;
            }
        }

        #endregion

        #region CONSTRUCTOR
        public EvriRiaDGV()
        {
            CellBorderStyle = DataGridViewCellBorderStyle.None;
            RowHeadersVisible = false;

            //Background Worker
            bwTablaArchivos = new BackgroundWorker();
            // DoWork runs the query on a pool thread and RunWorkerCompleted binds the result back
            // on the UI thread.
            bwTablaArchivos.DoWork += bwTablaArchivos_DoWork;
            bwTablaArchivos.RunWorkerCompleted += bwTablaArchivos_RunWorkerCompleted;

            ContexMenu = new ContextMenuStrip();
            ContexMenu.Opening += Menu_Opening;
            
            // Check marks follow the default Tipo here; setting Tipo fills the menu again.
            LlenarMenu();
            
            // Assigned after the items exist, so right-clicking the grid opens the full menu.
            ContextMenuStrip = ContexMenu; 
        }
        #endregion

        #region EXTENDED METHODS
        /// <summary>
        /// Bound columns are regenerated on each bind, so the progress column, headers and order
        /// are reapplied here every time DataSource changes.
        /// </summary>
        protected override void OnDataBindingComplete(DataGridViewBindingCompleteEventArgs e)
        {
            base.OnDataBindingComplete(e);

            // With zero rows the progress column is not replaced; the row loop below then does
            // nothing, but the header and visibility code still runs.
            if (Rows.Count > 0)
            {
                DataGridViewProgressColumn colProgreso = new DataGridViewProgressColumn();
                colProgreso.Name = "Porcentaje";
                colProgreso.DataPropertyName = "Porcentaje";
                colProgreso.HeaderText = "Progreso";
                // The generated Porcentaje column is removed first so the progress column can take
                // the same name, and it is inserted at index 3.
                if (Columns.Contains("Porcentaje"))
                    Columns.Remove("Porcentaje");
                Columns.Insert(3, colProgreso);
            }

            // The three checks are independent and each later match overwrites the colour: a row
            // with ConError True, IntentosRespuesta 12 and both responses empty turns OrangeRed,
            // skips the second test (it needs ConError False) and ends Yellow "Pendiente".
            foreach (DataGridViewRow row in Rows)
            {
                //Si tiene errores de archivo
                if (row.Cells["ConError"].Value.ToString() == "True")
                {
                    // The text compares against "True" and "False", which is how bool.ToString
                    // renders the bound flags.
                    DataGridViewProgressCell cell = row.Cells["Porcentaje"] as DataGridViewProgressCell;
                    cell.BarColor = Color.OrangeRed;
                    cell.ToolTipText = "Terminado con errores";
                }

                //Si ya se ha finalizado el proceso
                if (row.Cells["Finalizado"].Value.ToString() == "True" && row.Cells["ConError"].Value.ToString() == "False")
                {
                    DataGridViewProgressCell cell = row.Cells["Porcentaje"] as DataGridViewProgressCell;
                    cell.BarColor = Color.LimeGreen;
                    cell.ToolTipText = "Terminado";
                }

                //Si es aún está en espera
                if (Convert.ToInt32(row.Cells["IntentosRespuesta"].Value.ToString()) >= 10 && row.Cells["Respuesta_CAAAREM"].Value.ToString() == "" && row.Cells["Respuesta_Aduanas"].Value.ToString() == "")
                {
                    DataGridViewProgressCell cell = row.Cells["Porcentaje"] as DataGridViewProgressCell;
                    cell.BarColor = Color.Yellow;
                    cell.ToolTipText = "Pendiente";
                }
            }

            // Each DisplayIndex assignment shifts the other columns, so order matters: Tiempo
            // placed at 4 after Nombre_archivo moves Nombre_archivo one place right.
            Columns["Nombre_archivo"].HeaderText = "Archivo";
            Columns["Nombre_archivo"].DisplayIndex = 4;
            Columns["Tiempo"].DisplayIndex = 4;

            Columns["Fecha_transmitido"].HeaderText = "Fecha";
            Columns["Usuario_transmitio"].HeaderText = "Usuario";
            Columns["Usuario_transmitio"].DisplayIndex = 5;
            Columns["Idra"].HeaderText = "IDRA";
            Columns["Respuesta_CAAAREM"].HeaderText = "Respuesta de Prevalidor";
            Columns["Respuesta_Aduanas"].HeaderText = "Respuesta de Aduana";
            Columns["Tipo_archivo"].HeaderText = "Tipo de archivo";
            Columns["Dia_juliano"].HeaderText = "Día juliano";

            Columns["Respuesta_CAAAREM_fecha"].HeaderText = "Fecha de respuesta de Prevalidador";
            Columns["Respuesta_Aduanas_fecha"].HeaderText = "Fecha de respuesta de Aduana";
            Columns["Respuesta_Aduanas_fecha"].HeaderText = "Fecha de respuesta de Aduana";

            Columns["Tipo_transmision"].HeaderText = "Transmisión";
            Columns["ConError"].HeaderText = "Error";

            Columns["clave_prevalidador"].HeaderText = "Clave Prevalidador";
            Columns["clave_prevalidador"].DisplayIndex = 6;

            // Any column whose name is missing from the saved list for the current Tipo is hidden,
            // including columns the Columnas menu never offers.
            foreach (DataGridViewColumn col in Columns)
            {
                if (Tipo == TipoGrid.ArchivosTransmitidos)
                    col.Visible = AppConfig.ColumnasGridArchivosTransmitidos.Contains(col.Name);
                else
                    col.Visible = AppConfig.ColumnasGridHistorial.Contains(col.Name);
            }
            // Restores the previous row when it is still in range, otherwise the first: RowActual
            // 7 with 5 rows selects row 0.
            ClearSelection();
            if (RowCount > 0)
            {
                if (RowActual <= RowCount - 1)
                    SetSelectedRowCore(RowActual, true);
                else
                    SetSelectedRowCore(0, true);
            }
        }

        /// <summary>
        /// Opens the viewer only when at least one name is set and one of the three paths exists:
        /// the sent file under RutaOut, or a response under RutaIn\Aduana. For example, RutaOut
        /// C:\out and Nombre_archivo a.txt checks C:\out\a.txt.
        /// </summary>
        protected override void OnCellDoubleClick(DataGridViewCellEventArgs e)
        {
            base.OnCellDoubleClick(e);

            // CurrentRow is null when nothing is selected, and then nothing opens. The cast assumes
            // the DataSource holds Archivo items.
            Archivo arc = CurrentRow != null ? (Archivo)CurrentRow.DataBoundItem : null;
            if (arc != null)
            {
                if (!string.IsNullOrEmpty(arc.Nombre_archivo)
                    || !string.IsNullOrEmpty(arc.Respuesta_CAAAREM) || !string.IsNullOrEmpty(arc.Respuesta_Aduanas))
                {
                    if (File.Exists(arc.Ruta.RutaOut + "\\" + arc.Nombre_archivo)
                        || File.Exists(arc.Ruta.RutaIn + "\\" + arc.Aduana + "\\" + arc.Respuesta_CAAAREM)
                        || File.Exists(arc.Ruta.RutaIn + "\\" + arc.Aduana + "\\" + arc.Respuesta_Aduanas))
                    {
                        frmVisorArchivos visor = new frmVisorArchivos(arc);
                        visor.Show();
                    }
                    else
                        MessageBox.Show("No se encontraron archivos");
                }
            }
        }
        #endregion


        #region EVENTS
        /// <summary>
        /// Decides which items show for the current row each time the menu opens. COVE and Trafico
        /// rows hide both actions. Other rows show "receive response" only in Historial, and show
        /// support once IntentosRespuesta reaches 6 with both responses empty.
        /// </summary>
        private void Menu_Opening(object sender, CancelEventArgs e)
        {
            //Si no hay fila seleccionada, cancelar menú
            if (CurrentRow == null)
            {
                // Cancelling here means the click handlers run only while a row is current, so
                // their CurrentRow casts have a row to read.
                e.Cancel = true;
                return;
            }

            if (CurrentRow.Cells["Tipo_archivo"].Value.ToString() == "COVE" || CurrentRow.Cells["Tipo_archivo"].Value.ToString() == "Trafico")
            {
                ContexMenu.Items["mnuRecibirRespuesta"].Visible = false;
                ContexMenu.Items["mnuSolicitarSoporte"].Visible = false;
            }
            else
            {
                ContexMenu.Items["mnuRecibirRespuesta"].Visible = Tipo == TipoGrid.Historial ? true : false;

                // The threshold here is 6 attempts while the yellow colouring needs 10, so a row
                // with 7 attempts and no responses offers support but is not coloured "Pendiente".
                if (Convert.ToInt32(CurrentRow.Cells["IntentosRespuesta"].Value.ToString()) >= 6 && CurrentRow.Cells["Respuesta_CAAAREM"].Value.ToString() == "" && CurrentRow.Cells["Respuesta_Aduanas"].Value.ToString() == "")
                    ContexMenu.Items["mnuSolicitarSoporte"].Visible = true;
                else
                    ContexMenu.Items["mnuSolicitarSoporte"].Visible = false;
            }
        }

        /// <summary>
        /// Transmitted files load synchronously on the UI thread under a wait cursor; history
        /// reruns the last range stored by CargarHistorial through the background worker.
        /// </summary>
        private void mnuActualizarGrid_Click(object sender, EventArgs e)
        {
            if (Tipo == TipoGrid.ArchivosTransmitidos)
            {
                this.Cursor = Cursors.WaitCursor;
                tblArchivos archivos = new tblArchivos(DBInfo.EvriRiaConnectionString); 
                if (TipoArchivo == "Todos")
                    DataSource = archivos.getTransmitidos();
                else
                    DataSource = archivos.getTransmitidos(TipoArchivo);
                this.Cursor = Cursors.Default;
            }
            else
            {
                // fecha1 and fecha2 are null until CargarHistorial has been called once.
                CargarHistorial(fecha1, fecha2);
            }
        }

        /// <summary>
        /// Builds an HTML support mail from the selected row and the application settings; the
        /// confirmation box shows only when SendMessage returns true.
        /// </summary>
        private void mnuSolicitarSoporte_Click(object sender, EventArgs e)
        {
            Archivo arc = (Archivo)CurrentRow.DataBoundItem;

            Mail mail = new Mail();
            mail.To = "soporte@soporte.example";
            mail.Subject = "EvriRia - Problemas con respuesta de archivo " + arc.Nombre_archivo;
            mail.SmtpClient = Properties.Settings.Default.SoporteSMTP;
            // The body is appended to whatever Mail already holds, with the file name,
            // transmission time, capture system and version, user, IDRA and Patente each on its
            // own line.
            mail.Body += "<p>"
                      + "<b>Nombre de archivo : </b>" + arc.Nombre_archivo + "</br>"
                      + "<b>Fecha / Hora de transmisión : </b>" + arc.Fecha_transmitido.ToString() + "</br>"
                      + "<b>Sistema de captura de pedimentos : </b>" + AppConfig.SisTrafico + "</br>"
                      + "<b>Versión del sistema de captura de pedimentos : </b>" + AppConfig.SisTraficoVersion + "</br>"
                      + "<b>Usuario : </b>" + WebServiceConfig.Usuario + "</br>"
                      + "<b>IDRA : </b>" + WebServiceConfig.IDRA + "</br>"
                      + "<b>Patente : </b>" + AppConfig.Patente + "</p>";

            if (mail.SendMessage())
                MessageBox.Show("Se ha enviado un mensaje al departamento de soporte de Garvelix", "Mensaje enviado", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        private void mnuRecibirRespuesta_Click(object sender, EventArgs e)
        {
            tblArchivos archivos = new tblArchivos(DBInfo.EvriRiaConnectionString);

            // Each selected file is reset to 80%, unfinished and without error, then written
            // through XML.CrearXML with "update". The grid reloads once, after the loop.
            foreach (DataGridViewRow row in SelectedRows)
            {
                Archivo arc = (Archivo)row.DataBoundItem;

                arc.Finalizado = false;
                arc.Porcentaje = 80;
                arc.ConError = false;

                // Each file is written on its own inside the loop, so the rows handled before a
                // failing one have already been written.
                archivos.xml(XML.CrearXML(arc, "update"));
            }

            //Actualizar
            mnuActualizarGrid_Click(this, new EventArgs());

        }

        /// <summary>
        /// Same checks and viewer as the double-click; the menu opens only when CurrentRow is set,
        /// which Menu_Opening enforces.
        /// </summary>
        private void mnuVerArchivos_Click(object sender, EventArgs e)
        {
            Archivo arc = (Archivo)CurrentRow.DataBoundItem;
            if (arc != null)
            {
                if (!string.IsNullOrEmpty(arc.Nombre_archivo)
                    || !string.IsNullOrEmpty(arc.Respuesta_CAAAREM) || !string.IsNullOrEmpty(arc.Respuesta_Aduanas))
                {
                    if (File.Exists(arc.Ruta.RutaOut + "\\" + arc.Nombre_archivo)
                        || File.Exists(arc.Ruta.RutaIn + "\\" + arc.Aduana + "\\" + arc.Respuesta_CAAAREM)
                        || File.Exists(arc.Ruta.RutaIn + "\\" + arc.Aduana + "\\" + arc.Respuesta_Aduanas))
                    {
                        frmVisorArchivos visor = new frmVisorArchivos(arc);
                        visor.Show();
                    }
                    else
                        MessageBox.Show("No se encontraron archivos");
                }
            }
        }

        /// <summary>
        /// CheckOnClick flips Checked before Click fires, so the column is shown or hidden to match
        /// the new state. The whole checked set is then saved for the current Tipo. For example,
        /// with Nombre_archivo and Idra checked the saved list is {fillColumn, NumberColumn,
        /// Nombre_archivo, Idra}.
        /// </summary>
        private void mnuColumna_Click(object sender, EventArgs e)
        {
            // These two names head every saved list, so columns with those names stay visible
            // after each bind whatever the menu state is.
            string ColumnasGridTransmitidos = "fillColumn,NumberColumn";

            ToolStripMenuItem mnuSender = (ToolStripMenuItem)sender;
            Columns[mnuSender.Name].Visible = mnuSender.Checked;


            ToolStripMenuItem mnu = ContexMenu.Items["mnuColumnas"] as ToolStripMenuItem;

            // Every drop-down entry is a ToolStripMenuItem, because LlenarMenu adds nothing else
            // under Columnas.
            foreach (ToolStripMenuItem item in mnu.DropDownItems)
            {
                if (item.Checked)
                {
                    ColumnasGridTransmitidos += "," + item.Name;
                }
            }

            //Guardar configuración
            if (Tipo == TipoGrid.ArchivosTransmitidos)
                AppConfig.ColumnasGridArchivosTransmitidos = ColumnasGridTransmitidos.Split(',');
            else
                AppConfig.ColumnasGridHistorial = ColumnasGridTransmitidos.Split(',');
        }
        #endregion

        #region EXTENDED METHODS

        /// <summary>
        /// The last requested history range. It is stored even when the worker is busy, so a later
        /// refresh uses the newest range.
        /// </summary>
        private string fecha1;
        private string fecha2;

        private void bwTablaArchivos_DoWork(object sender, DoWorkEventArgs e)
        {
            tblArchivos archivos = new tblArchivos(DBInfo.EvriRiaConnectionString);

            object[] arg = (object[])e.Argument;
            string fecha1 = (string)arg[0];
            string fecha2 = (string)arg[1];

            if (TipoArchivo == "Todos")
                e.Result = archivos.getRangoFechas(fecha1, fecha2, "");
            else
                e.Result = archivos.getRangoFechas(fecha1, fecha2, TipoArchivo);
        }

        /// <summary>
        /// Runs on the UI thread, so binding here is allowed. An exception in DoWork is shown and
        /// the grid keeps its rows.
        /// </summary>
        private void bwTablaArchivos_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
                MessageBox.Show(e.Error.Message, "Error al consultar los archivos", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            else
            {
                // The cast requires getRangoFechas to return a List<Archivo>; binding it triggers
                // OnDataBindingComplete.
                List<Archivo> Lista = (List<Archivo>)e.Result;
                DataSource = Lista;
            }
            ((TabPage)Parent).Cursor = Cursors.Default;
        }

        /// <summary>
        /// The parent is cast to TabPage to show a wait cursor, so this grid must sit directly on a
        /// TabPage. RunWorkerCompleted resets that cursor.
        /// </summary>
        public void CargarHistorial(string Fecha1, string Fecha2)
        {
            fecha1 = Fecha1;
            fecha2 = Fecha2;

            //Si el background worker está procesando un proceso de búsqueda, no hacer nada.
            if (bwTablaArchivos.IsBusy)
            {
                // A request made while a query runs is dropped rather than queued, though its
                // range stays in fecha1 and fecha2 for the next refresh.
                return;
            }

            ((TabPage)Parent).Cursor = Cursors.WaitCursor;
            bwTablaArchivos.RunWorkerAsync(new object[] { Fecha1, Fecha2 });
        }
        #endregion

        #region PRIVATE METHODS
        /// <summary>
        /// Adds items without clearing first, so the Tipo setter clears the menu before calling
        /// this; a second call without that would duplicate every item.
        /// </summary>
        private void LlenarMenu()
        {
            #region ITEMS
            ToolStripMenuItem mnuActualizarGrid = new ToolStripMenuItem();
            mnuActualizarGrid.Click += mnuActualizarGrid_Click;
            mnuActualizarGrid.Name = "mnuActualizarGrid";
            mnuActualizarGrid.Text = "Actualizar";
            mnuActualizarGrid.Image = global::FendaLia.Properties.Resources.gtk_refresh;

            ToolStripMenuItem mnuSolicitarSoporte = new ToolStripMenuItem();
            mnuSolicitarSoporte.Click += mnuSolicitarSoporte_Click;
            mnuSolicitarSoporte.Name = "mnuSolicitarSoporte";
            mnuSolicitarSoporte.Text = "Solicitar soporte sobre este archivo";
            mnuSolicitarSoporte.Image = global::FendaLia.Properties.Resources.email_go_16;

            ToolStripMenuItem mnuRecibirRespuesta = new ToolStripMenuItem();
            mnuRecibirRespuesta.Click += mnuRecibirRespuesta_Click;
            mnuRecibirRespuesta.Name = "mnuRecibirRespuesta";
            mnuRecibirRespuesta.Text = "Recibir respuesta del archivo seleccionado";
            mnuRecibirRespuesta.Image = global::FendaLia.Properties.Resources.re_down_16;

            //Ver archivos
            ToolStripMenuItem mnuVerArchivos = new ToolStripMenuItem();
            mnuVerArchivos.Click += mnuVerArchivos_Click;
            mnuVerArchivos.Name = "mnuVerArchivos";
            mnuVerArchivos.Text = "Ver archivos";
            mnuVerArchivos.Image = global::FendaLia.Properties.Resources.text_file;

            //Columnas personalizadas
            var mnuColumnas = new ToolStripMenuItem();
            mnuColumnas.Name = "mnuColumnas";
            mnuColumnas.Text = "Columnas";

            foreach (var Columna in ListaColumnas)
            {
                var mnuColumna = new ToolStripMenuItem();
                mnuColumna.Click += mnuColumna_Click;
                mnuColumna.Name = Columna[0];
                mnuColumna.CheckOnClick = true;
                // Check marks come from the saved list for the current Tipo, the same list
                // OnDataBindingComplete uses for visibility.
                if (Tipo == TipoGrid.ArchivosTransmitidos)
                    mnuColumna.Checked = AppConfig.ColumnasGridArchivosTransmitidos.Contains(mnuColumna.Name);
                else
                    mnuColumna.Checked = AppConfig.ColumnasGridHistorial.Contains(mnuColumna.Name);
                mnuColumna.Text = Columna[1];

                mnuColumnas.DropDownItems.Add(mnuColumna);
            }

            #endregion

            // Order of the finished menu: refresh, support, receive response, separator, view
            // files, columns.
            ContexMenu.Items.Add(mnuActualizarGrid);
            ContexMenu.Items.Add(mnuSolicitarSoporte);
            ContexMenu.Items.Add(mnuRecibirRespuesta);
            ContexMenu.Items.Add(new ToolStripSeparator());
            ContexMenu.Items.Add(mnuVerArchivos);
            ContexMenu.Items.Add(mnuColumnas);
        }
        #endregion
    }

 
}
