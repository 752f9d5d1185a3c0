using System;
using System.Linq;
using System.Xml.Linq;
using System.Data;
using System.Windows.Forms;
using Microsoft.Win32;
using FendaLia.Clases;
using FendaLia.Clases.Data;
using GarvelixCore.Clases;
using GarvelixCore.Clases.DB;

namespace FendaLia
{
    /// <summary>
    /// Rutas (tblRutas) y ajustes de AppConfig. Los ajustes se escriben al Guardar; las rutas al
    /// Agregar, Modificar o Eliminar.
    /// </summary>
    public partial class frmConfiguracion : Form
    {
        private tblRutas tabla = new tblRutas(DBInfo.EvriRiaConnectionString);

        public frmConfiguracion()
        {
            InitializeComponent();
            btnRutaOut.Tag = txtRutaOut;
            btnRutaIn.Tag = txtRutaIn;
            btnTFDOut.Tag = txtTFDOut;
            btnTFDIn.Tag = txtTFDIn;
            btnCer.Tag = txtCer;
            btnKey.Tag = txtKey;
            chkM.Checked = AppConfig.Archivos_m;
            chkN.Checked = AppConfig.Archivos_n;
            chkEB.Checked = AppConfig.Archivos_EB;
            chkEA.Checked = AppConfig.Archivos_EA;
            chkD.Checked = AppConfig.Archivos_d;
            chkX.Checked = AppConfig.Archivos_x;
            chkE.Checked = AppConfig.Archivos_e;
            chkS.Checked = AppConfig.Archivos_s;
            chkCOVE.Checked = AppConfig.Archivos_COVE;
            chkTrafico.Checked = AppConfig.Archivos_Trafico;
            chkImagen.Checked = AppConfig.Archivos_Imagen;
            chkMUF.Checked = AppConfig.Archivos_MUF;
            chkModoManual.Checked = AppConfig.ModoManual;
            chkCarpetaRespuestas.Checked = AppConfig.CarpetaRespuestas;
            chkCarpetaAduana.Checked = AppConfig.CarpetaAduana;
            chkShowServerErrors.Checked = AppConfig.ShowServerErrors;
            chkOcultar.Checked = AppConfig.OcultarAlMinimizar;
            chkAutoInicio.Checked = AppConfig.AutoInicio;
            txtPatente.Text = AppConfig.Patente;
            txtSisTrafico.Text = AppConfig.SisTrafico;
            txtSisTraficoVersion.Text = AppConfig.SisTraficoVersion;
            txtTFDOut.Text = AppConfig.TFDOut;
            txtTFDIn.Text = AppConfig.TFDIn;
            chkUpdateFile.Checked = AppConfig.TFD_UpdateFile;
            txtCer.Text = AppConfig.TFD_CerFilePath;
            txtKey.Text = AppConfig.TFD_KeyFilePath;
            txtRFC.Text = AppConfig.TFD_RFCSolicitante;
            txtPK.Text = AppConfig.PKPassword;
            CargarRutas();
        }

        #region Rutas
        private void CargarRutas()
        {
            Response r = tabla.select();
            if (r.Error) MessageBox.Show(r.Mensaje, "Error al leer las rutas", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            dgvRutas.DataSource = r.RecordSet;
        }

        private DataRowView RutaSeleccionada()
        {
            return dgvRutas.CurrentRow == null ? null : dgvRutas.CurrentRow.DataBoundItem as DataRowView;
        }

        private void dgvRutas_SelectionChanged(object sender, EventArgs e)
        {
            DataRowView fila = RutaSeleccionada();
            if (fila == null) return;
            txtDescripcion.Text = fila["Descripcion"].ToString();
            txtRutaOut.Text = fila["RutaOut"].ToString();
            txtRutaIn.Text = fila["RutaIn"].ToString();
            chkActivaOut.Checked = Convert.ToBoolean(fila["ActivaOut"]);
            chkActivaIn.Checked = Convert.ToBoolean(fila["ActivaIn"]);
        }

        /// <summary>
        /// Envía la ruta de los campos a tblRutas.xml con la operación dada; update y delete usan
        /// el ID de la fila seleccionada.
        /// </summary>
        private void GuardarRuta(string operacion)
        {
            int id = 0;
            if (operacion != "insert")
            {
                DataRowView fila = RutaSeleccionada();
                if (fila == null)
                {
                    MessageBox.Show("Seleccione una ruta.", "Rutas", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                id = Convert.ToInt32(fila["ID"]);
            }
            if (operacion != "delete" && txtRutaOut.Text.Trim() == "")
            {
                MessageBox.Show("Proporcione la ruta de salida.", "Rutas", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (operacion == "delete" && MessageBox.Show("¿Eliminar la ruta seleccionada?", "Rutas", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            Ruta ruta = new Ruta(id, txtDescripcion.Text.Trim(), chkActivaOut.Checked, txtRutaOut.Text.Trim(),
                chkActivaIn.Checked, txtRutaIn.Text.Trim(), WebServiceConfig.prevalidador);
            // tblRutas toma como activa cualquier texto no vacío: una casilla sin marcar va vacía.
            XElement datos = XML.CrearXML(ruta, operacion);
            foreach (XElement activa in datos.Descendants().Where(d => d.Value == "False"))
                activa.Value = "";
            // tblRutas.xml se queda con el ID de la fila: con su propia tabla, CargarRutas sigue leyendo todas.
            Response r = new tblRutas(DBInfo.EvriRiaConnectionString).xml(datos.ToString());
            if (r == null || r.Error)
                MessageBox.Show("No se pudo guardar la ruta. " + (r == null ? "" : r.Mensaje), "Rutas", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            CargarRutas();
        }

        private void btnAgregar_Click(object sender, EventArgs e) { GuardarRuta("insert"); }

        private void btnModificar_Click(object sender, EventArgs e) { GuardarRuta("update"); }

        private void btnEliminar_Click(object sender, EventArgs e) { GuardarRuta("delete"); }
        #endregion

        private void btnCarpeta_Click(object sender, EventArgs e)
        {
            TextBox txt = (TextBox)((Button)sender).Tag;
            using (var dlg = new FolderBrowserDialog { SelectedPath = txt.Text })
                if (dlg.ShowDialog(this) == DialogResult.OK) txt.Text = dlg.SelectedPath;
        }

        private void btnArchivo_Click(object sender, EventArgs e)
        {
            TextBox txt = (TextBox)((Button)sender).Tag;
            string ext = txt == txtCer ? "cer" : "key";
            using (var dlg = new OpenFileDialog { Filter = "Archivo ." + ext + "|*." + ext + "|Todos los archivos|*.*" })
                if (dlg.ShowDialog(this) == DialogResult.OK) txt.Text = dlg.FileName;
        }

        private void btnGuardar_Click(object sender, EventArgs e)
        {
            AppConfig.Archivos_m = chkM.Checked;
            AppConfig.Archivos_n = chkN.Checked;
            AppConfig.Archivos_EB = chkEB.Checked;
            AppConfig.Archivos_EA = chkEA.Checked;
            AppConfig.Archivos_d = chkD.Checked;
            AppConfig.Archivos_x = chkX.Checked;
            AppConfig.Archivos_e = chkE.Checked;
            AppConfig.Archivos_s = chkS.Checked;
            AppConfig.Archivos_COVE = chkCOVE.Checked;
            AppConfig.Archivos_Trafico = chkTrafico.Checked;
            AppConfig.Archivos_Imagen = chkImagen.Checked;
            AppConfig.Archivos_MUF = chkMUF.Checked;
            AppConfig.ModoManual = chkModoManual.Checked;
            AppConfig.CarpetaRespuestas = chkCarpetaRespuestas.Checked;
            AppConfig.CarpetaAduana = chkCarpetaAduana.Checked;
            AppConfig.ShowServerErrors = chkShowServerErrors.Checked;
            AppConfig.OcultarAlMinimizar = chkOcultar.Checked;
            AppConfig.AutoInicio = chkAutoInicio.Checked;
            AppConfig.Patente = txtPatente.Text.Trim();
            AppConfig.SisTrafico = txtSisTrafico.Text.Trim();
            AppConfig.SisTraficoVersion = txtSisTraficoVersion.Text.Trim();
            AppConfig.TFDOut = txtTFDOut.Text.Trim();
            AppConfig.TFDIn = txtTFDIn.Text.Trim();
            AppConfig.TFD_UpdateFile = chkUpdateFile.Checked;
            AppConfig.TFD_CerFilePath = txtCer.Text.Trim();
            AppConfig.TFD_KeyFilePath = txtKey.Text.Trim();
            AppConfig.TFD_RFCSolicitante = txtRFC.Text.Trim();
            AppConfig.PKPassword = txtPK.Text;
            try
            {
                // Inicio con la sesión del usuario: clave Run de HKCU.
                using (RegistryKey run = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
                {
                    if (chkAutoInicio.Checked) run.SetValue("FendaLia", "\"" + Application.ExecutablePath + "\"");
                    else run.DeleteValue("FendaLia", false);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("No se pudo configurar el inicio automático: " + ex.Message, "Configuración", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            DialogResult = DialogResult.OK;
        }
    }
}
