// Sustituto (stand-in) de twitter.com (statuses/user_timeline.xml, leído de Datos/twitter.xml) y del
// servidor SMTP de soporte (cada correo va a <datos>/correo/<fecha>.eml).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Xml.Linq;

namespace Servicios
{
    static class Twitter
    {
        /// <summary>Los últimos count estados de la cuenta (screen_name o user_id), del más reciente al más antiguo.</summary>
        public static XElement Estados(Peticion p)
        {
            string nombre = p.Parametro("screen_name"), id = p.Parametro("user_id");
            int n;
            if (!int.TryParse(p.Parametro("count"), out n) || n < 1) n = 20;
            p.Operacion = "user_timeline " + (nombre ?? id);
            var resultado = new XElement("statuses", new XAttribute("type", "array"));
            XElement cuenta = XDocument.Load(Path.Combine(Programa.Recursos, "twitter.xml")).Root.Elements("cuenta")
                .FirstOrDefault(c => string.Equals((string)c.Element("user").Element("screen_name"), nombre, StringComparison.OrdinalIgnoreCase)
                                  || (string)c.Element("user").Element("id") == id);
            // An account that is not in twitter.xml gives an empty statuses array in this stub,
            // where Twitter answers an unknown user with a 404 error.
            if (cuenta == null) return resultado;
            var estados = cuenta.Elements("status").OrderByDescending(e => (long)e.Element("id")).ToList();
            var usuario = new XElement(cuenta.Element("user"));
            usuario.Add(new XElement("statuses_count", estados.Count));
            // The stub always reports truncated and favorited as false, whatever the stored status
            // holds, whereas Twitter reports each status's own values.
            foreach (XElement e in estados.Take(Math.Min(n, 200)))
                resultado.Add(new XElement("status", e.Elements(), new XElement("truncated", "false"), new XElement("favorited", "false"), usuario));
            return resultado;
        }
    }

    static class Smtp
    {
        public static void Atender(TcpClient cliente)
        {
            Encoding latin1 = Encoding.GetEncoding(28591);
            var s = cliente.GetStream();
            var lector = new StreamReader(s, latin1);
            var escritor = new StreamWriter(s, latin1) { NewLine = "\r\n", AutoFlush = true };
            string de = null, l;
            var para = new List<string>();
            escritor.WriteLine("220 127.0.0.1 SMTP sustituto de soporte");
            while ((l = lector.ReadLine()) != null)
            {
                string orden = (l.Length > 4 ? l.Substring(0, 4) : l).ToUpperInvariant();
                switch (orden)
                {
                    case "HELO": escritor.WriteLine("250 127.0.0.1"); break;
                    case "EHLO": escritor.WriteLine("250-127.0.0.1"); escritor.WriteLine("250 8BITMIME"); break;
                    case "MAIL": de = Direccion(l); para.Clear(); escritor.WriteLine("250 OK"); break;
                    case "RCPT":
                        if (de == null) { escritor.WriteLine("503 Falta MAIL FROM"); break; }
                        para.Add(Direccion(l));
                        escritor.WriteLine("250 OK");
                        break;
                    case "DATA":
                        if (para.Count == 0) { escritor.WriteLine("503 Falta RCPT TO"); break; }
                        escritor.WriteLine("354 Termine con <CRLF>.<CRLF>");
                        var mensaje = new StringBuilder();
                        while ((l = lector.ReadLine()) != null && l != ".")
                            mensaje.Append(l.StartsWith(".") ? l.Substring(1) : l).Append("\r\n");
                        string archivo = Programa.Ruta("correo", DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".eml");
                        // The message is only written to a .eml file under the data folder and is
                        // never delivered to its recipients, unlike a real SMTP server.
                        File.WriteAllText(archivo, mensaje.ToString(), latin1);
                        string asunto = mensaje.ToString().Split('\n').FirstOrDefault(x => x.StartsWith("Subject:", StringComparison.OrdinalIgnoreCase));
                        Console.WriteLine("{0:HH:mm:ss} SMTP correo de {1} para {2} ({3}) -> {4}", DateTime.Now, de, string.Join(", ", para), (asunto ?? "").Trim(), archivo);
                        de = null;
                        para.Clear();
                        escritor.WriteLine("250 OK guardado");
                        break;
                    case "RSET": de = null; para.Clear(); escritor.WriteLine("250 OK"); break;
                    case "NOOP": escritor.WriteLine("250 OK"); break;
                    case "QUIT": escritor.WriteLine("221 Adiós"); return;
                    default: escritor.WriteLine("502 Orden no implementada"); break;
                }
            }
        }

        static string Direccion(string linea)
        {
            int i = linea.IndexOf('<'), j = linea.IndexOf('>');
            return i >= 0 && j > i ? linea.Substring(i + 1, j - i - 1) : linea.Substring(linea.IndexOf(':') + 1).Trim();
        }
    }
}
