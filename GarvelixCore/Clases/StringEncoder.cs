using System;
using System.Text;

namespace GarvelixCore.Clases
{
    public static class StringEncoder
    {
        /// <summary>
        /// Decodifica un texto Base64 como UTF-8. Nulo o vacío regresa "".
        /// </summary>
        public static string Base64Decode(string texto)
        {
            if (String.IsNullOrEmpty(texto))
                return "";
            return Encoding.UTF8.GetString(Convert.FromBase64String(texto));
        }
    }
}
