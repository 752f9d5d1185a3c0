/*
 * Covers program start-up and the session: importing an older configuration and database, saving
 * settings into a new configuration file, logging in, and asking the web service for its status.
 * The import test runs the real Main by reflection and then reads AppConfig and tblRutas. The
 * settings test writes from a separate AppDomain, where AppConfig's statics start over, and the
 * test process reads the resulting file. The last two tests call Entorno.Servicios or
 * Entorno.Sesion before they talk to the service.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using FendaLia.Clases;
using FendaLia.Clases.Data;
using GarvelixCore.Clases;
using GarvelixCore.Clases.DB;
using GarvelixCore.Pantallas;
using Xunit;

namespace FendaLia.Tests
{
    /// <summary>El arranque: importación de FendaLia 1.0, configuración, inicio de sesión y estado del servicio.</summary>
    public class InicioTests
    {
        [Fact]
        public void El_arranque_importa_la_configuracion_y_la_base_de_FendaLia_1_0()
        {
            string viejo = Paths.EvriRiaAppDataPath;
            Directory.CreateDirectory(viejo);
            string claves = "";
            // Una configuración sin chk_COVE: esa bandera queda en falso y lo demás se importa.
            foreach (string chk in new[] { "chk_m", "chk_n", "chk_EB", "chk_EA", "chk_d", "chk_x", "chk_e", "chk_s", "chk_Trafico" })
                claves += "<add key=\"" + chk + "\" value=\"" + (chk == "chk_n" ? "False" : "True") + "\"/>";
            // chk_n is written as False and every other listed flag as True, so the assertions can
            // tell an imported False from a missing key. The file sits under EvriRiaAppDataPath
            // with SisTrafico, its version and UsuarioPatente.
            File.WriteAllText(Path.Combine(viejo, "FendaLia.EXE.config"), "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings>"
                + "<add key=\"SisTrafico\" value=\"SisTrafico Pro\"/><add key=\"SisTraficoVersion\" value=\"4.2\"/><add key=\"UsuarioPatente\" value=\"3070\"/>"
                + claves + "</appSettings></configuration>");
            // A new base with one route is created, and then its file is moved into the old folder
            // as EvriRia.mdb. The route can therefore only come back through the import.
            Entorno.BaseNueva();
            Ruta importada = Entorno.RutaNueva("importada");
            File.Move(DBInfo.EvriRia.Path, Path.Combine(viejo, "EvriRia.mdb"));

            // App.Exit stays set only while Main runs. It is cleared in finally, together with
            // deleting the old folder, so later tests do not start with either.
            App.Exit = true;
            try
            {
                // Program and its Main are not public, so the type is found by name in the
                // assembly that holds frmVisorArchivos, and Main is invoked with no arguments.
                typeof(frmVisorArchivos).Assembly.GetType("FendaLia.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            }
            finally
            {
                App.Exit = false;
                Directory.Delete(viejo, true);
            }
            Assert.Equal("SisTrafico Pro", AppConfig.SisTrafico);
            // Patente is read from the UsuarioPatente key of the imported file.
            Assert.Equal("3070", AppConfig.Patente);
            Assert.True(AppConfig.Archivos_Trafico);
            Assert.False(AppConfig.Archivos_n);
            Assert.False(AppConfig.Archivos_COVE);
            // The imported route keeps its ID when it is looked up by its RutaOut in the current
            // database.
            Assert.Equal(importada.ID, new tblRutas(DBInfo.EvriRiaConnectionString).getRuta(importada.RutaOut).ID);
        }

        static void GuardarEnConfiguracionNueva()
        {
            AppConfig.Archivos_Imagen = true;
            AppConfig.ModoManual = true;
            AppConfig.ColumnasGridArchivosTransmitidos = new[] { "Nombre_archivo", "Aduana" };
            AppConfig.ColumnasGridHistorial = new[] { "Nombre_archivo", "Tiempo" };
            AppConfig.PKPassword = "Llave.Privada7";
            // The value AppConfig returns inside that domain is also stored in the domain's data,
            // so the test can read it back with GetData after the call.
            AppDomain.CurrentDomain.SetData("PKPassword", AppConfig.PKPassword);
        }

        [Fact]
        public void Imagen_ModoManual_columnas_y_contrasena_se_guardan_en_una_configuracion_nueva()
        {
            string archivo = Paths.EvriRiaConfigFilePath;
            string anterior = File.Exists(archivo) ? File.ReadAllText(archivo) : null;
            // The file is deleted first so the settings land in a newly created configuration. The
            // earlier text, if any existed, is written back in finally.
            File.Delete(archivo);
            // The new domain has the same setup but its own statics, so AppConfig starts unloaded
            // there. GuardarEnConfiguracionNueva runs in that domain through DoCallBack.
            AppDomain dominio = AppDomain.CreateDomain("configuracion", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                dominio.DoCallBack(GuardarEnConfiguracionNueva);
                string texto = File.ReadAllText(archivo);
                Assert.Contains("<add key=\"chk_Imagen\" value=\"True\" />", texto);
                Assert.Contains("<add key=\"ModoManual\" value=\"True\" />", texto);
                Assert.Contains("<add key=\"ColumnasGridArchivosTransmitidos\" value=\"Nombre_archivo,Aduana\" />", texto);
                Assert.Contains("<add key=\"ColumnasGridHistorial\" value=\"Nombre_archivo,Tiempo\" />", texto);
                // La contraseña de la llave privada no queda en claro, y se lee de vuelta.
                Assert.DoesNotContain("Llave.Privada7", texto);
                Assert.Equal("Llave.Privada7", dominio.GetData("PKPassword"));
            }
            finally
            {
                AppDomain.Unload(dominio);
                if (anterior != null) File.WriteAllText(archivo, anterior);
            }
        }

        [Fact]
        public void El_login_abre_la_sesion_y_llega_el_dia_juliano()
        {
            Entorno.Servicios();
            var login = new frmLogin();
            ((TextBox)Entorno.Privado(login, "txtUsuario")).Text = "usuario_prueba";
            ((TextBox)Entorno.Privado(login, "txtContrasena")).Text = "Prueba.2024";
            ((TextBox)Entorno.Privado(login, "txtIDRA")).Text = "CT02";
            // The accept handler is called directly. On success it leaves DialogResult as OK and
            // stores the typed IDRA and a non-empty token in WebServiceConfig.
            Entorno.Privado(login, "btnAceptar_Click", login, EventArgs.Empty);
            Assert.Equal(DialogResult.OK, login.DialogResult);
            Assert.Equal("CT02", WebServiceConfig.IDRA);
            Assert.NotEmpty(WebServiceConfig.Token);

            // DiaJuliano is cleared so the wait can only end once GetDiaJuliano has stored the
            // expected day. Esperar keeps checking because the value may arrive after the call
            // returns.
            AppConfig.DiaJuliano = "";
            new bwTareas().GetDiaJuliano();
            Entorno.Esperar(() => AppConfig.DiaJuliano == Entorno.DiaJuliano);
        }

        [Fact]
        public void El_estado_del_servicio_trae_el_nombre_del_servidor()
        {
            Entorno.Sesion();
            // The status is text that starts with True and a bar. A length above 5 means something
            // follows that prefix, which the test name takes to be the server name.
            string estado = (string)Entorno.Correr(Tarea.WebServiceStatus, TipoTransmision.Manual);
            Assert.StartsWith("True|", estado);
            Assert.True(estado.Length > 5);
        }
    }
}
