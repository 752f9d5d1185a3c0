/*
 * Keeps the Archivos table of EvriRia.mdb in step with the code and reads and writes its rows. The
 * constructor creates the data folder, the database file and the table when they are missing. It
 * then widens Nombre_archivo and adds the Porcentaje and clave_prevalidador columns to older
 * tables. xml() takes the first /tabla/row element and sends it, by its operacion attribute, to
 * select, insert, update or delete, which all act on the row whose ID was stored in the Id field.
 * The listing methods run Access SQL that adds a computed Tiempo column. ToListArchivo turns each
 * row into an Archivo and looks up its route through the tblRutas instance.
 */
using GarvelixCore.Clases;
using GarvelixCore.Clases.DB;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;

namespace FendaLia.Clases.Data {

    /// <summary>
    /// Table wrapper over the Archivos table in the shared EvriRia.mdb. The constructor ensures the
    /// file, the table and later columns exist, and the listing methods build Archivo objects from
    /// its rows.
    /// </summary>
    public class tblArchivos : dbManager
    {
        /// <summary>
        /// ID of the row that the next select, insert, update or delete acts on; xml() sets it from
        /// each row's ID element and uses 0 when that text is not an integer.
        /// </summary>
        private int Id { get; set; }
        /// <summary>
        /// Built in the constructor; ToListArchivo uses it to attach a Ruta to each Archivo, which
        /// costs one extra query per listed row.
        /// </summary>
        private tblRutas TablaRutas;
        private string Tabla { get { return "Archivos"; } }
        /// <summary>
        /// Column list read from the database; it is read again after CREATE TABLE but not after
        /// the ALTER TABLE steps below.
        /// </summary>
        private Columns campos;
        public Columns Campos
        {
            get { return campos; }
        }

        /// <summary>
        /// The steps run in order: folder, database file, then table and columns. A failure in
        /// either of the first two shows a warning and returns before TablaRutas and campos are
        /// assigned.
        /// </summary>
        public tblArchivos(string ConnectionString) : base(ConnectionString)
        {
            //Crear el directorio si no existe
            try {
                if (!System.IO.Directory.Exists(Paths.CommonAppDataPath))
                    System.IO.Directory.CreateDirectory(Paths.CommonAppDataPath);
            }
            catch (Exception x) {
                // Walks down to the innermost exception so that the message box shows the root
                // cause rather than a wrapper's message.
                while (x.InnerException != null)
                    x = x.InnerException;
                MessageBox.Show(x.Message, "Error al crear el directorio de la aplicación", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            bool creado = true;
            // The file is copied out of the embedded resource only when it is missing, so an
            // existing database with its rows is not replaced here.
            if (!System.IO.File.Exists(Paths.CommonAppDataPath + "\\EvriRia.mdb"))
                creado = Product.CreateEmbeddedFile(Paths.CommonAppDataPath, "FendaLia.Data.EvriRia.mdb", "EvriRia.mdb", false);
            if (!creado) {
                MessageBox.Show("No se pudo crear el archivo " + Paths.CommonAppDataPath + "\\FendaLia.Data.EvriRia.mdb", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Opened only once the database file is known to exist; ToListArchivo relies on it.
            TablaRutas = new tblRutas(ConnectionString);

            //Obtener los campos de la tabla Archivos
            campos = GetTableColumns(Tabla);
            // A new table is created with every column except Porcentaje. The Porcentaje check
            // below then runs straight away, so a new table also gets that column, its default of
            // 10 and the backfill.
            if (!TableExist(Tabla)) {
                //Si no existe la tabla
                string Query = "CREATE TABLE " + Tabla + " ( "
                    + "ID COUNTER PRIMARY KEY NOT NULL, "
                    + "Nombre_archivo TEXT(255), "
                    + "Finalizado YESNO, "
                    + "Fecha_transmitido DATETIME DEFAULT Now(), "
                    + "Usuario_transmitio TEXT(100), "
                    + "Idra TEXT(20), "
                    + "Respuesta_CAAAREM TEXT(50), "
                    + "Respuesta_Aduanas TEXT(50),"
                    + "Tipo_archivo TEXT(80), "
                    + "Año INTEGER, "
                    + "Dia_juliano TEXT(3), "
                    + "Respuesta_CAAAREM_fecha TEXT(50), "
                    + "Respuesta_Aduanas_fecha TEXT(50), "
                    + "Tipo_transmision TEXT(20), "
                    + "ConError YESNO, "
                    + "Ruta LONG, "
                    + "Origen TEXT(30), "
                    + "Aduana TEXT(3), "
                    + "Justificado YESNO, "
                    + "SubTipo TEXT(30), "
                    + "IntentosRespuesta INTEGER,"
                    + "clave_prevalidador TEXT(4))";
                base.Query(Query);
                // Read again so that the column checks below see the table that was just created.
                campos = GetTableColumns(Tabla);
            }
            // A Nombre_archivo column still sized at 80 characters is widened to 255, the size
            // CREATE TABLE uses.
            if (Campos["Nombre_archivo"].Size == "80") {
                Query("ALTER TABLE Archivos ALTER COLUMN Nombre_archivo VARCHAR(255)");
            }
            if (!Campos.Exists(c => c.Name == "Porcentaje")) {
                //Agregar columna Porcentaje, añadido en 1.1.1
                Query("ALTER TABLE Archivos ADD COLUMN Porcentaje INTEGER DEFAULT 10");
                // Existing rows are backfilled from Finalizado: finished rows get 100 and
                // unfinished rows get 10, which matches the column default.
                Query("UPDATE Archivos SET Porcentaje = 10 WHERE Finalizado = false");
                Query("UPDATE Archivos SET Porcentaje = 100 WHERE Finalizado = true");
            }

            // The listing methods filter on WebServiceConfig.prevalidador, so rows backfilled with
            // '010' show up only when that setting holds the same text.
            if (!Campos.Exists(c => c.Name == "clave_prevalidador"))
            {
                //Agregar columna clave_prevalidador, añadido en 1.2.6
                Query("ALTER TABLE Archivos ADD COLUMN clave_prevalidador TEXT(4)");
                //Actualizamos los registros actuales a que el prevalidador es 010
               Query("UPDATE Archivos SET clave_prevalidador = '010'");
            }
        }

        /// <summary>
        /// Only the first /tabla/row node is handled, because every path through the loop body
        /// returns. An empty node list or an unknown operacion value gives null. Insert reads the
        /// route from an IdRuta element, while update reads an element named Ruta.
        /// </summary>
        public Response xml(string xmlString)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xmlString);
            XmlNodeList Nodes = doc.SelectNodes("/tabla/row");
            foreach (XmlNode Node in Nodes) {
                int tempId;
                // A non-numeric ID gives Id 0, so select filters on ID = 0; only a negative Id
                // removes the WHERE clause.
                bool result = int.TryParse(Node["ID"].InnerText, out tempId);
                Id = (result ? tempId : 0);
                switch (Node.Attributes["operacion"].Value) {
                    case "select": return select();
                    case "insert": return insert(Node["Nombre_archivo"].InnerText, Node["Finalizado"].InnerText,
                        Node["Usuario_transmitio"].InnerText, Node["Idra"].InnerText, Node["Respuesta_CAAAREM"].InnerText,
                        Node["Respuesta_Aduanas"].InnerText, Node["Tipo_archivo"].InnerText, Node["Año"].InnerText,
                        Node["Dia_juliano"].InnerText, Node["Respuesta_CAAAREM_fecha"].InnerText,
                        Node["Respuesta_Aduanas_fecha"].InnerText, Node["Tipo_transmision"].InnerText,
                        Node["ConError"].InnerText, Node["IdRuta"].InnerText, Node["Origen"].InnerText,
                        Node["Aduana"].InnerText, Node["Justificado"].InnerText, Node["SubTipo"].InnerText,
                        Node["IntentosRespuesta"].InnerText, Node["Porcentaje"].InnerText, Node["clave_prevalidador"].InnerText);
                    case "update": return update(Node["Nombre_archivo"].InnerText, Node["Finalizado"].InnerText,
                        Node["Usuario_transmitio"].InnerText, Node["Idra"].InnerText, Node["Respuesta_CAAAREM"].InnerText,
                        Node["Respuesta_Aduanas"].InnerText, Node["Tipo_archivo"].InnerText, Node["Año"].InnerText,
                        Node["Dia_juliano"].InnerText, Node["Respuesta_CAAAREM_fecha"].InnerText,
                        Node["Respuesta_Aduanas_fecha"].InnerText, Node["Tipo_transmision"].InnerText,
                        Node["ConError"].InnerText, Node["Ruta"].InnerText, Node["Origen"].InnerText,
                        Node["Aduana"].InnerText, Node["Justificado"].InnerText, Node["SubTipo"].InnerText,
                        Node["IntentosRespuesta"].InnerText, Node["Porcentaje"].InnerText, Node["clave_prevalidador"].InnerText);
                    case "delete": return delete();
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Los transmisores pasan el XElement de XML.CrearXML; se procesa como su texto.
        /// </summary>
        public Response xml(System.Xml.Linq.XElement elemento)
        {
            // Both overloads share one parsing path through the element's serialised text.
            return xml(elemento.ToString());
        }

        /// <summary>
        /// True when at least one row has the same file name, year and route id; a response with no
        /// RecordSet counts as not transmitted.
        /// </summary>
        public bool Transmitido(string NombreArchivo, int Año, int IdRuta)
        {
            string Query = "SELECT * FROM " + Tabla + " WHERE Nombre_archivo = '" + Escapar(NombreArchivo) + "' AND Año = " + Año + " AND Ruta = " + IdRuta;
            Response r = base.Query(Query);
            if (r.RecordSet == null)
                return false;
            return r.RecordSet.Rows.Count == 0 ? false : true;
        }

        /// <summary>
        /// Regresa todos los archivos transmitidos para el dia de hoy y del año actual, excepto los tipos 901 a 904
        /// </summary>
        public List<Archivo> getTransmitidos()
        {
            // Tiempo is the number of minutes from Fecha_transmitido to the
            // Respuesta_Aduanas_fecha date when Respuesta_Aduanas is set, otherwise to the other
            // response's date, otherwise to the current time unless the type is COVE or Trafico.
            // For example, sent at 10:00 with an Aduanas date of 10:25 gives '25 min.'. Rows are
            // limited to the current year, the day in AppConfig.DiaJuliano and the configured
            // prevalidador, newest first.
            string Query = "SELECT *, "
                + "IIf( Respuesta_Aduanas <> '',"
                + "    DateDiff('n',Fecha_transmitido,Respuesta_Aduanas_fecha) & ' min.',"
                + "    IIf( Respuesta_CAAAREM <> '' ,"
                + "        DateDiff('n',Fecha_transmitido,Respuesta_CAAAREM_fecha) & ' min.',"
                + "        IIf(Tipo_Archivo <> 'COVE' AND Tipo_Archivo <> 'Trafico',"
                + "            DateDiff('n',Fecha_transmitido,NOW()) & ' min.'"
                + "       )"
                + "    )"
                + ") AS Tiempo"
                + " FROM " + Tabla
                + " WHERE Año = " + DateTime.Now.Year
                + " AND Dia_juliano = '" + AppConfig.DiaJuliano + "'"
                + " AND Tipo_archivo <> '901' AND Tipo_archivo <> '902' AND Tipo_archivo <> '903' AND Tipo_archivo <> '904'"
                + " AND clave_prevalidador = '" + WebServiceConfig.prevalidador + "'"
                + " ORDER BY Fecha_transmitido DESC";
            return ToListArchivo(base.Query(Query).RecordSet);
        }

        /// <summary>
        /// Regresa todos los archivos transmitidos para el dia de hoy y del año actual del tipo de archivo indicado
        /// </summary>
        public List<Archivo> getTransmitidos(string Tipo)
        {
            // Same Tiempo column and the same year, day and prevalidador filters as the overload
            // above, but restricted to one Tipo_archivo, which may be one of the types that
            // overload leaves out.
            string Query = "SELECT *, "
                + "IIf( Respuesta_Aduanas <> '',"
                + "    DateDiff('n',Fecha_transmitido,Respuesta_Aduanas_fecha) & ' min.',"
                + "    IIf( Respuesta_CAAAREM <> '' ,"
                + "        DateDiff('n',Fecha_transmitido,Respuesta_CAAAREM_fecha) & ' min.',"
                + "        IIf(Tipo_Archivo <> 'COVE' AND Tipo_Archivo <> 'Trafico',"
                + "            DateDiff('n',Fecha_transmitido,NOW()) & ' min.'"
                + "       )"
                + "    )"
                + ") AS Tiempo"
                + " FROM " + Tabla
                + " WHERE Año = " + DateTime.Now.Year
                + " AND Dia_juliano = '" + AppConfig.DiaJuliano + "'"
                + " AND Tipo_archivo = '" + Escapar(Tipo) + "'"
                + " AND clave_prevalidador = '" + WebServiceConfig.prevalidador + "'"
                + " ORDER BY Fecha_transmitido DESC";
            return ToListArchivo(base.Query(Query).RecordSet);
        }

        /// <summary>
        /// Regresa todos los archivos transmitidos del tipo de archivo indicado en la tabla Archivos del rango de la FechaIni a la FechaFin (Está incluido ordenado X fecha descendente
        /// </summary>
        public List<Archivo> getRangoFechas(string FechaIni, string FechaFin, string Tipo = "")
        {
            // With a Tipo, only that type is matched and clave_prevalidador is not filtered. With
            // an empty Tipo, the same four types as getTransmitidos() are excluded and rows are
            // limited to the configured prevalidador.
            string TipoSQL = Tipo != "" ? " AND Tipo_archivo = '" + Escapar(Tipo) + "' " :
                " AND Tipo_archivo <> '901' AND Tipo_archivo <> '902' AND Tipo_archivo <> '903' AND Tipo_archivo <> '904' AND clave_prevalidador = '" + WebServiceConfig.prevalidador + "' ";
            // datevalue drops the time of day on both sides, so BETWEEN compares whole days and
            // includes both ends; a row sent late on the FechaFin day still matches.
            string Query = "SELECT *, "
                + "IIf( Respuesta_Aduanas <> '',"
                + "    DateDiff('n',Fecha_transmitido,Respuesta_Aduanas_fecha) & ' min.',"
                + "    IIf( Respuesta_CAAAREM <> '' ,"
                + "        DateDiff('n',Fecha_transmitido,Respuesta_CAAAREM_fecha) & ' min.',"
                + "        IIf(Tipo_Archivo <> 'COVE' AND Tipo_Archivo <> 'Trafico',"
                + "            DateDiff('n',Fecha_transmitido,NOW()) & ' min.'"
                + "       )"
                + "    )"
                + ") AS Tiempo "
                + " FROM " + Tabla
                + " WHERE datevalue(Fecha_transmitido) BETWEEN datevalue('" + Escapar(FechaIni) + "') AND datevalue('" + Escapar(FechaFin) + "')"
                + TipoSQL + "ORDER BY Fecha_transmitido DESC";
            Response r = base.Query(Query);
            // A failed query gives an empty list instead of reading its RecordSet.
            if (!r.Error)
                return ToListArchivo(r.RecordSet);
            else
                return new List<Archivo>();
        }

        /// <summary>
        /// Regresa todos los archivos transmitidos para el dia de hoy y del año actual que aún no se han finalizado
        /// </summary>
        public List<Archivo> getNoFinalizados()
        {
            // C# renders false as 'False', which Access SQL reads as the boolean literal. This
            // listing has no ORDER BY, so the row order is left to the database.
            string Query = "SELECT *, "
                + "IIf( Respuesta_Aduanas <> '',"
                + "    DateDiff('n',Fecha_transmitido,Respuesta_Aduanas_fecha) & ' min.',"
                + "    IIf( Respuesta_CAAAREM <> '' ,"
                + "        DateDiff('n',Fecha_transmitido,Respuesta_CAAAREM_fecha) & ' min.',"
                + "        IIf(Tipo_Archivo <> 'COVE' AND Tipo_Archivo <> 'Trafico',"
                + "            DateDiff('n',Fecha_transmitido,NOW()) & ' min.'"
                + "       )"
                + "    )"
                + ") AS Tiempo"
                + " FROM " + Tabla
                + " WHERE Finalizado = " + false
                + " AND Dia_juliano = '" + AppConfig.DiaJuliano + "'"
                + " AND Año = " + DateTime.Now.Year
                + " AND clave_prevalidador = '" + WebServiceConfig.prevalidador + "'";
            return ToListArchivo(base.Query(Query).RecordSet);
        }

        /// <summary>
        /// Any Id of zero or more filters on that ID; only a negative Id returns the whole table.
        /// </summary>
        private Response select()
        {
            string swhere = (Id >= 0 ? " WHERE ID = " + Id : "");
            string Query = "SELECT * FROM " + Tabla + swhere;
            return base.Query(Query);
        }

        private Response insert(string Nombre_archivo, string Finalizado, string Usuario_transmitio,
            string Idra, string Respuesta_CAAAREM, string Respuesta_Aduanas, string Tipo_archivo,
            string Año, string Dia_juliano, string Respuesta_CAAAREM_fecha,
            string Respuesta_Aduanas_fecha, string Tipo_transmision, string ConError, string Ruta, string Origen, string Aduana, string Justificado, string SubTipo, string IntentosRespuesta, string Porcentaje, string clave_prevalidador)
        {
            // select() reads the shared Id field, so xml() must have set it before this call.
            Response resp = select();
            // A row that already holds this ID is updated instead of inserted again.
            if (!resp.Error && resp.RecordSet.Rows.Count >= 1)
                return update(Nombre_archivo, Finalizado, Usuario_transmitio, Idra, Respuesta_CAAAREM, Respuesta_Aduanas,
                    Tipo_archivo, Año, Dia_juliano, Respuesta_CAAAREM_fecha, Respuesta_Aduanas_fecha, Tipo_transmision,
                    ConError, Ruta, Origen, Aduana, Justificado, SubTipo, IntentosRespuesta, Porcentaje, clave_prevalidador);

            // Fecha_transmitido is not in this column list, so it is left to the column default,
            // Now(), in the database file and in the table that the constructor creates.
            string Query = "INSERT INTO " + Tabla + "(Nombre_archivo,Finalizado,Usuario_transmitio,Idra,Respuesta_CAAAREM,"
                +"Respuesta_Aduanas,Tipo_archivo,Año,Dia_juliano,Respuesta_CAAAREM_fecha,Respuesta_Aduanas_fecha,Tipo_transmision,"
                +"ConError,Ruta,Origen,Aduana,Justificado,SubTipo,IntentosRespuesta,Porcentaje,clave_prevalidador)"
                + " VALUES ('" + Escapar(Nombre_archivo) + "'," + Booleano(Finalizado) + ",'" + Escapar(Usuario_transmitio) + "','" + Escapar(Idra) + "','"
                + Escapar(Respuesta_CAAAREM) + "','" + Escapar(Respuesta_Aduanas) + "','" + Escapar(Tipo_archivo) + "'," + Numero(Año) + ",'" + Escapar(Dia_juliano)
                + "','" + Escapar(Respuesta_CAAAREM_fecha) + "','" + Escapar(Respuesta_Aduanas_fecha) + "','" + Escapar(Tipo_transmision) + "'," + Booleano(ConError) + "," + Numero(Ruta)
                + ",'" + Escapar(Origen) + "','" + Escapar(Aduana) + "'," + Booleano(Justificado) + ",'" + Escapar(SubTipo) + "'," + Numero(IntentosRespuesta) + ","+Numero(Porcentaje)+ ",'" + Escapar(clave_prevalidador) + "')";
            // Año, Ruta, IntentosRespuesta and Porcentaje go through Numero, and the three flags
            // go through Booleano. An empty, null or non-numeric value in any of them throws
            // before the query runs.
            return base.Query(Query);
        }

        /// <summary>
        /// Writes the two responses and their dates, Finalizado, ConError, Origen, Aduana,
        /// Justificado, SubTipo, IntentosRespuesta, Porcentaje and clave_prevalidador to the row
        /// with the current Id.
        /// </summary>
        private Response update(string Nombre_archivo, string Finalizado,
            string Usuario_transmitio, string Idra, string Respuesta_CAAAREM, string Respuesta_Aduanas, string Tipo_archivo,
            string Año, string Dia_juliano, string Respuesta_CAAAREM_fecha,
            string Respuesta_Aduanas_fecha, string Tipo_transmision, string ConError, string Ruta, string Origen, string Aduana, string Justificado, string SubTipo, string IntentosRespuesta, string Porcentaje, string clave_prevalidador)
        {
            string Query = "UPDATE " + Tabla + " SET Respuesta_CAAAREM = '" + Escapar(Respuesta_CAAAREM)
                + "', Respuesta_Aduanas = '" + Escapar(Respuesta_Aduanas) + "', Respuesta_CAAAREM_fecha = '"
                + Escapar(Respuesta_CAAAREM_fecha) + "', Respuesta_Aduanas_fecha = '" + Escapar(Respuesta_Aduanas_fecha) + "'"
                + ", Finalizado = " + Booleano(Finalizado) + ", ConError = " + Booleano(ConError) + ", Origen = '" + Escapar(Origen) + "'"
                + ", Aduana = '" + Escapar(Aduana) + "', Justificado = " + Booleano(Justificado) + ", SubTipo = '" + Escapar(SubTipo) + "',"
                + " IntentosRespuesta = " + Numero(IntentosRespuesta) + ", Porcentaje = "+Numero(Porcentaje)+", clave_prevalidador = '" + Escapar(clave_prevalidador) + "' WHERE ID = " + Id;
            return base.Query(Query);
        }

        private Response delete()
        {
            // Deletes only the row whose ID equals the current Id; an Id of 0, from a non-numeric
            // ID, removes a row only if one has ID 0.
            string Query = "DELETE FROM " + Tabla + " WHERE ID = " + Id;
            return base.Query(Query);
        }

        private void setPK(int Id)
        {
            this.Id = Id;
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its quoted SQL literal, e.g. it's
        /// becomes it''s. null is returned as null and concatenates as empty text.
        /// </summary>
        private static string Escapar(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// Parses the text as a 64-bit integer in the invariant culture, allowing surrounding
        /// spaces and a sign, and writes it back in canonical form: ' +007 ' becomes '7'. Empty,
        /// null, decimal or out-of-range text throws.
        /// </summary>
        private static string Numero(string valor)
        {
            return long.Parse(valor, NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns the SQL literal True or False. It tries true/false in any case first, then
        /// yes/on and no/off ignoring case and spaces, then any integer, where 0 is False and '-1'
        /// or '5' is True. Any other text, including empty text, throws from Numero.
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
            return Numero(valor) == "0" ? "False" : "True";
        }

        /// <summary>
        /// Reads each column by name, so the query must return all these columns plus the computed
        /// Tiempo. ID, Año, Ruta and IntentosRespuesta are parsed as int and the three flags as
        /// bool, so a null in any of them throws; only Porcentaje has a fallback.
        /// </summary>
        private List<Archivo> ToListArchivo(DataTable Tabla)
        {
            List<Archivo> L = new List<Archivo>();
            foreach (DataRow row in Tabla.Rows) {
                Archivo A = new Archivo();
                A.ID = int.Parse(row["ID"].ToString());
                A.Nombre_archivo = row["Nombre_archivo"].ToString();
                A.Finalizado = bool.Parse(row["Finalizado"].ToString());
                A.Fecha_transmitido = DateTime.Parse(row["Fecha_transmitido"].ToString());
                A.Usuario_transmitio = row["Usuario_transmitio"].ToString();
                A.Idra = row["Idra"].ToString();
                A.Respuesta_CAAAREM = row["Respuesta_CAAAREM"].ToString();
                A.Respuesta_Aduanas = row["Respuesta_Aduanas"].ToString();
                A.Tipo_archivo = row["Tipo_archivo"].ToString();
                A.Año = int.Parse(row["Año"].ToString());
                A.Dia_juliano = row["Dia_juliano"].ToString();
                A.Respuesta_CAAAREM_fecha = row["Respuesta_CAAAREM_fecha"].ToString();
                A.Respuesta_Aduanas_fecha = row["Respuesta_Aduanas_fecha"].ToString();
                // Only the exact text 'Automatico' maps to Automatico; anything else, including
                // empty text, becomes Manual.
                A.Tipo_transmision = (row["Tipo_transmision"].ToString() == "Automatico"?TipoTransmision.Automatico:TipoTransmision.Manual);
                A.ConError = bool.Parse(row["ConError"].ToString());
                A.IdRuta = int.Parse(row["Ruta"].ToString());
                A.Origen = row["Origen"].ToString();
                A.Aduana = row["Aduana"].ToString();
                A.Justificado = bool.Parse(row["Justificado"].ToString());
                A.SubTipo = row["SubTipo"].ToString();
                A.IntentosRespuesta = int.Parse(row["IntentosRespuesta"].ToString());
                // A null or empty Porcentaje reads as 10, the column default.
                A.Porcentaje = row["Porcentaje"].ToString() != "" ? int.Parse(row["Porcentaje"].ToString()) : 10;
                A.Tiempo = row["Tiempo"].ToString();
                // An IdRuta of 0 makes getRuta select without a WHERE clause, so the first route
                // returned is attached; a failed lookup attaches null.
                A.Ruta = TablaRutas.getRuta(A.IdRuta);
                A.clave_prevalidador = row["clave_prevalidador"].ToString();
                L.Add(A);
            }
            return L;
        }
    }
}
