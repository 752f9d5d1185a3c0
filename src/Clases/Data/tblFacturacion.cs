/*
 * Keeps the Facturas table of stamped invoices in the shared database file. The constructor
 * creates the data folder, the file and the table when missing, then reads the columns.
 * ExisteArchivo reports whether a file's MD5 is already stored. insert saves the MD5 and file name
 * and keeps the new row's ID in Id, so a later update writes the stamp results to that row and
 * delete removes it. select lists file names with the stamp date, UUID and cancellation date under
 * the aliases Fecha, UUID and Fecha_Cancelado.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using GarvelixCore.Clases;
using GarvelixCore.Clases.DB;

namespace FendaLia.Clases.Data
{
    /// <summary>
    /// Wrapper over the Facturas table of stamped invoices, in the same EvriRia.mdb file.
    /// </summary>
    public class tblFacturacion : dbManager
    {
        private string _tabla;
        private string Tabla { get { return _tabla; } set { _tabla = value; } }
        private Columns _campos;
        private Columns Campos { get { return _campos; } set { _campos = value; } }
        private int _id;
        public int Id { get { return _id; } set { _id = value; } }

        public tblFacturacion(string ConnectionString)
            : base(ConnectionString)
        {
            // Set before anything else because TableExist, CREATE TABLE and every query build
            // their SQL from it.
            Tabla = "Facturas";

            //Crear el directorio si no existe
            try {
                if (!Directory.Exists(Paths.CommonAppDataPath))
                    Directory.CreateDirectory(Paths.CommonAppDataPath);
            } catch (Exception x) {
                while (x.InnerException != null)
                    x = x.InnerException;
                MessageBox.Show(x.Message, "Error al crear el directorio de la aplicación", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            bool creado = true;
            // The embedded copy is made only when the file is missing, so an existing database is
            // not replaced.
            if (!File.Exists(Paths.CommonAppDataPath + "\\EvriRia.mdb"))
                creado = Product.CreateEmbeddedFile(Paths.CommonAppDataPath, "FendaLia.Data.EvriRia.mdb", "EvriRia.mdb", false);
            if (!creado)
            {
                MessageBox.Show("No se pudo crear el archivo " + Paths.CommonAppDataPath + "\\FendaLia.Data.EvriRia.mdb", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // No columns are added to an existing table here; Campos is read after creation so
            // that a new table's columns are included.
            if (!TableExist(Tabla))
            {
                string Query = "CREATE TABLE " + Tabla + " ( "
                    + "ID COUNTER PRIMARY KEY NOT NULL, "
                    + "TFD_FechaTimbrado DATETIME, "
                    + "TFD_UUID VARCHAR(40), "
                    + "TFD_noCertificadoSAT VARCHAR(20), "
                    + "TFD_selloSAT TEXT, "
                    + "TFD_statusCode VARCHAR(3), "
                    + "TFD_statusCodeDesc VARCHAR(150), "
                    + "TFD_incidencias TEXT, "
                    + "TFD_conIncidencias YESNO, "
                    + "TFD_Acuse TEXT, "
                    + "TFD_FechaCancelado DATETIME, "
                    + "XML TEXT, "
                    + "Usuario VARCHAR(150), "
                    + "Estampa DATETIME, "
                    + "MD5 VARCHAR(40), "
                    + "NombreArchivo VARCHAR(80), "
                    + "Cancelada YESNO)";
                base.Query(Query);
            }

            //Obtener los campos de la tabla Facturas
            Campos = GetTableColumns(Tabla);
        }

        public Response select()
        {
            // Only a positive Id filters; 0 or a negative Id lists every invoice.
            string swhere = (Id > 0 ? " WHERE ID = " + Id : "");
            string Query = "SELECT NombreArchivo, TFD_FechaTimbrado AS Fecha, TFD_UUID AS UUID, TFD_FechaCancelado AS Fecha_Cancelado FROM " + Tabla + swhere;
            return base.Query(Query);
        }

        public Response insert(string MD5, string NombreArchivo)
        {
            string Query = "INSERT INTO " + Tabla + " (MD5,NombreArchivo)"
                + " VALUES ('" + Escapar(MD5) + "','" + Escapar(NombreArchivo) + "')";
            Response resp = base.Query(Query);
            // On success Id takes the new row's ID, which update and delete then use; on failure
            // Id keeps its previous value.
            if (!resp.Error)
                Id = base.LastInsertId;
            return resp;
        }

        public Response update(string TFD_FechaTimbrado, string TFD_UUID, string TFD_noCertificadoSAT,
            string TFD_selloSAT, string TFD_statusCode, string TFD_statusCodeDesc, string TFD_incidencias,
            string TFD_conIncidencias, string TFD_Acuse, string TFD_FechaCancelado)
        {
            // Writes the stamp fields as quoted text to the row with the current Id, so Id must be
            // set first by insert or by the caller. TFD_conIncidencias goes through Booleano and
            // throws on text it cannot read.
            string Query = "UPDATE " + Tabla
                + " SET TFD_FechaTimbrado = '" + Escapar(TFD_FechaTimbrado) + "', TFD_UUID = '" + Escapar(TFD_UUID)
                + "', TFD_noCertificadoSAT = '" + Escapar(TFD_noCertificadoSAT)
                + "', TFD_selloSAT = '" + Escapar(TFD_selloSAT) + "', TFD_statusCode = '" 
                + Escapar(TFD_statusCode) + "', TFD_statusCodeDesc = '" + Escapar(TFD_statusCodeDesc) + "', TFD_incidencias = '" 
                + Escapar(TFD_incidencias) + "', TFD_conIncidencias = " + Booleano(TFD_conIncidencias) + ", TFD_Acuse = '" + Escapar(TFD_Acuse) + "'"
                + ", TFD_FechaCancelado = '" + Escapar(TFD_FechaCancelado) + "' WHERE ID = " + Id;
            return base.Query(Query);
        }

        public Response delete()
        {
            string Query = "DELETE FROM " + Tabla + " WHERE ID = " + Id;
            return base.Query(Query);
        }

        public bool ExisteArchivo(string MD5)
        {
            string Query = "SELECT COUNT(*) AS CUANTOS FROM " + Tabla + " WHERE MD5 = '" + Escapar(MD5) + "'";
            Response R = base.Query(Query);
            // COUNT(*) yields one row holding the number of stored files with this MD5; any count
            // other than 0 means the file is already recorded.
            if (R.RecordSet.Rows[0]["CUANTOS"].ToString() == "0")
                return false;
            return true;
        }

        private static string Escapar(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// Checks true/false, then yes/on and no/off ignoring case and spaces, then any integer
        /// with 0 as False; empty, null or other text throws from long.Parse.
        /// </summary>
        private static string Booleano(string valor)
        {
            bool b;
            if (bool.TryParse(valor, out b))
                return b ? "True" : "False";
            string v = (valor ?? "").Trim().ToLowerInvariant();
            if (v == "yes" || v == "on")
                return "True";
            if (v == "no" || v == "off")
                return "False";
            return long.Parse(valor, NumberStyles.Integer, CultureInfo.InvariantCulture) == 0 ? "False" : "True";
        }
    }
}
