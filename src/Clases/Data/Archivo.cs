/*
 * Defines the record for one transmitted file and the folder pair it travels between. Archivo
 * carries the file name, type and subtype, progress, result strings and timestamps. The
 * transmitters fill it in, set Finalizado and Porcentaje, and pass it to XML.CrearXML for storage.
 * Ruta holds the outgoing and incoming folder paths with their on/off flags and a prevalidator
 * key. getTiposDeArchivos builds a fixed catalogue of file types, reusing Archivo as a label/key
 * pair.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Windows.Forms;
using GarvelixCore.Clases;
using GarvelixCore.Clases.DB;
using System.Xml.XPath;


namespace FendaLia.Clases.Data
{
    public class Archivo
    {
        public int ID { get; set; }
        public String Nombre_archivo { get; set; }
        public Int32 Porcentaje { get; set; }
        public Boolean Finalizado { get; set; }
        public DateTime Fecha_transmitido { get; set; }
        public String Usuario_transmitio { get; set; }
        public String Idra { get; set; }
        public String Respuesta_CAAAREM_fecha { get; set; }
        public String Respuesta_Aduanas_fecha { get; set; }
        public Int32 Año { get; set; }
        public String Dia_juliano { get; set; }
        public String Respuesta_CAAAREM { get; set; }
        public String Respuesta_Aduanas { get; set; }
        public TipoTransmision Tipo_transmision { get; set; }
        public Boolean ConError { get; set; }
        public Int32 IdRuta { get; set; }
        public String Origen { get; set; }
        public String Tipo_archivo { get; set; }
        public String Aduana { get; set; }
        public String SubTipo { get; set; }
        public Int32 IntentosRespuesta { get; set; }
        public Boolean Justificado { get; set; }
        public string Tiempo { get; set; }
        /// <summary>
        /// Both constructors leave this null, and the Enviar methods read Ruta.RutaOut at once, so
        /// it must be assigned before a file is sent.
        /// </summary>
        public Ruta Ruta { get; set; }
        public string clave_prevalidador { get; set; }

        /// <summary>
        /// Sets every string property except Tiempo to "", so comparisons such as SubTipo == "pdf"
        /// and name concatenations never meet null. Porcentaje starts at 10, and the transmitters
        /// raise it to 100 once a send completes.
        /// </summary>
        public Archivo()
        {
            this.Nombre_archivo = "";
            this.Usuario_transmitio = "";
            this.Idra = "";
            this.Dia_juliano = "";
            this.Respuesta_CAAAREM = "";
            this.Respuesta_Aduanas = "";
            this.Tipo_archivo = "";
            this.Respuesta_CAAAREM_fecha = "";
            this.Respuesta_Aduanas_fecha = "";
            this.Origen = "";
            this.Aduana = "";
            this.SubTipo = "";
            this.Porcentaje = 10;
            this.clave_prevalidador = "";
        }
        /// <summary>
        /// Same defaults as the parameterless constructor, except that it takes the name and type
        /// key; getTiposDeArchivos uses it for catalogue entries.
        /// </summary>
        public Archivo(String Nombre, string Tipo)
        {
            this.Nombre_archivo = Nombre;
            this.Tipo_archivo = Tipo;
            this.Usuario_transmitio = "";
            this.Idra = "";
            this.Dia_juliano = "";
            this.Respuesta_CAAAREM = "";
            this.Respuesta_Aduanas = "";
            this.Respuesta_CAAAREM_fecha = "";
            this.Respuesta_Aduanas_fecha = "";
            this.Origen = "";
            this.Aduana = "";
            this.SubTipo = "";
            this.Porcentaje = 10;
            this.clave_prevalidador = "";
        }
        /// <summary>
        /// Returns only the name, so anything that displays the object through ToString shows the
        /// label.
        /// </summary>
        public override string ToString()
        {
            return Nombre_archivo;
        }

        /// <summary>
        /// Builds a new list with 18 entries in a fixed order on each call. Nombre_archivo holds
        /// the display label and Tipo_archivo holds the key, e.g. "Carta Cupo (A4)" maps to
        /// "cartascupo". Keys are mostly lowercase, but "COVE" and "Trafico" are capitalised, so
        /// case-sensitive matching must use them as written.
        /// </summary>
        public static List<Archivo> getTiposDeArchivos()
        {
            List<Archivo> Tipos = new List<Archivo>();
            Tipos.Add(new Archivo("Pedimento", "pedimento"));
            Tipos.Add(new Archivo("Pedimento Rectificaciones", "r1pedimento"));
            Tipos.Add(new Archivo("Pedimento Complementario (CT)", "complementario"));
            Tipos.Add(new Archivo("Pedimento Complementario Rectificación (CT)", "r1complementario"));
            Tipos.Add(new Archivo("Carta Cupo (A4)", "cartascupo"));
            Tipos.Add(new Archivo("Carta Cupo Rectificación (A4)", "r1cartascupo"));
            Tipos.Add(new Archivo("Bancos (Pago Referenciado PECE)", "bancos"));
            Tipos.Add(new Archivo("SAGARPA", "sagarpa"));
            Tipos.Add(new Archivo("Aviso de Traslado", "avisos"));
            Tipos.Add(new Archivo("Bodegas", "bodegas"));
            Tipos.Add(new Archivo("No Pedimento", "nopedimento"));
            Tipos.Add(new Archivo("Previo Consolidado", "previocon"));
            Tipos.Add(new Archivo("Recinto Fiscalizado", "recintof"));
            Tipos.Add(new Archivo("Electronic Export Information (aes)", "aes"));
            Tipos.Add(new Archivo("Eliminaciones y Desistimientos (m)", "eliminadesiste-m"));
            Tipos.Add(new Archivo("Eliminaciones y Desistimientos (d)", "eliminadesiste-d"));
            Tipos.Add(new Archivo("COVE", "COVE"));
            Tipos.Add(new Archivo("Tráfico", "Trafico"));

            return Tipos;
        }
    }

    /// <summary>
    /// Folder configuration for one route: files are read from RutaOut and replies go to RutaIn.
    /// The transmitters fall back to RutaOut\Respuestas when RutaIn is empty.
    /// </summary>
    public class Ruta
    {
        public int ID { get; set; }
        public string Descripcion { get; set; }
        public bool ActivaOut { get; set; }
        public string RutaOut { get; set; }
        public bool ActivaIn { get; set; }
        public string RutaIn { get; set; }
        public string Prevalidador { get; set; }
        public Ruta() { }
        public Ruta(int Id, string Descripcion, bool activaOut, string rutaOut, bool activaIn, string rutaIn, string Prevalidador)
        {
            ID = Id;
            this.Descripcion = Descripcion;
            ActivaOut = activaOut;
            RutaOut = rutaOut;
            ActivaIn = activaIn;
            RutaIn = rutaIn;
            this.Prevalidador = Prevalidador;
        }
    }
}
