/*
 * Runs the Tarea steps through Entorno.Correr as the main window would: listing files to transmit,
 * transmitting them, and receiving their responses. It checks the Archivos records and the
 * response files these steps leave. The constructor resets the database, opens a session, creates
 * a route and turns the AppConfig file switches off, so automatic listing finds nothing until a
 * test turns one on. Escribir puts files into the route's output folder, Listar returns what a
 * transmission type would send, and DeHoy and Guardado read back today's records. Each step relies
 * on the record saved by the step before it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FendaLia.Clases;
using FendaLia.Clases.Data;
using GarvelixCore.Clases.DB;
using Xunit;

namespace FendaLia.Tests
{
    /// <summary>Listar, transmitir y recibir con bwTareas contra el servicio sustituto, como la ventana principal.</summary>
    public class TareasTests
    {
        /// <summary>
        /// A fresh route for each test instance; files are written to its RutaOut, and responses
        /// appear under Respuestas inside that folder.
        /// </summary>
        readonly Ruta ruta;

        public TareasTests()
        {
            Entorno.BaseNueva();
            Entorno.Sesion();
            ruta = Entorno.RutaNueva("tareas");
            Entorno.Interruptores(false);
        }

        string Escribir(string nombre, string contenido)
        {
            string archivo = Path.Combine(ruta.RutaOut, nombre);
            File.WriteAllText(archivo, contenido);
            return archivo;
        }

        List<Archivo> Listar(TipoTransmision tipo)
        {
            // Correr returns an object, which is cast to the list that ListarArchivosATransmitir
            // produces.
            return (List<Archivo>)Entorno.Correr(Tarea.ListarArchivosATransmitir, tipo);
        }

        static List<Archivo> DeHoy()
        {
            string hoy = DateTime.Today.ToString("yyyy-MM-dd");
            // Reads today's records using a today-to-today date range; Guardado then requires
            // exactly one of them with the given name.
            return new tblArchivos(DBInfo.EvriRiaConnectionString).getRangoFechas(hoy, hoy);
        }

        Archivo Guardado(string nombre) { return DeHoy().Single(a => a.Nombre_archivo == nombre); }

        [Fact]
        public void Archivo_de_validacion_se_lista_transmite_y_recibe_sus_respuestas()
        {
            // The validation file name ends in the current Julian day, so it counts as one of
            // today's files.
            string nombre = "m3070001." + Entorno.DiaJuliano;
            Escribir(nombre, "500|3070|0000063|240|IMP\r\n501|DATOS GENERALES\r\n");

            List<Archivo> lista = Listar(TipoTransmision.Manual);
            Assert.Equal(new[] { nombre }, lista.Select(a => a.Nombre_archivo));
            Entorno.Correr(Tarea.Transmitir, TipoTransmision.Manual, lista);
            Archivo enviado = Guardado(nombre);
            Assert.Equal("pedimento", enviado.Tipo_archivo);
            // The type and customs office are taken from the file: it becomes a pedimento, and
            // Aduana comes from the fourth pipe-separated field of its first line, 240.
            Assert.Equal("240", enviado.Aduana);
            Assert.False(enviado.Finalizado);
            // Once a file has been transmitted it no longer appears in the list.
            Assert.Empty(Listar(TipoTransmision.Manual));

            // Si la respuesta del prevalidador no se puede escribir (una carpeta con su nombre), solo
            // queda la de aduana y el archivo sigue pendiente; la siguiente vez llegan las dos.
            string respuestas = Path.Combine(ruta.RutaOut, "Respuestas", "240");
            Directory.CreateDirectory(Path.Combine(respuestas, nombre + ".val"));
            Entorno.Correr(Tarea.Recibir, TipoTransmision.Manual);
            Archivo pendiente = Guardado(nombre);
            Assert.False(pendiente.Finalizado);
            Assert.True(string.IsNullOrEmpty(pendiente.Respuesta_CAAAREM));
            // Only the customs office response arrives, stored under its .acu name, while the
            // CAAAREM response stays empty and the file remains unfinished.
            Assert.Equal(nombre + ".acu", pendiente.Respuesta_Aduanas);
            Directory.Delete(Path.Combine(respuestas, nombre + ".val"));

            // With the blocking folder removed, the next Recibir writes both responses and marks
            // the record finished, without error, at 100 percent.
            Entorno.Correr(Tarea.Recibir, TipoTransmision.Manual);
            Archivo respondido = Guardado(nombre);
            Assert.True(respondido.Finalizado);
            Assert.False(respondido.ConError);
            Assert.Equal(100, respondido.Porcentaje);
            Assert.True(File.Exists(Path.Combine(respuestas, respondido.Respuesta_CAAAREM)));
            Assert.Contains("ACEPTADO", File.ReadAllText(Path.Combine(respuestas, respondido.Respuesta_Aduanas)));
        }

        [Fact]
        public void Se_transmiten_un_COVE_xml_y_un_pedimento()
        {
            Escribir("cove_0001.xml", "<Cove><TipoOperacion>IMP</TipoOperacion><Patente>3070</Patente><NumeroFactura>F-1</NumeroFactura>"
                + "<FechaExpedicion>2026-12-01</FechaExpedicion><Emisor><Identificacion>X1</Identificacion><Nombre>Proveedor</Nombre><Pais>USA</Pais></Emisor>"
                + "<Destinatario><Identificacion>GAR010101AB1</Identificacion><Nombre>Garvelix</Nombre><Pais>MEX</Pais></Destinatario>"
                + "<Mercancias><Mercancia><Descripcion>Tornillos</Descripcion><Cantidad>10</Cantidad><UnidadMedida>PZA</UnidadMedida>"
                + "<ValorUnitario>1.5</ValorUnitario><ValorTotal>15</ValorTotal><Moneda>USD</Moneda></Mercancia></Mercancias></Cove>");
            // cove_0002 lacks most of the fields that cove_0001 carries.
            Escribir("cove_0002.xml", "<Cove><Patente>3070</Patente></Cove>");
            Escribir("ped_0000063.xml", "<Pedimento><Patente>3070</Patente><Numero>0000063</Numero></Pedimento>");
            // A name with a doubled .xml extension.
            Escribir("ped_0000065.xml.xml", "<Pedimento><Patente>3070</Patente><Numero>0000065</Numero></Pedimento>");

            List<Archivo> lista = Listar(TipoTransmision.Manual);
            // All four files are listed, including the incomplete COVE, so invalid content is
            // rejected at transmission rather than at listing.
            Assert.Equal(4, lista.Count);
            Entorno.Correr(Tarea.Transmitir, TipoTransmision.Manual, lista);

            Assert.True(Guardado("cove_0001.xml").Finalizado);
            // The incomplete COVE is never recorded; only a .err file under Respuestas is left for
            // it.
            Assert.DoesNotContain(DeHoy(), a => a.Nombre_archivo == "cove_0002.xml");
            Assert.True(File.Exists(Path.Combine(ruta.RutaOut, "Respuestas", "cove_0002.err")));
            // The pedimento XML is recorded as Trafico, and its .err acknowledgment has content.
            Assert.Equal("Trafico", Guardado("ped_0000063.xml").Tipo_archivo);
            Assert.NotEmpty(File.ReadAllText(Path.Combine(ruta.RutaOut, "Respuestas", "ped_0000063.err")).Trim());
            // El acuse de "x.xml.xml" es "x.xml.err".
            Assert.True(File.Exists(Path.Combine(ruta.RutaOut, "Respuestas", "ped_0000065.xml.err")));
        }

        [Fact]
        public void El_modo_automatico_lista_segun_los_interruptores()
        {
            Escribir("m3070002." + Entorno.DiaJuliano, "500|3070|0000064|240\r\n");
            // With all switches off, automatic mode lists nothing; turning Archivos_m on lets the
            // m file through.
            Assert.Empty(Listar(TipoTransmision.Automatico));
            AppConfig.Archivos_m = true;
            Assert.Single(Listar(TipoTransmision.Automatico));
        }

        [Fact]
        public void Se_listan_los_archivos_desde_el_inicio_del_decimo_dia()
        {
            string archivo = Escribir("m3070003." + Entorno.DiaJuliano, "500|3070|0000065|240\r\n");
            // The file was last written one minute after midnight ten days ago and is still
            // listed, so the lower bound of the listing window is the start of the tenth day back.
            File.SetLastWriteTime(archivo, DateTime.Today.AddDays(-10).AddMinutes(1));
            Assert.Single(Listar(TipoTransmision.Manual));
        }
    }
}
