// Sustituto (stand-in) del servicio web de la empresa (SOAP 1.1, urn:garvelixm3, /webservices/servicio.php):
// inicio de sesión con Datos/usuarios.txt, archivos de validación, COVE, digitalización y tráfico.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace Servicios
{
    class Usuario
    {
        public string Nombre, Email;
        public string[] Patentes;
    }

    /// <summary>Lo que el prevalidador encuentra en un archivo de validación.</summary>
    class Analisis
    {
        public string Tipo, Patente = "", Numero = "", Aduana = "000";
        public int Registros;
        public bool Justificado;
        public List<string> Errores = new List<string>();
    }

    static class Empresa
    {
        static readonly XNamespace N = "urn:garvelixm3";
        static readonly Dictionary<string, Usuario> sesiones = new Dictionary<string, Usuario>();

        // Tipo del archivo según la clave (primer campo) del primer registro. 508 se vuelve
        // eliminadesiste-m o -d según la primera letra del nombre.
        static readonly Dictionary<string, string> tiposPorClave = new Dictionary<string, string>
        {
            { "500", "pedimento" }, { "501", "r1pedimento" }, { "502", "complementario" }, { "503", "r1complementario" },
            { "504", "cartascupo" }, { "505", "r1cartascupo" }, { "506", "previocon" }, { "507", "nopedimento" },
            { "508", "eliminadesiste" }, { "600", "bancos" }, { "601", "sagarpa" }, { "700", "avisos" },
            { "701", "recintof" }, { "702", "bodegas" }, { "703", "aes" }
        };
        // Cuando la clave no se conoce, el tipo sale de la primera letra del nombre.
        static readonly Dictionary<char, string> tiposPorLetra = new Dictionary<char, string>
        {
            { 'm', "pedimento" }, { 'e', "bancos" }, { 'n', "avisos" }, { 'x', "recintof" }, { 's', "sagarpa" }, { 'd', "eliminadesiste-d" }
        };

        public static XElement Atender(Peticion p, XElement op)
        {
            string nombre = op.Name.LocalName;
            Func<string, string> a = n => Programa.Par(op, n);
            object r;
            switch (nombre)
            {
                case "getTokenSesion": r = IniciarSesion(a("usuario"), a("contrasena"), a("idra")); break;
                case "getDiaJuliano":
                    DateTime f = DateTime.Now;
                    if (a("fecha") != "" && !DateTime.TryParse(a("fecha"), out f)) throw new FallaSoap("Fecha inválida: " + a("fecha"));
                    r = f.DayOfYear.ToString("000");
                    break;
                case "getSaviHostname": r = Dns.GetHostName(); break;
                case "getUsuarioEmail": r = Sesion(a("token") != "" ? a("token") : p.Parametro("token")).Email; break;
                case "setEvriRiaTransmisionBeta": r = Transmitir(Sesion(p.Parametro("token")), a("nombreArchivo"), a("contenido"), a("prevalidador")); break;
                case "getEvriRiaCaaaremBeta": r = RespuestaPrevalidador(a("nombreArchivo"), a("aduana")); break;
                case "getEvriRiaRespuestaBeta": r = RespuestaAduana(a("nombreArchivo"), a("aduana")); break;
                case "setEvriRiaDigital": r = Digital(a("patente"), a("aduana"), a("pedimento"), a("nombreArchivo"), a("contenido")); break;
                case "setCove": r = Cove(a("contenido")); break;
                case "setPedimento": case "setConsolidado": case "seteDespacho": r = AcuseTrafico(nombre, a("contenido")); break;
                default: throw new FallaSoap("Operación desconocida: " + nombre);
            }
            if (r is string && ((string)r).Length < 60) p.Operacion += " " + r;
            return new XElement(N + (nombre + "Response"), new XElement(N + (nombre + "Result"), r));
        }

        static string IniciarSesion(string usuario, string contrasena, string idra)
        {
            foreach (string linea in File.ReadAllLines(Path.Combine(Programa.Recursos, "usuarios.txt")))
            {
                string[] c = linea.Split('|');
                if (c.Length < 5 || linea.StartsWith("#") || c[0] != usuario || c[1] != contrasena || !c[2].Equals(idra, StringComparison.OrdinalIgnoreCase))
                    continue;
                string token = Guid.NewGuid().ToString("N");
                sesiones[token] = new Usuario { Nombre = c[0], Email = c[3], Patentes = c[4].Split(',').Select(x => x.Trim()).ToArray() };
                return token;
            }
            return "";
        }

        static Usuario Sesion(string token)
        {
            Usuario u;
            if (token == null || !sesiones.TryGetValue(token, out u)) throw new FallaSoap("Sesión no válida: inicie sesión de nuevo");
            return u;
        }

        // Índice de archivos de validación recibidos: fecha|nombre|usuario|prevalidador|archivo guardado.
        static string Indice { get { return Programa.Ruta("validacion", "recibidos.txt"); } }

        static IEnumerable<string[]> Recibidos()
        {
            return File.Exists(Indice) ? File.ReadAllLines(Indice).Select(l => l.Split('|')).Where(c => c.Length == 5) : new string[0][];
        }

        static string Transmitir(Usuario u, string nombre, string contenido, string prevalidador)
        {
            if (nombre.Length < 6 || Path.GetFileName(nombre) != nombre) throw new FallaSoap("Nombre de archivo inválido: " + nombre);
            string hoy = Programa.Fecha(DateTime.Now).Substring(0, 10);
            if (File.Exists(Path.Combine(Programa.Datos, "validacion_suspendida"))) return "904";
            if (Path.GetExtension(nombre).TrimStart('.') != DateTime.Now.DayOfYear.ToString("000")) return "903";
            if (!u.Patentes.Contains(nombre.Substring(1, 4))) return "902";
            if (Recibidos().Any(c => c[1] == nombre && c[0].StartsWith(hoy))) return "901";
            byte[] datos = Programa.DeBase64(contenido);
            string guardado = Path.Combine(hoy, nombre);
            File.WriteAllBytes(Programa.Ruta("validacion", guardado), datos);
            File.AppendAllText(Indice, string.Join("|", Programa.Fecha(DateTime.Now), nombre, u.Nombre, prevalidador, guardado) + Environment.NewLine);
            Analisis an = Analizar(nombre, Encoding.UTF8.GetString(datos));
            return an.Tipo + "|" + an.Aduana;
        }

        static List<string[]> Registros(string texto)
        {
            return texto.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Trim() != "").Select(l => l.Split('|')).ToList();
        }

        /// <summary>
        /// Primer registro: clave|patente|número (7 dígitos)|aduana (3 dígitos)|…; cada registro empieza
        /// con una clave de 3 dígitos; un registro 990 marca el archivo como justificado.
        /// </summary>
        static Analisis Analizar(string nombre, string texto)
        {
            var an = new Analisis();
            var regs = Registros(texto);
            char letra = char.ToLowerInvariant(nombre[0]);
            tiposPorLetra.TryGetValue(letra, out an.Tipo);
            an.Tipo = an.Tipo ?? "desconocido";
            an.Registros = regs.Count;
            if (regs.Count == 0)
            {
                an.Errores.Add("El archivo no contiene registros");
                return an;
            }
            string[] r1 = regs[0];
            string tipo;
            if (tiposPorClave.TryGetValue(r1[0], out tipo))
                an.Tipo = tipo == "eliminadesiste" ? tipo + (letra == 'd' ? "-d" : "-m") : tipo;
            else
                an.Errores.Add("Registro 1: tipo de registro '" + r1[0] + "' desconocido");
            if (r1.Length < 4)
                an.Errores.Add("Registro 1: se esperan los campos clave|patente|número|aduana");
            else
            {
                an.Patente = r1[1];
                an.Numero = r1[2];
                if (Regex.IsMatch(r1[3], @"^\d{3}$")) an.Aduana = r1[3];
                else an.Errores.Add("Registro 1: aduana '" + r1[3] + "' inválida (3 dígitos)");
                if (an.Patente != nombre.Substring(1, 4))
                    an.Errores.Add("Registro 1: la patente '" + an.Patente + "' no corresponde al nombre del archivo");
                if (!Regex.IsMatch(an.Numero, @"^\d{7}$"))
                    an.Errores.Add("Registro 1: número '" + an.Numero + "' inválido (7 dígitos)");
            }
            for (int i = 0; i < regs.Count; i++)
            {
                if (!Regex.IsMatch(regs[i][0], @"^\d{3}$"))
                    an.Errores.Add("Registro " + (i + 1) + ": clave de registro '" + regs[i][0] + "' inválida");
                else if (regs[i].Length < 2)
                    an.Errores.Add("Registro " + (i + 1) + ": registro sin campos");
                an.Justificado |= regs[i][0] == "990";
            }
            return an;
        }

        /// <summary>El último archivo recibido con ese nombre y esa aduana, o null.</summary>
        static string[] Buscar(string nombre, string aduana, out Analisis an)
        {
            an = null;
            // Mientras exista <datos>/respuestas_pendientes el prevalidador y la aduana aún no contestan.
            if (File.Exists(Path.Combine(Programa.Datos, "respuestas_pendientes"))) return null;
            foreach (string[] c in Recibidos().Reverse().Where(c => c[1] == nombre))
            {
                an = Analizar(nombre, File.ReadAllText(Programa.Ruta("validacion", c[4])));
                if (an.Aduana == aduana) return c;
            }
            return null;
        }

        static XElement[] Campos(params string[] nombresYValores)
        {
            var r = new XElement[nombresYValores.Length / 2];
            for (int i = 0; i < r.Length; i++) r[i] = new XElement(N + nombresYValores[2 * i], nombresYValores[2 * i + 1]);
            return r;
        }

        static string B64(string texto) { return Convert.ToBase64String(Encoding.UTF8.GetBytes(texto)); }

        static XElement[] RespuestaPrevalidador(string nombre, string aduana)
        {
            Analisis an;
            string[] c = Buscar(nombre, aduana, out an);
            if (c == null) return null;
            bool error = an.Errores.Count > 0;
            string contenido = error
                ? "Prevalidador " + c[3] + ": el archivo " + nombre + " tiene " + an.Errores.Count + " error(es)\r\n" + string.Join("\r\n", an.Errores)
                : "Prevalidador " + c[3] + ": el archivo " + nombre + " fue validado sin errores\r\nTipo: " + an.Tipo + "\r\nAduana: " + an.Aduana +
                  "\r\nRegistros: " + an.Registros + "\r\nFirma: " + Programa.Huella(File.ReadAllBytes(Programa.Ruta("validacion", c[4]))).Substring(0, 10);
            return Campos("ArchivoCaaaremNombre", nombre + (error ? ".err" : ".val"), "ArchivoContenido", B64(contenido),
                          "ArchivoFechaRespuesta", c[0], "ConError", error ? "1" : "0");
        }

        /// <summary>
        /// Respuesta de la aduana: bancos empieza con "40" si hay error; avisos con error tiene más de
        /// 5 campos '|'; recintof con error empieza con "E".
        /// </summary>
        static XElement[] RespuestaAduana(string nombre, string aduana)
        {
            Analisis an;
            string[] c = Buscar(nombre, aduana, out an);
            if (c == null) return null;
            bool error = an.Errores.Count > 0;
            string acuse = Programa.Huella(File.ReadAllBytes(Programa.Ruta("validacion", c[4]))).Substring(0, 8);
            string datos = an.Patente + "|" + an.Numero + "|" + an.Aduana, contenido;
            switch (an.Tipo)
            {
                case "bancos":
                    contenido = error ? string.Join("\r\n", an.Errores.Select(e => "40|" + e)) : "00|" + datos + "|PAGO ACEPTADO|" + acuse;
                    break;
                case "avisos":
                    contenido = error ? "E|" + datos + "|RECHAZADO|" + string.Join("|", an.Errores) : datos + "|ACEPTADO|" + acuse;
                    break;
                case "recintof":
                    contenido = error ? string.Join("\r\n", an.Errores.Select(e => "E|" + e)) : "A|" + datos + "|ACEPTADO|" + acuse;
                    break;
                default:
                    contenido = error ? "RECHAZADO\r\n" + string.Join("\r\n", an.Errores) : datos + "|ACEPTADO|" + acuse;
                    break;
            }
            return Campos("ArchivoNombre", nombre + ".acu", "ArchivoContenido", B64(contenido), "ArchivoFechaRespuesta", c[0],
                          "Justificado", an.Justificado ? "1" : "0", "Origen", "SAAI");
        }

        static string Digital(string patente, string aduana, string pedimento, string nombre, string contenido)
        {
            byte[] d = Programa.DeBase64(contenido);
            Func<byte[], bool> empieza = m => d.Length >= m.Length && d.Take(m.Length).SequenceEqual(m);
            bool valido = empieza(Encoding.ASCII.GetBytes("%PDF")) || empieza(new byte[] { 0xFF, 0xD8, 0xFF }) || empieza(new byte[] { 0x89, 0x50, 0x4E, 0x47 })
                       || empieza(Encoding.ASCII.GetBytes("GIF8")) || empieza(Encoding.ASCII.GetBytes("BM"));
            if (!valido || Path.GetFileName(nombre) != nombre || nombre == "") return "9602";
            bool existe = Recibidos().Any(c => Registros(File.ReadAllText(Programa.Ruta("validacion", c[4])))
                .Any(r => r.Length >= 4 && r[1] == patente && r[2] == pedimento && r[3] == aduana));
            if (!existe) return "9601";
            File.WriteAllBytes(Programa.Ruta("digital", patente + "-" + aduana + "-" + pedimento, nombre), d);
            return "9600";
        }

        static string Cove(string contenido)
        {
            byte[] d = Programa.DeBase64(contenido);
            XDocument doc;
            try
            {
                var ajustes = new XmlReaderSettings { ValidationType = ValidationType.Schema };
                ajustes.Schemas.Add(null, Path.Combine(Programa.Recursos, "Esquema.xsd"));
                using (var lector = XmlReader.Create(new MemoryStream(d), ajustes)) doc = XDocument.Load(lector);
            }
            catch (Exception ex)
            {
                Console.WriteLine("  COVE rechazado: " + ex.Message);
                return "XML MAL GENERADO";
            }
            string operacion = Consecutivo("cove");
            File.WriteAllBytes(Programa.Ruta("cove", operacion + ".xml"), d);
            return "COVE de la factura " + (string)doc.Root.Element("NumeroFactura") + " recibido, numero de operacion " + operacion;
        }

        /// <summary>Número del día (yyyyMMdd) más un consecutivo de 4 dígitos según lo guardado en la carpeta.</summary>
        static string Consecutivo(string carpeta)
        {
            string dia = DateTime.Now.ToString("yyyyMMdd");
            return dia + (Directory.GetFiles(Path.GetDirectoryName(Programa.Ruta(carpeta, "x")), dia + "*").Length + 1).ToString("0000");
        }

        /// <summary>Acuse (en Base64) de un documento de tráfico: su elemento raíz, sus registros y un número de recibo.</summary>
        static string AcuseTrafico(string operacion, string contenido)
        {
            byte[] d = Programa.DeBase64(contenido);
            string texto;
            try
            {
                XDocument doc = XDocument.Load(new MemoryStream(d));
                string recibo = Consecutivo("trafico");
                File.WriteAllBytes(Programa.Ruta("trafico", recibo + "-" + operacion + ".xml"), d);
                texto = "ACUSE DE RECIBO " + recibo + "\r\nOperación: " + operacion + "\r\nDocumento: " + doc.Root.Name.LocalName +
                        "\r\nRegistros: " + doc.Root.Elements().Count() + "\r\nElementos: " + doc.Descendants().Count() +
                        "\r\nFecha: " + Programa.Fecha(DateTime.Now);
            }
            catch (XmlException ex)
            {
                texto = "RECHAZADO\r\nOperación: " + operacion + "\r\nEl documento no es XML bien formado: " + ex.Message;
            }
            return B64(texto);
        }
    }
}
