using System.Windows.Forms;

namespace GarvelixCore.Controles
{
    /// <summary>
    /// DataGridView que recuerda el renglón que eligió el usuario (RowActual), para volver a
    /// seleccionarlo después de actualizar los datos.
    /// </summary>
    public class DGV : DataGridView
    {
        private int rowActual;

        /// <summary>Renglón elegido por el usuario; nunca menor que 0.</summary>
        public int RowActual
        {
            get { return rowActual; }
            set { rowActual = value < 0 ? 0 : value; }
        }

        // Solo clics y teclas del usuario cambian RowActual; al enlazar datos se conserva.
        protected override void OnCellClick(DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
                RowActual = e.RowIndex;
            base.OnCellClick(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (CurrentCellAddress.Y >= 0)
                RowActual = CurrentCellAddress.Y;
            base.OnKeyUp(e);
        }
    }
}
