// Sustituto de Jet (Microsoft.Jet.OLEDB.4.0): traduce el SQL de Access que emite el programa al de SQLite.
using System.Collections.Generic;
using System.Text;

namespace Jet
{
    /// <summary>
    /// Traductor de SQL de Access a SQLite. Solo cubre lo que emiten las tablas del programa:
    /// COUNTER, &amp;, @@IDENTITY, IIf, DateDiff('n',...), Now() y DateValue(); las cadenas no se tocan.
    /// </summary>
    public static class JetSql
    {
        public static string Traducir(string sql)
        {
            List<string> t = Tokens(sql ?? "");
            int i = 0;
            return Expresion(t, ref i, false);
        }

        /// <summary>Cadenas ('..', ".."), [nombres], palabras, espacios y signos sueltos.</summary>
        private static List<string> Tokens(string s)
        {
            List<string> t = new List<string>();
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                int j = i + 1;
                if (c == '\'' || c == '"')
                {
                    // Comilla doblada dentro de la cadena = comilla literal
                    while (j < s.Length && (s[j] != c || (j + 1 < s.Length && s[j + 1] == c)))
                        j += s[j] == c ? 2 : 1;
                    j = System.Math.Min(j + 1, s.Length);
                }
                else if (c == '[')
                {
                    while (j < s.Length && s[j - 1] != ']') j++;
                }
                else if (EsLetra(c))
                    while (j < s.Length && EsLetra(s[j])) j++;
                else if (char.IsWhiteSpace(c))
                    while (j < s.Length && char.IsWhiteSpace(s[j])) j++;
                t.Add(s.Substring(i, j - i));
                i = j;
            }
            return t;
        }

        private static bool EsLetra(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '@';
        }

        private static bool Es(string token, string palabra)
        {
            return string.Equals(token, palabra, System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Índice del siguiente token que no es espacio.</summary>
        private static int Siguiente(List<string> t, int i)
        {
            while (i < t.Count && t[i].Trim().Length == 0) i++;
            return i;
        }

        /// <summary>
        /// Traduce desde i hasta el final o, dentro de una función, hasta la coma o el paréntesis
        /// que cierra su argumento.
        /// </summary>
        private static string Expresion(List<string> t, ref int i, bool argumento)
        {
            StringBuilder sb = new StringBuilder();
            int nivel = 0;
            while (i < t.Count)
            {
                string k = t[i];
                int n = Siguiente(t, i + 1);
                if (argumento && nivel == 0 && (k == "," || k == ")"))
                    break;
                if (k == "(") nivel++;
                else if (k == ")") nivel--;

                if (k == "&")
                    sb.Append("||");
                else if (Es(k, "@@IDENTITY"))
                    sb.Append("last_insert_rowid()");
                else if (Es(k, "COUNTER"))
                {
                    // ID COUNTER PRIMARY KEY -> autonumérico de SQLite
                    sb.Append("INTEGER PRIMARY KEY AUTOINCREMENT");
                    int p = n, q = Siguiente(t, n + 1);
                    if (p < t.Count && q < t.Count && Es(t[p], "PRIMARY") && Es(t[q], "KEY"))
                        n = q + 1;
                    i = n;
                    continue;
                }
                else if (n < t.Count && t[n] == "(" && (Es(k, "IIf") || Es(k, "DateDiff") || Es(k, "Now") || Es(k, "DateValue")))
                {
                    i = n + 1;
                    List<string> args = new List<string>();
                    while (i < t.Count)
                    {
                        string a = Expresion(t, ref i, true).Trim();
                        if (a.Length > 0 || args.Count > 0 || (i < t.Count && t[i] == ","))
                            args.Add(a);
                        if (i < t.Count && t[i++] == ")")
                            break;
                    }
                    sb.Append(Funcion(k, args));
                    continue;
                }
                else
                    sb.Append(k);
                i++;
            }
            return sb.ToString();
        }

        private static string Funcion(string nombre, List<string> a)
        {
            if (Es(nombre, "IIf"))
                return "(CASE WHEN " + a[0] + " THEN " + a[1] + (a.Count > 2 ? " ELSE " + a[2] : "") + " END)";
            if (Es(nombre, "Now"))
                return "(datetime('now','localtime'))";
            if (Es(nombre, "DateValue"))
                return "jet_datevalue(" + a[0] + ")";
            // DateDiff('n', x, y): minutos enteros de x a y (límites de minuto cruzados, como Access)
            if (a.Count == 3 && (a[0] == "'n'" || a[0] == "\"n\""))
                return "(CAST(strftime('%s'," + a[2] + ") AS INTEGER)/60-CAST(strftime('%s'," + a[1] + ") AS INTEGER)/60)";
            return nombre + "(" + string.Join(",", a) + ")";
        }
    }
}
