using System.Windows.Forms;

namespace GarvelixCore.Pantallas
{
    /// <summary>
    /// Aviso previo a la ventana principal para la sesión administrativa: Aceptar (OK) continúa,
    /// Cancelar regresa al inicio de sesión.
    /// </summary>
    public partial class frmAdministrativo : Form
    {
        public frmAdministrativo()
        {
            InitializeComponent();
        }
    }
}
