/*
 * Holds one static Configuration object for a settings file whose path comes from
 * GarvelixCore.Clases.Paths, and exposes its appSettings entries as typed static properties. The
 * static constructor opens the file, adds each key that is missing with its default, and saves
 * once. Getters also add a missing key in memory before reading it; setters write the value and
 * call Save straight away. Flags are kept as "True"/"False" text, the two column lists as
 * comma-joined text, and the password as DPAPI-protected Base64. SetConfig writes any key that
 * already exists, and Save refreshes appSettings in ConfigurationManager after each write.
 */
using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;
namespace FendaLia.Clases
{
    /// <summary>
    /// Reads or Writes to the Config File
    /// </summary>
    public class AppConfig
    {
        //Reference to Config file
        private static System.Configuration.Configuration Config;

        /// <summary>
        /// Dia juliano
        /// </summary>
        public static string DiaJuliano
        {
            // Reading a missing key adds it with an empty value in memory only; the file gets it
            // on the next Save from any setter.
            get
            {
                if (Config.AppSettings.Settings["DiaJuliano"] == null)
                    Config.AppSettings.Settings.Add("DiaJuliano", "");
                return Config.AppSettings.Settings["DiaJuliano"].Value;
            }
            set
            {
                // Indexes the key with no null check, so it relies on the constructor or the
                // getter having added DiaJuliano first.
                Config.AppSettings.Settings["DiaJuliano"].Value = value;
                // Each assignment writes the file at once, so setting several properties in a row
                // saves once per property.
                Save();
            }
        }
        /// <summary>
        /// Patente
        /// </summary>
        public static string Patente
        {
            get
            {
                // Same add-if-missing pattern with an empty default; the stored text comes back
                // unchanged.
                if (Config.AppSettings.Settings["Patente"] == null)
                    Config.AppSettings.Settings.Add("Patente", "");
                return Config.AppSettings.Settings["Patente"].Value;
            }
            set
            {
                // Any string, including an empty one, is stored unchanged and saved at once.
                Config.AppSettings.Settings["Patente"].Value = value;
                Save();
            }
        }
        /// <summary>
        /// To save or not to save archvios M
        /// </summary>
        public static bool Archivos_m
        {
            get
            {
                // The default false.ToString() is the text "False", the same form the setter
                // writes.
                if (Config.AppSettings.Settings["chk_m"] == null)
                    Config.AppSettings.Settings.Add("chk_m", false.ToString());
                // bool.Parse accepts "True" or "False" in any letter case, with surrounding
                // spaces; any other text in the file throws FormatException here, so hand edits
                // must keep that form.
                return bool.Parse(Config.AppSettings.Settings["chk_m"].Value);
            }
            set
            {
                // value.ToString() gives "True" or "False", which bool.Parse in the getter reads
                // back.
                Config.AppSettings.Settings["chk_m"].Value = value.ToString();
                Save();
            }
        }
        /// <summary>
        /// To save or not to save archvios N
        /// </summary>
        public static bool Archivos_n
        {
            get
            {
                if (Config.AppSettings.Settings["chk_n"] == null)
                    Config.AppSettings.Settings.Add("chk_n", false.ToString());
                // Same parse rule as chk_m: only "True"/"False" text reads back without an
                // exception.
                return bool.Parse(Config.AppSettings.Settings["chk_n"].Value);
            }
            set
            {
                Config.AppSettings.Settings["chk_n"].Value = value.ToString();
                Save();
            }
        }
        /// <summary>
        /// To save or not to save archvios EB
        /// </summary>
        public static bool Archivos_EB
        {
            get
            {
                // The key chk_EB keeps its upper-case suffix; the constructor seeds the same
                // spelling, so a rename must change both places.
                if (Config.AppSettings.Settings["chk_EB"] == null)
                    Config.AppSettings.Settings.Add("chk_EB", false.ToString());
                return bool.Parse(Config.AppSettings.Settings["chk_EB"].Value);
            }
            set
            {
                Config.AppSettings.Settings["chk_EB"].Value = value.ToString();
                Save();
            }
        }
        /// <summary>
        /// To save or not to save archvios EA
        /// </summary>
        public static bool Archivos_EA
        {
            get
            {
                // Default False, added in memory only if the key is absent.
                if (Config.AppSettings.Settings["chk_EA"] == null)
                    Config.AppSettings.Settings.Add("chk_EA", false.ToString());
                return bool.Parse(Config.AppSettings.Settings["chk_EA"].Value);
            }
            set
            {
                Config.AppSettings.Settings["chk_EA"].Value = value.ToString();
                Save();
            }
        }
        /// <summary>
        /// To save or not to save archvios D
        /// </summary>
        public static bool Archivos_d
        {
            get
            {
                // Default False; the setter depends on this key already existing.
                if (Config.AppSettings.Settings["chk_d"] == null)
                    Config.AppSettings.Settings.Add("chk_d", false.ToString());
                return bool.Parse(Config.AppSettings.Settings["chk_d"].Value);
            }
            set
            {
                Config.AppSettings.Settings["chk_d"].Value = value.ToString();
                Save();
            }
        }
        /// <summary>
        /// To save or not to save archvios X
        /// </summary>
        public static bool Archivos_x
        {
            get
            {
                // Default False; a hand-edited value such as "1" or "yes" makes bool.Parse throw
                // here.
                if (Config.AppSettings.Settings["chk_x"] == null)
                    Config.AppSettings.Settings.Add("chk_x", false.ToString());
                return bool.Parse(Config.AppSettings.Settings["chk_x"].Value);
            }
            set
            {
                Config.AppSettings.Settings["chk_x"].Value = value.ToString();
                Save();
            }
        }
        /// <summary>
        /// To save or not to save archvios E
        /// </summary>
        public static bool Archivos_e
        {
            get
            {
                // Default False, same read and write pattern as the other chk_ flags.
                if (Config.AppSettings.Settings["chk_e"] == null)
                    Config.AppSettings.Settings.Add("chk_e", false.ToString());
                return bool.Parse(Config.AppSettings.Settings["chk_e"].Value);
            }
            set
            {
                Config.AppSettings.Settings["chk_e"].Value = value.ToString();
                Save();
            }
        }
        /// <summary>
        /// To save or not to save archvios S
        /// </summary>
        public static bool Archivos_s
        {
            get
            {
                // Default False; stored as "True"/"False" text.
                if (Config.AppSettings.Settings["chk_s"] == null)
                    Config.AppSettings.Settings.Add("chk_s", false.ToString());
                return bool.Parse(Config.AppSettings.Settings["chk_s"].Value);
            }
            set
            {
                Config.AppSettings.Settings["chk_s"].Value = value.ToString();
                Save();
            }
        }
        /// <summary>
        /// To save or not to save archvios COVE
        /// </summary>
        public static bool Archivos_COVE
        {
            get
            {
                // The key chk_COVE is spelled in upper case, the same as in the constructor.
                if (Config.AppSettings.Settings["chk_COVE"] == null)
                    Config.AppSettings.Settings.Add("chk_COVE", false.ToString());
                return bool.Parse(Config.AppSettings.Settings["chk_COVE"].Value);
            }
            set
            {
                Config.AppSettings.Settings["chk_COVE"].Value = value.ToString();
                Save();
            }
        }
        /// <summary>
        /// To save or not to save archvios Trafico
        /// </summary>
        public static bool Archivos_Trafico
        {
            get
            {
                // Default False; the setter saves the whole file at once.
                if (Config.AppSettings.Settings["chk_Trafico"] == null)
                    Config.AppSettings.Settings.Add("chk_Trafico", false.ToString());
                return bool.Parse(Config.AppSettings.Settings["chk_Trafico"].Value);
            }
            set
            {
                Config.AppSettings.Settings["chk_Trafico"].Value = value.ToString();
                Save();
            }
        }
        /// <summary>
        /// To save or not to save archvios Imagen
        /// </summary>
        public static bool Archivos_Imagen
        {
            get
            {
                // Default False, added in memory only when missing.
                if (Config.AppSettings.Settings["chk_Imagen"] == null)
                    Config.AppSettings.Settings.Add("chk_Imagen", false.ToString());
                return bool.Parse(Config.AppSettings.Settings["chk_Imagen"].Value);
            }
            set
            {
                Config.AppSettings.Settings["chk_Imagen"].Value = value.ToString();
                Save();
            }
        }
        /// <summary>
        /// To save or not to save archvios MUF
        /// </summary>
        public static bool Archivos_MUF
        {
            get
            {
                // The stored key is the lower-case chk_muf; the constructor seeds the same
                // spelling.
                if (Config.AppSettings.Settings["chk_muf"] == null)
                    Config.AppSettings.Settings.Add("chk_muf", false.ToString());
                return bool.Parse(Config.AppSettings.Settings["chk_muf"].Value);
            }
            set
            {
                Config.AppSettings.Settings["chk_muf"].Value = value.ToString();
                Save();
            }
        }
        /// <summary>
        /// Ocultar al minimizar
        /// </summary>
        public static bool OcultarAlMinimizar
        {
            get
            {
                // Only the flag is stored and read here; nothing in this class acts on it.
                if (Config.AppSettings.Settings["OcultarAlMinimizar"] == null)
                    Config.AppSettings.Settings.Add("OcultarAlMinimizar", false.ToString());
                return bool.Parse(Config.AppSettings.Settings["OcultarAlMinimizar"].Value);
            }
            set
            {
                Config.AppSettings.Settings["OcultarAlMinimizar"].Value = value.ToString();
                Save();
            }
        }
        /// <summary>
        /// El programa se inicia con Windows
        /// </summary>
        public static bool AutoInicio
        {
            get
            {
                // Only the stored flag; this class does not register or remove anything for
                // start-up.
                if (Config.AppSettings.Settings["AutoInicio"] == null)
                    Config.AppSettings.Settings.Add("AutoInicio", false.ToString());
                return bool.Parse(Config.AppSettings.Settings["AutoInicio"].Value);
            }
            set
            {
                Config.AppSettings.Settings["AutoInicio"].Value = value.ToString();
                Save();
            }
        }

        /// <summary>
        /// Path del Sistema de trafico seleccionado
        /// </summary>
        public static string SisTrafico
        {
            get
            {
                // Holds a path string only; no check is made that the path exists.
                if (Config.AppSettings.Settings["SisTrafico"] == null)
                    Config.AppSettings.Settings.Add("SisTrafico", "");
                return Config.AppSettings.Settings["SisTrafico"].Value;
            }
            set
            {
                Config.AppSettings.Settings["SisTrafico"].Value = value;
                Save();
            }
        }
        /// <summary>
        /// Version del Sistema de Trafico
        /// </summary>
        public static string SisTraficoVersion
        {
            get
            {
                // Free text with an empty default; it is not parsed or compared here.
                if (Config.AppSettings.Settings["SisTraficoVersion"] == null)
                    Config.AppSettings.Settings.Add("SisTraficoVersion", "");
                return Config.AppSettings.Settings["SisTraficoVersion"].Value;
            }
            set
            {
                Config.AppSettings.Settings["SisTraficoVersion"].Value = value;
                Save();
            }
        }

        /// <summary>
        /// Columnas en la opcion de archivos transmitidos
        /// </summary>
        public static string[] ColumnasGridArchivosTransmitidos
        {
            get
            {
                // When the key is absent, the default list of 13 column names is added; the
                // constructor also relies on this getter to seed the key.
                if (Config.AppSettings.Settings["ColumnasGridArchivosTransmitidos"] == null)
                {

                    string sColumnas = "ImageColumn,Porcentaje,Nombre_archivo,Tiempo,Fecha_transmitido,Usuario_transmitio,Respuesta_CAAAREM,Respuesta_Aduanas,Tipo_archivo,Aduana,fillColumn,NumberColumn,clave_prevalidador";
                    Config.AppSettings.Settings.Add("ColumnasGridArchivosTransmitidos", sColumnas);
                    
                }
                // Split(',') on the stored text: the default gives an array of 13 names, and an
                // empty stored value gives a one-element array holding an empty string.
                return Config.AppSettings.Settings["ColumnasGridArchivosTransmitidos"].Value.Split(',');
            }
            set
            {
                // string.Join with "," reverses the split, e.g. {"Nombre_archivo","Tiempo"} is
                // stored as "Nombre_archivo,Tiempo"; a name that contains a comma would come back
                // as two entries.
                Config.AppSettings.Settings["ColumnasGridArchivosTransmitidos"].Value =string.Join(",",value);
                Save();
            }
        }

        /// <summary>
        /// Columnas en la opcion de historial
        /// </summary>
        public static string[] ColumnasGridHistorial
        {
            get
            {
                // Same default text as the transmitted-files grid, but under its own key, so each
                // grid's column list changes on its own.
                if (Config.AppSettings.Settings["ColumnasGridHistorial"] == null)
                {

                    string sColumnas = "ImageColumn,Porcentaje,Nombre_archivo,Tiempo,Fecha_transmitido,Usuario_transmitio,Respuesta_CAAAREM,Respuesta_Aduanas,Tipo_archivo,Aduana,fillColumn,NumberColumn,clave_prevalidador";
                    Config.AppSettings.Settings.Add("ColumnasGridHistorial", sColumnas);

                }
                // Returns a new array from each read, so changing the array does nothing until it
                // is assigned back through the setter.
                return Config.AppSettings.Settings["ColumnasGridHistorial"].Value.Split(',');
            }
            set
            {
                // Joined with "," and saved at once, the same as the other column list.
                Config.AppSettings.Settings["ColumnasGridHistorial"].Value = string.Join(",", value);
                Save();
            }
        }

        /// <summary>
        /// Carpeta Respuestas del sistema de tráfico
        /// </summary>
        public static bool CarpetaRespuestas
        {
            get
            {
                // Unlike most flags, this one defaults to True when the key is missing; the
                // constructor seeds the same default.
                if (Config.AppSettings.Settings["CarpetaRespuestas"] == null)
                    Config.AppSettings.Settings.Add("CarpetaRespuestas", true.ToString());
                return bool.Parse(Config.AppSettings.Settings["CarpetaRespuestas"].Value);
            }
            set
            {
                Config.AppSettings.Settings["CarpetaRespuestas"].Value = value.ToString();
                Save();
            }
        }

        /// <summary>
        /// Carpeta Aduana del sistema de tráfico
        /// </summary>
        public static bool CarpetaAduana
        {
            get
            {
                // Also defaults to True, like CarpetaRespuestas.
                if (Config.AppSettings.Settings["CarpetaAduana"] == null)
                    Config.AppSettings.Settings.Add("CarpetaAduana", true.ToString());
                return bool.Parse(Config.AppSettings.Settings["CarpetaAduana"].Value);
            }
            set
            {
                Config.AppSettings.Settings["CarpetaAduana"].Value = value.ToString();
                Save();
            }
        }

        //Mostrar los errores del servidor al intentar transmitir
        //si esta desactivada, mostrara un mensaje general avisando que algo salio mal
        public static bool ShowServerErrors
        {
            get
            {
                // Default False, so the general message is shown unless this is turned on.
                if (Config.AppSettings.Settings["ShowServerErrors"] == null)
                    Config.AppSettings.Settings.Add("ShowServerErrors", false.ToString());
                return bool.Parse(Config.AppSettings.Settings["ShowServerErrors"].Value);
            }
            set
            {
                Config.AppSettings.Settings["ShowServerErrors"].Value = value.ToString();
                Save();
            }
        }

        /// <summary>
        /// Plain string entry with an empty default, read and written unchanged.
        /// </summary>
        public static string TFDOut
        {
            get
            {
                if (Config.AppSettings.Settings["TFDOut"] == null)
                    Config.AppSettings.Settings.Add("TFDOut", "");
                return Config.AppSettings.Settings["TFDOut"].Value;
            }
            set
            {
                Config.AppSettings.Settings["TFDOut"].Value = value;
                Save();
            }
        }

        /// <summary>
        /// Same empty-default string pattern as TFDOut, under its own key.
        /// </summary>
        public static string TFDIn
        {
            get
            {
                if (Config.AppSettings.Settings["TFDIn"] == null)
                    Config.AppSettings.Settings.Add("TFDIn", "");
                return Config.AppSettings.Settings["TFDIn"].Value;
            }
            set
            {
                Config.AppSettings.Settings["TFDIn"].Value = value;
                Save();
            }
        }

        /// <summary>
        /// Boolean entry with a False default, parsed with bool.Parse like the other flags.
        /// </summary>
        public static bool TFD_UpdateFile
        {
            get
            {
                if (Config.AppSettings.Settings["TFD_UpdateFile"] == null)
                    Config.AppSettings.Settings.Add("TFD_UpdateFile", false.ToString());
                return bool.Parse(Config.AppSettings.Settings["TFD_UpdateFile"].Value);
            }
            set
            {
                Config.AppSettings.Settings["TFD_UpdateFile"].Value = value.ToString();
                Save();
            }
        }

        /// <summary>
        /// Stores a path string only; the getter does not check that the file exists.
        /// </summary>
        public static string TFD_CerFilePath
        {
            get
            {
                if (Config.AppSettings.Settings["TFD_CerFilePath"] == null)
                    Config.AppSettings.Settings.Add("TFD_CerFilePath", "");
                return Config.AppSettings.Settings["TFD_CerFilePath"].Value;
            }
            set
            {
                Config.AppSettings.Settings["TFD_CerFilePath"].Value = value;
                Save();
            }
        }

        /// <summary>
        /// Stores a path string only; nothing here opens or reads the file.
        /// </summary>
        public static string TFD_KeyFilePath
        {
            get
            {
                if (Config.AppSettings.Settings["TFD_KeyFilePath"] == null)
                    Config.AppSettings.Settings.Add("TFD_KeyFilePath", "");
                return Config.AppSettings.Settings["TFD_KeyFilePath"].Value;
            }
            set
            {
                Config.AppSettings.Settings["TFD_KeyFilePath"].Value = value;
                Save();
            }
        }

        /// <summary>
        /// Plain text entry with an empty default; no format check is made on it.
        /// </summary>
        public static string TFD_RFCSolicitante
        {
            get
            {
                if (Config.AppSettings.Settings["TFD_RFCSolicitante"] == null)
                    Config.AppSettings.Settings.Add("TFD_RFCSolicitante", "");
                return Config.AppSettings.Settings["TFD_RFCSolicitante"].Value;
            }
            set
            {
                Config.AppSettings.Settings["TFD_RFCSolicitante"].Value = value;
                Save();
            }
        }

        public static string PKPassword
        {
            get
            {
                // Stored protected with DPAPI for the current user, in Base64. A value saved in
                // plain text by an earlier version is read as it is, and protected on the next save.
                if (Config.AppSettings.Settings["PKPassword"] == null)
                    Config.AppSettings.Settings.Add("PKPassword", "");
                // An empty stored value takes the short path below and never reaches DPAPI.
                string valor = Config.AppSettings.Settings["PKPassword"].Value;
                try
                {
                    // Decodes Base64, unprotects under the current Windows user with no extra
                    // entropy, then reads the bytes as UTF-8; the setter does the same steps in
                    // reverse.
                    return valor == "" ? "" : Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(valor), null, DataProtectionScope.CurrentUser));
                }
                catch (Exception ex) when (ex is FormatException || ex is CryptographicException)
                {
                    // Fallback for text that is not Base64 (FormatException) or does not unprotect
                    // (CryptographicException): "abc" has length 3 and fails Base64 decoding,
                    // while "abcd" decodes to 3 bytes that fail Unprotect, and both are returned
                    // as stored. A value protected under another user account also lands here and
                    // comes back as its Base64 text.
                    return valor;
                }
            }
            set
            {
                // Order is UTF-8 bytes, then DPAPI Protect for the current user, then Base64 text
                // for the XML file; an empty password is stored as "" and read back as "" by the
                // getter's short path.
                Config.AppSettings.Settings["PKPassword"].Value = value == "" ? "" : Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.CurrentUser));
                Save();
            }
        }

        /// <summary>
        /// Boolean entry with a False default, stored and parsed like the chk_ flags.
        /// </summary>
        public static bool ModoManual
        {
            get
            {
                if (Config.AppSettings.Settings["ModoManual"] == null)
                    Config.AppSettings.Settings.Add("ModoManual", false.ToString());
                return bool.Parse(Config.AppSettings.Settings["ModoManual"].Value);
            }
            set
            {
                Config.AppSettings.Settings["ModoManual"].Value = value.ToString();
                Save();
            }
        }

        //Constructor
        static AppConfig()
        {
            // The settings come from the file at Paths.EvriRiaConfigFilePath, not from the
            // executable's own .config file, so ConfigurationManager.AppSettings alone does not
            // see these values until RefreshSection runs after a save.
            System.Configuration.ExeConfigurationFileMap map =
                new System.Configuration.ExeConfigurationFileMap();

            // Whatever file this path names is the one opened here and rewritten by every later
            // Save.
            map.ExeConfigFilename = GarvelixCore.Clases.Paths.EvriRiaConfigFilePath;

            // This call sits outside the try below, so an exception here escapes the static
            // constructor as a TypeInitializationException and the class cannot be used for the
            // rest of the process.
            Config = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(map, System.Configuration.ConfigurationUserLevel.None);
            // Seeds each key with the same default its getter uses, so the setters, which index
            // with no null check, find an entry.
            try
            {
                if (Config.AppSettings.Settings["DiaJuliano"] == null)
                    Config.AppSettings.Settings.Add("DiaJuliano", "");
                if (Config.AppSettings.Settings["Patente"] == null)
                    Config.AppSettings.Settings.Add("Patente", "");
                // Flag keys are seeded as the text "False", the form bool.Parse in the getters
                // expects.
                if (Config.AppSettings.Settings["chk_m"] == null)
                    Config.AppSettings.Settings.Add("chk_m", false.ToString());
                if (Config.AppSettings.Settings["chk_n"] == null)
                    Config.AppSettings.Settings.Add("chk_n", false.ToString());
                if (Config.AppSettings.Settings["chk_EB"] == null)
                    Config.AppSettings.Settings.Add("chk_EB", false.ToString());
                if (Config.AppSettings.Settings["chk_EA"] == null)
                    Config.AppSettings.Settings.Add("chk_EA", false.ToString());
                if (Config.AppSettings.Settings["chk_d"] == null)
                    Config.AppSettings.Settings.Add("chk_d", false.ToString());
                if (Config.AppSettings.Settings["chk_x"] == null)
                    Config.AppSettings.Settings.Add("chk_x", false.ToString());
                if (Config.AppSettings.Settings["chk_e"] == null)
                    Config.AppSettings.Settings.Add("chk_e", false.ToString());
                if (Config.AppSettings.Settings["chk_s"] == null)
                    Config.AppSettings.Settings.Add("chk_s", false.ToString());
                if (Config.AppSettings.Settings["chk_COVE"] == null)
                    Config.AppSettings.Settings.Add("chk_COVE", false.ToString());
                if (Config.AppSettings.Settings["chk_Trafico"] == null)
                    Config.AppSettings.Settings.Add("chk_Trafico", false.ToString());
                if (Config.AppSettings.Settings["chk_muf"] == null)
                    Config.AppSettings.Settings.Add("chk_muf", false.ToString());
                if (Config.AppSettings.Settings["chk_Imagen"] == null)
                    Config.AppSettings.Settings.Add("chk_Imagen", false.ToString());
                // ModoManual is seeded with the other flags, with the same False default as its
                // getter.
                if (Config.AppSettings.Settings["ModoManual"] == null)
                    Config.AppSettings.Settings.Add("ModoManual", false.ToString());
                if (Config.AppSettings.Settings["OcultarAlMinimizar"] == null)
                    Config.AppSettings.Settings.Add("OcultarAlMinimizar", false.ToString());
                if (Config.AppSettings.Settings["AutoInicio"] == null)
                    Config.AppSettings.Settings.Add("AutoInicio", false.ToString());
                // Path and version strings start empty until the user picks a traffic system.
                if (Config.AppSettings.Settings["SisTrafico"] == null)
                    Config.AppSettings.Settings.Add("SisTrafico", "");
                if (Config.AppSettings.Settings["SisTraficoVersion"] == null)
                    Config.AppSettings.Settings.Add("SisTraficoVersion", "");
                // The two Carpeta flags are the only booleans seeded as True.
                if (Config.AppSettings.Settings["CarpetaAduana"] == null)
                    Config.AppSettings.Settings.Add("CarpetaAduana", true.ToString());
                if (Config.AppSettings.Settings["CarpetaRespuestas"] == null)
                    Config.AppSettings.Settings.Add("CarpetaRespuestas", true.ToString());
                if (Config.AppSettings.Settings["ShowServerErrors"] == null)
                    Config.AppSettings.Settings.Add("ShowServerErrors", false.ToString());
                // The TFD entries are seeded with the same defaults their getters use: empty
                // strings and a False flag.
                if (Config.AppSettings.Settings["TFDOut"] == null)
                    Config.AppSettings.Settings.Add("TFDOut", "");
                if (Config.AppSettings.Settings["TFDIn"] == null)
                    Config.AppSettings.Settings.Add("TFDIn", "");
                if (Config.AppSettings.Settings["TFD_UpdateFile"] == null)
                    Config.AppSettings.Settings.Add("TFD_UpdateFile", false.ToString());
                if (Config.AppSettings.Settings["TFD_CerFilePath"] == null)
                    Config.AppSettings.Settings.Add("TFD_CerFilePath", "");
                if (Config.AppSettings.Settings["TFD_KeyFilePath"] == null)
                    Config.AppSettings.Settings.Add("TFD_KeyFilePath", "");
                if (Config.AppSettings.Settings["TFD_RFCSolicitante"] == null)
                    Config.AppSettings.Settings.Add("TFD_RFCSolicitante", "");
                // Seeded as empty, which the PKPassword getter returns as "" without calling
                // DPAPI.
                if (Config.AppSettings.Settings["PKPassword"] == null)
                    Config.AppSettings.Settings.Add("PKPassword", "");
                // The column lists take their defaults from their own getters.
                if (Config.AppSettings.Settings["ColumnasGridArchivosTransmitidos"] == null)
                    ColumnasGridArchivosTransmitidos = ColumnasGridArchivosTransmitidos;
                // The self-assignment runs the getter, which adds the default text, then the
                // setter, which joins it back unchanged and saves; so this branch saves once on
                // its own, before the final save.
                if (Config.AppSettings.Settings["ColumnasGridHistorial"] == null)
                    ColumnasGridHistorial = ColumnasGridHistorial;
                // One save writes all keys added above. If any step in the try throws, the empty
                // catch drops it and the class still initializes with the keys added so far in
                // memory.
                Save();
            }
            catch
            {

            }
        }
        /// <summary>
        /// Every typed setter and SetConfig end here, so each single change reaches the file right
        /// away.
        /// </summary>
        public static void Save()
        {
            // ConfigurationSaveMode.Modified writes only settings changed or added since the file
            // was opened or last saved.
            Config.Save(System.Configuration.ConfigurationSaveMode.Modified);
            // Drops the appSettings section cached by ConfigurationManager, so its next
            // AppSettings read reloads the section.
            System.Configuration.ConfigurationManager.RefreshSection("appSettings");
        }
        /// <summary>
        /// Writes any key that already exists; for a key with no entry the indexer returns null,
        /// the assignment throws NullReferenceException, and no key is created.
        /// </summary>
        public static void SetConfig(string Key, string Value)
        {
            // The value is stored as given, so a flag key needs "True"/"False" text or its
            // getter's bool.Parse will throw on the next read.
            Config.AppSettings.Settings[Key].Value = Value;
            // Saves at once, the same as the typed setters.
            Save();
        }
    }
}
