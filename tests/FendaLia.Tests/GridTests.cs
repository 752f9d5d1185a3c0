/*
 * Exercises the grid of transmitted files and the file viewer against a fresh database for each
 * test. The constructor recreates the base and fixes the Julian day and a route named grid. Alta
 * then inserts Archivo rows on that route for the current year and day through tblArchivos.xml.
 * Grid hosts an EvriRiaDGV in a shown form. Each test binds getTransmitidos to it, calls a private
 * menu handler by name through Entorno.Privado, and checks the rows, the bar colours or what the
 * handler wrote back to the database.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FendaLia.Clases;
using FendaLia.Clases.Data;
using GarvelixCore.Clases;
using GarvelixCore.Clases.DB;
using GarvelixCore.Controles;
using Xunit;

namespace FendaLia.Tests
{
    /// <summary>Los grids de archivos transmitidos y el visor de archivos.</summary>
    public class GridTests
    {
        readonly Ruta ruta;
        readonly tblArchivos archivos;

        public GridTests()
        {
            Entorno.BaseNueva();
            // The rows that Alta inserts carry Entorno.DiaJuliano too, so the day kept in
            // AppConfig and the day in the data agree.
            AppConfig.DiaJuliano = Entorno.DiaJuliano;
            ruta = Entorno.RutaNueva("grid");
            archivos = new tblArchivos(DBInfo.EvriRiaConnectionString);
        }

        void Alta(string nombre, bool finalizado, bool error, int intentos, string tipo = "pedimento")
        {
            // Finalizado, ConError and IntentosRespuesta are the fields the colour and reset
            // assertions depend on. The Archivo is serialized with the insert action and handed to
            // tblArchivos.xml.
            archivos.xml(XML.CrearXML(new Archivo { Nombre_archivo = nombre, Finalizado = finalizado, ConError = error, IntentosRespuesta = intentos,
                Tipo_archivo = tipo, IdRuta = ruta.ID, Ruta = ruta, Año = DateTime.Now.Year, Dia_juliano = Entorno.DiaJuliano, clave_prevalidador = "010" }, "insert"));
        }

        static EvriRiaDGV Grid()
        {
            var grid = new EvriRiaDGV { Tipo = TipoGrid.ArchivosTransmitidos, TipoArchivo = "Todos", Dock = DockStyle.Fill };
            // The grid is placed in a form that is shown because a DataGridView only builds rows
            // from its DataSource once its handle exists. Without Show, the Rows collection would
            // stay empty.
            var forma = new Form();
            forma.Controls.Add(grid);
            forma.Show();
            return grid;
        }

        [Fact]
        public void Grid_de_hoy_colorea_el_progreso_y_filtra_por_tipo()
        {
            Alta("terminado", true, false, 1);
            Alta("con_error", true, true, 1);
            Alta("en_espera", false, false, 10);
            // The bancos row uses the Julian day as its extension and is the only row of that
            // type, so exactly one row is left after the filter.
            Alta("e3070011." + Entorno.DiaJuliano, true, false, 1, "bancos");
            EvriRiaDGV grid = Grid();
            grid.DataSource = archivos.getTransmitidos();
            // barra picks the single row with that name and reads BarColor from its Porcentaje
            // progress cell. A duplicate name would make Single throw.
            Func<string, Color> barra = n => ((DataGridViewProgressCell)grid.Rows.Cast<DataGridViewRow>()
                .Single(r => (string)r.Cells["Nombre_archivo"].Value == n).Cells["Porcentaje"]).BarColor;
            // A row finished without error gives LimeGreen, one finished with error gives
            // OrangeRed, and one unfinished after 10 answer attempts gives Yellow.
            Assert.Equal(Color.LimeGreen, barra("terminado"));
            Assert.Equal(Color.OrangeRed, barra("con_error"));
            Assert.Equal(Color.Yellow, barra("en_espera"));

            // El filtro toma la llave de la lista de tipos; el tipo guardado viene del servicio.
            grid.TipoArchivo = Archivo.getTiposDeArchivos().Single(t => t.Nombre_archivo.StartsWith("Bancos")).Tipo_archivo;
            // The private refresh handler rereads the data with the new TipoArchivo. Single fails
            // if any pedimento row survives the filter.
            Entorno.Privado(grid, "mnuActualizarGrid_Click", grid, EventArgs.Empty);
            Assert.Equal("e3070011." + Entorno.DiaJuliano, grid.Rows.Cast<DataGridViewRow>().Single().Cells["Nombre_archivo"].Value);
        }

        [Fact]
        public void El_menu_de_columnas_del_historial_marca_las_columnas_del_historial()
        {
            // The column lists are static settings shared by every test, so they are saved here
            // and restored in finally even when the assertion fails.
            string[] transmitidos = AppConfig.ColumnasGridArchivosTransmitidos, historial = AppConfig.ColumnasGridHistorial;
            AppConfig.ColumnasGridArchivosTransmitidos = new[] { "Nombre_archivo" };
            AppConfig.ColumnasGridHistorial = new[] { "Nombre_archivo", "Idra" };
            try
            {
                var grid = new EvriRiaDGV { Tipo = TipoGrid.Historial };
                var columnas = (ToolStripMenuItem)grid.ContextMenuStrip.Items["mnuColumnas"];
                // Idra is only in the historial list, so its checked state shows that a Historial
                // grid builds the Columns menu from ColumnasGridHistorial and not from the
                // transmitted list.
                Assert.True(((ToolStripMenuItem)columnas.DropDownItems["Idra"]).Checked);
            }
            finally
            {
                AppConfig.ColumnasGridArchivosTransmitidos = transmitidos;
                AppConfig.ColumnasGridHistorial = historial;
            }
        }

        [Fact]
        public void Pedir_otra_vez_la_respuesta_reinicia_todos_los_seleccionados()
        {
            Alta("uno", true, true, 3);
            Alta("dos", true, true, 3);
            EvriRiaDGV grid = Grid();
            // With FullRowSelect every row can be marked selected, so the handler must reset all
            // of them, not just the current row.
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid.DataSource = archivos.getTransmitidos();
            foreach (DataGridViewRow r in grid.Rows) r.Selected = true;
            Entorno.Privado(grid, "mnuRecibirRespuesta_Click", grid, EventArgs.Empty);
            // The rows are read again from the database. After 3 failed attempts, each must be
            // back at 80 percent, unfinished and without error.
            Assert.All(archivos.getTransmitidos(), a => { Assert.Equal(80, a.Porcentaje); Assert.False(a.Finalizado); Assert.False(a.ConError); });
        }

        [Fact]
        public void El_visor_muestra_el_archivo_y_sus_respuestas()
        {
            // The answers folder is RutaOut/Respuestas followed by the file's Aduana, 240, the
            // same value given to the Archivo below.
            string respuestas = Path.Combine(ruta.RutaOut, "Respuestas", "240");
            Directory.CreateDirectory(respuestas);
            File.WriteAllText(Path.Combine(ruta.RutaOut, "m3070001.348"), "500|3070|0000063|240");
            File.WriteAllText(Path.Combine(respuestas, "m3070001.348.val"), "validado");
            File.WriteAllText(Path.Combine(respuestas, "m3070001.348.acu"), "aceptado");
            var arc = new Archivo { Nombre_archivo = "m3070001.348", Ruta = ruta, Aduana = "240",
                Respuesta_CAAAREM = "m3070001.348.val", Respuesta_Aduanas = "m3070001.348.acu" };
            var visor = new frmVisorArchivos(arc);
            // Three entries are expected: one for the file and one for each of the two answers
            // written above and named in Respuesta_CAAAREM and Respuesta_Aduanas.
            Assert.Equal(3, ((ToolStripComboBox)Entorno.Privado(visor, "cmbArchivos")).Items.Count);
            Assert.Equal("500|3070|0000063|240", ((RichTextBox)Entorno.Privado(visor, "txtArchivo")).Text);
        }
    }
}
