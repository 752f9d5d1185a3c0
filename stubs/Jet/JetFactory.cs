// Sustituto de Jet (Microsoft.Jet.OLEDB.4.0): fábrica y conexión ADO.NET sobre Mono.Data.Sqlite.
// Se registra en app.config con el invariante "System.Data.OleDb" y abre el archivo SQLite de "Data Source".
using System;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Jet
{
    /// <summary>
    /// Data adapters, command builders and connection string builders are not overridden, so
    /// DbProviderFactory returns null for them, while OleDbFactory creates them.
    /// </summary>
    public sealed class JetFactory : DbProviderFactory
    {
        public static readonly JetFactory Instance = new JetFactory();

        public override DbConnection CreateConnection() { return new JetConnection(); }
        public override DbCommand CreateCommand() { return new JetCommand(); }
        public override DbParameter CreateParameter() { return new SqliteParameter(); }
    }

    /// <summary>
    /// Conexión con cadena de Jet ("Provider=...;Data Source=ruta;Jet OLEDB:Database Password = ...").
    /// La contraseña se ignora; la ruta se abre con '/' para la biblioteca nativa.
    /// </summary>
    public sealed class JetConnection : DbConnection
    {
        private readonly SqliteConnection con = new SqliteConnection();
        private string cadena = "";

        static JetConnection()
        {
            // DateValue() de Access se traduce a esta función (ver JetSql)
            SqliteFunction.RegisterFunction(typeof(JetDateValue));
        }

        internal SqliteConnection Sqlite { get { return con; } }

        /// <summary>
        /// Any text is accepted here, whereas OleDbConnection throws ArgumentException when the
        /// string is malformed or names no Provider.
        /// </summary>
        public override string ConnectionString { get { return cadena; } set { cadena = value ?? ""; } }
        public override string Database { get { return ""; } }
        public override string DataSource { get { return Valor("Data Source"); } }
        public override string ServerVersion { get { return con.ServerVersion; } }
        public override ConnectionState State { get { return con.State; } }

        private string Valor(string clave)
        {
            // Values are split at every ';' and quotes are not handled, unlike OleDbConnection's
            // parser, so a quoted Data Source that contains ';' is cut and its quotes stay in the
            // path.
            foreach (string parte in cadena.Split(';'))
            {
                int igual = parte.IndexOf('=');
                if (igual > 0 && string.Equals(parte.Substring(0, igual).Trim(), clave, StringComparison.OrdinalIgnoreCase))
                    return parte.Substring(igual + 1).Trim();
            }
            return "";
        }

        public override void Open()
        {
            con.ConnectionString = "Data Source=" + DataSource.Replace('\\', '/') + ";FailIfMissing=True";
            con.Open();
            // La interfaz y los hilos de trabajo comparten el archivo: esperar en vez de fallar
            using (SqliteCommand cmd = con.CreateCommand())
            {
                cmd.CommandText = "PRAGMA busy_timeout = 30000";
                cmd.ExecuteNonQuery();
            }
        }

        public override void Close() { con.Close(); }
        public override void ChangeDatabase(string databaseName) { throw new NotSupportedException(); }
        protected override DbTransaction BeginDbTransaction(IsolationLevel nivel) { return con.BeginTransaction(nivel); }
        protected override DbCommand CreateDbCommand() { return new JetCommand { Connection = this }; }

        protected override void Dispose(bool disposing)
        {
            if (disposing) con.Dispose();
            base.Dispose(disposing);
        }

        public override DataTable GetSchema(string coleccion) { return GetSchema(coleccion, null); }

        /// <summary>
        /// "Tables" (TABLE_NAME, TABLE_TYPE) y "Columns" (COLUMN_NAME, ORDINAL_POSITION, DATA_TYPE,
        /// CHARACTER_MAXIMUM_LENGTH), con las restricciones de OLE DB {catálogo, esquema, tabla, tipo/columna}.
        /// </summary>
        public override DataTable GetSchema(string coleccion, string[] r)
        {
            string tabla = r != null && r.Length > 2 ? r[2] : null;
            string cuarta = r != null && r.Length > 3 ? r[3] : null;
            DataTable res = new DataTable(coleccion);
            res.Columns.Add("TABLE_NAME");
            bool columnas = string.Equals(coleccion, "Columns", StringComparison.OrdinalIgnoreCase);
            if (columnas)
            {
                res.Columns.Add("COLUMN_NAME");
                res.Columns.Add("ORDINAL_POSITION", typeof(long));
                res.Columns.Add("DATA_TYPE");
                res.Columns.Add("CHARACTER_MAXIMUM_LENGTH", typeof(long));
            }
            else if (string.Equals(coleccion, "Tables", StringComparison.OrdinalIgnoreCase))
                res.Columns.Add("TABLE_TYPE");
            else
                throw new NotSupportedException("Colección no soportada: " + coleccion);

            DataTable maestras = new DataTable();
            using (SqliteCommand cmd = con.CreateCommand())
            {
                cmd.CommandText = "SELECT name, upper(type) AS tipo FROM sqlite_master WHERE type IN ('table','view') AND name NOT LIKE 'sqlite!_%' ESCAPE '!' ORDER BY name";
                using (SqliteDataReader lector = cmd.ExecuteReader())
                    maestras.Load(lector);
            }
            foreach (DataRow m in maestras.Rows)
            {
                string nombre = m["name"].ToString();
                if (tabla != null && !string.Equals(nombre, tabla, StringComparison.OrdinalIgnoreCase))
                    continue;
                if (!columnas)
                {
                    if (cuarta == null || string.Equals(cuarta, m["tipo"].ToString(), StringComparison.OrdinalIgnoreCase))
                        res.Rows.Add(nombre, m["tipo"]);
                    continue;
                }
                using (SqliteCommand cmd = con.CreateCommand())
                {
                    cmd.CommandText = "PRAGMA table_info(\"" + nombre.Replace("\"", "\"\"") + "\")";
                    using (SqliteDataReader lector = cmd.ExecuteReader())
                        while (lector.Read())
                        {
                            string columna = lector["name"].ToString();
                            if (cuarta != null && !string.Equals(columna, cuarta, StringComparison.OrdinalIgnoreCase))
                                continue;
                            // TEXT(255) -> DATA_TYPE "TEXT", CHARACTER_MAXIMUM_LENGTH 255
                            Match tipo = Regex.Match(lector["type"].ToString(), @"^\s*([^(]*?)\s*(?:\(\s*(\d+)\s*\))?\s*$");
                            object largo = tipo.Groups[2].Success ? (object)long.Parse(tipo.Groups[2].Value) : DBNull.Value;
                            // DATA_TYPE holds the declared type name as text, while
                            // OleDbConnection puts the numeric OLE DB type code there;
                            // ORDINAL_POSITION is cid plus one, counting from 1 as OLE DB does.
                            res.Rows.Add(nombre, columna, Convert.ToInt64(lector["cid"]) + 1, tipo.Groups[1].Value.ToUpperInvariant(), largo);
                        }
                }
            }
            return res;
        }
    }
}
