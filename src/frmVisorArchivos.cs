/*
 * Shows, read-only, the text of the files tied to one Archivo record. The constructor collects the
 * paths that exist on disk into the combo box, and selecting an entry loads that file's text. The
 * folder button opens Explorer on the selected entry. When nothing is found, the constructor warns
 * and Load closes the form before it appears.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using FendaLia.Clases;
using FendaLia.Clases.Data;

namespace FendaLia
{
    public partial class frmVisorArchivos : Form
    {
        /// <summary>
        /// Every path the viewer offers is built from this record's Ruta, file names and Aduana.
        /// </summary>
        private Archivo tmpArchivo;

        public frmVisorArchivos(Archivo archivo)
        {
            InitializeComponent();
            tmpArchivo = archivo;

            // Responses are sought under RutaIn, or under RutaOut when RutaIn is empty. For
            // example, RutaIn "C:\in" with both folder options on and Aduana "240" yields
            // "C:\in\Respuestas\240". The Contains checks stop a segment from being appended
            // twice.
            string ruta_res = tmpArchivo.Ruta.RutaIn != "" ? tmpArchivo.Ruta.RutaIn : tmpArchivo.Ruta.RutaOut;

            // Carpeta de respuendas
            if (AppConfig.CarpetaRespuestas && !ruta_res.Contains("\\Respuestas"))
                ruta_res += "\\Respuestas";

            // Carpeta Aduana
            if (AppConfig.CarpetaAduana && !ruta_res.Contains("\\" + tmpArchivo.Aduana))
                ruta_res += "\\" + tmpArchivo.Aduana;

            // The generated file is looked up under RutaOut, while both responses are looked up
            // under ruta_res.
            if (!String.IsNullOrEmpty(tmpArchivo.Nombre_archivo))
            {
                if (File.Exists(tmpArchivo.Ruta.RutaOut + "\\" + tmpArchivo.Nombre_archivo))
                    cmbArchivos.Items.Add(tmpArchivo.Ruta.RutaOut + "\\" + tmpArchivo.Nombre_archivo);
            }

            if (!String.IsNullOrEmpty(tmpArchivo.Respuesta_CAAAREM))
            {
                if (File.Exists(ruta_res + "\\" + tmpArchivo.Respuesta_CAAAREM))
                    cmbArchivos.Items.Add(ruta_res + "\\" + tmpArchivo.Respuesta_CAAAREM);
            }

            if (!String.IsNullOrEmpty(tmpArchivo.Respuesta_Aduanas))
            {
                if (File.Exists(ruta_res + "\\" + tmpArchivo.Respuesta_Aduanas))
                    cmbArchivos.Items.Add(ruta_res + "\\" + tmpArchivo.Respuesta_Aduanas);
            }

            // Tests the extension of Nombre_archivo as a substring, so "a.XML" gives ".xml" and
            // matches. The matching .err file is then sought in ruta_res, for example
            // "C:\in\Respuestas\a.err".
            bool isXML = Path.GetExtension(ruta_res + "\\" + tmpArchivo.Nombre_archivo).ToLower().Contains("xml");
            bool isPDF = Path.GetExtension(ruta_res + "\\" + tmpArchivo.Nombre_archivo).ToLower().Contains("pdf");

            if (isXML || isPDF)
            {
                string rutaArchivo_ERR = Path.ChangeExtension(ruta_res + "\\" + tmpArchivo.Nombre_archivo, "err");
                if (File.Exists(rutaArchivo_ERR)) cmbArchivos.Items.Add(rutaArchivo_ERR);
            }

            // Setting index 0 raises SelectedIndexChanged, so the first file's text is loaded here
            // during construction.
            if (cmbArchivos.Items.Count > 0)
                cmbArchivos.SelectedIndex = 0;
            else MessageBox.Show("No se encontraron archivos");
        }

        private void frmVisorArchivos_Load(object sender, EventArgs e)
        {
            if (cmbArchivos.Items.Count == 0) Close();
        }

        private void cmbArchivos_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The file is decoded as ISO-8859-1 rather than the default UTF-8.
            if (File.Exists(cmbArchivos.SelectedItem.ToString()))
                txtArchivo.Text = File.ReadAllText(
                    cmbArchivos.SelectedItem.ToString(),
                    System.Text.Encoding.GetEncoding("ISO-8859-1"));
        }

        private void btnSalir_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btnAbrirCarpeta_Click(object sender, EventArgs e)
        {
            // Explorer's /select switch opens the containing folder with the file highlighted, and
            // the quotes keep a path with spaces as one argument.
            string targetDirectory = "/select, \"" + cmbArchivos.SelectedItem.ToString() + "\"";
            System.Diagnostics.Process.Start("explorer.exe", targetDirectory);
        }
    }
}
