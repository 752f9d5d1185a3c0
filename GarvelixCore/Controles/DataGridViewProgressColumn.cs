/*
 * Supplies a grid column whose cells draw an integer percentage as a filled bar with centred "n%"
 * text instead of an image. The column installs the custom cell as its template. The cell returns
 * a blank 1x1 bitmap as its formatted value, leaving the image base class nothing to draw, and
 * does all of its drawing in Paint after clamping the value to 0–100. Clone copies BarColor so
 * that cells made from the template keep its colour.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GarvelixCore.Controles
{
    /// <summary>
    /// Columna que muestra un valor entero de 0 a 100 como barra de progreso.
    /// </summary>
    public class DataGridViewProgressColumn : DataGridViewImageColumn
    {
        public DataGridViewProgressColumn()
        {
            CellTemplate = new DataGridViewProgressCell();
        }
    }

    /// <summary>
    /// Celda que pinta el porcentaje como barra de color BarColor con el texto "n%".
    /// </summary>
    public class DataGridViewProgressCell : DataGridViewImageCell
    {
        // Imagen vacía: el contenido se pinta en Paint
        private static readonly Image vacia = new Bitmap(1, 1);

        public Color BarColor { get; set; }

        public DataGridViewProgressCell()
        {
            // With an int ValueType the grid treats values as integers, and new rows start at 0
            // through DefaultNewRowValue.
            ValueType = typeof(int);
            BarColor = Color.LightSkyBlue;
        }

        public override object DefaultNewRowValue
        {
            get { return 0; }
        }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle,
            TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            return vacia;
        }

        protected override void Paint(Graphics g, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates cellState, object value, object formattedValue, string errorText,
            DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            int porcentaje;
            // A value that does not parse, such as null, DBNull or text, leaves porcentaje at 0.
            // After clamping, "150" draws as 100 and "-5" draws as 0.
            int.TryParse(Convert.ToString(value), out porcentaje);
            porcentaje = Math.Max(0, Math.Min(100, porcentaje));

            // The background follows the selection state, so a selected row still shows its
            // highlight around the bar.
            bool seleccionada = (cellState & DataGridViewElementStates.Selected) != 0;
            using (Brush fondo = new SolidBrush(seleccionada ? cellStyle.SelectionBackColor : cellStyle.BackColor))
                g.FillRectangle(fondo, cellBounds);
            if ((paintParts & DataGridViewPaintParts.Border) != 0)
                PaintBorder(g, clipBounds, cellBounds, cellStyle, advancedBorderStyle);

            // The bar is inset 2 pixels at the left and top and 3 at the right and bottom. For
            // example, a 100x22 cell gets a 95x17 bar at (X+2, Y+2).
            Rectangle barra = new Rectangle(cellBounds.X + 2, cellBounds.Y + 2, cellBounds.Width - 5, cellBounds.Height - 5);
            // A cell 5 pixels wide or tall, or smaller, gets only the background and border, with
            // no bar or text.
            if (barra.Width <= 0 || barra.Height <= 0)
                return;
            using (Brush relleno = new SolidBrush(BarColor))
                g.FillRectangle(relleno, barra.X, barra.Y, barra.Width * porcentaje / 100, barra.Height);
            g.DrawRectangle(Pens.Gray, barra);
            TextRenderer.DrawText(g, porcentaje + "%", cellStyle.Font ?? Control.DefaultFont, barra, Color.Black,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
        }

        public override object Clone()
        {
            // base.Clone does not carry this class's BarColor, so it is copied here. Without this,
            // copies of the template would fall back to LightSkyBlue.
            DataGridViewProgressCell celda = (DataGridViewProgressCell)base.Clone();
            celda.BarColor = BarColor;
            return celda;
        }
    }
}
