using System;
using System.Windows.Forms;
using GarvelixCore.Clases;
using GarvelixCore.GarvelixWS;

namespace GarvelixCore.Pantallas
{
    /// <summary>
    /// Inicio de sesión: pide al servicio un token con usuario, contraseña e IDRA.
    /// </summary>
    public partial class frmLogin : Form
    {
        public frmLogin()
        {
            InitializeComponent();
        }

        private void btnAceptar_Click(object sender, EventArgs e)
        {
            string usuario = txtUsuario.Text.Trim(), idra = txtIDRA.Text.Trim();
            if (usuario == "" || txtContrasena.Text == "" || idra == "")
            {
                Avisar("Proporcione usuario, contraseña e IDRA.", "Datos incompletos", MessageBoxIcon.Warning);
                return;
            }
            string token;
            Cursor = Cursors.WaitCursor;
            try
            {
                // Sin sesión todavía: la dirección va sin token.
                token = new garvelixm3(WebServiceConfig.ServicioURL).getTokenSesion(usuario, txtContrasena.Text, idra);
            }
            catch (Exception ex)
            {
                Avisar("No se pudo conectar con el servicio: " + ex.Message, "Error de conexión", MessageBoxIcon.Error);
                return;
            }
            finally
            {
                Cursor = Cursors.Default;
            }
            // Un token vacío significa que el servicio rechazó los datos.
            if (String.IsNullOrEmpty(token))
            {
                Avisar("Usuario, contraseña o IDRA incorrectos.", "Acceso denegado", MessageBoxIcon.Warning);
                txtContrasena.Clear();
                txtContrasena.Focus();
                return;
            }
            WebServiceConfig.Usuario = usuario;
            WebServiceConfig.IDRA = idra;
            WebServiceConfig.Token = token;
            DialogResult = DialogResult.OK;
        }

        // Mono: un MessageBox abierto al oprimir Enter recibe el carácter de esa tecla y falla; el
        // aviso se muestra ya procesada la tecla.
        private void Avisar(string texto, string titulo, MessageBoxIcon icono)
        {
            BeginInvoke(new MethodInvoker(() => MessageBox.Show(this, texto, titulo, MessageBoxButtons.OK, icono)));
        }

        private void btnSalir_Click(object sender, EventArgs e)
        {
            App.Exit = true;
            DialogResult = DialogResult.Cancel;
        }
    }
}
