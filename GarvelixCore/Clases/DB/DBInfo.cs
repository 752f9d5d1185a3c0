/*
 * Holds the fixed location and password of EvriRia.mdb under the common data folder, and builds
 * from them the Jet OLE DB connection string that a dbManager can be constructed with.
 */
namespace GarvelixCore.Clases.DB
{
    public class DBInfoDatos
    {
        public string Path { get; set; }
        public string Password { get; set; }
    }

    /// <summary>
    /// Ubicación de la base de datos EvriRia.mdb en la carpeta común.
    /// </summary>
    public static class DBInfo
    {
        /// <summary>
        /// This is built once, on first use of the class, so Path keeps the CommonAppDataPath value
        /// from that moment.
        /// </summary>
        private static readonly DBInfoDatos evriRia = new DBInfoDatos { Path = Paths.CommonAppDataPath + "\\EvriRia.mdb", Password = "" };

        public static DBInfoDatos EvriRia
        {
            get { return evriRia; }
        }

        public static string EvriRiaConnectionString
        {
            // The string is rebuilt on every read, so later changes to EvriRia's Path or Password
            // show up in later strings.
            get { return "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + EvriRia.Path + ";Jet OLEDB:Database Password = " + EvriRia.Password; }
        }
    }
}
