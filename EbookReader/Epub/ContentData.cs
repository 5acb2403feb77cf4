using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace Calderel.BookFormats.Epub
{
    /// <summary>
    /// Un archivo de contenido del spine. FileName es el href tal como lo da el manifiesto (p. ej. Text/cap01.xhtml).
    /// </summary>
    public class ContentData
    {
        private readonly string _html;

        public string FileName { get; private set; }

        internal ContentData(string fileName, string html)
        {
            FileName = fileName;
            _html = html;
        }

        /// <summary>
        /// Lo que hay dentro del body del archivo (todo el archivo si no tiene body).
        /// </summary>
        internal string Cuerpo
        {
            get
            {
                Match m = Regex.Match(_html, @"<body[^>]*>(.*)</body>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                return m.Success ? m.Groups[1].Value : _html;
            }
        }

        /// <summary>
        /// El texto del cuerpo sin etiquetas, una línea por bloque (párrafo, encabezado, div, li, br).
        /// </summary>
        public string GetContentAsPlainText()
        {
            string texto = Regex.Replace(Cuerpo, @"\s+", " ");
            texto = Regex.Replace(texto, @"<br\s*/?>|</(p|div|h[1-6]|li|tr|blockquote)\s*>", "\n", RegexOptions.IgnoreCase);
            texto = WebUtility.HtmlDecode(Regex.Replace(texto, "<[^>]*>", ""));
            return string.Join(Environment.NewLine, texto.Split('\n').Select(l => l.Trim()).Where(l => l != ""));
        }
    }
}
