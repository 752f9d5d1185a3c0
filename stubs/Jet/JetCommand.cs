// Sustituto de Jet (Microsoft.Jet.OLEDB.4.0): comando que traduce el SQL de Access y lo ejecuta en SQLite.
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using Mono.Data.Sqlite;

namespace Jet
{
    /// <summary>
    /// Comando sobre un SqliteCommand. Los parámetros '?' se enlazan en orden, como en OLE DB.
    /// </summary>
    public sealed class JetCommand : DbCommand
    {
        private readonly SqliteCommand cmd = new SqliteCommand();
        private JetConnection conexion;
        private string texto = "";

        public override string CommandText { get { return texto; } set { texto = value ?? ""; } }
        public override int CommandTimeout { get { return cmd.CommandTimeout; } set { cmd.CommandTimeout = value; } }
        public override CommandType CommandType { get { return cmd.CommandType; } set { cmd.CommandType = value; } }
        /// <summary>
        /// DesignTimeVisible is a plain property that starts out false here, while OleDbCommand
        /// reports true until it is set otherwise.
        /// </summary>
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get { return cmd.UpdatedRowSource; } set { cmd.UpdatedRowSource = value; } }
        protected override DbConnection DbConnection { get { return conexion; } set { conexion = (JetConnection)value; } }
        protected override DbParameterCollection DbParameterCollection { get { return cmd.Parameters; } }
        protected override DbTransaction DbTransaction { get { return cmd.Transaction; } set { cmd.Transaction = (SqliteTransaction)value; } }

        private SqliteCommand Preparar()
        {
            // If no connection is set, this throws NullReferenceException, whereas OleDbCommand
            // throws InvalidOperationException.
            cmd.Connection = conexion.Sqlite;
            cmd.CommandText = JetSql.Traducir(texto);
            return cmd;
        }

        public override void Cancel() { cmd.Cancel(); }
        public override void Prepare() { Preparar().Prepare(); }
        protected override DbParameter CreateDbParameter() { return cmd.CreateParameter(); }
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { return Preparar().ExecuteReader(behavior); }
        public override int ExecuteNonQuery() { return Preparar().ExecuteNonQuery(); }
        public override object ExecuteScalar() { return Preparar().ExecuteScalar(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) cmd.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>DateValue de Access: la fecha (yyyy-MM-dd) de un texto en la cultura actual o ISO; NULL si no lo es.</summary>
    [SqliteFunction(Name = "jet_datevalue", Arguments = 1, FuncType = FunctionType.Scalar)]
    public sealed class JetDateValue : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            DateTime fecha;
            string texto = Convert.ToString(args[0], CultureInfo.InvariantCulture);
            if (DateTime.TryParse(texto, CultureInfo.CurrentCulture, DateTimeStyles.None, out fecha)
                || DateTime.TryParse(texto, CultureInfo.InvariantCulture, DateTimeStyles.None, out fecha))
                return fecha.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            // Access's DateValue reports an error for text that is not a date, but this function
            // returns NULL.
            return DBNull.Value;
        }
    }
}
