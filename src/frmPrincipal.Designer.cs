using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FendaLia
{
    partial class frmPrincipal
    {
        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new Container();
            this.menuStrip = new MenuStrip();
            this.mnuArchivo = new ToolStripMenuItem();
            this.mnuTimbrado = new ToolStripMenuItem();
            this.mnuConfiguracion = new ToolStripMenuItem();
            this.mnuActualizaciones = new ToolStripMenuItem();
            this.mnuCerrarSesion = new ToolStripMenuItem();
            this.mnuSalir = new ToolStripMenuItem();
            this.toolStrip = new ToolStrip();
            this.btnListar = new ToolStripButton();
            this.btnTransmitir = new ToolStripButton();
            this.btnRecibir = new ToolStripButton();
            this.statusStrip = new StatusStrip();
            this.lblServicio = new ToolStripStatusLabel();
            this.lblDiaJuliano = new ToolStripStatusLabel();
            this.lblUsuario = new ToolStripStatusLabel();
            this.lblIDRA = new ToolStripStatusLabel();
            this.lblTiempo = new ToolStripStatusLabel();
            this.pbProgreso = new ToolStripProgressBar();
            this.splitPrincipal = new SplitContainer();
            this.splitArchivos = new SplitContainer();
            this.grpArchivos = new GroupBox();
            this.clbArchivos = new CheckedListBox();
            this.tabPrincipal = new TabControl();
            this.tabTransmitidos = new TabPage();
            this.dgvTransmitidos = new FendaLia.Clases.EvriRiaDGV();
            this.pnlFiltro = new Panel();
            this.lblTipo = new Label();
            this.cmbTipo = new ComboBox();
            this.tabHistorial = new TabPage();
            this.dgvHistorial = new FendaLia.Clases.EvriRiaDGV();
            this.pnlFechas = new Panel();
            this.lblDesde = new Label();
            this.dtpDesde = new DateTimePicker();
            this.lblHasta = new Label();
            this.dtpHasta = new DateTimePicker();
            this.btnBuscar = new Button();
            this.tabNoticias = new TabPage();
            this.lstNoticias = new ListBox();
            this.lstNotificaciones = new ListView();
            this.colImagen = new ColumnHeader();
            this.colFechaHora = new ColumnHeader();
            this.colInformacion = new ColumnHeader();
            this.lstImagenes = new ImageList(this.components);
            this.notifyIcon = new NotifyIcon(this.components);
            this.tmrAutomatico = new Timer(this.components);
            this.tmrEstado = new Timer(this.components);
            this.bwNoticias = new BackgroundWorker();
            this.menuStrip.SuspendLayout();
            this.toolStrip.SuspendLayout();
            this.statusStrip.SuspendLayout();
            ((ISupportInitialize)(this.splitPrincipal)).BeginInit();
            this.splitPrincipal.Panel1.SuspendLayout();
            this.splitPrincipal.Panel2.SuspendLayout();
            this.splitPrincipal.SuspendLayout();
            ((ISupportInitialize)(this.splitArchivos)).BeginInit();
            this.splitArchivos.Panel1.SuspendLayout();
            this.splitArchivos.Panel2.SuspendLayout();
            this.splitArchivos.SuspendLayout();
            this.grpArchivos.SuspendLayout();
            this.tabPrincipal.SuspendLayout();
            this.tabTransmitidos.SuspendLayout();
            ((ISupportInitialize)(this.dgvTransmitidos)).BeginInit();
            this.pnlFiltro.SuspendLayout();
            this.tabHistorial.SuspendLayout();
            ((ISupportInitialize)(this.dgvHistorial)).BeginInit();
            this.pnlFechas.SuspendLayout();
            this.tabNoticias.SuspendLayout();
            this.SuspendLayout();
            // menuStrip
            this.menuStrip.Items.AddRange(new ToolStripItem[] { this.mnuArchivo });
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Text = "menuStrip";
            // mnuArchivo
            this.mnuArchivo.DropDownItems.AddRange(new ToolStripItem[] {
            this.mnuTimbrado,
            this.mnuConfiguracion,
            this.mnuActualizaciones,
            new ToolStripSeparator(),
            this.mnuCerrarSesion,
            this.mnuSalir});
            this.mnuArchivo.Name = "mnuArchivo";
            this.mnuArchivo.Text = "Archivo";
            // mnuTimbrado
            this.mnuTimbrado.Image = global::FendaLia.Properties.Resources.bell;
            this.mnuTimbrado.Name = "mnuTimbrado";
            this.mnuTimbrado.Text = "Timbrado";
            this.mnuTimbrado.Click += new System.EventHandler(this.mnuTimbrado_Click);
            // mnuConfiguracion
            this.mnuConfiguracion.Image = global::FendaLia.Properties.Resources.cog;
            this.mnuConfiguracion.Name = "mnuConfiguracion";
            this.mnuConfiguracion.Text = "Configuración";
            this.mnuConfiguracion.Click += new System.EventHandler(this.mnuConfiguracion_Click);
            // mnuActualizaciones
            this.mnuActualizaciones.Image = global::FendaLia.Properties.Resources.gtk_refresh;
            this.mnuActualizaciones.Name = "mnuActualizaciones";
            this.mnuActualizaciones.Text = "Buscar actualizaciones";
            this.mnuActualizaciones.Click += new System.EventHandler(this.mnuActualizaciones_Click);
            // mnuCerrarSesion
            this.mnuCerrarSesion.Image = global::FendaLia.Properties.Resources.user_16_16;
            this.mnuCerrarSesion.Name = "mnuCerrarSesion";
            this.mnuCerrarSesion.Text = "Cerrar sesión";
            this.mnuCerrarSesion.Click += new System.EventHandler(this.mnuCerrarSesion_Click);
            // mnuSalir
            this.mnuSalir.Image = global::FendaLia.Properties.Resources.door_out;
            this.mnuSalir.Name = "mnuSalir";
            this.mnuSalir.Text = "Salir";
            this.mnuSalir.Click += new System.EventHandler(this.mnuSalir_Click);
            // toolStrip
            this.toolStrip.Items.AddRange(new ToolStripItem[] { this.btnListar, this.btnTransmitir, this.btnRecibir });
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Text = "toolStrip";
            // btnListar
            this.btnListar.Image = global::FendaLia.Properties.Resources.folder_explore;
            this.btnListar.Name = "btnListar";
            this.btnListar.Text = "Listar archivos";
            this.btnListar.Click += new System.EventHandler(this.btnListar_Click);
            // btnTransmitir
            this.btnTransmitir.Image = global::FendaLia.Properties.Resources.file_send;
            this.btnTransmitir.Name = "btnTransmitir";
            this.btnTransmitir.Text = "Transmitir";
            this.btnTransmitir.Click += new System.EventHandler(this.btnTransmitir_Click);
            // btnRecibir
            this.btnRecibir.Image = global::FendaLia.Properties.Resources.re_down_16;
            this.btnRecibir.Name = "btnRecibir";
            this.btnRecibir.Text = "Recibir respuestas";
            this.btnRecibir.Click += new System.EventHandler(this.btnRecibir_Click);
            // statusStrip
            this.statusStrip.Items.AddRange(new ToolStripItem[] {
            this.lblServicio,
            this.lblDiaJuliano,
            this.lblUsuario,
            this.lblIDRA,
            this.lblTiempo,
            this.pbProgreso});
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Text = "statusStrip";
            // lblServicio
            this.lblServicio.Image = global::FendaLia.Properties.Resources.NoDisponible;
            this.lblServicio.Name = "lblServicio";
            this.lblServicio.Text = "Consultando servicio...";
            // lblDiaJuliano
            this.lblDiaJuliano.BorderSides = ToolStripStatusLabelBorderSides.Left;
            this.lblDiaJuliano.Name = "lblDiaJuliano";
            // lblUsuario
            this.lblUsuario.BorderSides = ToolStripStatusLabelBorderSides.Left;
            this.lblUsuario.Name = "lblUsuario";
            // lblIDRA
            this.lblIDRA.BorderSides = ToolStripStatusLabelBorderSides.Left;
            this.lblIDRA.Name = "lblIDRA";
            // lblTiempo
            this.lblTiempo.BorderSides = ToolStripStatusLabelBorderSides.Left;
            this.lblTiempo.Name = "lblTiempo";
            this.lblTiempo.Spring = true;
            this.lblTiempo.TextAlign = ContentAlignment.MiddleLeft;
            // pbProgreso
            this.pbProgreso.Name = "pbProgreso";
            this.pbProgreso.Size = new Size(150, 16);
            // splitPrincipal
            this.splitPrincipal.Dock = DockStyle.Fill;
            this.splitPrincipal.Name = "splitPrincipal";
            this.splitPrincipal.Orientation = Orientation.Horizontal;
            this.splitPrincipal.Panel1.Controls.Add(this.splitArchivos);
            this.splitPrincipal.Panel2.Controls.Add(this.lstNotificaciones);
            this.splitPrincipal.Size = new Size(1000, 630);
            this.splitPrincipal.SplitterDistance = 460;
            // splitArchivos
            this.splitArchivos.Dock = DockStyle.Fill;
            this.splitArchivos.Name = "splitArchivos";
            this.splitArchivos.Panel1.Controls.Add(this.grpArchivos);
            this.splitArchivos.Panel2.Controls.Add(this.tabPrincipal);
            this.splitArchivos.Size = new Size(1000, 460);
            this.splitArchivos.SplitterDistance = 250;
            // grpArchivos
            this.grpArchivos.Controls.Add(this.clbArchivos);
            this.grpArchivos.Dock = DockStyle.Fill;
            this.grpArchivos.Name = "grpArchivos";
            this.grpArchivos.Text = "Archivos por transmitir";
            // clbArchivos
            this.clbArchivos.CheckOnClick = true;
            this.clbArchivos.Dock = DockStyle.Fill;
            this.clbArchivos.IntegralHeight = false;
            this.clbArchivos.Name = "clbArchivos";
            // tabPrincipal
            this.tabPrincipal.Controls.Add(this.tabTransmitidos);
            this.tabPrincipal.Controls.Add(this.tabHistorial);
            this.tabPrincipal.Controls.Add(this.tabNoticias);
            this.tabPrincipal.Dock = DockStyle.Fill;
            this.tabPrincipal.Name = "tabPrincipal";
            this.tabPrincipal.SelectedIndex = 0;
            // tabTransmitidos
            this.tabTransmitidos.Controls.Add(this.dgvTransmitidos);
            this.tabTransmitidos.Controls.Add(this.pnlFiltro);
            this.tabTransmitidos.Name = "tabTransmitidos";
            this.tabTransmitidos.Text = "Archivos transmitidos";
            this.tabTransmitidos.UseVisualStyleBackColor = true;
            // dgvTransmitidos
            this.dgvTransmitidos.AllowUserToAddRows = false;
            this.dgvTransmitidos.AllowUserToDeleteRows = false;
            this.dgvTransmitidos.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            this.dgvTransmitidos.BackgroundColor = Color.White;
            this.dgvTransmitidos.Dock = DockStyle.Fill;
            this.dgvTransmitidos.Name = "dgvTransmitidos";
            this.dgvTransmitidos.ReadOnly = true;
            this.dgvTransmitidos.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgvTransmitidos.Tipo = FendaLia.Clases.TipoGrid.ArchivosTransmitidos;
            // pnlFiltro
            this.pnlFiltro.Controls.Add(this.lblTipo);
            this.pnlFiltro.Controls.Add(this.cmbTipo);
            this.pnlFiltro.Dock = DockStyle.Top;
            this.pnlFiltro.Name = "pnlFiltro";
            this.pnlFiltro.Size = new Size(740, 32);
            // lblTipo
            this.lblTipo.AutoSize = true;
            this.lblTipo.Location = new Point(6, 9);
            this.lblTipo.Name = "lblTipo";
            this.lblTipo.Text = "Tipo de archivo";
            // cmbTipo
            this.cmbTipo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbTipo.Location = new Point(100, 5);
            this.cmbTipo.Name = "cmbTipo";
            this.cmbTipo.Size = new Size(300, 21);
            this.cmbTipo.SelectedIndexChanged += new System.EventHandler(this.cmbTipo_SelectedIndexChanged);
            // tabHistorial
            this.tabHistorial.Controls.Add(this.dgvHistorial);
            this.tabHistorial.Controls.Add(this.pnlFechas);
            this.tabHistorial.Name = "tabHistorial";
            this.tabHistorial.Text = "Historial";
            this.tabHistorial.UseVisualStyleBackColor = true;
            // dgvHistorial
            this.dgvHistorial.AllowUserToAddRows = false;
            this.dgvHistorial.AllowUserToDeleteRows = false;
            this.dgvHistorial.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            this.dgvHistorial.BackgroundColor = Color.White;
            this.dgvHistorial.Dock = DockStyle.Fill;
            this.dgvHistorial.Name = "dgvHistorial";
            this.dgvHistorial.ReadOnly = true;
            this.dgvHistorial.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgvHistorial.Tipo = FendaLia.Clases.TipoGrid.Historial;
            // pnlFechas
            this.pnlFechas.Controls.Add(this.lblDesde);
            this.pnlFechas.Controls.Add(this.dtpDesde);
            this.pnlFechas.Controls.Add(this.lblHasta);
            this.pnlFechas.Controls.Add(this.dtpHasta);
            this.pnlFechas.Controls.Add(this.btnBuscar);
            this.pnlFechas.Dock = DockStyle.Top;
            this.pnlFechas.Name = "pnlFechas";
            this.pnlFechas.Size = new Size(740, 32);
            // lblDesde
            this.lblDesde.AutoSize = true;
            this.lblDesde.Location = new Point(6, 9);
            this.lblDesde.Name = "lblDesde";
            this.lblDesde.Text = "Desde";
            // dtpDesde
            this.dtpDesde.Format = DateTimePickerFormat.Short;
            this.dtpDesde.Location = new Point(50, 5);
            this.dtpDesde.Name = "dtpDesde";
            this.dtpDesde.Size = new Size(110, 20);
            // lblHasta
            this.lblHasta.AutoSize = true;
            this.lblHasta.Location = new Point(175, 9);
            this.lblHasta.Name = "lblHasta";
            this.lblHasta.Text = "Hasta";
            // dtpHasta
            this.dtpHasta.Format = DateTimePickerFormat.Short;
            this.dtpHasta.Location = new Point(215, 5);
            this.dtpHasta.Name = "dtpHasta";
            this.dtpHasta.Size = new Size(110, 20);
            // btnBuscar
            this.btnBuscar.Location = new Point(340, 4);
            this.btnBuscar.Name = "btnBuscar";
            this.btnBuscar.Size = new Size(75, 23);
            this.btnBuscar.Text = "Buscar";
            this.btnBuscar.UseVisualStyleBackColor = true;
            this.btnBuscar.Click += new System.EventHandler(this.btnBuscar_Click);
            // tabNoticias
            this.tabNoticias.Controls.Add(this.lstNoticias);
            this.tabNoticias.Name = "tabNoticias";
            this.tabNoticias.Text = "Noticias";
            this.tabNoticias.UseVisualStyleBackColor = true;
            // lstNoticias
            this.lstNoticias.Dock = DockStyle.Fill;
            this.lstNoticias.HorizontalScrollbar = true;
            this.lstNoticias.Name = "lstNoticias";
            // lstNotificaciones
            this.lstNotificaciones.Columns.AddRange(new ColumnHeader[] { this.colImagen, this.colFechaHora, this.colInformacion });
            this.lstNotificaciones.Dock = DockStyle.Fill;
            this.lstNotificaciones.FullRowSelect = true;
            this.lstNotificaciones.Name = "lstNotificaciones";
            this.lstNotificaciones.SmallImageList = this.lstImagenes;
            this.lstNotificaciones.UseCompatibleStateImageBehavior = false;
            this.lstNotificaciones.View = View.Details;
            // colImagen
            this.colImagen.Text = "";
            this.colImagen.Width = 24;
            // colFechaHora
            this.colFechaHora.Text = "Fecha Hora";
            this.colFechaHora.Width = 140;
            // colInformacion
            this.colInformacion.Text = "Información";
            this.colInformacion.Width = 800;
            // lstImagenes: ok, alert, info, cross, file-send, file-recive, server_error (orden de NotificationType)
            this.lstImagenes.ColorDepth = ColorDepth.Depth32Bit;
            this.lstImagenes.ImageSize = new Size(16, 16);
            this.lstImagenes.Images.Add(global::FendaLia.Properties.Resources.green_16_16);
            this.lstImagenes.Images.Add(global::FendaLia.Properties.Resources.yellow_16_16);
            this.lstImagenes.Images.Add(global::FendaLia.Properties.Resources.blue_16_16);
            this.lstImagenes.Images.Add(global::FendaLia.Properties.Resources.red_16_16);
            this.lstImagenes.Images.Add(global::FendaLia.Properties.Resources.file_send);
            this.lstImagenes.Images.Add(global::FendaLia.Properties.Resources.file_send1);
            this.lstImagenes.Images.Add(global::FendaLia.Properties.Resources.NoDisponible);
            // notifyIcon
            this.notifyIcon.Icon = global::FendaLia.Properties.Resources.SaviIco;
            this.notifyIcon.Text = "FendaLia";
            this.notifyIcon.DoubleClick += new System.EventHandler(this.notifyIcon_DoubleClick);
            // tmrAutomatico
            this.tmrAutomatico.Enabled = true;
            this.tmrAutomatico.Interval = 5000;
            this.tmrAutomatico.Tick += new System.EventHandler(this.tmrAutomatico_Tick);
            // tmrEstado
            this.tmrEstado.Enabled = true;
            this.tmrEstado.Interval = 2000;
            this.tmrEstado.Tick += new System.EventHandler(this.tmrEstado_Tick);
            // bwNoticias
            this.bwNoticias.DoWork += new DoWorkEventHandler(this.bwNoticias_DoWork);
            this.bwNoticias.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.bwNoticias_RunWorkerCompleted);
            // frmPrincipal
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1000, 700);
            this.Controls.Add(this.splitPrincipal);
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.menuStrip);
            this.Icon = global::FendaLia.Properties.Resources.SaviIco;
            this.MainMenuStrip = this.menuStrip;
            this.Name = "frmPrincipal";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "FendaLia";
            this.FormClosed += new FormClosedEventHandler(this.frmPrincipal_FormClosed);
            this.Load += new System.EventHandler(this.frmPrincipal_Load);
            this.Resize += new System.EventHandler(this.frmPrincipal_Resize);
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.splitPrincipal.Panel1.ResumeLayout(false);
            this.splitPrincipal.Panel2.ResumeLayout(false);
            ((ISupportInitialize)(this.splitPrincipal)).EndInit();
            this.splitPrincipal.ResumeLayout(false);
            this.splitArchivos.Panel1.ResumeLayout(false);
            this.splitArchivos.Panel2.ResumeLayout(false);
            ((ISupportInitialize)(this.splitArchivos)).EndInit();
            this.splitArchivos.ResumeLayout(false);
            this.grpArchivos.ResumeLayout(false);
            this.tabPrincipal.ResumeLayout(false);
            this.tabTransmitidos.ResumeLayout(false);
            ((ISupportInitialize)(this.dgvTransmitidos)).EndInit();
            this.pnlFiltro.ResumeLayout(false);
            this.pnlFiltro.PerformLayout();
            this.tabHistorial.ResumeLayout(false);
            ((ISupportInitialize)(this.dgvHistorial)).EndInit();
            this.pnlFechas.ResumeLayout(false);
            this.pnlFechas.PerformLayout();
            this.tabNoticias.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private MenuStrip menuStrip;
        private ToolStripMenuItem mnuArchivo;
        private ToolStripMenuItem mnuTimbrado;
        private ToolStripMenuItem mnuConfiguracion;
        private ToolStripMenuItem mnuActualizaciones;
        private ToolStripMenuItem mnuCerrarSesion;
        private ToolStripMenuItem mnuSalir;
        private ToolStrip toolStrip;
        private ToolStripButton btnListar;
        private ToolStripButton btnTransmitir;
        private ToolStripButton btnRecibir;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel lblServicio;
        private ToolStripStatusLabel lblDiaJuliano;
        private ToolStripStatusLabel lblUsuario;
        private ToolStripStatusLabel lblIDRA;
        private ToolStripStatusLabel lblTiempo;
        private ToolStripProgressBar pbProgreso;
        private SplitContainer splitPrincipal;
        private SplitContainer splitArchivos;
        private GroupBox grpArchivos;
        private CheckedListBox clbArchivos;
        private TabControl tabPrincipal;
        private TabPage tabTransmitidos;
        private FendaLia.Clases.EvriRiaDGV dgvTransmitidos;
        private Panel pnlFiltro;
        private Label lblTipo;
        private ComboBox cmbTipo;
        private TabPage tabHistorial;
        private FendaLia.Clases.EvriRiaDGV dgvHistorial;
        private Panel pnlFechas;
        private Label lblDesde;
        private DateTimePicker dtpDesde;
        private Label lblHasta;
        private DateTimePicker dtpHasta;
        private Button btnBuscar;
        private TabPage tabNoticias;
        private ListBox lstNoticias;
        private ListView lstNotificaciones;
        private ColumnHeader colImagen;
        private ColumnHeader colFechaHora;
        private ColumnHeader colInformacion;
        private ImageList lstImagenes;
        private NotifyIcon notifyIcon;
        private Timer tmrAutomatico;
        private Timer tmrEstado;
        private BackgroundWorker bwNoticias;
    }
}
