/*
 * Exercises the EvriRia table classes the way the jobs use them. Routes are created, changed and
 * removed through frmConfiguracion's button handlers; tblArchivos rows are inserted and updated
 * through XML.CrearXML documents; tblFacturacion inserts records and tracks ids; and dbManager
 * reports errors. The constructor gives each test a fresh database and copies Entorno.DiaJuliano
 * into AppConfig, so that file names built with it match. Form controls and handlers are reached
 * by name through Entorno.Privado, and the grid is counted after each button press to show that it
 * reloads.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using FendaLia.Clases;
using FendaLia.Clases.Data;
using GarvelixCore.Clases;
using GarvelixCore.Clases.DB;
using Xunit;

namespace FendaLia.Tests
{
    /// <summary>Las tablas de EvriRia.mdb como las usan los trabajos, sobre el sustituto de Jet.</summary>
    public class TablasTests
    {
        public TablasTests()
        {
            Entorno.BaseNueva();
            AppConfig.DiaJuliano = Entorno.DiaJuliano;
        }

        [Fact]
        public void Rutas_alta_cambio_y_baja_desde_la_configuracion()
        {
            var rutas = new tblRutas(DBInfo.EvriRiaConnectionString);
            // This route is created beforehand, so the grid holds two rows once a second route has
            // been added through the form.
            Entorno.RutaNueva("otra");
            var forma = new frmConfiguracion();
            forma.Show();
            var grid = (DataGridView)Entorno.Privado(forma, "dgvRutas");
            Func<string, TextBox> campo = n => (TextBox)Entorno.Privado(forma, n);
            Action<string> boton = n => Entorno.Privado(forma, n, forma, EventArgs.Empty);
            // Selects the grid row whose ID column matches; the Modificar and Eliminar handlers
            // then act on that selected row.
            Action<int> seleccionar = id => grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>()
                .Single(f => Convert.ToInt32(f.Cells["ID"].Value) == id).Cells["Descripcion"];

            var activaSalida = (CheckBox)Entorno.Privado(forma, "chkActivaOut");
            campo("txtDescripcion").Text = "tablas";
            campo("txtRutaOut").Text = "/tmp/fendalia-tablas";
            // The new route is saved inactive, so getRutasActivas leaves it out; it is then read
            // back by its output path to get its ID.
            activaSalida.Checked = false;
            boton("btnAgregar_Click");
            Ruta r = rutas.getRuta("/tmp/fendalia-tablas");
            Assert.DoesNotContain(rutas.getRutasActivas(), x => x.ID == r.ID);
            Assert.Equal(2, grid.Rows.Count);

            seleccionar(r.ID);
            campo("txtDescripcion").Text = "Aduana 240";
            campo("txtRutaIn").Text = "/tmp/respuestas";
            activaSalida.Checked = true;
            boton("btnModificar_Click");
            Assert.Contains(rutas.getRutasActivas(), x => x.ID == r.ID);
            Ruta leida = rutas.getRuta(r.ID);
            Assert.Equal("Aduana 240", leida.Descripcion);
            Assert.Equal("/tmp/respuestas", leida.RutaIn);
            // Prevalidador was never set in this test, yet it reads 010, so the form fills it in
            // by itself.
            Assert.Equal("010", leida.Prevalidador);
            // Modificar updates the route in place, so the grid still has two rows.
            Assert.Equal(2, grid.Rows.Count);

            // La confirmación de Eliminar (en Mono, un formulario modal) se contesta con Sí.
            seleccionar(r.ID);
            Entorno.Contestando(DialogResult.Yes, () => boton("btnEliminar_Click"));
            // After the delete, reading the route by ID returns null and the grid reloads to the
            // one remaining route.
            Assert.Null(rutas.getRuta(r.ID));
            Assert.Equal(1, grid.Rows.Count);
            forma.Close();
        }

        [Fact]
        public void Archivo_alta_actualizacion_y_consultas()
        {
            Ruta r = Entorno.RutaNueva("tablas");
            // Una base sin la tabla Archivos: el constructor la crea y la fecha de envío toma su valor por omisión.
            new dbManager(DBInfo.EvriRiaConnectionString).Query("DROP TABLE Archivos");
            var archivos = new tblArchivos(DBInfo.EvriRiaConnectionString);
            var a = new Archivo { Nombre_archivo = "m3070001." + Entorno.DiaJuliano, Tipo_archivo = "pedimento", IdRuta = r.ID, Ruta = r,
                Año = DateTime.Now.Year, Dia_juliano = Entorno.DiaJuliano, clave_prevalidador = "010", Aduana = "240" };
            // The insert goes through an XML document built with the "insert" action. Error false
            // means the statement ran, and Transmitido then finds the file by name, year and
            // route.
            Assert.False(archivos.xml(XML.CrearXML(a, "insert")).Error);
            Assert.True(archivos.Transmitido(a.Nombre_archivo, a.Año, r.ID));

            Archivo leido = archivos.getTransmitidos().Single();
            // Tiempo is the number of minutes between transmission and the CAAAREM response; the
            // record just inserted has no response yet and reads 0 min.
            Assert.Equal("0 min.", leido.Tiempo);
            Assert.Equal(r.RutaOut, leido.Ruta.RutaOut);
            Assert.Single(archivos.getNoFinalizados());

            leido.Respuesta_CAAAREM = "m3070001.val";
            // The response time is set to the transmission time plus 7 minutes, so after the
            // update Tiempo reads 7 min.
            leido.Respuesta_CAAAREM_fecha = leido.Fecha_transmitido.AddMinutes(7).ToString("yyyy-MM-dd HH:mm:ss");
            leido.Finalizado = true;
            archivos.xml(XML.CrearXML(leido, "update"));

            Assert.Equal("7 min.", archivos.getTransmitidos("pedimento").Single().Tiempo);
            // getTransmitidos with a type filters on Tipo_archivo, so asking for "bancos" finds
            // nothing.
            Assert.Empty(archivos.getTransmitidos("bancos"));
            Assert.Empty(archivos.getNoFinalizados());
            string hoy = DateTime.Today.ToString("yyyy-MM-dd");
            // getRangoFechas takes yyyy-MM-dd bounds and includes both ends: today-to-today finds
            // today's file, while the three days ending yesterday find nothing.
            Assert.Single(archivos.getRangoFechas(hoy, hoy));
            Assert.Empty(archivos.getRangoFechas(DateTime.Today.AddDays(-3).ToString("yyyy-MM-dd"), DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd")));
        }

        [Fact]
        public void Facturacion_crea_su_tabla_e_inserta_con_el_ultimo_id()
        {
            var facturas = new tblFacturacion(DBInfo.EvriRiaConnectionString);
            Assert.True(facturas.TableExist("Facturas"));
            facturas.insert("ABC123", "a.xml");
            // Id holds the id of the last insert, so two inserts in a row differ by one.
            int primero = facturas.Id;
            facturas.insert("DEF456", "b.xml");
            Assert.Equal(primero + 1, facturas.Id);
            // ExisteArchivo matches the first argument passed to insert, not the file name.
            Assert.True(facturas.ExisteArchivo("ABC123"));
            Assert.False(facturas.ExisteArchivo("000000"));
        }

        [Fact]
        public void Consulta_fallida_da_Error_sin_RecordSet()
        {
            // A failing query does not throw; it reports Error and leaves RecordSet null, so
            // callers must check Error before reading rows.
            Response r = new dbManager(DBInfo.EvriRiaConnectionString).Query("SELECT * FROM NoExiste");
            Assert.True(r.Error);
            Assert.Null(r.RecordSet);
        }
    }
}
