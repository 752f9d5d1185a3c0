/*
 * Keeps the Rutas table of the shared database. Each row pairs a description with an outgoing path
 * and an incoming path, each with an active flag, plus a Prevalidador key. The constructor makes
 * sure the folder and the file exist and adds Prevalidador to older tables, but does not create
 * the table itself. xml() sends the first /tabla/row to select, insert, update or delete. The
 * getters fetch the active outgoing routes, one route by ID or one by RutaOut, and build Ruta
 * objects through ToListRuta.
 */
using System;
using System.Collections.Generic;
using GarvelixCore.Clases;
using GarvelixCore.Clases.DB;
using System.Data;
using System.Xml;
using System.IO;
using System.Windows.Forms;

namespace FendaLia.Clases.Data
{
    public class tblRutas : dbManager
    {
        /// <summary>
        /// Row that select, update and delete act on; 0 means select returns every route.
        /// </summary>
        private int Id { get; set; }
        private string Tabla { get { return "Rutas"; } }
        private Columns campos;

        public tblRutas(string ConnectionString)
            : base(ConnectionString)
        {
            //Crear el directorio si no existe
            try {
                if (!System.IO.Directory.Exists(Paths.CommonAppDataPath))
                    System.IO.Directory.CreateDirectory(Paths.CommonAppDataPath);
            }
            catch (Exception x) {
                while (x.InnerException != null)
                    x = x.InnerException;
                MessageBox.Show(x.Message, "Error al crear el directorio de la aplicación", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            bool creado = true;
            if (!System.IO.File.Exists(Paths.CommonAppDataPath + "\\EvriRia.mdb"))
                creado = Product.CreateEmbeddedFile(Paths.CommonAppDataPath, "FendaLia.Data.EvriRia.mdb", "EvriRia.mdb", false);
            if (!creado) {
                MessageBox.Show("No se pudo crear el archivo " + Paths.CommonAppDataPath + "\\FendaLia.Data.EvriRia.mdb", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            campos = GetTableColumns(Tabla);

            if (!campos.Exists(c => c.Name == "Prevalidador")) {
                //Agregar columna Prevalidador, añadido en 1.2.6
                Query("ALTER TABLE Rutas ADD COLUMN Prevalidador TEXT(4)");
                //Actualizamos los registros actuales a que el prevalidador es 010
                Query("UPDATE Rutas SET Prevalidador = '010'");
                campos = GetTableColumns(Tabla);    //Actualizamos las columnas de la tabla
            }
        }

        public Response xml(string xmlString)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xmlString);
            XmlNodeList Nodes = doc.SelectNodes("/tabla/row");
            foreach (XmlNode Node in Nodes) {
                int tempId;
                bool result = int.TryParse(Node["ID"].InnerText, out tempId);
                // A non-numeric ID gives Id 0, which makes a select list every route.
                Id = (result ? tempId : 0);
                switch (Node.Attributes["operacion"].Value) {
                    case "select": return select();
                    // Missing elements become empty text, and Prevalidador always comes from
                    // WebServiceConfig.prevalidador, not from the XML.
                    case "insert": return insert(Node["Descripcion"] != null ? Node["Descripcion"].InnerText : "",
                        Node["ActivaOut"] != null ? Node["ActivaOut"].InnerText : "",
                        Node["RutaOut"] != null ? Node["RutaOut"].InnerText : "",
                        Node["ActivaIn"] != null ? Node["ActivaIn"].InnerText : "",
                        Node["RutaIn"] != null ? Node["RutaIn"].InnerText : "",
                        WebServiceConfig.prevalidador);
                    case "update": return update(Node["Descripcion"] != null ? Node["Descripcion"].InnerText : "",
                        Node["ActivaOut"] != null ? Node["ActivaOut"].InnerText : "",
                        Node["RutaOut"] != null ? Node["RutaOut"].InnerText : "",
                        Node["ActivaIn"] != null ? Node["ActivaIn"].InnerText : "",
                        Node["RutaIn"] != null ? Node["RutaIn"].InnerText : "",
                        WebServiceConfig.prevalidador);
                    case "delete": return delete();
                }
                return null;
            }
            return null;
        }

        public List<Ruta> getRutasActivas()
        {
            // C# writes true as 'True'. Only routes with ActivaOut set and the configured
            // prevalidador are returned, in no set order.
            string Query = "SELECT * FROM " + Tabla + " WHERE ActivaOut = " + true + " AND Prevalidador = '" + WebServiceConfig.prevalidador + "'";
            DataTable D = base.Query(Query).RecordSet;
            return ToListRuta(D);
        }

        /// <summary>
        /// getRuta(0), the default, selects without a WHERE clause and returns the first route in
        /// the result. An exception while building the route is caught and yields null.
        /// </summary>
        public Ruta getRuta(int id = 0)
        {
            // Sets the shared Id, so a later select, update or delete also acts on this route.
            setPK(id);
            Response r = select();
            if (!r.Error && r.RecordSet.Rows.Count > 0) {
                try {
                    return ToListRuta(r.RecordSet)[0];
                }
                catch (Exception) {
                }
            }
            return null;
        }

        public Ruta getRuta(string Ruta)
        {
            // Matches RutaOut exactly, without the prevalidador filter, and returns the first
            // match or null.
            string Query = "SELECT * FROM " + Tabla + " WHERE RutaOut = '" + Escapar(Ruta) + "'";
            Response r = base.Query(Query);
            if (!r.Error && r.RecordSet.Rows.Count > 0) {
                DataTable D = r.RecordSet;
                return ToListRuta(D)[0];
            }
            return null;
        }

        public Response select()
        {
            // Any nonzero Id, negative values included, filters on that ID.
            string swhere = (Id != 0 ? " WHERE ID = " + Id : "");
            string Query = "SELECT * FROM " + Tabla + swhere;
            return base.Query(Query);
        }

        private Response insert(string Descripcion, string ActivaOut, string RutaOut, string ActivaIn, string RutaIn, string Prevalidador)
        {
            // Looks for a row with the current Id; if one exists, it is updated instead of
            // inserted.
            string Query = "SELECT * FROM " + Tabla + " WHERE ID = " + Id;
            Response r = base.Query(Query);
            if (!r.Error && r.RecordSet.Rows.Count >= 1)
                return update(Descripcion, ActivaOut, RutaOut, ActivaIn, RutaIn, Prevalidador);
            else {
                // ActivaOut and ActivaIn are true for any non-empty text, even "false".
                bool ActivaSalida = (ActivaOut != "" ? true : false);
                bool ActivaEntrada = (ActivaIn != "" ? true : false);
                Query = "INSERT INTO " + Tabla + "(Descripcion,ActivaOut,RutaOut,ActivaIn,RutaIn,Prevalidador)"
                    + " VALUES ('" + Escapar(Descripcion) + "'," + ActivaSalida + ",'" + Escapar(RutaOut)
                    + "'," + ActivaEntrada + ",'" + Escapar(RutaIn) + "','" + Escapar(Prevalidador) + "')";
                return base.Query(Query);
            }
        }

        private Response update(string Descripcion, string ActivaOut, string RutaOut, string ActivaIn, string RutaIn, string Prevalidador)
        {
            // As in insert, only empty text clears a flag.
            bool ActivaOutBool = (ActivaOut != "" ? true : false);
            bool ActivaInBool = (ActivaIn != "" ? true : false);
            string Query = "UPDATE " + Tabla + " SET Descripcion = '" + Escapar(Descripcion)
                + "', ActivaOut = " + ActivaOutBool + ", RutaOut = '" + Escapar(RutaOut)
                + "', ActivaIn = " + ActivaInBool + ", RutaIn = '" + Escapar(RutaIn)
                + "', Prevalidador = '" + Escapar(Prevalidador) + "'"
                + " WHERE ID = " + Id;
            return base.Query(Query);
        }

        private Response delete()
        {
            string Query = "DELETE FROM " + Tabla + " WHERE ID = " + Id;
            return base.Query(Query);
        }

        private void setPK(int Id)
        {
            this.Id = Id;
        }

        private static string Escapar(string valor)
        {
            // Doubles single quotes; null passes through and concatenates as empty text.
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// Columns are read by name, so the query must return all seven. ActivaOut and ActivaIn are
        /// parsed as bool, so a null flag throws.
        /// </summary>
        private List<Ruta> ToListRuta(DataTable Tabla)
        {
            List<Ruta> L = new List<Ruta>();
            foreach (DataRow row in Tabla.Rows) {
                Ruta A = new Ruta(int.Parse(row["ID"].ToString()),
                    row["Descripcion"].ToString(),
                    bool.Parse(row["ActivaOut"].ToString()),
                    row["RutaOut"].ToString(),
                    bool.Parse(row["ActivaIn"].ToString()),
                    row["RutaIn"].ToString(),
                    row["Prevalidador"].ToString());
                L.Add(A);
            }
            return L;
        }
    }
}
