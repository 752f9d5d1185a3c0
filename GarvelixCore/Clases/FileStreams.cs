using System;
using System.IO;
using System.Reflection;

namespace GarvelixCore.Clases
{
    public static class FileStreams
    {
        /// <summary>
        /// Contenido del archivo en Base64; "" si no existe o no se pudo leer.
        /// </summary>
        public static string getBase64ContenidoArchivo(string ruta)
        {
            byte[] bytes = getByteArrayContenidoArchivo(ruta);
            return bytes == null ? "" : Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// Bytes del archivo; null si no se pudo leer.
        /// </summary>
        public static byte[] getByteArrayContenidoArchivo(string ruta)
        {
            try
            {
                return File.ReadAllBytes(ruta);
            }
            catch (Exception ex)
            {
                Log.Write(MethodBase.GetCurrentMethod(), ex.Message, ruta);
                return null;
            }
        }
    }
}
