/*
 * Checks the rules Validaciones applies when files are listed. SetTipoArchivo sets an Archivo's
 * type and subtype from its name, and ValidoParaTransmitir decides, for each transmission mode,
 * whether a file may be sent. Each test gets a fresh database and route with every switch off, so
 * automatic mode accepts a kind of file only after its AppConfig switch is turned on. Manual mode
 * accepts several files that automatic mode rejects. Preparar writes the file and returns an
 * Archivo that already has its type set, ready for the checks.
 */
using System;
using System.IO;
using FendaLia.Clases;
using FendaLia.Clases.Data;
using GarvelixCore.Clases;
using GarvelixCore.Clases.DB;
using Xunit;

namespace FendaLia.Tests
{
    /// <summary>Reglas con que se listan los archivos: tipo por nombre y validez para transmitir.</summary>
    public class ValidacionesTests
    {
        readonly Ruta ruta;

        public ValidacionesTests()
        {
            Entorno.BaseNueva();
            ruta = Entorno.RutaNueva("validaciones");
            Entorno.Interruptores(false);
        }

        /// <summary>
        /// The default content is one pipe-separated line, so the file is not empty; Dia_juliano is
        /// fixed at 348 to match the .348 names used below.
        /// </summary>
        Archivo Preparar(string nombre, string contenido = "500|3070|0000063|240\n")
        {
            File.WriteAllText(Path.Combine(ruta.RutaOut, nombre), contenido);
            var a = new Archivo { Nombre_archivo = nombre, IdRuta = ruta.ID, Ruta = ruta, Año = DateTime.Now.Year, Dia_juliano = "348" };
            // The Archivo is passed by ref, and SetTipoArchivo fills in its Tipo_archivo and
            // SubTipo.
            Validaciones.SetTipoArchivo(ref a);
            return a;
        }

        bool Manual(Archivo a) { return Validaciones.ValidoParaTransmitir(a, TipoTransmision.Manual); }
        bool Automatico(Archivo a) { return Validaciones.ValidoParaTransmitir(a, TipoTransmision.Automatico); }

        /// <summary>
        /// Each row gives a name and the expected type and subtype. A .cove.pdf name resolves to
        /// COVE/pdf, a cove_ XML to COVE/COVE, and an unknown extension leaves both fields empty.
        /// </summary>
        [Theory]
        [InlineData("2012-123-0000063.cove.pdf", "COVE", "pdf")]
        [InlineData("cove_factura.xml", "COVE", "COVE")]
        [InlineData("r1pedcom_0001.xml", "Trafico", "ped")]
        [InlineData("consolidado.xml", "Trafico", "con")]
        [InlineData("2012-123-0000063.png", "Imagen", "img")]
        [InlineData("datos.xml", "Trafico", "xml")]
        [InlineData("archivo.muf", "", "")]
        public void SetTipoArchivo_toma_la_primera_entrada_de_su_lista(string nombre, string tipo, string subtipo)
        {
            var a = new Archivo { Nombre_archivo = nombre };
            Validaciones.SetTipoArchivo(ref a);
            Assert.Equal(tipo, a.Tipo_archivo);
            Assert.Equal(subtipo, a.SubTipo);
        }

        [Fact]
        public void Archivos_de_validacion_por_primera_letra_manual_y_automatico()
        {
            var m = Preparar("m3070001.348");
            Assert.True(Manual(m));
            Assert.False(Automatico(m));
            AppConfig.Archivos_m = true;
            Assert.True(Automatico(m));

            AppConfig.Archivos_EB = true;
            // Archivos_EB accepts names that start with eb but not ea; names that start with e
            // plus a digit need Archivos_e.
            Assert.True(Automatico(Preparar("eb070001.348")));
            Assert.False(Automatico(Preparar("ea070001.348")));
            Assert.False(Automatico(Preparar("e3070001.348")));
            AppConfig.Archivos_e = true;
            Assert.True(Automatico(Preparar("e3070001.348")));
            // A name with an unknown first letter is rejected even in manual mode.
            Assert.False(Manual(Preparar("z3070001.348")));
        }

        [Fact]
        public void Rechaza_lo_ya_transmitido_y_los_archivos_vacios()
        {
            // An empty file is rejected even in manual mode.
            Assert.False(Manual(Preparar("m3070002.348", "")));

            var a = Preparar("m3070003.348");
            Assert.True(Manual(a));
            // Once its record is inserted, the same file counts as already transmitted and is
            // rejected.
            new tblArchivos(DBInfo.EvriRiaConnectionString).xml(XML.CrearXML(a, "insert"));
            Assert.False(Manual(a));
        }

        [Fact]
        public void Imagenes_pdf_y_xml_siguen_su_interruptor()
        {
            var imagen = Preparar("2012-123-0000063.jpg");
            Assert.True(Manual(imagen));
            Assert.Equal("img", imagen.SubTipo);
            Assert.False(Automatico(imagen));
            // The short form 2012-123-63 is rejected, while 2012-123-0000063 passes.
            Assert.False(Manual(Preparar("2012-123-63.jpg")));

            var pdf = Preparar("2012-123-0000063.pdf");
            Assert.True(Manual(pdf));
            Assert.False(Automatico(pdf));
            AppConfig.Archivos_COVE = true;
            Assert.True(Automatico(pdf));

            var cove = Preparar("cove_01.xml", "<Cove/>");
            // With Archivos_COVE on, as set above, a cove_ XML passes in automatic mode.
            Assert.True(Automatico(cove));
            var ped = Preparar("ped_01.xml", "<Pedimento/>");
            Assert.True(Manual(ped));
            // A ped_ XML passes in manual mode but not in automatic mode, and one that is not
            // well-formed is rejected even in manual mode.
            Assert.False(Automatico(ped));
            Assert.False(Manual(Preparar("ped_02.xml", "<Pedimento>")));
        }
    }
}
