/*
 * Shows a small modal dialog that cannot be resized, with a prompt, a text box prefilled with the
 * caller's value, and accept and cancel buttons. The typed text is written back through the ref
 * parameter only when the user accepts.
 */
using System.Drawing;
using System.Windows.Forms;

namespace GarvelixCore.Clases
{
    public static class InputBox
    {
        /// <summary>
        /// Pide un texto al usuario en una ventana modal. Con Aceptar, valor recibe lo capturado.
        /// </summary>
        public static DialogResult Show(string titulo, string mensaje, ref string valor)
        {
            // The using block disposes the form and its child controls, so txt.Text has to be read
            // before the block ends.
            using (Form frm = new Form())
            {
                Label lbl = new Label { Text = mensaje, Location = new Point(12, 12), Size = new Size(360, 36) };
                TextBox txt = new TextBox { Text = valor, Location = new Point(12, 52), Size = new Size(360, 20) };
                Button btnAceptar = new Button { Text = "Aceptar", DialogResult = DialogResult.OK, Location = new Point(216, 84), Size = new Size(75, 25) };
                Button btnCancelar = new Button { Text = "Cancelar", DialogResult = DialogResult.Cancel, Location = new Point(297, 84), Size = new Size(75, 25) };

                frm.Text = titulo;
                frm.ClientSize = new Size(384, 120);
                frm.FormBorderStyle = FormBorderStyle.FixedDialog;
                frm.StartPosition = FormStartPosition.CenterScreen;
                frm.MinimizeBox = false;
                frm.MaximizeBox = false;
                frm.ShowInTaskbar = false;
                frm.Controls.AddRange(new Control[] { lbl, txt, btnAceptar, btnCancelar });
                // Enter triggers AcceptButton and Esc triggers CancelButton. Each button's
                // DialogResult closes the dialog without any click handler.
                frm.AcceptButton = btnAceptar;
                frm.CancelButton = btnCancelar;

                // Closing the window with its X button returns Cancel, so valor keeps the value it
                // came in with.
                DialogResult resultado = frm.ShowDialog();
                if (resultado == DialogResult.OK)
                    valor = txt.Text;
                return resultado;
            }
        }
    }
}
