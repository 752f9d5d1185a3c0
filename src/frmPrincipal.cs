/*
 * Main window that runs file tasks (listing, transmitting and receiving) on a `bwTareas` worker,
 * shows the results and collects notifications. Buttons and a timer call `EjecutarTarea`, which
 * allows only one task at a time. When a task ends, `bwTarea_RunWorkerCompleted` reads its result
 * array: the first item is the task, the second is shown as the last-task text and the third is
 * the payload. In automatic mode that handler starts the next step, going from listing to
 * transmitting to receiving. A second worker checks the service status without waiting for file
 * tasks, and the static `Notifications` event adds rows to the list on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using FendaLia.Clases;
using FendaLia.Clases.Data;
using GarvelixCore.Clases;
using GarvelixCore.Clases.DB;

namespace FendaLia
{
    /// <summary>
    /// Ventana principal: lista, transmite y recibe archivos con bwTareas, muestra los archivos
    /// de hoy, el historial, las noticias y las notificaciones.
    /// </summary>
    public partial class frmPrincipal : Form
    {
        /// <summary>
        /// Non-null exactly while a file task runs, so `EjecutarTarea` and the timer use it as the
        /// busy flag.
        /// </summary>
        private bwTareas bwTarea;
        /// <summary>
        /// Separate from `bwTarea`, so the service status can still be checked while a file task is
        /// running.
        /// </summary>
        private bwTareas bwEstado;
        // Verdadero mientras corre la cadena automática listar, transmitir, recibir.
        private bool automatico;
        /// <summary>
        /// The list handed to the most recent task; after a transmit its files are removed from the
        /// checklist.
        /// </summary>
        private List<Archivo> enviados;

        public frmPrincipal()
        {
            InitializeComponent();
            var tipos = new List<Archivo> { new Archivo("Todos", "Todos") };
            tipos.AddRange(Archivo.getTiposDeArchivos());
            cmbTipo.DisplayMember = "Nombre_archivo";
            cmbTipo.ValueMember = "Tipo_archivo";
            cmbTipo.DataSource = tipos;
            dgvHistorial.TipoArchivo = "Todos";
            // The event is static, so `FormClosed` must unsubscribe or the form stays referenced
            // after it closes.
            Notifications.AddNotification += Notifications_AddNotification;
        }

        private void frmPrincipal_Load(object sender, EventArgs e)
        {
            lblUsuario.Text = "Usuario: " + WebServiceConfig.Usuario;
            lblIDRA.Text = "IDRA: " + WebServiceConfig.IDRA;
            // Calls the tick handler directly so the julian day is shown now instead of after the
            // first two-second tick.
            tmrEstado_Tick(this, EventArgs.Empty);
            RefrescarGrid();
            ConsultarServicio();
            // En Mono, restaurar desde la bandeja recrea la ventana y vuelve a llamar a Load.
            lstNoticias.Items.Clear();
            // `RunWorkerAsync` throws if the worker is still busy, so a repeated `Load` does not
            // start a second fetch.
            if (!bwNoticias.IsBusy) bwNoticias.RunWorkerAsync();
        }

        private void frmPrincipal_FormClosed(object sender, FormClosedEventArgs e)
        {
            Notifications.AddNotification -= Notifications_AddNotification;
            tmrAutomatico.Stop();
            tmrEstado.Stop();
            notifyIcon.Visible = false;
        }

        #region Tareas
        /// <summary>
        /// Arranca una tarea de bwTareas; falso si ya corre otra.
        /// </summary>
        private bool EjecutarTarea(Tarea tarea, TipoTransmision tipo, List<Archivo> archivos)
        {
            // Refuses instead of queueing; the callers ignore the returned false, so a click
            // during a task does nothing.
            if (bwTarea != null) return false;
            bwTarea = new bwTareas();
            // Clamped because `ToolStripProgressBar.Value` throws outside its default 0–100 range;
            // for example, 120 becomes 100 and -5 becomes 0.
            bwTarea.ProgressChanged += (s, e) => pbProgreso.Value = Math.Max(0, Math.Min(100, e.ProgressPercentage));
            bwTarea.RunWorkerCompleted += bwTarea_RunWorkerCompleted;
            HabilitarBotones(false);
            enviados = archivos;
            bwTarea.RunWorkerAsync(new object[] { tarea, tipo, archivos });
            return true;
        }

        private void bwTarea_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The worker is cleared before anything else so that the chained `EjecutarTarea` calls
            // below see no running task and can start.
            bwTarea.Dispose();
            bwTarea = null;
            if (IsDisposed) return;
            pbProgreso.Value = 0;
            HabilitarBotones(true);
            // An error ends the automatic chain and skips the grid refresh.
            if (e.Error != null)
            {
                automatico = false;
                Notifications.Add(NotificationType.Error, "Error en la tarea: " + e.Error.Message);
                return;
            }
            object[] r = (object[])e.Result;
            lblTiempo.Text = "Última tarea: " + r[1];
            switch ((Tarea)r[0])
            {
                case Tarea.ListarArchivosATransmitir:
                    var lista = (List<Archivo>)r[2];
                    // A null list means no listing was possible. In automatic mode this becomes a
                    // notification rather than a modal box that would stop the timer-driven flow.
                    if (lista == null)
                    {
                        string msg = "Aún no se tiene el día juliano o la sesión no es válida; intente en unos momentos.";
                        if (automatico) Notifications.Add(NotificationType.Alert, msg);
                        else MessageBox.Show(msg, "Listar archivos", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    // Example: a tick lists 3 files, those 3 are transmitted, and then receiving
                    // runs. With 0 files, or a null list, it goes straight to receiving.
                    if (automatico)
                    {
                        // La cadena sigue con transmitir (si hay archivos) y luego recibir.
                        if (lista != null && lista.Count > 0) EjecutarTarea(Tarea.Transmitir, TipoTransmision.Automatico, lista);
                        else EjecutarTarea(Tarea.Recibir, TipoTransmision.Automatico, null);
                    }
                    else if (lista != null)
                    {
                        // Only a manual listing replaces the checklist; automatic runs leave it as
                        // it is.
                        clbArchivos.Items.Clear();
                        foreach (Archivo a in lista) clbArchivos.Items.Add(a);
                        if (lista.Count == 0)
                            Notifications.Add(NotificationType.Info, "No hay archivos por transmitir.");
                    }
                    break;
                case Tarea.Transmitir:
                    // Removing an item that is not in the list does nothing, so files sent
                    // automatically that were never listed here are skipped.
                    foreach (Archivo a in enviados) clbArchivos.Items.Remove(a);
                    if (automatico) EjecutarTarea(Tarea.Recibir, TipoTransmision.Automatico, null);
                    break;
                case Tarea.Recibir:
                    // Receiving is the last step, so the automatic chain ends here.
                    automatico = false;
                    break;
            }
            RefrescarGrid();
            MemoryManager.FlushMemory();
        }

        private void HabilitarBotones(bool habilitar)
        {
            btnListar.Enabled = btnTransmitir.Enabled = btnRecibir.Enabled = habilitar;
        }

        private void btnListar_Click(object sender, EventArgs e)
        {
            EjecutarTarea(Tarea.ListarArchivosATransmitir, TipoTransmision.Manual, null);
        }

        private void btnTransmitir_Click(object sender, EventArgs e)
        {
            List<Archivo> marcados = clbArchivos.CheckedItems.Cast<Archivo>().ToList();
            if (marcados.Count == 0)
                MessageBox.Show("Marque los archivos que desea transmitir.", "Transmitir", MessageBoxButtons.OK, MessageBoxIcon.Information);
            else
                EjecutarTarea(Tarea.Transmitir, TipoTransmision.Manual, marcados);
        }

        private void btnRecibir_Click(object sender, EventArgs e)
        {
            EjecutarTarea(Tarea.Recibir, TipoTransmision.Manual, null);
        }

        /// <summary>
        /// The designer starts this timer at 5000 ms. The first tick raises the interval to 60000
        /// ms and later ticks set it again.
        /// </summary>
        private void tmrAutomatico_Tick(object sender, EventArgs e)
        {
            // El primer tick llega poco después de abrir; los siguientes cada minuto.
            tmrAutomatico.Interval = 60000;
            ConsultarServicio();
            // The service status is polled on every tick. The automatic chain starts only when
            // manual mode is off and no task is running.
            if (!AppConfig.ModoManual && bwTarea == null)
            {
                automatico = true;
                EjecutarTarea(Tarea.ListarArchivosATransmitir, TipoTransmision.Automatico, null);
            }
        }

        private void ConsultarServicio()
        {
            // Skips the call if a status query is still pending, so slow replies cannot pile up.
            if (bwEstado != null) return;
            bwEstado = new bwTareas();
            bwEstado.RunWorkerCompleted += (s, e) =>
            {
                bwEstado.Dispose();
                bwEstado = null;
                if (IsDisposed || e.Error != null) return;
                // The payload is a string like "True|text". The first part picks the icon, and the
                // second part is shown only when the service is available.
                string[] estado = ((string)((object[])e.Result)[2]).Split('|');
                bool disponible = estado[0] == "True";
                lblServicio.Image = disponible ? Properties.Resources.Disponible : Properties.Resources.NoDisponible;
                lblServicio.Text = disponible ? "Servicio disponible: " + estado[1] : "Servicio no disponible";
            };
            bwEstado.RunWorkerAsync(new object[] { Tarea.WebServiceStatus, TipoTransmision.Manual, null });
        }

        private void tmrEstado_Tick(object sender, EventArgs e)
        {
            // El día juliano llega de forma asíncrona después del inicio de sesión.
            lblDiaJuliano.Text = "Día juliano: " + AppConfig.DiaJuliano;
        }
        #endregion

        #region Grids
        private void RefrescarGrid()
        {
            string tipo = cmbTipo.SelectedValue as string ?? "Todos";
            var tabla = new tblArchivos(DBInfo.EvriRiaConnectionString);
            dgvTransmitidos.TipoArchivo = tipo;
            dgvTransmitidos.DataSource = tipo == "Todos" ? tabla.getTransmitidos() : tabla.getTransmitidos(tipo);
        }

        private void cmbTipo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Al enlazar la lista en el constructor aún no hay ventana: la carga va en Load.
            if (IsHandleCreated) RefrescarGrid();
        }

        private void btnBuscar_Click(object sender, EventArgs e)
        {
            // Only the date part of each picker is sent, formatted as year-month-day.
            dgvHistorial.CargarHistorial(dtpDesde.Value.ToString("yyyy-MM-dd"), dtpHasta.Value.ToString("yyyy-MM-dd"));
        }

        private void bwNoticias_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread, so it returns the messages through `e.Result` instead of
            // touching the list box.
            e.Result = new TwitterReader().GetLatestMessages("Garvelix", 10, false);
        }

        private void bwNoticias_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The fetch can finish after the form has closed; it is ignored then.
            if (IsDisposed) return;
            if (e.Error != null)
                lstNoticias.Items.Add("No se pudieron obtener las noticias: " + e.Error.Message);
            else
                foreach (TwitterStatus s in (IEnumerable<TwitterStatus>)e.Result)
                    lstNoticias.Items.Add(s.DateCreated + "  " + s.Message);
        }
        #endregion

        /// <summary>
        /// Los avisos llegan desde los hilos de trabajo: se insertan con BeginInvoke, el más
        /// reciente arriba.
        /// </summary>
        private void Notifications_AddNotification(object sender, NotificationEventArgs e)
        {
            // Server problem messages are replaced with a generic text unless `ShowServerErrors`
            // is on.
            string texto = e.Type == NotificationType.Problem && !AppConfig.ShowServerErrors
                ? "Ocurrió un problema con el servidor, intente más tarde." : e.Message;
            // The image index is the numeric `NotificationType`, so the order of the images in
            // `lstImagenes` must follow that enum.
            var item = new ListViewItem(new[] { "", DateTime.Now.ToString(), texto }, (int)e.Type);
            // The item is built on the calling thread and inserted on the UI thread. Notifications
            // raised before the handle exists, or after disposal, are dropped.
            if (lstNotificaciones.IsHandleCreated && !lstNotificaciones.IsDisposed)
                lstNotificaciones.BeginInvoke(new MethodInvoker(() => lstNotificaciones.Items.Insert(0, item)));
        }

        #region Menú y bandeja
        private void mnuTimbrado_Click(object sender, EventArgs e)
        {
            new TFD.frmTFD().Show();
        }

        private void mnuConfiguracion_Click(object sender, EventArgs e)
        {
            // The dialog is modal, so the grid reloads only after it is closed.
            using (var frm = new frmConfiguracion()) frm.ShowDialog(this);
            RefrescarGrid();
        }

        private void mnuActualizaciones_Click(object sender, EventArgs e)
        {
            // An empty text means there is nothing to tell the user.
            string texto = UpdateManager.InstallUpdateSyncWithInfo();
            if (texto != "") MessageBox.Show(texto, "Buscar actualizaciones", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void mnuCerrarSesion_Click(object sender, EventArgs e)
        {
            // Al cerrar, Program.Main vuelve a mostrar el inicio de sesión.
            Close();
        }

        private void mnuSalir_Click(object sender, EventArgs e)
        {
            // Set before `Close` so the flag is already true when the form closes.
            App.Exit = true;
            Close();
        }

        private void frmPrincipal_Resize(object sender, EventArgs e)
        {
            // Minimizing hides the window only when `OcultarAlMinimizar` is on; otherwise it
            // minimizes normally.
            if (WindowState == FormWindowState.Minimized && AppConfig.OcultarAlMinimizar)
            {
                // Fuera de la barra de tareas antes de ocultar; en Mono, ocultar sin esto deja el
                // marco visible y las barras vacías al restaurar.
                ShowInTaskbar = false;
                Hide();
                notifyIcon.Visible = true;
            }
        }

        private void notifyIcon_DoubleClick(object sender, EventArgs e)
        {
            // Restores in the reverse order of `Resize`: taskbar entry first, then show, then
            // leave the minimized state.
            ShowInTaskbar = true;
            Show();
            WindowState = FormWindowState.Normal;
            notifyIcon.Visible = false;
        }
        #endregion
    }
}
