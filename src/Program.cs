/*
 * Runs application startup in a fixed order. It creates the shared data folder, imports settings
 * and the database from the earlier install when they are present, and makes sure a database file
 * exists. It then rewrites retired service prefixes in the saved web service URL and loops through
 * login and main window. If the folder cannot be created, the program stops at once, while any
 * failure during the import is swallowed. The import runs before the embedded database is written,
 * so a database copied from the earlier install is kept rather than replaced.
 */
using System;
using System.Windows.Forms;
using FendaLia.Clases;
using System.Diagnostics;
using System.IO;
using GarvelixCore.Clases;
using GarvelixCore.Pantallas;

namespace FendaLia
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Both calls must come before any window is created, because
            // SetCompatibleTextRenderingDefault throws once the first window exists.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            try
            {
                if (!Directory.Exists(Paths.CommonAppDataPath))
                    Directory.CreateDirectory(Paths.CommonAppDataPath);
            }
            catch (Exception Ex)
            {
                // Unwraps to the innermost exception so the dialog shows the deepest cause rather
                // than a wrapper message.
                while (Ex.InnerException != null)
                    Ex = Ex.InnerException;

                MessageBox.Show(Ex.Message,
                    "Error al crear el directorio de la aplicación",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // Startup ends here because every later step reads or writes files inside this
                // folder.
                return;
            }

            bool configImportada = false;

            // Any failure in this block skips the remaining imports, including the database copy,
            // and startup continues.
            try
            {
                #region "Configuraciones de FendaLia 1.0"

                // Si existe FendaLia 1.0 importamos la configuración antigua.
                if (File.Exists(Paths.EvriRiaAppDataPath + "\\FendaLia.EXE.config"))
                {
                    var configAntigua = new EvriRiaOldConfig();

                    // String settings are copied exactly as getConfig returns them, with no
                    // validation.
                    AppConfig.SisTrafico = configAntigua.getConfig("SisTrafico");
                    AppConfig.SisTraficoVersion = configAntigua.getConfig("SisTraficoVersion");
                    AppConfig.Patente = configAntigua.getConfig("UsuarioPatente");
                    // Boolean.TryParse accepts only "True" or "False", ignoring case and surrounding
                    // spaces. A missing or other value imports the flag as false.
                    bool valor;
                    AppConfig.Archivos_m = Boolean.TryParse(configAntigua.getConfig("chk_m"), out valor) && valor;
                    AppConfig.Archivos_n = Boolean.TryParse(configAntigua.getConfig("chk_n"), out valor) && valor;
                    AppConfig.Archivos_EB = Boolean.TryParse(configAntigua.getConfig("chk_EB"), out valor) && valor;
                    AppConfig.Archivos_EA = Boolean.TryParse(configAntigua.getConfig("chk_EA"), out valor) && valor;
                    AppConfig.Archivos_d = Boolean.TryParse(configAntigua.getConfig("chk_d"), out valor) && valor;
                    AppConfig.Archivos_x = Boolean.TryParse(configAntigua.getConfig("chk_x"), out valor) && valor;
                    AppConfig.Archivos_e = Boolean.TryParse(configAntigua.getConfig("chk_e"), out valor) && valor;
                    AppConfig.Archivos_s = Boolean.TryParse(configAntigua.getConfig("chk_s"), out valor) && valor;
                    AppConfig.Archivos_COVE = Boolean.TryParse(configAntigua.getConfig("chk_COVE"), out valor) && valor;
                    AppConfig.Archivos_Trafico = Boolean.TryParse(configAntigua.getConfig("chk_Trafico"), out valor) && valor;
                }
                #endregion

                #region "importar base de datos de aplicación anterior"

                // The copy happens only when the shared folder has no database yet, so an existing
                // one is never overwritten.
                if (File.Exists(Paths.EvriRiaAppDataPath + "\\EvriRia.mdb") && !File.Exists(Paths.CommonAppDataPath + "\\EvriRia.mdb"))
                    File.Copy(Paths.EvriRiaAppDataPath + "\\EvriRia.mdb", Paths.CommonAppDataPath + "\\EvriRia.mdb");

                #endregion

                // Reached only when the settings import and the database copy both finish without
                // an exception.
                configImportada = true;
            }
            catch
            {
                configImportada = false;
            }

            // Starts as true so the warning below appears only when an embedded copy was attempted
            // and reported failure.
            bool archivoCreado = true;
            if (!File.Exists(Paths.CommonAppDataPath + "\\EvriRia.mdb"))
                archivoCreado = Product.CreateEmbeddedFile(
                    Paths.CommonAppDataPath, "FendaLia.Data.EvriRia.mdb", "EvriRia.mdb",
                    false);

            if (!archivoCreado)
                MessageBox.Show("No se pudo crear el archivo " + Paths.CommonAppDataPath + "\\FendaLia.Data.EvriRia.mdb",
                    "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);

            #region "migrar URL Aduanet"
            // Migrate to https://www... and port 443
            if (WebServiceConfig.ServicioURL.Contains("http://203.0.113.72/servicioM3"))
                WebServiceConfig.ServicioURL = WebServiceConfig.ServicioURL.Replace("http://203.0.113.72/servicioM3", "https://www.servicio-web.example");
            // Each check is a substring match and Replace keeps whatever follows the matched
            // prefix, so any path or query string after it survives the migration.
            if (WebServiceConfig.ServicioURL.Contains("http://203.0.113.71/webservices"))
                WebServiceConfig.ServicioURL = WebServiceConfig.ServicioURL.Replace("http://203.0.113.71/webservices", "https://www.servicio-web.example/webservices");
            #endregion

            // Has no break, so it ends only once App.Exit is true. A login dialog closed without
            // OK simply shows a fresh login on the next pass.
            while (!App.Exit)
            {
                frmLogin frmLogin = new frmLogin();
                if (frmLogin.ShowDialog() == DialogResult.OK)
                {
                    bwTareas tarea = new bwTareas();
                    tarea.GetDiaJuliano();

                    // Configuro los filtros por seguridad
                    if (Debugger.IsAttached)
                    {
                        // With a debugger attached, the administrative check below is skipped and
                        // the main window opens directly.
                        Application.Run(new frmPrincipal());
                    }
                    else
                    {
                        // Only this exact IDRA and user pair sees frmAdministrativo first, and the
                        // main window then opens only if that dialog returns OK.
                        if (WebServiceConfig.IDRA == "CT01" && WebServiceConfig.Usuario == "usuario_admin")
                        {
                            frmAdministrativo frm = new frmAdministrativo();
                            frm.Activate();
                            frm.ShowDialog();
                            if (frm.DialogResult == DialogResult.OK)
                                Application.Run(new frmPrincipal());
                            // Disposed only after Application.Run returns, meaning after the main
                            // window has closed.
                            frm.Dispose();
                        }
                        else
                            Application.Run(new frmPrincipal());
                    }
                }
                // Each pass creates its own login form, so it is disposed here before the loop
                // repeats.
                frmLogin.Dispose();
            }
        }
    }
}
