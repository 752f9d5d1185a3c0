using System;
using System.IO;
using System.Reflection;

namespace GarvelixCore.Clases
{
    public static class Log
    {
        private static readonly object candado = new object();

        /// <summary>
        /// Agrega una línea fechada a FendaLia.log en la carpeta común. Nunca lanza excepciones.
        /// </summary>
        public static void Write(MethodBase metodo, string mensaje, string detalle)
        {
            try
            {
                string origen = metodo == null ? "" : (metodo.DeclaringType != null ? metodo.DeclaringType.FullName + "." : "") + metodo.Name;
                string linea = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " | " + origen + " | " + mensaje + " | " + detalle + Environment.NewLine;
                lock (candado)
                {
                    if (!Directory.Exists(Paths.CommonAppDataPath))
                        Directory.CreateDirectory(Paths.CommonAppDataPath);
                    File.AppendAllText(Paths.CommonAppDataPath + "\\FendaLia.log", linea);
                }
            }
            catch
            {
                // El log no debe interrumpir a quien lo llama.
            }
        }
    }
}
