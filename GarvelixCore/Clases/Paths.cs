using System;

namespace GarvelixCore.Clases
{
    /// <summary>
    /// Carpetas de datos de las aplicaciones Garvelix.
    /// </summary>
    public static class Paths
    {
        /// <summary>Carpeta de FendaLia 1.0 (EvriRia), de donde se importa su configuración.</summary>
        public static string EvriRiaAppDataPath
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\GarvelixAppsData\\EvriRiaData"; }
        }

        /// <summary>Carpeta común de datos de FendaLia (base de datos, configuración y log).</summary>
        public static string CommonAppDataPath
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\GarvelixAppsData\\FendaLiaData"; }
        }

        /// <summary>Archivo de configuración (appSettings) de AppConfig.</summary>
        public static string EvriRiaConfigFilePath
        {
            get { return CommonAppDataPath + "\\FendaLia.config"; }
        }
    }
}
