using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using FendaLia.Clases;
using FendaLia.Clases.Data;
using GarvelixCore.Clases;
using GarvelixCore.Clases.DB;
using GarvelixCore.GarvelixWS;
using Xunit;

// Las pruebas comparten la carpeta de datos, la configuración y los servicios sustitutos.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FendaLia.Tests
{
    /// <summary>
    /// Entorno de las pruebas: los servicios sustitutos (stubs/Servicios) en marcha con una carpeta de
    /// datos propia, una sesión abierta, una base nueva y carpetas de ruta.
    /// </summary>
    static class Entorno
    {
        public static readonly string Raiz = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
        public static readonly string DatosServicios = Path.Combine(Path.GetTempPath(), "fendalia-pruebas-servicios");
        public static string DiaJuliano { get { return DateTime.Now.DayOfYear.ToString("000"); } }
        static Process servicios;

        /// <summary>
        /// Mono: la primera vez que System.Web.Services lee su sección dentro de un AppDomain secundario
        /// (el de xunit), cambia el sistema de configuración por el web, que ya no ve el .config de las
        /// pruebas. Se provoca esa lectura aquí y se deja el sistema de configuración como estaba.
        /// </summary>
        static Entorno()
        {
            var campos = new[] { typeof(System.Configuration.ConfigurationManager), typeof(System.Configuration.ConfigurationSettings) }
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
                .Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => Tuple.Create(f, f.GetValue(null))).ToList();
            var seccion = System.Web.Services.Configuration.WebServicesSection.Current;
            foreach (var campo in campos)
                campo.Item1.SetValue(null, campo.Item2);

            // Properties.Settings tampoco lee el .config del AppDomain de pruebas: se le pasan sus valores.
            var configuracion = (System.Configuration.ClientSettingsSection)System.Configuration.ConfigurationManager.GetSection("applicationSettings/FendaLia.Properties.Settings");
            var settings = (System.Configuration.ApplicationSettingsBase)typeof(frmVisorArchivos).Assembly.GetType("FendaLia.Properties.Settings").GetProperty("Default").GetValue(null);
            foreach (System.Configuration.SettingElement valor in configuracion.Settings)
                settings[valor.Name] = valor.Value.ValueXml.InnerText;

            // COVE valida con Application.StartupPath\Resources\Esquema.xsd; en las pruebas esa carpeta
            // es la del anfitrión de pruebas (testhost), no la del programa.
            string esquema = Path.Combine(Application.StartupPath, "Resources", "Esquema.xsd");
            Directory.CreateDirectory(Path.GetDirectoryName(esquema));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Esquema.xsd"), esquema, true);
        }

        public static void Servicios()
        {
            if (servicios != null) return;
            if (Directory.Exists(DatosServicios)) Directory.Delete(DatosServicios, true);
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(Raiz, "stubs/Servicios/bin/Debug/net48/Servicios.exe") + "\" \"" + DatosServicios + "\"");
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            servicios = Process.Start(psi);
            servicios.BeginOutputReadLine();
            AppDomain.CurrentDomain.DomainUnload += (s, e) => { try { servicios.Kill(); } catch { } };
            for (int i = 0; i < 200; i++)
            {
                try { using (new TcpClient("127.0.0.1", 8701)) return; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            throw new Exception("Los servicios sustitutos no arrancaron");
        }

        /// <summary>Abre la sesión como lo hace frmLogin y fija el día juliano de hoy.</summary>
        public static void Sesion(string usuario = "usuario_prueba", string contrasena = "Prueba.2024", string idra = "CT02")
        {
            Servicios();
            WebServiceConfig.Token = new garvelixm3(WebServiceConfig.ServicioURL).getTokenSesion(usuario, contrasena, idra);
            WebServiceConfig.Usuario = usuario;
            WebServiceConfig.IDRA = idra;
            AppConfig.DiaJuliano = DiaJuliano;
        }

        /// <summary>Borra la base: la siguiente tabla la vuelve a crear desde el recurso incrustado.</summary>
        public static void BaseNueva()
        {
            Directory.CreateDirectory(Paths.CommonAppDataPath);
            File.Delete(DBInfo.EvriRia.Path);
        }

        /// <summary>Una ruta activa dada de alta con tblRutas.xml, con su carpeta de salida vacía.</summary>
        public static Ruta RutaNueva(string nombre)
        {
            string salida = Path.Combine(Path.GetTempPath(), "fendalia-" + nombre);
            if (Directory.Exists(salida)) Directory.Delete(salida, true);
            Directory.CreateDirectory(salida);
            var rutas = new tblRutas(DBInfo.EvriRiaConnectionString);
            rutas.xml(XML.CrearXML(new Ruta(0, nombre, true, salida, true, "", "010"), "insert").ToString());
            return rutas.getRuta(salida);
        }

        public static void Interruptores(bool valor)
        {
            AppConfig.Archivos_m = AppConfig.Archivos_n = AppConfig.Archivos_EB = AppConfig.Archivos_EA = AppConfig.Archivos_d = valor;
            AppConfig.Archivos_x = AppConfig.Archivos_e = AppConfig.Archivos_s = AppConfig.Archivos_COVE = valor;
            AppConfig.Archivos_Trafico = AppConfig.Archivos_Imagen = valor;
        }

        /// <summary>Corre una tarea de bwTareas como la ventana principal y devuelve su resultado.</summary>
        public static object Correr(Tarea tarea, TipoTransmision tipo, object lista = null)
        {
            var bw = new bwTareas();
            object[] resultado = null;
            Exception error = null;
            bw.RunWorkerCompleted += (s, e) => { if (e.Error != null) error = e.Error; else resultado = (object[])e.Result; };
            bw.RunWorkerAsync(new object[] { tarea, tipo, lista });
            Esperar(() => resultado != null || error != null, 60);
            if (error != null) throw error;
            return resultado[2];
        }

        public static void Esperar(Func<bool> condicion, int segundos = 20)
        {
            DateTime fin = DateTime.Now.AddSeconds(segundos);
            while (!condicion())
            {
                if (DateTime.Now > fin) throw new TimeoutException();
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Corre la acción contestando con respuesta cada formulario modal que abra (en Mono, los
        /// MessageBox), como lo haría el usuario.
        /// </summary>
        public static void Contestando(DialogResult respuesta, Action accion)
        {
            var contestar = new System.Windows.Forms.Timer { Interval = 100 };
            contestar.Tick += (s, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) if (f.Modal) f.DialogResult = respuesta; };
            contestar.Start();
            try { accion(); }
            finally { contestar.Stop(); }
        }

        public static object Privado(object obj, string miembro, params object[] args)
        {
            var t = obj.GetType();
            var m = t.GetMethod(miembro, BindingFlags.NonPublic | BindingFlags.Instance);
            if (m != null) return m.Invoke(obj, args);
            var f = t.GetField(miembro, BindingFlags.NonPublic | BindingFlags.Instance);
            return f.GetValue(obj);
        }
    }
}
