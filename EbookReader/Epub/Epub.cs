using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Calderel.BookFormats.Interfaces;

namespace Calderel.BookFormats.Epub
{
    /// <summary>
    /// Libro en formato EPUB: metadatos del OPF, índice (navMap del NCX) y contenidos en el orden del spine.
    /// </summary>
    public class Epub : IBook
    {
        public List<string> Title { get; private set; }
        public List<string> Creator { get; private set; }
        public List<NavPoint> TOC { get; private set; }

        /// <summary>
        /// Un DictionaryEntry por elemento del spine, en su orden: la clave es el FileName y el valor su ContentData.
        /// </summary>
        public OrderedDictionary Content { get; private set; }

        private string _identificador;

        public Epub(string path)
        {
            using (FileStream fs = File.OpenRead(path)) Carga(fs);
        }

        public Epub(Stream stream)
        {
            Carga(stream);
        }

        /// <summary>
        /// El identificador único del OPF (unique-identifier), así las marcas siguen al libro aunque cambie de ruta.
        /// </summary>
        public string GetIdParaBookmark()
        {
            return _identificador;
        }

        /// <summary>
        /// Un documento HTML con el cuerpo de cada archivo del spine, en orden, precedido cada uno de un
        /// ancla name="separadorCapitulos" cuyo id es el del capítulo (último segmento del FileName, '.' por '_').
        /// </summary>
        public string GetContentAsHtml()
        {
            StringBuilder sb = new StringBuilder("<html><head></head><body>");
            foreach (ContentData cd in Content.Values)
            {
                string id = cd.FileName.Substring(cd.FileName.LastIndexOf('/') + 1).Replace(".", "_");
                sb.Append("<a name=\"separadorCapitulos\" id=\"" + id + "\"></a>").Append(cd.Cuerpo);
            }
            return sb.Append("</body></html>").ToString();
        }

        private void Carga(Stream stream)
        {
            using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Read, true))
            {
                string rutaOpf = Hijos(LeeXml(zip, "META-INF/container.xml"), "rootfiles").SelectMany(e => Hijos(e, "rootfile")).First().Attribute("full-path").Value;
                XElement opf = LeeXml(zip, rutaOpf);
                XElement metadata = Hijos(opf, "metadata").First();
                Title = Hijos(metadata, "title").Select(e => e.Value.Trim()).ToList();
                Creator = Hijos(metadata, "creator").Select(e => e.Value.Trim()).ToList();
                List<XElement> identificadores = Hijos(metadata, "identifier").ToList();
                XElement identificador = identificadores.FirstOrDefault(e => (string)e.Attribute("id") == (string)opf.Attribute("unique-identifier")) ?? identificadores.FirstOrDefault();
                _identificador = identificador == null ? null : identificador.Value.Trim();

                Dictionary<string, XElement> manifiesto = Hijos(opf, "manifest").SelectMany(e => Hijos(e, "item")).ToDictionary(e => (string)e.Attribute("id"));
                XElement spine = Hijos(opf, "spine").First();
                Content = new OrderedDictionary();
                Dictionary<string, ContentData> porRuta = new Dictionary<string, ContentData>();
                foreach (XElement itemref in Hijos(spine, "itemref"))
                {
                    string href = (string)manifiesto[(string)itemref.Attribute("idref")].Attribute("href");
                    string ruta = Resuelve(rutaOpf, href);
                    ContentData cd = new ContentData(href, LeeEntrada(zip, ruta));
                    Content.Add(href, cd);
                    porRuta[ruta] = cd;
                }

                // El NCX es el que nombra el spine; si no lo nombra, el del manifiesto con su tipo.
                XElement itemNcx;
                string idNcx = (string)spine.Attribute("toc");
                if (idNcx == null || !manifiesto.TryGetValue(idNcx, out itemNcx))
                    itemNcx = manifiesto.Values.FirstOrDefault(e => (string)e.Attribute("media-type") == "application/x-dtbncx+xml");
                TOC = new List<NavPoint>();
                if (itemNcx != null)
                {
                    string rutaNcx = Resuelve(rutaOpf, (string)itemNcx.Attribute("href"));
                    XElement navMap = Hijos(LeeXml(zip, rutaNcx), "navMap").FirstOrDefault();
                    if (navMap != null) TOC = LeeNavPoints(navMap, rutaNcx, porRuta);
                }
            }
        }

        /// <summary>
        /// Cada NavPoint lleva el mismo objeto ContentData que Content, buscado por la ruta de su src sin el fragmento.
        /// </summary>
        private static List<NavPoint> LeeNavPoints(XElement padre, string rutaNcx, Dictionary<string, ContentData> porRuta)
        {
            List<NavPoint> nps = new List<NavPoint>();
            foreach (XElement np in Hijos(padre, "navPoint"))
            {
                string src = (string)Hijos(np, "content").First().Attribute("src");
                ContentData cd;
                porRuta.TryGetValue(Resuelve(rutaNcx, src.Split('#')[0]), out cd);
                int orden;
                int.TryParse((string)np.Attribute("playOrder"), out orden);
                string titulo = Hijos(np, "navLabel").SelectMany(e => Hijos(e, "text")).Select(e => e.Value.Trim()).FirstOrDefault();
                nps.Add(new NavPoint((string)np.Attribute("id"), titulo, src, orden, cd, LeeNavPoints(np, rutaNcx, porRuta)));
            }
            return nps;
        }

        private static IEnumerable<XElement> Hijos(XElement e, string nombre)
        {
            return e.Elements().Where(ie => ie.Name.LocalName == nombre);
        }

        /// <summary>
        /// Ruta dentro del zip de un href relativo al archivo rutaBase (p. ej. "OEBPS/content.opf" y "Text/cap01.xhtml").
        /// </summary>
        private static string Resuelve(string rutaBase, string href)
        {
            List<string> partes = new List<string>();
            foreach (string p in (rutaBase.Substring(0, rutaBase.LastIndexOf('/') + 1) + System.Uri.UnescapeDataString(href)).Split('/'))
            {
                if (p == "..") { if (partes.Count > 0) partes.RemoveAt(partes.Count - 1); }
                else if (p != "." && p != "") partes.Add(p);
            }
            return string.Join("/", partes);
        }

        private static string LeeEntrada(ZipArchive zip, string ruta)
        {
            ZipArchiveEntry entrada = zip.GetEntry(ruta);
            if (entrada == null) throw new FileNotFoundException("El libro no contiene el archivo " + ruta + ".");
            using (StreamReader sr = new StreamReader(entrada.Open())) return sr.ReadToEnd();
        }

        private static XElement LeeXml(ZipArchive zip, string ruta)
        {
            using (XmlReader r = XmlReader.Create(new StringReader(LeeEntrada(zip, ruta)), new XmlReaderSettings() { DtdProcessing = DtdProcessing.Ignore }))
                return XDocument.Load(r).Root;
        }
    }
}
