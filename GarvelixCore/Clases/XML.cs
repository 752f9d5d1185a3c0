using System;
using System.Globalization;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

namespace GarvelixCore.Clases
{
    public static class XML
    {
        /// <summary>
        /// Arma &lt;tabla&gt;&lt;row operacion="..."&gt; con un elemento por cada propiedad pública del
        /// objeto. Una propiedad que es un objeto con ID (p. ej. Archivo.Ruta) se guarda como su ID.
        /// </summary>
        public static XElement CrearXML(object obj, string operacion)
        {
            XElement row = new XElement("row", new XAttribute("operacion", operacion));
            foreach (PropertyInfo p in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!p.CanRead || p.GetIndexParameters().Length > 0)
                    continue;
                row.Add(new XElement(p.Name, Texto(p.GetValue(obj, null))));
            }
            return new XElement("tabla", row);
        }

        private static string Texto(object valor)
        {
            if (valor == null)
                return "";
            if (valor is DateTime)
                return ((DateTime)valor).ToString("yyyy-MM-dd HH:mm:ss");
            if (valor is bool || valor is Enum)
                return valor.ToString();
            if (valor is string || valor.GetType().IsPrimitive || valor is decimal)
                return Convert.ToString(valor, CultureInfo.InvariantCulture);
            // Objeto relacionado: se guarda su llave
            PropertyInfo id = valor.GetType().GetProperty("ID");
            return id != null ? Texto(id.GetValue(valor, null)) : valor.ToString();
        }

        /// <summary>
        /// true cuando el archivo se puede cargar como XML (sin resolver referencias externas).
        /// </summary>
        public static bool IsWellFormedXml(string ruta)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(ruta);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
