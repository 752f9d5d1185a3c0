// Sustituto (stand-in) de Finkok (timbrado y cancelación de CFDI, SOAP 1.1 document/literal bare):
// usuarios en Datos/finkok.txt; timbres y acuses en <datos>/finkok; el archivo <datos>/sat_fuera_de_linea
// simula al SAT sin conexión (código 708).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;

namespace Servicios
{
    static class Finkok
    {
        static readonly XNamespace S = "http://facturacion.finkok.com/stamp", C = "http://facturacion.finkok.com/cancel";
        static readonly XNamespace cfdi = "http://www.sat.gob.mx/cfd/3", tfd = "http://www.sat.gob.mx/TimbreFiscalDigital";
        const string NoCertificadoSAT = "20001000000200001428", NoCertificadoPac = "20001000000300022779";

        static bool Credenciales(XElement op)
        {
            string u = Programa.Par(op, "username"), c = Programa.Par(op, "password");
            return File.ReadAllLines(Path.Combine(Programa.Recursos, "finkok.txt")).Any(l => !l.StartsWith("#") && l.Trim() == u + "|" + c);
        }

        static string Ahora() { return DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"); }
        static string Timbres { get { return Programa.Ruta("finkok", "timbres.txt"); } }
        static string Acuse(string uuid) { return Programa.Ruta("finkok", "acuses", uuid + ".xml"); }
        static string Pendiente(string uuid) { return Programa.Ruta("finkok", "pendientes", uuid); }
        static bool SatFueraDeLinea { get { return File.Exists(Path.Combine(Programa.Datos, "sat_fuera_de_linea")); } }

        /// <summary>Timbres guardados: uuid|rfc emisor|huella del contenido|fecha.</summary>
        static IEnumerable<string[]> Timbrados()
        {
            return File.Exists(Timbres) ? File.ReadAllLines(Timbres).Select(l => l.Split('|')) : new string[0][];
        }

        public static XElement Timbrado(Peticion p, XElement op)
        {
            if (op.Name.LocalName != "stamp") throw new FallaSoap("Operación desconocida: " + op.Name.LocalName);
            byte[] xml = Programa.DeBase64(Programa.Par(op, "xml"));
            string huella = Programa.Huella(xml), rfc = "";
            XDocument doc = null;
            Func<string, string, XElement> incidencia = (codigo, mensaje) => Resultado(S + "stampResult", new XElement(S + "Incidencias",
                new XElement(S + "Incidencia", Hijos(S, "CodigoError", codigo, "FechaRegistro", Ahora(), "IdIncidencia", Guid.NewGuid().ToString("N"),
                    "MensajeIncidencia", mensaje, "NoCertificadoPac", NoCertificadoPac, "RfcEmisor", rfc, "Uuid", "", "WorkProcessId", Guid.NewGuid().ToString()))));
            XElement r;
            if (!Credenciales(op)) r = incidencia("300", "Usuario y contraseña inválidos");
            else
            {
                try { doc = XDocument.Load(new MemoryStream(xml), LoadOptions.PreserveWhitespace); }
                catch (Exception ex) { r = incidencia("301", "XML mal formado: " + ex.Message); p.Operacion += " 301"; return Respuesta(S + "stampResponse", r); }
                XElement emisor = doc.Root.Element(cfdi + "Emisor");
                rfc = emisor == null ? "" : (string)emisor.Attribute("rfc") ?? "";
                // Only the root element and an earlier timbre are checked in this stub: the CFDI's
                // seal, certificate and schema are never validated, whereas the real stamping
                // service validates them before it issues a UUID.
                if (doc.Root.Name != cfdi + "Comprobante")
                    r = incidencia("705", "XML estructura inválida: se esperaba cfdi:Comprobante");
                else if (doc.Descendants(tfd + "TimbreFiscalDigital").Any() || Timbrados().Any(t => t[2] == huella))
                    r = incidencia("307", "El CFDI contiene un timbre previo");
                else
                    r = Timbrar(doc, xml, huella, rfc);
            }
            p.Operacion += " " + ((string)r.Descendants(S + "CodigoError").FirstOrDefault() ?? (string)r.Element(S + "UUID"));
            return Respuesta(S + "stampResponse", r);
        }

        static XElement Timbrar(XDocument doc, byte[] xml, string huella, string rfc)
        {
            string uuid = Guid.NewGuid().ToString().ToUpperInvariant(), fecha = Ahora();
            string selloSAT;
            // selloSAT is only the base-64 SHA-256 of the submitted bytes, not a signature made by
            // the SAT, and noCertificadoSAT is the same fixed value for every stamp.
            using (var sha = SHA256.Create()) selloSAT = Convert.ToBase64String(sha.ComputeHash(xml));
            XElement complemento = doc.Root.Element(cfdi + "Complemento");
            if (complemento == null)
            {
                complemento = new XElement(cfdi + "Complemento");
                XElement addenda = doc.Root.Element(cfdi + "Addenda");
                if (addenda != null) addenda.AddBeforeSelf(complemento); else doc.Root.Add(complemento);
            }
            complemento.Add(new XElement(tfd + "TimbreFiscalDigital", new XAttribute(XNamespace.Xmlns + "tfd", tfd), new XAttribute("version", "1.0"),
                new XAttribute("UUID", uuid), new XAttribute("FechaTimbrado", fecha), new XAttribute("selloCFD", (string)doc.Root.Attribute("sello") ?? ""),
                new XAttribute("noCertificadoSAT", NoCertificadoSAT), new XAttribute("selloSAT", selloSAT)));
            string timbrado = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n" + doc.Root.ToString(SaveOptions.DisableFormatting);
            File.WriteAllText(Programa.Ruta("finkok", "timbrados", uuid + ".xml"), timbrado);
            File.AppendAllText(Timbres, string.Join("|", uuid, rfc, huella, fecha) + Environment.NewLine);
            return Resultado(S + "stampResult", Hijos(S, "xml", timbrado, "UUID", uuid, "Fecha", fecha, "CodEstatus", "Comprobante timbrado satisfactoriamente",
                "SatSeal", selloSAT, "NoCertificadoSAT", NoCertificadoSAT), new XElement(S + "Incidencias"));
        }

        public static XElement Cancelacion(Peticion p, XElement op)
        {
            string rfc = Programa.Par(op, "taxpayer_id");
            if (op.Name.LocalName == "get_receipt") return Recibo(p, op, rfc);
            if (op.Name.LocalName != "cancel") throw new FallaSoap("Operación desconocida: " + op.Name.LocalName);
            // Only username, password, taxpayer_id and the elements named string are read. The
            // certificate and key that the real cancellation request carries are ignored here.
            var uuids = op.Descendants().Where(e => e.Name.LocalName == "string").Select(e => e.Value.Trim().ToUpperInvariant()).ToList();
            string fecha = Ahora();
            if (!Credenciales(op))
                return Respuesta(C + "cancelResponse", Resultado(C + "cancelResult", new XElement(C + "Folios"), Hijos(C, "CodEstatus", "Usuario y contraseña inválidos")));
            var folios = new List<string[]>();
            foreach (string uuid in uuids)
            {
                if (SatFueraDeLinea) File.WriteAllText(Pendiente(uuid), rfc);
                folios.Add(new[] { uuid, SatFueraDeLinea ? "708" : Cancelar(uuid, rfc, fecha) });
            }
            p.Operacion += " " + string.Join(",", folios.Select(f => f[1]));
            var r = Resultado(C + "cancelResult", new XElement(C + "Folios", folios.Select(f => new XElement(C + "Folio", Hijos(C, "UUID", f[0], "EstatusUUID", f[1])))));
            // The Acuse in this stub is a small unsigned XML built locally, whereas the SAT's
            // cancellation receipt is a signed document.
            if (folios.Any(f => f[1] == "201")) r.Add(Hijos(C, "Acuse", AcuseXml(fecha, rfc, folios)));
            r.Add(Hijos(C, "Fecha", fecha));
            return Respuesta(C + "cancelResponse", r);
        }

        /// <summary>Cancela ahora un UUID timbrado por este sustituto: 201, 202 (ya cancelado), 203 (otro RFC) o 205 (no existe).</summary>
        static string Cancelar(string uuid, string rfc, string fecha)
        {
            if (File.Exists(Acuse(uuid))) return "202";
            string[] t = Timbrados().FirstOrDefault(x => x[0] == uuid);
            if (t == null) return "205";
            if (!t[1].Equals(rfc, StringComparison.OrdinalIgnoreCase)) return "203";
            File.WriteAllText(Acuse(uuid), AcuseXml(fecha, rfc, new List<string[]> { new[] { uuid, "201" } }));
            return "201";
        }

        static string AcuseXml(string fecha, string rfc, List<string[]> folios)
        {
            return new XElement("Acuse", new XAttribute("Fecha", fecha), new XAttribute("RfcEmisor", rfc),
                folios.Select(f => new XElement("Folios", new XElement("UUID", f[0]), new XElement("EstatusUUID", f[1])))).ToString(SaveOptions.DisableFormatting);
        }

        static XElement Recibo(Peticion p, XElement op, string rfc)
        {
            string uuid = Programa.Par(op, "uuid").Trim().ToUpperInvariant(), recibo = null, error = "";
            if (!Credenciales(op)) error = "Usuario y contraseña inválidos";
            else if (File.Exists(Pendiente(uuid)))
            {
                if (SatFueraDeLinea) error = "No se pudo conectar al SAT; la cancelación del UUID " + uuid + " sigue pendiente";
                else
                {
                    string rfcPendiente = File.ReadAllText(Pendiente(uuid)), fecha = Ahora(), estatus = Cancelar(uuid, rfcPendiente, fecha);
                    File.Delete(Pendiente(uuid));
                    recibo = estatus == "201" ? File.ReadAllText(Acuse(uuid)) : AcuseXml(fecha, rfcPendiente, new List<string[]> { new[] { uuid, estatus } });
                }
            }
            else if (File.Exists(Acuse(uuid))) recibo = File.ReadAllText(Acuse(uuid));
            else error = "No existe acuse para el UUID " + uuid;
            XElement acuse = recibo == null ? null : XElement.Parse(recibo);
            p.Operacion += " " + uuid + (recibo == null ? " sin acuse" : " con acuse");
            return Respuesta(C + "get_receiptResponse", Resultado(C + "get_receiptResult", Hijos(C, "receipt", recibo ?? "",
                "date", acuse == null ? "" : (string)acuse.Attribute("Fecha"), "uuid", uuid,
                "taxpayer_id", acuse == null ? rfc : (string)acuse.Attribute("RfcEmisor"), "success", recibo == null ? "false" : "true", "error", error)));
        }

        static XElement[] Hijos(XNamespace ns, params string[] nombresYValores)
        {
            var r = new XElement[nombresYValores.Length / 2];
            for (int i = 0; i < r.Length; i++) r[i] = new XElement(ns + nombresYValores[2 * i], nombresYValores[2 * i + 1]);
            return r;
        }

        static XElement Resultado(XName nombre, params object[] contenido) { return new XElement(nombre, contenido); }
        static XElement Respuesta(XName nombre, XElement resultado) { return new XElement(nombre, resultado); }
    }
}
