/*
 * Builds a minimal EPUB 2 in memory: mimetype, a container pointing at content.opf, the OPF, an
 * NCX and three XHTML files. The manifest lists cap02 before cap01, so reading in manifest order
 * would fail the spine-order test. The OPF has two dc:identifiers. unique-identifier picks the
 * second one, which is the identificador parameter. Titulo and Autor are exposed so that tests
 * compare against the same values.
 */
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Calderel.Tests
{
    /// <summary>
    /// EPUB de prueba: spine cap01, notas, cap02; el NCX anida "Sección 1.1" bajo "Capítulo 1" y deja fuera notas.
    /// </summary>
    public static class EpubDePrueba
    {
        public const string Titulo = "Libro de prueba";
        public const string Autor = "Ana Autora";

        /// <summary>
        /// identificador becomes the bookmark id the reader reports.
        /// </summary>
        public static byte[] Crea(string identificador = "urn:uuid:libro-de-prueba")
        {
            using (var ms = new MemoryStream())
            {
                // Disposing the ZipArchive writes the central directory. That is why ToArray runs
                // after this block closes. MemoryStream.ToArray still works after the archive has
                // closed the stream.
                using (var zip = new ZipArchive(ms, ZipArchiveMode.Create))
                {
                    // mimetype is the first entry in the archive.
                    Entrada(zip, "mimetype", "application/epub+zip");
                    Entrada(zip, "META-INF/container.xml", "<?xml version=\"1.0\"?><container version=\"1.0\" xmlns=\"urn:oasis:names:tc:opendocument:xmlns:container\"><rootfiles><rootfile full-path=\"OEBPS/content.opf\" media-type=\"application/oebps-package+xml\"/></rootfiles></container>");
                    // The ISBN identifier comes first on purpose: the reader must follow
                    // unique-identifier="bookid" and not take the first dc:identifier.
                    Entrada(zip, "OEBPS/content.opf", "<?xml version=\"1.0\"?><package xmlns=\"http://www.idpf.org/2007/opf\" version=\"2.0\" unique-identifier=\"bookid\"><metadata xmlns:dc=\"http://purl.org/dc/elements/1.1/\">"
                        + "<dc:identifier id=\"isbn\">978-0-00-000000-0</dc:identifier><dc:identifier id=\"bookid\">" + identificador + "</dc:identifier><dc:title>" + Titulo + "</dc:title><dc:creator>" + Autor + "</dc:creator></metadata>"
                        + "<manifest><item id=\"ncx\" href=\"toc.ncx\" media-type=\"application/x-dtbncx+xml\"/><item id=\"c2\" href=\"Text/cap02.xhtml\" media-type=\"application/xhtml+xml\"/>"
                        + "<item id=\"c1\" href=\"Text/cap01.xhtml\" media-type=\"application/xhtml+xml\"/><item id=\"n\" href=\"Text/notas.xhtml\" media-type=\"application/xhtml+xml\"/></manifest>"
                        + "<spine toc=\"ncx\"><itemref idref=\"c1\"/><itemref idref=\"n\"/><itemref idref=\"c2\"/></spine></package>");
                    // np2 sits inside np1 and points at a fragment of cap01, so both navPoints
                    // resolve to the same content file.
                    Entrada(zip, "OEBPS/toc.ncx", "<?xml version=\"1.0\"?><!DOCTYPE ncx PUBLIC \"-//NISO//DTD ncx 2005-1//EN\" \"http://www.daisy.org/z3986/2005/ncx-2005-1.dtd\"><ncx xmlns=\"http://www.daisy.org/z3986/2005/ncx/\" version=\"2005-1\"><navMap>"
                        + "<navPoint id=\"np1\" playOrder=\"1\"><navLabel><text>Capítulo 1</text></navLabel><content src=\"Text/cap01.xhtml\"/>"
                        + "<navPoint id=\"np2\" playOrder=\"2\"><navLabel><text>Sección 1.1</text></navLabel><content src=\"Text/cap01.xhtml#s11\"/></navPoint></navPoint>"
                        + "<navPoint id=\"np3\" playOrder=\"3\"><navLabel><text>Capítulo 2</text></navLabel><content src=\"Text/cap02.xhtml\"/></navPoint></navMap></ncx>");
                    Entrada(zip, "OEBPS/Text/cap01.xhtml", Xhtml("<h1>Capítulo 1</h1><p>Texto uno.</p><h2 id=\"s11\">Sección 1.1</h2>"));
                    // The line break, the indentation and &amp; are here for the plain-text test,
                    // which expects them collapsed to one space and decoded.
                    Entrada(zip, "OEBPS/Text/notas.xhtml", Xhtml("<h1>Notas</h1>\n  <p>Primera\n   nota &amp; más</p>"));
                    Entrada(zip, "OEBPS/Text/cap02.xhtml", Xhtml("<h1>Capítulo 2</h1><p>Texto dos.</p>"));
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Escribe el EPUB en un archivo temporal y devuelve su ruta.
        /// </summary>
        public static string CreaArchivo(string identificador = "urn:uuid:libro-de-prueba")
        {
            // A random file name in the temp folder keeps concurrent tests apart. The caller
            // deletes the file.
            string ruta = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".epub");
            File.WriteAllBytes(ruta, Crea(identificador));
            return ruta;
        }

        static string Xhtml(string cuerpo)
        {
            // body carries class="libro", and EpubTests checks that this body tag is absent from
            // the combined HTML.
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><html xmlns=\"http://www.w3.org/1999/xhtml\"><head><title>t</title></head><body class=\"libro\">" + cuerpo + "</body></html>";
        }

        static void Entrada(ZipArchive zip, string nombre, string texto)
        {
            // UTF-8 without a BOM matches the declared encoding of the XML parts. Disposing the
            // writer closes the entry stream before the next entry is created.
            using (var sw = new StreamWriter(zip.CreateEntry(nombre).Open(), new UTF8Encoding(false)))
                sw.Write(texto);
        }
    }
}
