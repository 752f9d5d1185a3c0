using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Reflection;

namespace GarvelixCore.Clases.DB
{
    /// <summary>Resultado de una consulta: RecordSet es null cuando hubo error.</summary>
    public class Response
    {
        public DataTable RecordSet { get; set; }
        public bool Error { get; set; }
        public string Mensaje { get; set; }
    }

    public class Column
    {
        public string Name { get; set; }
        /// <summary>Tamaño como texto; "" cuando no es columna de texto.</summary>
        public string Size { get; set; }
    }

    public class Columns : List<Column>
    {
        /// <summary>Columna por nombre (sin importar mayúsculas); null si no existe.</summary>
        public Column this[string nombre]
        {
            get { return Find(c => String.Equals(c.Name, nombre, StringComparison.OrdinalIgnoreCase)); }
        }
    }

    /// <summary>
    /// Acceso a la base de datos por medio del proveedor System.Data.OleDb (Jet). Cada consulta
    /// abre y cierra su propia conexión.
    /// </summary>
    public class dbManager
    {
        private readonly string connectionString;

        /// <summary>ID generado por el último INSERT.</summary>
        public int LastInsertId { get; private set; }

        public dbManager(string connectionString)
        {
            this.connectionString = connectionString;
        }

        private static DbProviderFactory fabrica;

        // Proveedor System.Data.OleDb registrado en el .config. GetFactory por nombre siempre da el
        // OleDb propio del framework e ignora el registro, por eso se busca el renglón en la sección.
        private static DbProviderFactory Fabrica()
        {
            if (fabrica == null)
            {
                DataSet ds = ConfigurationManager.GetSection("system.data") as DataSet;
                DataRow[] rows = ds != null && ds.Tables.Contains("DbProviderFactories")
                    ? ds.Tables["DbProviderFactories"].Select("InvariantName = 'System.Data.OleDb'") : new DataRow[0];
                fabrica = rows.Length > 0 ? DbProviderFactories.GetFactory(rows[rows.Length - 1]) : DbProviderFactories.GetFactory("System.Data.OleDb");
            }
            return fabrica;
        }

        private DbConnection Conectar()
        {
            DbConnection con = Fabrica().CreateConnection();
            con.ConnectionString = connectionString;
            con.Open();
            return con;
        }

        public Response Query(string sql)
        {
            return Ejecutar(sql, null);
        }

        /// <summary>
        /// Igual que Query(sql), pero cada '?' de la sentencia recibe, en orden, uno de los valores.
        /// </summary>
        public Response Query(string sql, params object[] parametros)
        {
            return Ejecutar(sql, parametros);
        }

        private Response Ejecutar(string sql, object[] parametros)
        {
            Response r = new Response();
            try
            {
                using (DbConnection con = Conectar())
                {
                    DataTable tabla = new DataTable();
                    using (DbCommand cmd = con.CreateCommand())
                    {
                        cmd.CommandText = sql;
                        if (parametros != null)
                            foreach (object valor in parametros)
                            {
                                DbParameter p = cmd.CreateParameter();
                                p.Value = valor ?? DBNull.Value;
                                cmd.Parameters.Add(p);
                            }
                        using (DbDataReader reader = cmd.ExecuteReader())
                            if (reader.FieldCount > 0)
                                tabla.Load(reader);
                    }
                    // Después de un INSERT se obtiene el ID generado en la misma conexión
                    if (sql.TrimStart().StartsWith("INSERT", StringComparison.OrdinalIgnoreCase))
                        using (DbCommand cmd = con.CreateCommand())
                        {
                            cmd.CommandText = "SELECT @@IDENTITY";
                            object id = cmd.ExecuteScalar();
                            LastInsertId = id == null || id == DBNull.Value ? 0 : Convert.ToInt32(id);
                        }
                    r.RecordSet = tabla;
                }
            }
            catch (Exception ex)
            {
                r.Error = true;
                r.RecordSet = null;
                r.Mensaje = ex.Message;
                Log.Write(MethodBase.GetCurrentMethod(), ex.ToString(), sql);
            }
            return r;
        }

        public bool TableExist(string tabla)
        {
            try
            {
                using (DbConnection con = Conectar())
                    foreach (DataRow row in con.GetSchema("Tables", new string[] { null, null, tabla, "TABLE" }).Rows)
                        if (String.Equals(row["TABLE_NAME"].ToString(), tabla, StringComparison.OrdinalIgnoreCase))
                            return true;
            }
            catch (Exception ex)
            {
                Log.Write(MethodBase.GetCurrentMethod(), ex.ToString(), tabla);
            }
            return false;
        }

        /// <summary>
        /// Columnas de la tabla en su orden; lista vacía si la tabla no existe.
        /// </summary>
        public Columns GetTableColumns(string tabla)
        {
            Columns columnas = new Columns();
            try
            {
                using (DbConnection con = Conectar())
                {
                    DataTable schema = con.GetSchema("Columns", new string[] { null, null, tabla, null });
                    DataView vista = schema.DefaultView;
                    vista.Sort = "ORDINAL_POSITION";
                    foreach (DataRowView row in vista)
                        columnas.Add(new Column { Name = row["COLUMN_NAME"].ToString(), Size = row["CHARACTER_MAXIMUM_LENGTH"].ToString() });
                }
            }
            catch (Exception ex)
            {
                Log.Write(MethodBase.GetCurrentMethod(), ex.ToString(), tabla);
            }
            return columnas;
        }
    }
}
