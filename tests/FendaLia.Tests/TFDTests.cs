/*
 * Runs frmTFD's stamping and cancellation handlers directly on the test thread and checks what
 * they leave in the Facturas table and in the TFDOut and TFDIn folders. xUnit builds a new
 * instance for each test, so the constructor runs before every test. It resets the database and
 * services, recreates empty output and input folders, writes certificate and key files with plain
 * text content, and points AppConfig at them. Factura writes an invoice into the output folder,
 * Timbrar and Cancelar call the DoWork handlers with paths or UUIDs, and Filas reads back the rows
 * for a file name. A cancellation test must stamp first, because it takes the UUID that the stamp
 * stored.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using FendaLia.Clases;
using FendaLia.TFD;
using GarvelixCore.Clases.DB;
using Xunit;

namespace FendaLia.Tests
{
    /// <summary>Timbrado y cancelación con el código de frmTFD contra el sustituto de Finkok.</summary>
    public class TFDTests
    {
        /// <summary>
        /// These folder paths are static, so every test instance uses the same two folders under
        /// the temp directory, and the constructor empties them each time.
        /// </summary>
        static readonly string Salida = Path.Combine(Path.GetTempPath(), "fendalia-tfd-out");
        static readonly string Entrada = Path.Combine(Path.GetTempPath(), "fendalia-tfd-in");

        public TFDTests()
        {
            Entorno.BaseNueva();
            Entorno.Servicios();
            foreach (string c in new[] { Salida, Entrada })
            {
                // The folder is deleted recursively and then recreated, so that no file from an
                // earlier test appears in the form's list or in the checks on tfd_ and .err files.
                if (Directory.Exists(c)) Directory.Delete(c, true);
                Directory.CreateDirectory(c);
            }
            File.WriteAllText(Path.Combine(Entrada, "csd.cer"), "certificado");
            File.WriteAllText(Path.Combine(Entrada, "csd.key"), "llave");
            AppConfig.TFDOut = Salida;
            AppConfig.TFDIn = Entrada;
            // With this off, the stamped result is written to TFDIn as tfd_<name> and the source
            // file is left alone, which is what keeps the MD5 check in the first test valid; the
            // second test turns it on.
            AppConfig.TFD_UpdateFile = false;
            AppConfig.TFD_CerFilePath = Path.Combine(Entrada, "csd.cer");
            AppConfig.TFD_KeyFilePath = Path.Combine(Entrada, "csd.key");
            AppConfig.TFD_RFCSolicitante = "GAR010101AB1";
        }

        /// <summary>
        /// Writes a CFDI 3.2 invoice with the given name into the output folder and returns its
        /// full path. Only the folio varies; passing false for conEmisor drops the Emisor element,
        /// and the second test shows that such an invoice gets a .err file and no Facturas row.
        /// </summary>
        static string Factura(string nombre, string folio, bool conEmisor = true)
        {
            File.WriteAllText(Path.Combine(Salida, nombre), "<?xml version=\"1.0\" encoding=\"UTF-8\"?>"
                + "<cfdi:Comprobante xmlns:cfdi=\"http://www.sat.gob.mx/cfd/3\" version=\"3.2\" folio=\"" + folio + "\" fecha=\"2026-12-14T10:00:00\" sello=\"abc\""
                + " formaDePago=\"PAGO EN UNA SOLA EXHIBICION\" noCertificado=\"00001000000100000001\" certificado=\"abc\" subTotal=\"100.00\" total=\"116.00\""
                + " tipoDeComprobante=\"ingreso\" metodoDePago=\"EFECTIVO\" LugarExpedicion=\"Monterrey\">"
                + (conEmisor ? "<cfdi:Emisor rfc=\"GAR010101AB1\" nombre=\"Garvelix\"><cfdi:RegimenFiscal Regimen=\"General\"/></cfdi:Emisor>" : "")
                + "<cfdi:Receptor rfc=\"XAXX010101000\"/><cfdi:Conceptos><cfdi:Concepto cantidad=\"1\" unidad=\"pieza\" descripcion=\"Servicio\" valorUnitario=\"100.00\" importe=\"100.00\"/></cfdi:Conceptos>"
                + "<cfdi:Impuestos totalImpuestosTrasladados=\"16.00\"><cfdi:Traslados><cfdi:Traslado impuesto=\"IVA\" tasa=\"16.00\" importe=\"16.00\"/></cfdi:Traslados></cfdi:Impuestos>"
                + "</cfdi:Comprobante>");
            return Path.Combine(Salida, nombre);
        }

        static frmTFD Abrir()
        {
            var forma = new frmTFD();
            // The form is shown before use so that its load logic, including filling the invoice
            // list checked in the first test, has already run.
            forma.Show();
            return forma;
        }

        static void Timbrar(frmTFD forma, params string[] rutas)
        {
            // Calls the stamping DoWork handler synchronously, with the list of paths as
            // DoWorkEventArgs.Argument, so all stamping has finished by the time this returns.
            Entorno.Privado(forma, "StampBW_DoWork", null, new DoWorkEventArgs(rutas.ToList()));
        }

        static void Cancelar(frmTFD forma, string uuid)
        {
            // Same as Timbrar, but for cancellation: the argument is a one-element list holding
            // the UUID.
            Entorno.Privado(forma, "CancelBW_DoWork", null, new DoWorkEventArgs(new[] { uuid }.ToList()));
        }

        static DataRow[] Filas(string nombre)
        {
            // Runs a parameterized query by file name; Select() with no filter returns every row,
            // so an empty array means the file was never recorded, and Single asserts exactly one
            // row.
            return new dbManager(DBInfo.EvriRiaConnectionString).Query("SELECT * FROM Facturas WHERE NombreArchivo = ?", nombre).RecordSet.Select();
        }

        [Fact]
        public void Lista_y_timbra_una_factura_valida_una_sola_vez()
        {
            string ruta = Factura("a.xml", "1");
            // A tfd_ file placed in the output folder; the assertion below shows that only a.xml
            // is listed, so such files are left out of the list.
            File.WriteAllText(Path.Combine(Salida, "tfd_viejo.xml"), "<x/>");
            frmTFD forma = Abrir();
            Assert.Equal(new[] { "a.xml" }, ((ListBox)Entorno.Privado(forma, "lstFacturas")).Items.Cast<FileInfo>().Select(f => f.Name));

            Timbrar(forma, ruta);
            DataRow fila = Filas("a.xml").Single();
            Assert.NotEqual("", fila["TFD_UUID"].ToString());
            // MD5 is stored as the uppercase hex digest without dashes; BitConverter gives
            // dash-separated uppercase pairs, which Replace joins.
            using (var md5 = MD5.Create())
                Assert.Equal(BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(ruta))).Replace("-", ""), fila["MD5"].ToString());
            Assert.Contains("TimbreFiscalDigital", File.ReadAllText(Path.Combine(Entrada, "tfd_a.xml")));

            // Stamping the same path a second time must not add another row, so the handler
            // recognises files it has already stamped.
            Timbrar(forma, ruta);
            Assert.Single(Filas("a.xml"));
        }

        [Fact]
        public void Con_TFD_UpdateFile_se_sobrescribe_y_la_invalida_deja_su_err()
        {
            AppConfig.TFD_UpdateFile = true;
            string valida = Factura("b.xml", "2"), invalida = Factura("c.xml", "3", false);
            // Una factura que no es XML bien formado deja su .err y no detiene a las demás.
            string rota = Path.Combine(Salida, "rota.xml");
            File.WriteAllText(rota, "<cfdi:Comprobante");
            // rota comes first in the list, which shows that its failure does not stop valida and
            // invalida from being processed after it.
            Timbrar(Abrir(), rota, valida, invalida);
            Assert.True(File.Exists(Path.Combine(Salida, "rota.err")));
            Assert.Contains("TimbreFiscalDigital", File.ReadAllText(valida));
            // When the source file itself is overwritten, no tfd_ copy is written to the input
            // folder.
            Assert.False(File.Exists(Path.Combine(Entrada, "tfd_b.xml")));
            Assert.True(File.Exists(Path.Combine(Salida, "c.err")));
            Assert.Empty(Filas("c.xml"));
        }

        [Fact]
        public void Cancelar_guarda_el_acuse_y_un_UUID_desconocido_queda_como_incidencia()
        {
            frmTFD forma = Abrir();
            Timbrar(forma, Factura("d.xml", "4"));
            // The UUID saved by the stamp is the key that the cancellation handler receives.
            string uuid = Filas("d.xml").Single()["TFD_UUID"].ToString();
            Cancelar(forma, uuid);
            DataRow fila = Filas("d.xml").Single();
            Assert.True((bool)fila["Cancelada"]);
            // After cancelling, the row holds an acknowledgment containing 201, and its
            // cancellation date is filled in.
            Assert.Contains("201", fila["TFD_Acuse"].ToString());
            Assert.NotEqual(DBNull.Value, fila["TFD_FechaCancelado"]);

            string ajeno = Guid.NewGuid().ToString().ToUpper();
            // A row inserted directly with a fresh uppercase GUID that was never stamped, to see
            // how the cancel handler records an unknown UUID.
            new dbManager(DBInfo.EvriRiaConnectionString).Query("INSERT INTO Facturas (TFD_UUID, NombreArchivo) VALUES (?, ?)", ajeno, "ajena.xml");
            Cancelar(forma, ajeno);
            DataRow incidencia = Filas("ajena.xml").Single();
            // The result for the unknown UUID is stored on its row as status 205, with
            // TFD_conIncidencias set.
            Assert.Equal("205", incidencia["TFD_statusCode"].ToString());
            Assert.True((bool)incidencia["TFD_conIncidencias"]);
        }

        [Fact]
        public void Un_UUID_en_708_recibe_su_acuse_en_la_siguiente_cancelacion()
        {
            frmTFD forma = Abrir();
            Timbrar(forma, Factura("e.xml", "5"));
            string uuid = Filas("e.xml").Single()["TFD_UUID"].ToString();
            // While a file named sat_fuera_de_linea exists in Entorno.DatosServicios, cancellation
            // ends in status 708. The finally block deletes the file even if Cancelar throws, so
            // later calls are not affected.
            string bandera = Path.Combine(Entorno.DatosServicios, "sat_fuera_de_linea");
            File.WriteAllText(bandera, "");
            try { Cancelar(forma, uuid); }
            finally { File.Delete(bandera); }
            Assert.Equal("708", Filas("e.xml").Single()["TFD_statusCode"].ToString());

            // A second cancellation of the same UUID, made after the flag file is gone, moves the
            // row from 708 to 201 and marks it cancelled, so a row left at 708 is retried.
            Cancelar(forma, uuid);
            DataRow fila = Filas("e.xml").Single();
            Assert.Equal("201", fila["TFD_statusCode"].ToString());
            Assert.True((bool)fila["Cancelada"]);
        }

        [Fact]
        public void Cerrado_el_formulario_las_notificaciones_no_lo_alcanzan()
        {
            frmTFD forma = Abrir();
            forma.Close();
            // This test has no assertion: it fails only if adding a notification after Close
            // throws, so it checks that a closed form is no longer reached by notifications.
            GarvelixCore.Clases.Notifications.Add(GarvelixCore.Clases.NotificationType.Error, "Error al transmitir");
        }
    }
}
