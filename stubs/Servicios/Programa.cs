// Sustituto (stand-in) de los servidores que FendaLia no alcanza aquí: el servicio web de la empresa,
// Finkok, www.sat.gob.mx y twitter.com (como proxy HTTP en 127.0.0.1:8701) y el SMTP de soporte
// (127.0.0.1:8725). Guarda lo que recibe en la carpeta de datos del primer argumento.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Servicios
{
    /// <summary>Petición HTTP ya leída.</summary>
    class Peticion
    {
        public string Metodo, Host, Ruta, Consulta = "", Operacion = "";
        public byte[] Cuerpo = new byte[0];

        public string Parametro(string nombre)
        {
            foreach (string par in Consulta.TrimStart('?').Split('&'))
            {
                int i = par.IndexOf('=');
                if (i > 0 && Uri.UnescapeDataString(par.Substring(0, i)) == nombre)
                    return Uri.UnescapeDataString(par.Substring(i + 1).Replace('+', ' '));
            }
            return null;
        }
    }

    class Respuesta
    {
        public int Estado = 200;
        public string Tipo = "text/xml; charset=utf-8";
        public byte[] Cuerpo;
    }

    /// <summary>Error del cliente que se contesta como soap:Fault.</summary>
    class FallaSoap : Exception { public FallaSoap(string m) : base(m) { } }

    static class Programa
    {
        public static string Datos;
        public static readonly string Recursos = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Datos");
        static readonly XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly object candado = new object();

        static void Main(string[] args)
        {
            Datos = Path.GetFullPath(args.Length > 0 ? args[0] : "datos-servicios");
            Directory.CreateDirectory(Datos);
            var http = new TcpListener(IPAddress.Loopback, 8701);
            var smtp = new TcpListener(IPAddress.Loopback, 8725);
            http.Start();
            smtp.Start();
            Console.WriteLine("Servicios sustitutos: HTTP 127.0.0.1:8701, SMTP 127.0.0.1:8725, datos en " + Datos);
            new Thread(() => Aceptar(smtp, Smtp.Atender)) { IsBackground = true }.Start();
            Aceptar(http, AtenderHttp);
        }

        static void Aceptar(TcpListener escucha, Action<TcpClient> atender)
        {
            while (true)
            {
                TcpClient c = escucha.AcceptTcpClient();
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    try { using (c) atender(c); }
                    catch (Exception ex) { Console.WriteLine("Error de conexión: " + ex.Message); }
                });
            }
        }

        public static string Ruta(params string[] partes)
        {
            string r = Path.Combine(new[] { Datos }.Concat(partes).ToArray());
            Directory.CreateDirectory(Path.GetDirectoryName(r));
            return r;
        }

        static string LeerLinea(Stream s)
        {
            var b = new List<byte>();
            int c;
            while ((c = s.ReadByte()) != -1 && c != '\n') b.Add((byte)c);
            if (c == -1 && b.Count == 0) return null;
            return Encoding.UTF8.GetString(b.ToArray()).TrimEnd('\r');
        }

        static byte[] Leer(Stream s, int n)
        {
            var b = new byte[n];
            for (int i = 0, k; i < n; i += k)
                if ((k = s.Read(b, i, n - i)) <= 0) throw new IOException("Cuerpo incompleto");
            return b;
        }

        static void AtenderHttp(TcpClient cliente)
        {
            NetworkStream s = cliente.GetStream();
            string linea = LeerLinea(s);
            if (string.IsNullOrEmpty(linea)) return;
            string[] partes = linea.Split(' ');
            var encabezados = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (string l; !string.IsNullOrEmpty(l = LeerLinea(s));)
            {
                int i = l.IndexOf(':');
                if (i > 0) encabezados[l.Substring(0, i).Trim()] = l.Substring(i + 1).Trim();
            }
            string valor, destino = partes.Length > 1 ? partes[1] : "/";
            // Un proxy recibe la dirección completa; una petición directa, la ruta y el Host.
            Uri uri = new Uri(destino.StartsWith("/")
                ? "http://" + (encabezados.TryGetValue("Host", out valor) ? valor : "127.0.0.1") + destino : destino);
            // Only plain HTTP requests are served. A CONNECT request for HTTPS is never tunnelled,
            // unlike a real proxy, so clients must be pointed at http addresses.
            var p = new Peticion { Metodo = partes[0].ToUpperInvariant(), Host = uri.Host.ToLowerInvariant(), Ruta = uri.AbsolutePath, Consulta = uri.Query };

            if (encabezados.TryGetValue("Expect", out valor) && valor.ToLowerInvariant().Contains("100-continue"))
                Escribir(s, Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
            if (encabezados.TryGetValue("Transfer-Encoding", out valor) && valor.ToLowerInvariant().Contains("chunked"))
            {
                var cuerpo = new MemoryStream();
                for (int n; (n = Convert.ToInt32(LeerLinea(s).Split(';')[0].Trim(), 16)) > 0; LeerLinea(s))
                    cuerpo.Write(Leer(s, n), 0, n);
                while (!string.IsNullOrEmpty(LeerLinea(s))) { }
                p.Cuerpo = cuerpo.ToArray();
            }
            else if (encabezados.TryGetValue("Content-Length", out valor))
                p.Cuerpo = Leer(s, int.Parse(valor));

            Respuesta r;
            try { lock (candado) r = Despachar(p); }
            catch (Exception ex) { r = Texto(500, "Error interno: " + ex.Message); }
            Console.WriteLine("{0:HH:mm:ss} {1} {2}{3} {4} -> {5}", DateTime.Now, p.Metodo, p.Host, p.Ruta, p.Operacion, r.Estado);

            string texto = r.Estado == 200 ? "OK" : r.Estado == 404 ? "Not Found" : r.Estado == 405 ? "Method Not Allowed" : "Internal Server Error";
            Escribir(s, Encoding.ASCII.GetBytes("HTTP/1.1 " + r.Estado + " " + texto + "\r\nContent-Type: " + r.Tipo +
                "\r\nContent-Length: " + r.Cuerpo.Length + "\r\nConnection: close\r\n\r\n"));
            Escribir(s, r.Cuerpo);
        }

        static void Escribir(Stream s, byte[] b) { s.Write(b, 0, b.Length); s.Flush(); }

        static Respuesta Despachar(Peticion p)
        {
            string ruta = p.Ruta.ToLowerInvariant();
            if (p.Host == "www.sat.gob.mx" && ruta == "/sitio_internet/cfd/3/cfdv32.xsd")
                return new Respuesta { Cuerpo = File.ReadAllBytes(Path.Combine(Recursos, "cfdv32.xsd")) };
            if (p.Host == "twitter.com" && ruta == "/statuses/user_timeline.xml")
                return Xml(Twitter.Estados(p));
            if (ruta == "/webservices/servicio.php")
                return Soap(p, Empresa.Atender);
            // A GET of the .wsdl address gets 405 in this stub, where the real service returns the
            // WSDL document. A POST to that address is handled as the endpoint itself.
            if (ruta == "/servicios/soap/stamp" || ruta == "/servicios/soap/stamp.wsdl")
                return Soap(p, Finkok.Timbrado);
            if (ruta == "/servicios/soap/cancel" || ruta == "/servicios/soap/cancel.wsdl")
                return Soap(p, Finkok.Cancelacion);
            return Texto(404, "No hay nada en " + p.Host + p.Ruta);
        }

        public static Respuesta Texto(int estado, string texto)
        {
            return new Respuesta { Estado = estado, Tipo = "text/plain; charset=utf-8", Cuerpo = Encoding.UTF8.GetBytes(texto) };
        }

        static Respuesta Xml(XElement raiz, int estado = 200)
        {
            return new Respuesta { Estado = estado, Cuerpo = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + raiz.ToString(SaveOptions.DisableFormatting)) };
        }

        /// <summary>Desenvuelve la petición SOAP 1.1, llama a la operación y envuelve su respuesta o su falla.</summary>
        static Respuesta Soap(Peticion p, Func<Peticion, XElement, XElement> operacion)
        {
            if (p.Metodo != "POST") return Texto(405, "Servicio SOAP 1.1: envíe la petición con POST");
            string codigo = "soap:Client", mensaje;
            try
            {
                XElement op = XDocument.Load(new MemoryStream(p.Cuerpo)).Root.Element(soap + "Body").Elements().First();
                p.Operacion = op.Name.LocalName;
                return Xml(Sobre(operacion(p, op)));
            }
            catch (FallaSoap ex) { mensaje = ex.Message; }
            catch (Exception ex) { codigo = "soap:Server"; mensaje = ex.Message; }
            Console.WriteLine("  falla: " + mensaje);
            return Xml(Sobre(new XElement(soap + "Fault", new XElement("faultcode", codigo), new XElement("faultstring", mensaje), new XElement("detail"))), 500);
        }

        static XElement Sobre(XElement contenido)
        {
            return new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", soap), new XElement(soap + "Body", contenido));
        }

        /// <summary>Texto del parámetro hijo con ese nombre local; "" si falta.</summary>
        public static string Par(XElement op, string nombre)
        {
            XElement e = op.Elements().FirstOrDefault(x => x.Name.LocalName == nombre);
            return e == null ? "" : e.Value;
        }

        public static byte[] DeBase64(string texto)
        {
            try { return Convert.FromBase64String(texto ?? ""); }
            catch (FormatException) { throw new FallaSoap("El contenido no está en Base64"); }
        }

        public static string Fecha(DateTime f) { return f.ToString("yyyy-MM-dd HH:mm:ss"); }

        /// <summary>Huella SHA-1 en hexadecimal (mayúsculas).</summary>
        public static string Huella(byte[] datos)
        {
            using (var sha = System.Security.Cryptography.SHA1.Create())
                return BitConverter.ToString(sha.ComputeHash(datos)).Replace("-", "");
        }
    }
}
