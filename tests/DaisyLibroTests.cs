/*
 * Builds a small Daisy 2.02 book from string templates: an ncc.html, five SMIL files and one real
 * mp3 stored under two names. The book is written as a plain folder and as zips, then read back
 * with DaisyUtils.GetLibro. Resumen flattens a read book into text, so the folder, subfolder-zip
 * and root-zip readings can be compared with one expected string. Other tests cover chapter
 * navigation and totals, the search for the ncc inside a zip, GetXMLDaisy parsing and
 * GetMp3Duration. The class fixture prepares the dtd folder once. Each test instance gets its own
 * temporary folder, created in the constructor and deleted in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Calderel.BookFormats.Daisy;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Calderel.Tests
{
    /// <summary>
    /// xUnit builds one DtdJuntoAlPrograma for the whole class and a new DaisyLibroTests for each
    /// test, so the dtd copy is shared while tmp is per test.
    /// </summary>
    public class DaisyLibroTests : IClassFixture<DaisyLibroTests.DtdJuntoAlPrograma>, IDisposable
    {
        /// <summary>
        /// GetXMLDaisy lee la carpeta dtd junto al programa que corre (Application.StartupPath); bajo el ejecutor de
        /// pruebas ese programa es el anfitrión de pruebas, así que se pone allí, mientras duran estas pruebas, la que
        /// la librería deja en su salida.
        /// </summary>
        public class DtdJuntoAlPrograma : IDisposable
        {
            /// <summary>
            /// This is the dtd folder next to the running host, which is where GetXMLDaisy looks.
            /// </summary>
            readonly string destino = Path.Combine(Application.StartupPath, "dtd");
            /// <summary>
            /// Set only when this fixture made the folder, so that Dispose never deletes a dtd
            /// folder that was already there.
            /// </summary>
            readonly bool creada;

            public DtdJuntoAlPrograma()
            {
                // If the folder already exists nothing is copied, and creada stays false.
                if (Directory.Exists(destino)) return;
                creada = true;
                // The source is the dtd folder in the test output, walked recursively.
                foreach (string f in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dtd"), "*", SearchOption.AllDirectories))
                {
                    // The relative part is kept by cutting off the source root. For example, a
                    // file at <base>\dtd\sub\x.ent becomes destino + "\sub\x.ent".
                    string copia = destino + f.Substring(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dtd").Length);
                    // Subfolders must exist before File.Copy can write into them.
                    Directory.CreateDirectory(Path.GetDirectoryName(copia));
                    File.Copy(f, copia);
                }
            }

            public void Dispose() { if (creada) Directory.Delete(destino, true); }
        }

        /// <summary>
        /// The GUID in "N" format (32 hex digits) keeps parallel or repeated runs from sharing a
        /// folder.
        /// </summary>
        readonly string tmp = Path.Combine(Path.GetTempPath(), "daisy-" + Guid.NewGuid().ToString("N"));

        public DaisyLibroTests() { Directory.CreateDirectory(tmp); }

        public void Dispose() { Directory.Delete(tmp, true); }

        /// <summary>
        /// The mp3 comes from the Datos folder of the test output. Its measured length is about 1
        /// to 1.2 seconds.
        /// </summary>
        static string Mp3 { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Datos", "tono.mp3"); } }

        /// <summary>
        /// The heading order h1, h2, h2, h3, h1 produces the chapter tree. The entities need the
        /// DTD to resolve. The setInfo "1 of 2" becomes "Número de cds del libro: 2." and totalTime
        /// 1:02:03 becomes "01:02:03". Page p2 points at the same clip as heading h4.
        /// </summary>
        const string Ncc = @"<?xml version=""1.0"" encoding=""windows-1252""?>
<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"">
<html xmlns=""http://www.w3.org/1999/xhtml"">
<head>
<title>Cuentos de prueba &ndash; el &iacute;ndice</title>
<meta name=""dc:creator"" content=""Ana Autora"" />
<meta name=""dc:date"" content=""2003-02-01"" />
<meta name=""dc:format"" content=""Daisy 2.02"" />
<meta name=""dc:identifier"" content=""ES-0001"" />
<meta name=""dc:language"" content=""es"" />
<meta name=""dc:publisher"" content=""Editora"" />
<meta name=""ncc:narrator"" content=""Nico Narrador"" />
<meta name=""ncc:setInfo"" content=""1 of 2"" />
<meta name=""ncc:sourceEdition"" content=""Segunda"" />
<meta name=""ncc:sourcePublisher"" content=""Casa Editorial"" />
<meta name=""ncc:totalTime"" content=""1:02:03"" />
</head>
<body>
<h1 id=""h1""><a href=""a.smil#ta1"">Uno</a></h1>
<span class=""page-normal"" id=""p1""><a href=""a.smil#ta2"">1</a></span>
<h2 id=""h2""><a href=""b.smil#tb1"">Uno.Uno</a></h2>
<h2 id=""h3""><a href=""c.smil#tc1"">Uno.Dos</a></h2>
<h3 id=""h4""><a href=""d.smil#td1"">Uno.Dos.Uno</a></h3>
<span class=""page-normal"" id=""p2""><a href=""d.smil#td1"">2</a></span>
<h1 id=""h5""><a href=""e.smil#te1"">Dos</a></h1>
</body>
</html>
";

        /// <summary>
        /// cabecera goes into head unescaped, so b.smil can inject a meta element that is not well
        /// formed. duracion gets its "s" suffix here.
        /// </summary>
        static string Smil(string duracion, string cabecera, params string[] pares)
        {
            return "<?xml version=\"1.0\" encoding=\"windows-1252\"?>\n<smil>\n<head>" + cabecera + "</head>\n<body>\n<seq dur=\"" + duracion + "s\">\n" + string.Concat(pares) + "</seq>\n</body>\n</smil>\n";
        }

        /// <summary>
        /// Each text id equals the ncc fragment it stands for, and the audios go into an inner seq.
        /// </summary>
        static string Par(string idTexto, params string[] audios)
        {
            return "<par endsync=\"last\">\n<text src=\"ncc.html#" + idTexto + "\" id=\"" + idTexto + "\"/>\n<seq>\n" + string.Concat(audios) + "</seq>\n</par>\n";
        }

        /// <summary>
        /// Times are written as npt=&lt;value&gt;s, taken verbatim from the caller.
        /// </summary>
        static string Audio(string fichero, string inicio, string fin)
        {
            return "<audio src=\"" + fichero + "\" clip-begin=\"npt=" + inicio + "s\" clip-end=\"npt=" + fin + "s\"/>\n";
        }

        /// <summary>Los ficheros del libro: h1 Uno (h2 Uno.Uno, h2 Uno.Dos (h3 Uno.Dos.Uno)), h1 Dos.</summary>
        static Dictionary<string, byte[]> FicherosLibro()
        {
            var textos = new Dictionary<string, string>
            {
                { "ncc.html", Ncc },
                // El tercer clip apunta a un audio que falta y se descarta.
                { "a.smil", Smil("2.5", "", Par("ta1", Audio("tono.mp3", "0.000", "1.000"), Audio("tono.mp3", "1.000", "1.500")), Par("ta2", Audio("tono.mp3", "1.500", "2.500")), Par("ta3", Audio("falta.mp3", "0.000", "1.000"))) },
                // Un & suelto: no es XML bien formado, se lee por expresiones regulares.
                { "b.smil", Smil("1.0", "<meta name=\"title\" content=\"Uno & Uno\"/>", Par("tb1", Audio("tono.mp3", "0.000", "0.400"), Audio("tono.mp3", "0.400", "1.000"))) },
                // Un tiempo de una sola cifra y sin decimales.
                { "c.smil", Smil("1.0", "", Par("tc1", Audio("tono.mp3", "0", "1.000"))) },
                { "d.smil", Smil("0.5", "", Par("td1", Audio("tono.mp3", "0.000", "0.500"))) },
                { "e.smil", Smil("4.0", "", Par("te1", Audio("tono2.mp3", "0.000", "1.000"))) },
            };
            // Every text is pure ASCII (the accents are entities), so ASCII bytes are lossless and
            // agree with the windows-1252 declaration.
            var ficheros = textos.ToDictionary(t => t.Key, t => Encoding.ASCII.GetBytes(t.Value));
            // The same bytes are stored under a second name, so chapter Dos refers to a file no
            // other chapter uses. GetCapituloPorFichero relies on that.
            ficheros["tono.mp3"] = ficheros["tono2.mp3"] = File.ReadAllBytes(Mp3);
            return ficheros;
        }

        /// <summary>
        /// The entries are written in dictionary order. Disposing ZipOutputStream writes the
        /// central directory and closes the file. metodo lets a test store the entries
        /// uncompressed.
        /// </summary>
        string Zip(string nombre, Dictionary<string, byte[]> entradas, CompressionMethod metodo = CompressionMethod.Deflated)
        {
            string ruta = Path.Combine(tmp, nombre);
            using (var zip = new ZipOutputStream(File.Create(ruta)))
                foreach (var e in entradas)
                {
                    zip.PutNextEntry(new ZipEntry(e.Key) { CompressionMethod = metodo });
                    zip.Write(e.Value, 0, e.Value.Length);
                }
            return ruta;
        }

        /// <summary>
        /// All files sit flat in tmp\libro, with ncc.html at the top.
        /// </summary>
        string LibroEnCarpeta()
        {
            string carpeta = Path.Combine(tmp, "libro");
            Directory.CreateDirectory(carpeta);
            foreach (var f in FicherosLibro()) File.WriteAllBytes(Path.Combine(carpeta, f.Key), f.Value);
            return carpeta;
        }

        /// <summary>
        /// Single throws unless the book has exactly one disc. The line starts with ToString, the
        /// identifier and the disc number, then one line per chapter, with clips as "number file
        /// start-end textId page". A top-level chapter, whose Padre is not a Capitulo, shows
        /// "disco".
        /// </summary>
        static string Resumen(Libro libro)
        {
            Disco d = libro.Discos.Single();
            return libro + libro.Identificador + d.NumDisco + "\n"
                + string.Join("\n", d.TodosCapitulos.Select(c => c.Num + " " + c.Nombre + " h" + c.Nivel + " " + c.Duracion + " s, padre "
                    + ((c.Padre as Capitulo) == null ? "disco" : ((Capitulo)c.Padre).Nombre) + ": "
                    + string.Join(", ", c.Clips.Select(k => k.NumClip + " " + k.Fichero + " " + k.Inicio + "-" + k.Fin + " " + k.IdTexto + " pág. " + (k.Pagina == null ? "-" : k.Pagina.NumPagina.ToString())))));
        }

        [Fact]
        public void GetLibroLeeElLibroDeUnaCarpetaYDeUnZip()
        {
            // The folder must be read first, because its Resumen is the reference that the zip
            // readings are compared against.
            Libro libro = DaisyUtils.GetLibro(LibroEnCarpeta());

            string nl = Environment.NewLine;
            // The ToString lines are joined with Environment.NewLine and the chapter lines with
            // "\n". The identifier and the disc number run together, so ES-0001 and 1 give
            // "ES-00011". The falta.mp3 clip is gone, leaving chapter Uno three clips. Uno.Uno's
            // second clip, read from the malformed b.smil, has an empty text id. The page is "-"
            // until the ta2 clip and then carries forward. Chapter Dos has a duration of 4 s, from
            // seq dur, although its clip lasts 1 s.
            Assert.Equal("Título: Cuentos de prueba \u2013 el índice" + nl + "Autor: Ana Autora" + nl + "Formato: Daisy 2.02" + nl
                + "Número de cds del libro: 2." + nl + "Idioma: es" + nl + "Duración: 01:02:03" + nl + "Narrador: Nico Narrador" + nl
                + "Creado el " + new DateTime(2003, 2, 1).ToString("dd/MM/yyyy") + nl + "Edición: Segunda" + nl
                + "Editorial: Casa Editorial" + nl + "Publicado por: Editora" + nl
                + "ES-00011\n"
                + "1 Uno h1 2.5 s, padre disco: 1 tono.mp3 0-1 ta1 pág. -, 2 tono.mp3 1-1.5 ta1 pág. -, 3 tono.mp3 1.5-2.5 ta2 pág. 1\n"
                + "2 Uno.Uno h2 1 s, padre Uno: 1 tono.mp3 0-0.4 tb1 pág. 1, 2 tono.mp3 0.4-1  pág. 1\n"
                + "3 Uno.Dos h2 1 s, padre Uno: 1 tono.mp3 0-1 tc1 pág. 1\n"
                + "4 Uno.Dos.Uno h3 0.5 s, padre Uno.Dos: 1 tono.mp3 0-0.5 td1 pág. 2\n"
                + "5 Dos h1 4 s, padre disco: 1 tono2.mp3 0-1 te1 pág. 2", Resumen(libro));

            // Putting every file under "libro/" checks that paths resolve relative to the ncc's
            // folder in the zip.
            var zip = new Dictionary<string, byte[]>();
            foreach (var f in FicherosLibro()) zip.Add("libro/" + f.Key, f.Value);
            // The archive is written inside tmp, so Dispose removes it with the folder.
            string rutaZip = Zip("libro.zip", zip);
            Libro libroZip = DaisyUtils.GetLibro(rutaZip);
            Assert.Equal(Resumen(libro), Resumen(libroZip));
            // RutaEnZip keeps the folder prefix with its trailing slash.
            Assert.Equal("libro/", libroZip.Discos[0].RutaEnZip);
            // El zip queda cerrado tras la lectura.
            using (File.Open(rutaZip, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }

            // El ncc en la raíz del zip, con las entradas guardadas sin comprimir.
            string rutaRaiz = Zip("raiz.zip", FicherosLibro(), CompressionMethod.Stored);
            // With the ncc at the root, RutaEnZip is empty.
            Libro libroRaiz = DaisyUtils.GetLibro(rutaRaiz);
            Assert.Equal(Resumen(libro), Resumen(libroRaiz));
            Assert.Equal("", libroRaiz.Discos[0].RutaEnZip);
            // The bytes read out of the stored entry must equal the mp3 on disk.
            using (var zf = new ZipFile(rutaRaiz))
                Assert.Equal(File.ReadAllBytes(Mp3), DaisyUtils.GetStreamFromZip(zf, "tono.mp3").ToArray());
        }

        [Fact]
        public void NavegacionYTotalesDelLibroLeido()
        {
            Libro libro = DaisyUtils.GetLibro(LibroEnCarpeta());
            Disco d = libro.Discos[0];
            Capitulo[] c = d.TodosCapitulos.ToArray();

            // The next chapter after a leaf is its following sibling, here Uno.Dos after Uno.Uno.
            Assert.Same(c[2], c[1].CapituloSiguiente);
            // From the deepest chapter, Uno.Dos.Uno, the next chapter climbs two levels to Dos.
            Assert.Same(c[4], c[3].CapituloSiguiente);
            Assert.Same(c[3], c[4].CapituloAnterior);
            // GetTodosCapitulos and TotalCapitulos count only the top level, which gives 2.
            // NumTotalCapitulos counts the whole tree, which gives 5.
            Assert.Equal(new[] { c[0], c[4] }, libro.GetTodosCapitulos());
            Assert.Equal(2, libro.TotalCapitulos);
            Assert.Equal(5, libro.NumTotalCapitulos);
            // The file match ignores case: TONO2.MP3 finds the chapter that uses tono2.mp3.
            Assert.Same(c[4], libro.GetCapituloPorFichero("TONO2.MP3"));
            Assert.Null(libro.GetCapituloPorFichero("otro.mp3"));
            // The third clip of chapter Uno starts at 1.5 s, so 1.5 s of the book have passed
            // before it.
            Assert.Equal(1.5, d.TodosClips[2].TiempoTranscurridoDesdeInicioLibro, 6);
            // The elapsed time is the sum of the earlier chapter durations, 2.5 + 1 + 1 + 0.5 =
            // 5.0, even though each earlier clip is shorter. Six decimals of precision absorb
            // floating-point rounding.
            Assert.Equal(5.0, c[4].Clips[0].TiempoTranscurridoDesdeInicioLibro, 6);
        }

        [Fact]
        public void GetNccFileFromZipDistingueLosCasos()
        {
            // Only the entry names matter, so a single byte is enough content.
            byte[] x = { 1 };
            string ncc;
            // The ncc path is reported with its folder prefix.
            Assert.Equal(DaisyUtils.ZipNCCResults.OK, DaisyUtils.GetNccFileFromZip(Zip("ok.zip", new Dictionary<string, byte[]> { { "libro/ncc.html", x }, { "libro/a.smil", x } }), out ncc));
            Assert.Equal("libro/ncc.html", ncc);
            Assert.Equal(DaisyUtils.ZipNCCResults.OK, DaisyUtils.GetNccFileFromZip(Zip("raiz.zip", new Dictionary<string, byte[]> { { "ncc.html", x } }), out ncc));
            Assert.Equal("ncc.html", ncc);
            Assert.Equal(DaisyUtils.ZipNCCResults.NotFound, DaisyUtils.GetNccFileFromZip(Zip("sin.zip", new Dictionary<string, byte[]> { { "libro/a.smil", x } }), out ncc));
            // An ncc in each of two folders counts as ambiguous.
            Assert.Equal(DaisyUtils.ZipNCCResults.MultipleNCC, DaisyUtils.GetNccFileFromZip(Zip("dos.zip", new Dictionary<string, byte[]> { { "uno/ncc.html", x }, { "dos/ncc.html", x } }), out ncc));
            // A file that is not a zip yields Error instead of an exception.
            File.WriteAllText(Path.Combine(tmp, "roto.zip"), "no es un zip");
            Assert.Equal(DaisyUtils.ZipNCCResults.Error, DaisyUtils.GetNccFileFromZip(Path.Combine(tmp, "roto.zip"), out ncc));
        }

        [Fact]
        public void GetXMLDaisySinDoctypeReconocidoCargaLasEntidadesConLaDtdTransitional()
        {
            // The system id is a bare file name, not the W3C URL, yet &nbsp; must still expand to
            // U+00A0.
            var doc = DaisyUtils.GetXMLDaisy("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"xhtml1-transitional.dtd\">\n<html>\n<head><title>a&nbsp;b</title></head>\n<body></body>\n</html>");
            Assert.Equal("a\u00a0b", doc.DocumentElement["head"]["title"].InnerText);
        }

        [Fact]
        public void GetXMLDaisyConCabeceraEnMayusculasOSinCabecera()
        {
            // Upper-case HTML, HEAD and BODY must be found as lower-case elements. Neither input
            // has a declaration or a DOCTYPE.
            Assert.Equal("t", DaisyUtils.GetXMLDaisy("<HTML>\n<HEAD><title>t</title></HEAD>\n<BODY></BODY>\n</HTML>").DocumentElement["head"]["title"].InnerText);
            Assert.Equal("Uno", DaisyUtils.GetXMLDaisy("<html>\n<body><h1>Uno</h1></body>\n</html>").DocumentElement["body"]["h1"].InnerText);
        }

        [Fact]
        public void GetMp3DurationMideElMp3()
        {
            // The range allows for the inexact nature of mp3 length estimation.
            Assert.InRange(DaisyUtils.GetMp3Duration(Mp3), 1.0, 1.2);
        }
    }
}
