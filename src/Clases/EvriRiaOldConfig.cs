/*
 * Reads and writes application settings kept in a config file at a fixed path under the user's
 * local application data folder. The constructor opens that file once, and every property then
 * uses the shared settings collection through getConfig and setConfig, with a key named after the
 * property. Each set saves to disk at once, and a missing key reads as an empty string.
 */
using System;
using System.Configuration;

namespace FendaLia.Clases
{
    public class EvriRiaOldConfig
    {
        /// <summary>
        /// Opened once in the constructor; every later get and set goes through this object and its
        /// AppSettings collection.
        /// </summary>
        Configuration config;
        KeyValueConfigurationCollection settings;

        public string ServicioURL
        {
            get { return getConfig("ServicioURL"); }
            set { setConfig("ServicioURL", value); }
        }
        public string EvriRiaHostName
        {
            get { return getConfig("EvriRiaHostName"); }
            set { setConfig("EvriRiaHostName", value); }
        }

        private string AppPath
        {
            get
            {
                return System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\GarvelixAppsData\\EvriRiaData\\FendaLia.EXE.config";
            }
        }

        public string DiaJuliano
        {
            get { return getConfig("DiaJuliano"); }
            set { setConfig("DiaJuliano", value); }
        }

        public string UsuarioNombre
        {
            get { return getConfig("UsuarioNombre"); }
            set { setConfig("UsuarioNombre", value); }
        }

        public string UsuarioIDRA
        {
            get { return getConfig("UsuarioIDRA"); }
            set { setConfig("UsuarioIDRA", value); }
        }

        public string UsuarioToken
        {
            get { return getConfig("UsuarioToken"); }
            set { setConfig("UsuarioToken", value); }
        }

        public bool UsuarioLogin
        {
            // An empty or missing value, which getConfig gives as "", reads as false.
            get { bool valor; return bool.TryParse(getConfig("UsuarioLogin"), out valor) && valor; }
            set { setConfig("UsuarioLogin", value.ToString()); }
        }

        public string UsuarioPatente
        {
            get { return getConfig("UsuarioPatente"); }
            set { setConfig("UsuarioPatente", value); }
        }

        public EvriRiaOldConfig()
        {
            ExeConfigurationFileMap configFile = new ExeConfigurationFileMap();
            configFile.ExeConfigFilename = AppPath;
            // Opens that file by path instead of the running executable's own config;
            // ConfigurationUserLevel.None reads the file without per-user overlays.
            config = ConfigurationManager.OpenMappedExeConfiguration(configFile, ConfigurationUserLevel.None);
            settings = config.AppSettings.Settings;
        }

        /// <summary>
        /// A missing key is added with the value. A failed save is swallowed.
        /// </summary>
        public void setConfig(string Key, string Value)
        {
            try
            {
                // The indexer returns null for an absent key, which is how a new key is told apart
                // from one to overwrite.
                if (settings[Key] == null)
                    settings.Add(Key, Value);
                else
                    settings[Key].Value = Value;
                // Saves only the modified settings, and RefreshSection makes later
                // ConfigurationManager reads pick up the new values.
                config.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection(config.AppSettings.SectionInformation.Name);
            }
            catch (Exception ex)
            {
                if (ex.InnerException != null) ex = ex.InnerException;
            }
        }

        /// <summary>
        /// A missing key makes settings[Key] null, and the exception from reading Value is caught,
        /// so a missing key and an empty value both return "".
        /// </summary>
        public string getConfig(string Key)
        {
            try
            {
                return settings[Key].Value;
            }
            catch (Exception ex)
            {
                if (ex.InnerException != null) ex = ex.InnerException;
                return string.Empty;
            }
        }
    }
}
