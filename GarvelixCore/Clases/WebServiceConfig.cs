using System;
using System.Configuration;

namespace GarvelixCore.Clases
{
    /// <summary>
    /// Configuración del servicio web. ServicioURL, prevalidador y EsAAA se guardan en el
    /// appSettings de ServicioWeb.config, junto al de AppConfig; Usuario, IDRA y Token son de la sesión.
    /// </summary>
    public static class WebServiceConfig
    {
        public static string Usuario { get; set; }
        public static string IDRA { get; set; }
        public static string Token { get; set; }

        /// <summary>
        /// Dirección del servicio (el token se agrega al final). Sin valor guardado se toma la del
        /// app.config del programa y, si tampoco existe, la de producción.
        /// </summary>
        public static string ServicioURL
        {
            get
            {
                return Leer("ServicioURL") ?? ConfigurationManager.AppSettings["ServicioURL"]
                    ?? "https://www.servicio-web.example/webservices/servicio.php?token=";
            }
            set { Guardar("ServicioURL", value); }
        }

        /// <summary>Clave del prevalidador, "010" por omisión.</summary>
        public static string prevalidador
        {
            get { return Leer("prevalidador") ?? "010"; }
            set { Guardar("prevalidador", value); }
        }

        public static bool EsAAA
        {
            get
            {
                bool valor;
                return bool.TryParse(Leer("EsAAA"), out valor) && valor;
            }
            set { Guardar("EsAAA", value.ToString()); }
        }

        // Archivo propio: AppConfig guarda su copia entera de appSettings en el suyo y borraría
        // estas claves. Se abre de nuevo en cada lectura y escritura.
        private static Configuration Abrir()
        {
            ExeConfigurationFileMap map = new ExeConfigurationFileMap();
            map.ExeConfigFilename = Paths.CommonAppDataPath + "\\ServicioWeb.config";
            return ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
        }

        private static string Leer(string clave)
        {
            KeyValueConfigurationElement e = Abrir().AppSettings.Settings[clave];
            return e == null ? null : e.Value;
        }

        private static void Guardar(string clave, string valor)
        {
            Configuration config = Abrir();
            if (config.AppSettings.Settings[clave] == null)
                config.AppSettings.Settings.Add(clave, valor);
            else
                config.AppSettings.Settings[clave].Value = valor;
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }
    }
}
