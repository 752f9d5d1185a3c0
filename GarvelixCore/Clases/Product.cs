using System;
using System.IO;
using System.Reflection;

namespace GarvelixCore.Clases
{
    public static class Product
    {
        /// <summary>
        /// Escribe el recurso incrustado (buscado en los ensamblados cargados) en carpeta\archivo.
        /// Un archivo existente se conserva salvo que se pida sobrescribir. Regresa false si no
        /// existe el recurso o no se pudo escribir.
        /// </summary>
        public static bool CreateEmbeddedFile(string carpeta, string recurso, string archivo, bool sobrescribir)
        {
            string destino = carpeta + "\\" + archivo;
            if (File.Exists(destino) && !sobrescribir)
                return true;
            try
            {
                foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (asm.IsDynamic || Array.IndexOf(asm.GetManifestResourceNames(), recurso) < 0)
                        continue;
                    if (!Directory.Exists(carpeta))
                        Directory.CreateDirectory(carpeta);
                    using (Stream origen = asm.GetManifestResourceStream(recurso))
                    using (FileStream fs = File.Create(destino))
                        origen.CopyTo(fs);
                    return true;
                }
                Log.Write(MethodBase.GetCurrentMethod(), "No se encontró el recurso " + recurso, destino);
            }
            catch (Exception ex)
            {
                Log.Write(MethodBase.GetCurrentMethod(), ex.ToString(), destino);
            }
            return false;
        }
    }
}
