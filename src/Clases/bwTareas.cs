/*
 * Runs one of four jobs on a BackgroundWorker thread: listing files to send from the active route
 * folders, sending a given list through a transmitter chosen by file type, fetching replies for
 * unfinished records, or checking the server. The argument is an object[3] holding the job, the
 * transmission type and, for sending, the file list. The result is an object[3] holding the job,
 * the elapsed time as "mm:ss" and the job's output, which is null for jobs that return nothing.
 * Progress is reported as a percentage per route or per file. GetDiaJuliano stores the Julian day
 * in AppConfig, and listing cannot proceed without it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GarvelixCore.GarvelixWS;
using GarvelixCore.Clases;
using GarvelixCore.Clases.DB;
using System.Diagnostics;
using FendaLia.Clases.Data;
using System.Data.OleDb;
using FendaLia.Properties;
using FendaLia.Clases.Transmisores;

namespace FendaLia.Clases
{
    public sealed class bwTareas: System.ComponentModel.BackgroundWorker
    {
        /// <summary>
        /// One service client serves both the status check and the Julian-day request; its
        /// completion handler is attached once, in the constructor.
        /// </summary>
        garvelixm3 serv=null;
        Data.tblArchivos TablaArchivos = null;
        Data.tblRutas TablaRutas = null;
        /// <summary>
        /// Set at the start of each run in OnDoWork and read while listing files, where it is
        /// copied into each record.
        /// </summary>
        TipoTransmision tipoTransmision;


        public bwTareas()
        {
            string ConnectionString =  "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + DBInfo.EvriRia.Path + ";Jet OLEDB:Database Password = " + DBInfo.EvriRia.Password;

            // ReportProgress throws InvalidOperationException unless WorkerReportsProgress is
            // true, and every job calls it.
            this.WorkerSupportsCancellation = true;
            this.WorkerReportsProgress = true;
            serv = new garvelixm3(WebServiceConfig.ServicioURL + WebServiceConfig.Token);
            serv.getDiaJulianoCompleted += new getDiaJulianoCompletedEventHandler(serv_getDiaJulianoCompleted);
            TablaArchivos = new Data.tblArchivos(ConnectionString);
            TablaRutas = new Data.tblRutas(ConnectionString);
            
        }

        /// <summary>
        /// base.OnDoWork runs any attached DoWork handlers first. Cancellation is checked only
        /// once, before the job starts; a job already running is not interrupted.
        /// </summary>
        protected override void OnDoWork(DoWorkEventArgs e)
        {
            base.OnDoWork(e);
            if (CancellationPending)
            {
                e.Cancel = true;
            }
            else
            {             
                var Resultado = new object[3];
                // A length other than 3 is only reported; args[0] and args[1] are still read, and
                // args[2] is read only for Transmitir.
                object[] args = (object[])e.Argument;

                if (args.Length != 3)
                    Notifications.Add(NotificationType.Debug, "Función bwTareas.OnDoWork() - Argumentos e.Argument.Length = " + args.Length.ToString());

                Tarea trabajo = (Tarea)args[0];
                tipoTransmision = (TipoTransmision)args[1];
                Stopwatch stopWatch = new Stopwatch();
                TimeSpan ts = new TimeSpan();
                stopWatch.Start();
                switch (trabajo)
                {
                    case Tarea.ListarArchivosATransmitir: Resultado[2] = ListaDeArchivosATransmitir(); break;
                    case Tarea.Transmitir: List<Data.Archivo> ListaArchivos = (List<Data.Archivo>)args[2]; Transmitir(ListaArchivos); break;
                    case Tarea.Recibir: Recibir(); break;
                    case Tarea.WebServiceStatus: Resultado[2] = WebServiceStatus(); break;
                    // Unknown jobs do nothing, and the output slot stays null.
                    default:
                        break;
                }


                
                stopWatch.Stop();

                ts = stopWatch.Elapsed;
                Resultado[0] = trabajo;
                // Whole minutes and seconds, so a run of 1 h 2 min 5 s is reported as "62:05".
                Resultado[1] = String.Format("{0:00}:{1:00}", (int)ts.TotalMinutes, ts.Seconds);

                e.Result = Resultado;
            }

        }

        /// <summary>
        /// Returns null when the Julian day, the user or IDRA is missing, which differs from an
        /// empty list (no routes or no matching files). Each matching file becomes a new record
        /// carrying its route, type, year, Julian day and user, and is kept only if it passes
        /// validation.
        /// </summary>
        private List<Data.Archivo> ListaDeArchivosATransmitir()
        {
            if (String.IsNullOrEmpty(AppConfig.DiaJuliano) || String.IsNullOrEmpty(WebServiceConfig.Usuario) || String.IsNullOrEmpty(WebServiceConfig.IDRA))
                return null;

            List<Data.Archivo> tmp = new List<Data.Archivo>();
          
            List<Data.Ruta> Rutas = TablaRutas.getRutasActivas();

            if (Rutas.Count == 0)
            {
                Notifications.Add(NotificationType.Alert, "No hay rutas configuradas, por favor proporcione almenos 1 ruta para leer archivos");
                return tmp;
            }
            int NoDeRutas = Rutas.Count;
            int Loop = 0;
            try
            {
                foreach (Data.Ruta tmpRuta in Rutas)
                {
                    Loop++;


                    // Routes whose outgoing folder does not exist are skipped but still count
                    // toward progress.
                    if (Directory.Exists(tmpRuta.RutaOut))
                    {
                        DirectoryInfo di = new DirectoryInfo(tmpRuta.RutaOut);

                        List<FileInfo> files = null;
                        if (WebServiceConfig.EsAAA)
                        {
                            // Only files ending in the current Julian day, created from ten days
                            // back through today, are taken. Both bounds compare whole dates.
                            files = di.GetFiles("*" + AppConfig.DiaJuliano).Where(p => p.CreationTime.Date <= DateTime.Now.Date && p.CreationTime.Date >= DateTime.Now.Date.AddDays(-10)).ToList();
                        }
                        else
                        {
                            // Besides files ending in the Julian day, this also takes xml, pdf and
                            // image files, each with the same ten-day creation window, joined into
                            // one list.
                            files = di.GetFiles("*" + AppConfig.DiaJuliano).Where(p => p.CreationTime.Date <= DateTime.Now.Date && p.CreationTime.Date >= DateTime.Now.Date.AddDays(-10)).Union
                                      (di.GetFiles("*.xml").Where(p => p.CreationTime.Date <= DateTime.Now.Date && p.CreationTime.Date >= DateTime.Now.Date.AddDays(-10))).Union
                                      (di.GetFiles("*.pdf").Where(p => p.CreationTime.Date <= DateTime.Now.Date && p.CreationTime.Date >= DateTime.Now.Date.AddDays(-10))).Union
                                      (di.GetFiles("*.jpg").Where(p => p.CreationTime.Date <= DateTime.Now.Date && p.CreationTime.Date >= DateTime.Now.Date.AddDays(-10))).Union
                                      (di.GetFiles("*.jpe").Where(p => p.CreationTime.Date <= DateTime.Now.Date && p.CreationTime.Date >= DateTime.Now.Date.AddDays(-10))).Union
                                      (di.GetFiles("*.gif").Where(p => p.CreationTime.Date <= DateTime.Now.Date && p.CreationTime.Date >= DateTime.Now.Date.AddDays(-10))).Union
                                      (di.GetFiles("*.png").Where(p => p.CreationTime.Date <= DateTime.Now.Date && p.CreationTime.Date >= DateTime.Now.Date.AddDays(-10))).Union
                                      (di.GetFiles("*.bmp").Where(p => p.CreationTime.Date <= DateTime.Now.Date && p.CreationTime.Date >= DateTime.Now.Date.AddDays(-10))).ToList();
                        }

                        foreach (FileInfo f in files)
                        {
                            Data.Archivo tmpArchivo = new Data.Archivo();
                            tmpArchivo.Nombre_archivo = f.Name;
                            tmpArchivo.IdRuta = tmpRuta.ID;
                            // Loads the full route again by ID, so the record carries the route
                            // that DescargaRespuesta later uses to build its reply folder.
                            tmpArchivo.Ruta = TablaRutas.getRuta(tmpRuta.ID);
                            tmpArchivo.Tipo_transmision = tipoTransmision;
                            tmpArchivo.Año = DateTime.Now.Year;
                            tmpArchivo.Dia_juliano = AppConfig.DiaJuliano;
                            tmpArchivo.Usuario_transmitio = WebServiceConfig.Usuario;
                            tmpArchivo.Idra = WebServiceConfig.IDRA;

                            // The type is set by reference before validation; Transmitir later
                            // chooses the transmitter from it.
                            Validaciones.SetTipoArchivo(ref tmpArchivo);
                            if (Validaciones.ValidoParaTransmitir(tmpArchivo, tipoTransmision))
                            {
                                tmp.Add(tmpArchivo);

                            // A debug notice is raised for each added file only for this specific
                            // user and IDRA pair.
                            if (WebServiceConfig.Usuario == "usuario_demo" && WebServiceConfig.IDRA=="CT01")                 
                                    Notifications.Add(NotificationType.Debug,"Se agregó el archivo: "+tmpArchivo.Nombre_archivo);
                            }
                        }

                    }


                    // Example: with 3 routes, finishing the second gives 2/3 = 0.667, which is
                    // reported as 67.
                    double percentComplete =  (double)Loop / NoDeRutas;
                    int roundedPercentComplete = (int)Math.Round((percentComplete * 100));
                    ReportProgress(roundedPercentComplete);
                }
            }
            catch (Exception ex)
            {
                while (ex.InnerException != null) { ex = ex.InnerException; }
                Log.Write(MethodInfo.GetCurrentMethod(), ex.ToString(), "");
                Notifications.Add(NotificationType.Alert, "Ocurrió un error al tratar de leer los archivos." + ex.Message);
            }
            return tmp;
        }

        /// <summary>
        /// Sends each file through the transmitter for its type. "Imagen" and "Digitalizacion" also
        /// go through COVE.Enviar, an empty type goes through Validacion, and any other type is
        /// skipped but still counts toward progress. Example: with 4 files, the first reports 25.
        /// </summary>
        private void Transmitir(List<Data.Archivo> tmpListaArchivos)
        {
            int NoDeArchivos = tmpListaArchivos.Count;
            int Loop = 0;

            //Transmisión Online
            foreach (Data.Archivo tmpArchivo in tmpListaArchivos)
            {
                Loop++;

                switch (tmpArchivo.Tipo_archivo)
                {
                    case "COVE":
                        COVE.Enviar(tmpArchivo);
                        break;
                    case "Trafico":
                        Trafico.Enviar(tmpArchivo);
                        break;
                    case "Imagen":case "Digitalizacion":
                        COVE.Enviar(tmpArchivo);
                        break;
                    case "":
                        Validacion.Enviar(tmpArchivo);
                        break;
                }

                double percentComplete =  (double)Loop / NoDeArchivos;
                int roundedPercentComplete = (int)Math.Round((percentComplete * 100));
                ReportProgress(roundedPercentComplete);
            }

        }

        /// <summary>
        /// Obtiene lista de todos los archivos transmitidos pendientes de respuesta y solicita las respuestas al WebService
        /// </summary>
        private void Recibir()
        {
            // Get archivos no finalizados
            List<Data.Archivo> listaArchivos = TablaArchivos.getNoFinalizados();

            // An empty list skips the loop, so no progress is reported and no division by zero
            // happens.
            int NoDeArchivos = listaArchivos.Count;
            int Loop = 0;

            foreach (Data.Archivo tmpArchivo in listaArchivos)
            {
                Loop++;

                // Files are handled one after another, each with its own service calls and record
                // update.
                DescargaRespuesta.Recibir(tmpArchivo);

                double percentComplete =  (double)Loop / NoDeArchivos;
                int roundedPercentComplete = (int)Math.Round((percentComplete * 100));
                ReportProgress(roundedPercentComplete);
            }

        }

        /// <summary>
        /// Checa el status del servidor
        /// </summary>
        /// <returns></returns>
        private string WebServiceStatus()
        {
            // Returns "True|" followed by the host name on success, and "False" after any
            // exception, from Boolean.ToString.
            string hostname;
            bool resultado;
            try
            {
                hostname = serv.getSaviHostname();
                resultado = true;
                return resultado.ToString() + "|" + hostname;
            }
            catch
            {
                resultado = false;
                return resultado.ToString();
            }
            
        }

        /// <summary>
        /// Runs when the asynchronous request completes and stores the Julian day for later listing
        /// runs.
        /// </summary>
        private void serv_getDiaJulianoCompleted(object sender, getDiaJulianoCompletedEventArgs e)
        {
            AppConfig.DiaJuliano = e.Result;
        }

        
        /// <summary>
        /// Returns at once; until the request completes, AppConfig.DiaJuliano stays as it was, so
        /// listing may still return null.
        /// </summary>
        public void GetDiaJuliano()
        {
            serv.getDiaJulianoAsync("");
        }

    }
}
