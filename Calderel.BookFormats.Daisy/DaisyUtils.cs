using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Calderel.SoundHandler;
using System.Xml;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Calderel.BookFormats.Daisy.Exceptions;
using System.Xml.Linq;

namespace Calderel.BookFormats.Daisy
{
    /// <summary>
    /// Obtiene las propiedades del documento de ficheros NCC y SMIL, rellena los contenedores del libro y los hace disponibles.
    /// </summary>
    public static class DaisyUtils
    {

        #region Enumeraciones
        /// <summary>
        /// Resultados de la obtención del fichero NCC dentro de un zip.
        /// </summary>
        public enum ZipNCCResults
        {
            /// <summary>
            /// OK, todo correcto.
            /// </summary>
            OK,
            /// <summary>
            /// No se encontró ningún ncc.
            /// </summary>
            NotFound,
            /// <summary>
            /// Se encontró más de un ncc.
            /// </summary>
            MultipleNCC,
            /// <summary>
            /// Ocurrió un error.
            /// </summary>
            Error
        }
        #endregion Enumeraciones

        #region Métodos públicos

        #region Leer un fichero daisy (desde fs o zip)

        /// <summary>
        /// Procesa el libro en formato daisy especificado: carpeta o zip.
        /// </summary>
        /// <param name="ruta">La ruta de acceso al libro daisy.</param>
        /// <returns>El libro que ha generado el fichero daisy</returns>
        public static Libro GetLibro(string ruta)
        {
            #region Variables
            string sContenidoNCC;
            string sValor;
            // Set only for zips, to the NCC's path inside the archive, for example "book/ncc.html"
            // or just "ncc.html" at the root.
            string sRutaZip = null;
            bool esZipResult = false;
            ZipFile zf = null;
            XmlDocument xDoc = null;
            XmlNode nodo;
            // Stays null while the NCC has no namespace; GetNsPath returns XPath unchanged when it
            // gets null.
            XmlNamespaceManager nm = null;
            Libro libro = null;

            #endregion Variables

            #region Obtener el documento NCC en función del contenedor o fichero suministrado
            // A zip is recognised only as an existing file whose lower-cased name ends in "zip";
            // any other existing file falls through to the folder test and is rejected.
            if (File.Exists(ruta) && ruta.ToLower().EndsWith("zip"))
            {
                // This handle is used only to read the NCC text below. GetNccFileFromZip opens the
                // same archive again by path.
                zf = new ZipFile(ruta);
                esZipResult = true;
            }
            else if (Directory.Exists(ruta))
            {
                // Only a file named ncc.html directly in the folder counts. ruta becomes that
                // file's path, so Path.GetDirectoryName(ruta) later gives the folder back.
                if (!File.Exists(Path.Combine(ruta, "ncc.html")))
                    throw new Exception("No se encontró ningún fichero NCC en la carpeta especificada.");
                ruta = Path.Combine(ruta, "ncc.html");
            }
            else
            {
                throw new Exception("Ruta no válida.");
            }

            if (esZipResult)
            {
                // Finds exactly one ncc.html at the root or one folder level down. It opens and
                // closes its own ZipFile and leaves zf untouched.
                ZipNCCResults res = GetNccFileFromZip(ruta, out sRutaZip);
                if (res != ZipNCCResults.OK)
                {
                    // The using block further down is not reached on this branch, so zf is closed
                    // here before throwing.
                    zf.Close();
                    switch (res)
                    {
                        case ZipNCCResults.NotFound:
                            throw new Exception("No se encontró ningún libro daisy en el zip especificado.");
                        case ZipNCCResults.MultipleNCC:
                            throw new Exception("Se han encontrado varios ficheros de catálogo daisy en este zip. AudiobooksPlayer solo admite zips con un único libro.");
                        default:
                            throw new Exception("Error al obtener el fichero NCC daisy.");
                    }

                }
                else
                {
                    // The zip is only read for the NCC here; it is closed on leaving, also on error.
                    using (zf)
                        sContenidoNCC = GetFileTextFromZip(zf, sRutaZip);
                }
            }
            else
            {
                // Folder NCCs are decoded with code page 1252, the same decoding
                // GetFileTextFromZip uses, so both sources produce the same text.
                sContenidoNCC = File.ReadAllText(ruta, Encoding.GetEncoding(1252));
            }
            #endregion Obtener el documento NCC en función del contenedor o fichero suministrado

            #region Obtener un objeto XmlDocument en función del documento NCC leído anteriormente
            try
            {
                xDoc = GetXMLDaisy(sContenidoNCC);
            }
            catch (Exception ex)
            {
                // Any failure in GetXMLDaisy, including a missing DTD folder or file, becomes a
                // DaisyException that carries the raw NCC text.
                throw new DaisyException("Error al parsear el documento XML del fichero ncc daisy.", sContenidoNCC, ex);
            }
            #endregion Obtener un objeto XmlDocument en función del documento NCC leído anteriormente

            #region Empezar a obtener info para el objeto Libro

            libro = new Libro();

            // An unprefixed XPath matches only elements with no namespace. When the title is not
            // found that way, nm maps ns1 to the XHTML namespace, which GetXMLDaisy declares on
            // the html element it wraps around the content.
            nodo = xDoc.SelectSingleNode("/html/head/title");
            if (nodo == null)
            {
                nm = new XmlNamespaceManager(xDoc.NameTable);
                nm.AddNamespace("ns1", "http://www.w3.org/1999/xhtml");
            }

            // With nm set, GetNsPath turns "//html/head/title" into
            // "//ns1:html/ns1:head/ns1:title". With nm null, the path is used as written.
            nodo = xDoc.SelectSingleNode(GetNsPath("//html/head/title", nm), nm);
            if (nodo != null)
                libro.Titulo = nodo.InnerText;

            #region Obtener un meta con GetLibroMeta

            // Each value comes from the content attribute of the first meta with that name. A
            // missing meta or attribute gives null and leaves the property at its default.
            sValor = GetLibroMeta("dc:creator", xDoc, nm);
            if (sValor != null) libro.Autor = sValor;

            sValor = GetLibroMeta("dc:date", xDoc, nm);

            if (sValor != null)
            {
                DateTime fecha;
                // Only the exact yyyy-MM-dd form is accepted. A year on its own, or any other
                // format, is silently ignored and FechaCreacion stays unset.
                if (DateTime.TryParseExact(sValor, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out fecha))
                    libro.FechaCreacion = fecha;
            }

            sValor = GetLibroMeta("dc:format", xDoc, nm);
            if (sValor != null) libro.Formato = sValor;

            sValor = GetLibroMeta("dc:language", xDoc, nm);
            if (sValor != null) libro.Idioma = sValor;

            sValor = GetLibroMeta("dc:publisher", xDoc, nm);
            if (sValor != null) libro.PublicadoPor = sValor;

            sValor = GetLibroMeta("ncc:totalTime", xDoc, nm);
            if (sValor != null)
            {
                // Expects hours:minutes:seconds; for example "1:02:03" gives 3600 + 120 + 3 = 3723
                // seconds. A part with a fraction such as "03.5" fails Int32.TryParse and leaves
                // Duracion unset.
                string[] values = sValor.Split(':');
                double totalSecs;
                int hou, min, sec;
                if (Int32.TryParse(values[0], out hou) == true && Int32.TryParse(values[1], out min) == true && Int32.TryParse(values[2], out sec) == true)
                {
                    totalSecs = hou * 3600 + min * 60 + sec;
                    libro.Duracion = totalSecs;
                }
            }

            sValor = GetLibroMeta("ncc:narrator", xDoc, nm);
            if (sValor != null) libro.Narrador = sValor;

            sValor = GetLibroMeta("ncc:sourceEdition", xDoc, nm);
            if (sValor != null) libro.Edicion = sValor;

            sValor = GetLibroMeta("ncc:sourcePublisher", xDoc, nm);
            if (sValor != null) libro.Editorial = sValor;

            sValor = GetLibroMeta("dc:identifier", xDoc, nm);
            if (sValor != null) libro.Identificador = sValor;

            #endregion Obtener un meta con GetLibroMeta
            #endregion Empezar a obtener info para el objeto Libro

            #region Comenzar a popular el objeto Disco

            Disco disco = new Disco();
            // The body element is stored on the disc. Chapters and pages are later read only from
            // its direct children.
            nodo = xDoc.SelectSingleNode(GetNsPath("//html/body", nm), nm);

            disco.NManager = nm;
            disco.NodoDatosDaisy = nodo;

            // setInfo such as "2 of 5" (case-insensitive) gives NumDisco 2 and NumeroDiscos 5.
            // Without a match, the disc is numbered 1 and NumeroDiscos is not set.
            sValor = GetLibroMeta("ncc:setInfo", xDoc, nm);
            if(!string.IsNullOrWhiteSpace(sValor))
            {
                Regex r = new Regex(@"(?<discoActual>\d+) of (?<totalDiscos>\d+)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
                Match m = r.Match(sValor);
                if (m.Success)
                {
                    disco.NumDisco = Int32.Parse(m.Groups["discoActual"].Value);
                    libro.NumeroDiscos = Int32.Parse(m.Groups["totalDiscos"].Value);
                }
                else
                    disco.NumDisco = 1;
            }
            else
                disco.NumDisco = 1;

            // Origen holds the zip path for zips and the folder for folders. ObtenerCapitulosDisco
            // decides which kind it has from a ".zip" ending on this value.
            if (esZipResult)
                disco.Origen = ruta;
            else
                disco.Origen = Path.GetDirectoryName(ruta);

            // An NCC at the root of the zip gives an empty folder, not "/".
            if (esZipResult)
                disco.RutaEnZip = sRutaZip.Substring(0, sRutaZip.Length - "ncc.html".Length);

            // Set before chapters are loaded, because each Capitulo copies dc.Libro while it is
            // built.
            disco.Libro = libro;

            ObtenerCapitulosDisco(disco);
            ObtenerPaginasDisco(disco);

            #endregion Comenzar a popular el objeto Disco

            // The Libro gets a list with just this disc, even when setInfo reports more discs.
            libro.Discos = new List<Disco>();
            libro.Discos.Add(disco);

            return libro;
        }

        #endregion Leer un fichero daisy (desde fs o zip)

        #region Library
        /// <summary>
        /// Stream.Read may return fewer bytes than requested, so reading repeats until the buffer
        /// is full. For example, a 10-byte entry may arrive as 6 bytes and then 4. If the stream
        /// ends first, an EndOfStreamException is thrown rather than returning a partly filled
        /// buffer.
        /// </summary>
        private static void ReadWholeArray(Stream stream, byte[] data)
        {
            int offset = 0;
            int remaining = data.Length;
            while (remaining > 0)
            {
                int read = stream.Read(data, offset, remaining);
                if (read <= 0)
                    throw new EndOfStreamException
                        (String.Format("End of stream reached with {0} bytes left to read", remaining));
                remaining -= read;
                offset += read;
            }
        }

        #endregion

        /// <summary>
        /// Indica si una ruta relativa, combinada con la carpeta indicada, queda dentro de dicha carpeta.
        /// </summary>
        /// <param name="carpeta">La carpeta base.</param>
        /// <param name="ruta">La ruta relativa a la carpeta base.</param>
        /// <returns>true si la ruta resultante está dentro de la carpeta base.</returns>
        private static bool EstaDentroDeCarpeta(string carpeta, string ruta)
        {
            // An empty or null base folder is taken as the current directory.
            if (string.IsNullOrEmpty(carpeta))
                carpeta = ".";
            // A trailing separator is added so that a base of "books" does not accept a sibling
            // such as "bookshelf". Both paths are made absolute first, so "../x.smil" resolves
            // outside the base and gives false. The comparison ignores case.
            string baseCompleta = Path.GetFullPath(carpeta).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string rutaCompleta = Path.GetFullPath(Path.Combine(carpeta, ruta));
            return rutaCompleta.StartsWith(baseCompleta, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Obtiene el sub-nodo concreto de los metadatos Daisy.
        /// </summary>
        /// <param name="nombre">El nombre del meta a obtener.</param>
        /// <param name="doc">El documento daisy.</param>
        /// <param name="xnm">El namespaceManager.</param>
        /// <returns>El valor del atributo content del meta, o null si no existe.</returns>
        private static string GetLibroMeta(String nombre, XmlDocument doc, XmlNamespaceManager xnm)
        {
            // The usual case is the content attribute, as in <meta name="dc:creator"
            // content="...">.
            return GetLibroMeta(nombre, "content", doc, xnm);
        }

        /// <summary>
        /// Obtiene el sub-nodo concreto de los metadatos Daisy.
        /// </summary>
        /// <param name="nombre">El nombre del meta a obtener.</param>
        /// <param name="atributo">El nombre del atributo del nodo meta (normalmente content).</param>
        /// <param name="doc">El documento daisy.</param>
        /// <param name="xnm">El namespace manager.</param>
        /// <returns>El valor del atributo del meta, o null si no existe.</returns>
        static string GetLibroMeta(string nombre, string atributo, XmlDocument doc, XmlNamespaceManager xnm)
        {
            // nombre is placed inside a single-quoted XPath literal. With nm set, the path becomes
            // "//ns1:html/ns1:head/ns1:meta[@name='dc:creator']".
            XmlNode nodo = doc.SelectSingleNode(GetNsPath("//html/head/meta[@name='" + nombre + "']", xnm), xnm);
            if (nodo != null)
                if (nodo.Attributes[atributo] != null)
                    return nodo.Attributes[atributo].Value;
                else
                    return null;
            else
                return null;
        }

        /// <summary>
        /// Dependiendo del fichero xml de que se trate, y de si tiene o no namespace, devuelve el path apropiado a la expression xpath.
        /// </summary>
        /// <param name="path">La expresión xpath exacto que queremos consultar. Puede ser "//miexpresion/onepath" o "miexpresion/otropath/cosa/de/esas/..."</param>
        /// <param name="xnm">El namespaceManager del xlm doc.</param>
        /// <returns>La expression xpath ajustada para que no haya problema de namespaces, etc.</returns>
        static string GetNsPath(string path, XmlNamespaceManager xnm)
        {
            // The leading "//" is noted before rewriting, because each "/" is about to gain a
            // prefix.
            bool inicia_por_doble_limitador = path.StartsWith("//");
            if (xnm == null)
                return path;
            else
            {
                if (inicia_por_doble_limitador)
                    path = path.Substring(1);


                // Traced for "//html/body": cut to "/html/body", then "/ns1:html/ns1:body", and
                // the "/" added back below gives "//ns1:html/ns1:body".
                path = path.Replace("/", @"/ns1:");
                if (inicia_por_doble_limitador)
                    path = "/" + path;


                // Relative paths get the prefix on their first step: "a" becomes "ns1:a", and
                // "span[@class='page-normal']" becomes "ns1:span[@class='page-normal']".
                if (!path.StartsWith("/"))
                    path = "ns1:" + path;
                
                return path;
            }
        }

        /// <summary>
        /// Obtiene la duración del capítulo.
        /// </summary>
        /// <param name="c">El capítulo del que se quiere obtener la duración.</param>
        /// <param name="zf">En el caso de que el libro en formato Daisy sea en formato Zip se ha de pasar el objeto zip. Si no, por defecto, se buscará en la ruta de acceso del disco.</param>
        /// <returns>La duración del capítulo en segundos.</returns>
        static double ObtenerDuracionCapitulo(Capitulo c, ZipFile zf)
        {

            #region Obtener el contenido del fichero smil en función de si tenemos o no un fichero zip
            String pSmilFile;
            string sContenidoSMIL;
            if (zf == null)
            {
                // SMIL references are relative to the disc folder. The containment check rejects
                // references such as "../x.smil" that resolve outside it.
                pSmilFile = Path.Combine(c.Disco.Origen, c.FicheroSmil);
                if (!EstaDentroDeCarpeta(c.Disco.Origen, c.FicheroSmil) || !System.IO.File.Exists(pSmilFile))
                    throw new DaisyException(@"No se encontró e lfichero smil para el capítulo. Capítulo: " + c.Num + ", disco " + c.Disco.NumDisco.ToString(), c.Disco.NodoDatosDaisy.InnerXml, null);
                sContenidoSMIL = File.ReadAllText(pSmilFile, Encoding.GetEncoding(1252));
            }
            else
            {
                // Path.Combine can put a backslash between folder and file, while zip entry names
                // use "/", so the separators are swapped before the lookup.
                sContenidoSMIL = GetFileTextFromZip(zf, Path.Combine(c.Disco.RutaEnZip, c.FicheroSmil).Replace(@"\", @"/"));
                if (sContenidoSMIL == null)
                    throw new DaisyException(@"No se encontró el fichero smil en el zip del libro daisy para este capítulo. Capítulo nº " + c.Num + ". Disco " + c.Disco.NumDisco.ToString(), c.Disco.NodoDatosDaisy.InnerXml, null);
            }

            // Takes the dur of the first seq tag, for example dur="123.45s" giving 123.45. '.'
            // does not match a newline here, so the seq tag and its dur must be on one line. The
            // value must be plain seconds ending in "s".
            Regex regSmil = new Regex(@"\<seq.*?dur=\""(?<duracion>[\d\.]+?)s\""", RegexOptions.Compiled);

            Match mtc= regSmil.Match(sContenidoSMIL);
            // A SMIL with no matching seq gives a duration of 0, not an error.
            if (!mtc.Success)
                return 0f;
            else
                return Double.Parse(mtc.Groups["duracion"].Value, CultureInfo.InvariantCulture);
            #endregion Obtener el contenido del fichero smil en función de si tenemos o no un fichero zip
        }

        /// <summary>
        /// Obtiene los clips de un fichero smil.
        /// </summary>
        /// <param name="c">El capítulo.</param>
        /// <param name="zf">En el caso de que el libro en formato Daisy sea en formato Zip se ha de pasar el objeto zip. Si no, por defecto, se buscará en la ruta de acceso del disco.</param>
        static void ObtenerClipsCapitulo(Capitulo c, ZipFile zf = null)

        {


            #region definir variables
            string sContenidoSMIL;
            int nNumClip = 1;
            // Accepts clip times such as "npt=12.5s" (12.5) or "npt=3s" (3). Any other form makes
            // the chapter throw.
            Regex regExpSegundos = new Regex(@"^npt\=(?<secs>\d+\.?\d*)s$", RegexOptions.Compiled);
            XDocument xSmil = new XDocument();



            #endregion

            #region Obtener contenido del fichero SMIL
            // Same lookup rules as ObtenerDuracionCapitulo: on disk, references must stay inside
            // the disc folder; in a zip, the path uses forward slashes.
            if (zf == null)
            {
                String pFicheroSMIL = Path.Combine(c.Disco.Origen, c.FicheroSmil);
                if (!EstaDentroDeCarpeta(c.Disco.Origen, c.FicheroSmil) || !System.IO.File.Exists(pFicheroSMIL))
                    throw new DaisyException(@"No se encontró e lfichero smil para el capítulo. Capítulo º " + c.Num + ". Disco " + c.Disco.NumDisco.ToString(), c.Disco.NodoDatosDaisy.InnerXml, null);
                else
                    sContenidoSMIL = File.ReadAllText(pFicheroSMIL, Encoding.GetEncoding(1252));
            }
            else
            {
                sContenidoSMIL = GetFileTextFromZip(zf, Path.Combine(c.Disco.RutaEnZip, c.FicheroSmil).Replace(@"\", @"/"));
                if (sContenidoSMIL == null)
                    throw new DaisyException(@"No se encontró el fichero smil en el zip del libro daisy para este capítulo. Capítulo nº " + c.Num + ". Disco: " + c.Disco.NumDisco.ToString(), c.Disco.NodoDatosDaisy.InnerXml, null);


            }
            #endregion Obtener contenido del fichero SMIL

            #region Obtener clips
            try
            {
                xSmil = XDocument.Parse(sContenidoSMIL);
                // Descendants("audio") matches only audio elements with no namespace. A SMIL with
                // a default namespace yields none and throws the DaisyException below, which the
                // XmlException handler does not catch.
                var ruta = from nd in xSmil.Descendants("audio")
                           select nd;


                if (ruta.Count() == 0)
                    throw new DaisyException(@"No se encontraron clips en el fichero smil del capítulo. Capítulo nº: " + c.Num + ". Disco: " + c.Disco.NumDisco.ToString(), c.Disco.NodoDatosDaisy.InnerXml, null);
                else
                {
                    foreach (XElement el in ruta)
                    {
                        // The text id is taken from the audio element's grandparent, as with par >
                        // seq > audio next to par > text. Every audio under the same grandparent
                        // gets that same id.
                        XElement textAudio = 
                            (from iel in el.Parent.Parent.Elements("text")
                                       where !(iel.Attribute("id") == null)
                                       select iel)
                                       .FirstOrDefault();


                        Clip clp = new Clip();
                        // A missing clip-begin or clip-end aborts the whole chapter, and with it
                        // the book load.
                        if (el.Attribute("clip-begin") == null || el.Attribute("clip-end") == null)
                            throw new DaisyException(@"No se encontraron los atributos clip-begin o clip-end en el emento audio dclip actual en el smil de este capítulo. Capítulo nº " + c.Num + ". Disco " + c.Disco.NumDisco.ToString(), c.Disco.NodoDatosDaisy.InnerXml, null);



                        string pClip = el.Attribute("src").Value;
                        string pClipBegin = el.Attribute("clip-begin").Value;
                        string pClipEnd = el.Attribute("clip-end").Value;
                        if (!regExpSegundos.IsMatch(pClipBegin))
                            throw new DaisyException(@"El formato de la duración del inicio del clip no es válido. Valor: " + pClipBegin + ". Capítulo nº" + c.Num + ". Disco " + c.Disco.NumDisco.ToString() + ".", c.Disco.NodoDatosDaisy.InnerXml, null);
                        else if (!regExpSegundos.IsMatch(pClipEnd))
                            throw new DaisyException(@"El formato de la duración del final del clip no es válido. Valor: " + pClipEnd + ". Capítulo nº" + c.Num + ". Disco " + c.Disco.NumDisco.ToString() + ".", c.Disco.NodoDatosDaisy.InnerXml, null);
                        else
                        {

                            // Clips whose audio file is missing, or lies outside the disc folder,
                            // are skipped without error. nNumClip advances only for kept clips, so
                            // with three audio elements and the second missing, the clips are
                            // numbered 1 and 2.
                            if (!c.Disco.EsZip && (!EstaDentroDeCarpeta(c.Disco.Origen, pClip) || !System.IO.File.Exists(Path.Combine(c.Disco.Origen, pClip))))
                                continue;
                            else
                            {
                                // Inside a zip, the audio is looked up as the NCC's folder plus
                                // src, ignoring case.
                                if (c.Disco.EsZip && zf.FindEntry(c.Disco.RutaEnZip + pClip, true) == -1)
                                    continue;
                                else
                                {
                                    clp.Fichero = pClip;
                                    clp.NumClip = nNumClip;
                                    clp.Inicio = Double.Parse(regExpSegundos.Match(pClipBegin).Groups["secs"].Value, CultureInfo.InvariantCulture);
                                    clp.Fin = Double.Parse(regExpSegundos.Match(pClipEnd).Groups["secs"].Value, CultureInfo.InvariantCulture);
                                    clp.Capitulo = c;
                                    if (textAudio != null)
                                        clp.IdTexto = textAudio.Attribute("id").Value;

                                    // Each clip goes to the chapter and to the disc-wide list in
                                    // document order. ObtenerPaginasDisco relies on that order to
                                    // carry pages forward.
                                    c.Clips.Add(clp);
                                    c.Disco.TodosClips.Add(clp);
                                    nNumClip++;
                                }
                            }
                        }
                    }
                }
            }
            catch (XmlException ex)
            {


                // Line breaks are removed because '.' in these patterns does not cross newlines,
                // and par blocks usually span several lines.
                sContenidoSMIL = sContenidoSMIL.Replace("\r", "").Replace("\n", "");
                // Each par block is matched up to its first closing tag. text and audio are
                // expected as self-closing tags.
                Regex regExpresion = new Regex(@"<par.*?>.+?</par>", RegexOptions.Compiled | RegexOptions.Multiline);
                Regex regTexto = new Regex(@"<text.*?/>", RegexOptions.Compiled | RegexOptions.Multiline);
                Regex regAudio = new Regex(@"<audio.*?/>", RegexOptions.Compiled | RegexOptions.Multiline);
                MatchCollection mtxBloques = regExpresion.Matches(sContenidoSMIL);


                if (mtxBloques.Count == 0)
                {
                    // Files without par blocks are read by seq blocks instead. If there are none
                    // of those either, the chapter fails and the message includes the original XML
                    // error.
                    regExpresion = new Regex(@"<seq.*?>.*?</seq>", RegexOptions.Compiled | RegexOptions.Multiline);
                    mtxBloques = regExpresion.Matches(sContenidoSMIL);

                    if (mtxBloques.Count == 0)
                        throw new DaisyException(@"Error al obtener la información del clip del fichero smil del capítulo a través de expresiones regulares, debido a que la obtención por parseo Xml ya había fallado con anterioridad, con el mensaje: " + ex.Message + ". Capítulo nº " + c.Num + ". Disco " + c.Disco.NumDisco.ToString(), c.Disco.NodoDatosDaisy.InnerXml, null);
                }


                foreach (Match m in mtxBloques)
                {
                    string valor = m.Value;
                    string valorTexto = null;
                    Match mt = regTexto.Match(valor);
                    if (mt.Success)
                        valorTexto = mt.Value;
                    MatchCollection mtcAudio = regAudio.Matches(valor);

                    if (mtcAudio.Count > 0)
                    {
                        for (int _i = 0; _i < mtcAudio.Count; _i++)
                        {
                            Match mAudio = mtcAudio[_i];
                            // Each audio tag is parsed on its own. A tag that is not well-formed
                            // alone throws an XmlException that escapes this handler.
                            XElement xelAudio = XElement.Parse(mAudio.Value);

                            Clip clp = new Clip();
                            if (xelAudio.Attribute("clip-begin") == null || xelAudio.Attribute("clip-end") == null)
                                throw new DaisyException(@"No se encontraron los atributos clip-begin o clip-end en el emento audio del smil de este capítulo. Capítulo: " + c.Num + ", disco " + c.Disco.NumDisco.ToString(), c.Disco.NodoDatosDaisy.InnerXml, null);
                            string pClip = xelAudio.Attribute("src").Value;
                            string pClipBegin = xelAudio.Attribute("clip-begin").Value;
                            string pClipEnd = xelAudio.Attribute("clip-end").Value;
                            if (!regExpSegundos.IsMatch(pClipBegin))
                                throw new DaisyException(@"El formato de la duración del inicio del clip no es válido. valor: " + pClipBegin + ". Capítulo: " + c.Num + ", disco " + c.Disco.NumDisco.ToString(), c.Disco.NodoDatosDaisy.InnerXml, null);
                            else if (!regExpSegundos.IsMatch(pClipEnd))
                                throw new DaisyException(@"El formato de la duración del fin del clip no es válido. Valor: " + pClipEnd + ". Capítulo: " + c.Num + ", disco " + c.Disco.NumDisco.ToString(), c.Disco.NodoDatosDaisy.InnerXml, null);
                            else
                            {
                                if (!c.Disco.EsZip && (!EstaDentroDeCarpeta(c.Disco.Origen, pClip) || !System.IO.File.Exists(Path.Combine(c.Disco.Origen, pClip))))
                                    continue;
                                else
                                {
                                    if (c.Disco.EsZip && zf.FindEntry(c.Disco.RutaEnZip + pClip, true) == -1)
                                        continue;
                                    else
                                    {
                                        clp.Fichero = pClip;
                                        clp.NumClip = nNumClip;
                                        clp.Inicio = Double.Parse(regExpSegundos.Match(pClipBegin).Groups["secs"].Value, CultureInfo.InvariantCulture);
                                        clp.Fin = Double.Parse(regExpSegundos.Match(pClipEnd).Groups["secs"].Value, CultureInfo.InvariantCulture);
                                        clp.Capitulo = c;
                                        // Unlike the XML path, only the first audio in a block
                                        // gets the text id.
                                        if (_i == 0 && valorTexto != null)
                                        {
                                            XElement xelTexto = XElement.Parse(valorTexto);
                                            clp.IdTexto = xelTexto.Attribute("id").Value;
                                        }

                                        c.Clips.Add(clp);
                                        c.Disco.TodosClips.Add(clp);
                                        nNumClip++;
                                    }
                                }
                            }

                        }
                    }
                }
            }
            #endregion Obtener clips
        }

        /// <summary>
        /// Obtiene el fichero ncc de dentro de un fichero zip.
        /// </summary>
        /// <param name="zip_path">La ruta de acceso del fichero zip.</param>
        /// <param name="ncc_path">El parámetro de salida out con la ruta interior del fichero ncc. Por ejemplo carpetaInterior/ncc.html.</param>
        /// <returns>Un valor de ZipNCCResults que indica el resultado.</returns>
        public static ZipNCCResults GetNccFileFromZip(string zip_path, out string ncc_path)
        {
            ZipFile zf;
            // The root itself ("") is searched as well as its folders.
            List<string> CarpetasEnLaRaiz = new List<string> { "" };
            int entryFound = -1;
            List<int> ArchivosEncontrados = new List<int>();
            ncc_path = null;
            try
            {
                zf = new ZipFile(zip_path);
            }
            catch (Exception)
            {
                return ZipNCCResults.Error;
            }

            foreach (ZipEntry zffile in zf)
            {
                if (zffile.Name.Contains("/"))
                {
                    string dirParcial = zffile.Name.Substring(0, zffile.Name.IndexOf("/") + 1);
                    if (!CarpetasEnLaRaiz.Contains(dirParcial))
                        CarpetasEnLaRaiz.Add(dirParcial);
                }
            }

            foreach (string carpeta in CarpetasEnLaRaiz)
            {
                // The name must be exactly "ncc.html", with case respected. For example,
                // "a/ncc.html" and "b/ncc.html" together give MultipleNCC.
                entryFound = zf.FindEntry(carpeta + "ncc.html", false);
                if (entryFound > -1)
                {
                    ArchivosEncontrados.Add(entryFound);
                }
            }

            if (ArchivosEncontrados.Count==0)
            {
                zf.Close();
                return ZipNCCResults.NotFound;
            }
            else if (ArchivosEncontrados.Count > 1)
            {
                zf.Close();
                return ZipNCCResults.MultipleNCC;
            }
            else
                ncc_path = zf[ArchivosEncontrados[0]].Name;
                zf.Close();
                return ZipNCCResults.OK;
        }

        /// <summary>
        /// Obtiene el texto contenido en un fichero contenido en un zip.
        /// </summary>
        /// <param name="zf">Un objeto ZipFile que permite gestionar como tal un archivo zip</param>
        /// <param name="filename">La ruta de acceso al fichero deseado dentro del zip.</param>
        /// <returns>El texto del fichero, o null si no se encuentra.</returns>
        public static string GetFileTextFromZip(ZipFile zf, string filename)
        {

            // Entries are decoded with code page 1252, matching how folder files are read.
            Encoding encTmp = Encoding.GetEncoding(1252);
            if (zf == null)
                return null;
            else
            {
                // The lookup ignores case. A missing entry, or a null zf, gives null rather than
                // an exception, and the SMIL readers turn that null into a DaisyException.
                int entryFound = zf.FindEntry(filename, true);
                if (entryFound == -1)
                    return null;
                else
                {
                    ZipEntry entry = zf[entryFound];

                    byte[] data;
                    using (var s = zf.GetInputStream(entry))
                    {
                        // The buffer is sized from the entry's uncompressed size and filled
                        // completely by ReadWholeArray.
                        data = new byte[entry.Size];
                        ReadWholeArray(s, data);
                    }

                    return encTmp.GetString(data);
                }
            }
        }

        /// <summary>
        /// Obtiene el contenido de un fichero contenido en un zip y lo devuelve como stream.
        /// </summary>
        /// <param name="zf">Un objeto ZipFile que permite gestionar como tal un archivo zip.</param>
        /// <param name="filename">La ruta de acceso al fichero deseado dentro del zip.</param>
        /// <returns>Un MemoryStream con el contenido del fichero.</returns>
        public static MemoryStream GetStreamFromZip(ZipFile zf, string filename)
        {
            // Unlike GetFileTextFromZip, a missing entry throws here. zf must still be open.
            int entryFound = zf.FindEntry(filename, true);
            if (entryFound == -1)
                throw new FileNotFoundException("No se encontró el archivo especificado dentro del contenedor zip.");
            else
            {
                ZipEntry entry = zf[entryFound];

                byte[] data;
                using (var s = zf.GetInputStream(entry))
                {
                    data = new byte[entry.Size];
                    ReadWholeArray(s, data);
                }

                // The whole entry is copied into memory, so the returned stream stays usable after
                // the archive is closed.
                return new MemoryStream(data);
            }
        }

        /// <summary>
        /// Lee un fichero para daisy y lo formatea para que se permite leerlo como xml.
        /// Elimina el doctype (para que no busque los ficheros en Internet sino en local).
        /// </summary>
        /// <param name="contenidoFichero">Una cadena con el contenido del fichero.</param>
        /// <returns>Un objeto XmlDocument con el contenido del fichero.</returns>
        public static XmlDocument GetXMLDaisy(string contenidoFichero)
        {
            string sDoctype = null;
            // The head tag in any case; without one, the document is taken from its body.
            int pos = contenidoFichero.IndexOf("<head", StringComparison.InvariantCultureIgnoreCase);
            if (pos < 0) pos = contenidoFichero.IndexOf("<body", StringComparison.InvariantCultureIgnoreCase);
            string sInicioHtml = contenidoFichero.Substring(0, pos);
            // The DOCTYPE is looked for only in the text before pos, and only in uppercase.
            if (sInicioHtml.Contains("<!DOCTYPE"))
            {
                string sDocTypetmp = null;
                // Gives the DTD folder name. For "-//W3C//DTD XHTML 1.0 Transitional//EN", the
                // lower-cased label "xhtml 1.0 transitional" is cut at the first '.' to "xhtml 1",
                // and spaces are removed to give "xhtml1".
                Regex regex = new Regex(@"<!doctype.*?html.*?public.*?""-//w3c//dtd (?<doctype>.*?)//", RegexOptions.Compiled);
                // doctype captures "<!DOCTYPE" through the public identifier, stopping before its
                // closing quote. dtd is the file name after the last slash of the system
                // identifier, such as xhtml1-transitional.dtd.
                Regex regex_docname = new Regex(@"(?<doctype><!DOCTYPE (.+))\"" \""(.+)/(?<dtd>.+\.dtd)\"">", RegexOptions.Compiled);
                if (regex.IsMatch(sInicioHtml.ToLower()))
                {
                    sDocTypetmp = regex.Match(sInicioHtml.ToLower()).Groups["doctype"].Value;
                    sDocTypetmp = sDocTypetmp.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries)[0].Replace(" ", "");
                }
                else
                {
                    sDocTypetmp = "XHTML1";
                }

                if (regex_docname.IsMatch(sInicioHtml))
                {
                    Match m = regex_docname.Match(sInicioHtml);
                    string pDtdFile = m.Groups["dtd"].Value;
                    if (!string.IsNullOrEmpty(pDtdFile))
                    {

                        // A DTD reference requires a "dtd" folder under the application's startup
                        // path, and the named file inside the subfolder found above. If either is
                        // missing, the load fails.
                        if (!Directory.Exists(Path.Combine(Application.StartupPath, "dtd")))
                            throw new DirectoryNotFoundException("DTD directory not found.");
                        else
                        {
                            string CompleteDtdFileName = Path.Combine(Application.StartupPath, "dtd\\" + sDocTypetmp + "\\" + pDtdFile);
                            if (!File.Exists(CompleteDtdFileName))
                                throw new FileNotFoundException(@"No se encontró el fichero de tipo de documento " + sDocTypetmp + " " + pDtdFile + ".");
                            else
                            {
                                sDoctype = m.Groups["doctype"].Value + @""" """ + "file://" + Path.Combine(Application.StartupPath, "dtd\\" + sDocTypetmp + "\\" + pDtdFile).Replace("\\", "/") + @""">";
                            }
                        }
                    }
                    else
                    {
                        sDoctype = null;
                    }
                }
            }

            // Only the text from head or body through "</body>" (seven characters) is kept. The
            // original html tag and anything after the body are dropped and replaced by a new html
            // wrapper in the XHTML namespace.
            contenidoFichero = contenidoFichero.Substring(pos);
            contenidoFichero = contenidoFichero.Substring(0, contenidoFichero.LastIndexOf("</body", StringComparison.InvariantCultureIgnoreCase) + 7);
            contenidoFichero = (!string.IsNullOrEmpty(sDoctype) ? sDoctype + Environment.NewLine : "") + "<html " + " xmlns=\"http://www.w3.org/1999/xhtml\">" + Environment.NewLine + contenidoFichero + Environment.NewLine + "</html>";
            // XML tags are case-sensitive, so the plain uppercase head and body tags are
            // lowercased to pair with each other. Tags that carry attributes keep their case.
            contenidoFichero = contenidoFichero.Replace("<HEAD>", "<head>").Replace("</HEAD>", "</head>").Replace("<BODY>", "<body>").Replace("</BODY>", "</body>");
            // Only an ampersand with a space on each side is escaped. Other bare ampersands still
            // reach the parser.
            contenidoFichero = contenidoFichero.Replace(" & ", " &amp; ");

            // Inserts a missing space after an attribute value that runs straight into a letter or
            // digit. For example, <a href="x.smil"class="y"> becomes <a href="x.smil" class="y">.
            Regex regFixErrXML = new Regex(@"\<(?<etiqueta>.+?)\s(?<atributo>.+?)\=\""(?<valor>[^\""]+?)\""(?<letra>[a-zA-Z0-9])",RegexOptions.IgnoreCase | RegexOptions.Multiline |RegexOptions.Compiled);
            contenidoFichero = regFixErrXML.Replace(contenidoFichero, (Match m) => {
                return @"<" + m.Groups["etiqueta"].Value + " " + m.Groups["atributo"].Value + "=\"" + m.Groups["valor"].Value + "\" " + m.Groups["letra"].Value;
            });

            XmlDocument xDoc = new XmlDocument();
            // Lee la dtd local que nombra el DOCTYPE.
            xDoc.XmlResolver = new XmlUrlResolver();
            // On any failure, the DOCTYPE built above is cut off and replaced by one pointing to
            // the local XHTML 1.0 Transitional DTD, and the text is parsed once more. A second
            // failure goes to the caller.
            try
            {
                xDoc.LoadXml(contenidoFichero);
            }
            catch (Exception)
            {
                // The built DOCTYPE ends with .dtd"> (six characters), so everything through it is
                // dropped. Without it, the whole text is kept.
                int finDoctype = contenidoFichero.IndexOf(@".dtd"">");
                contenidoFichero = contenidoFichero.Substring(finDoctype < 0 ? 0 : finDoctype + 6);
                contenidoFichero = @"<!DOCTYPE html PUBLIC "" -//W3C//DTD XHTML 1.0 Transitional//EN"" ""file://" + Path.Combine(Application.StartupPath, @"dtd\xhtml1\xhtml1-transitional.dtd").Replace(@"\", @"/") + @""">" + Environment.NewLine + contenidoFichero;
                try
                {
                    xDoc.LoadXml(contenidoFichero);
                }
                catch (Exception exInternal)
                {
                    throw exInternal;
                }
            }

            return xDoc;
        }

        /// <summary>
        /// Obtiene la duración de un fichero mp3.
        /// </summary>
        /// <param name="filename">Ruta de acceso a un fichero mp3</param>
        /// <returns>La duración en segundos del fichero mp3</returns>
        public static double GetMp3Duration(string filename)
        {
            // The duration comes from the player object, which is disposed on return.
            using (SoundPlayer sp = new SoundPlayer(filename))
            {
                return sp.SoundDuration;
            }
        }


        /// <summary>
        /// Obtiene los capítulos de un disco.
        /// </summary>
        /// <param name="dc">El disco a probar.</param>
        public static void ObtenerCapitulosDisco(Disco dc)
        {
            int pCapituloActual = 0;
            ZipFile zf = null;
            // A disc is treated as a zip when Origen ends in ".zip", ignoring case. The archive is
            // opened once here and shared by all chapters for clip and duration reading.
            bool esZip = dc.Origen.ToLower().EndsWith(".zip");
            if (esZip)
            {
                zf = new ZipFile(dc.Origen);
            }

            // The zip is closed in finally, so a chapter that fails to load does not leave it open.
            try
            {
                // Only direct children of the body are read. Headings are two-character names of
                // "h" or "H" plus a digit, so "h2" gives level 2, while "hr" and "h10" are
                // ignored.
                foreach (XmlNode el in dc.NodoDatosDaisy.ChildNodes)
                {
                    if (el.Name.Length == 2 && el.Name.StartsWith("h", true, CultureInfo.InvariantCulture) && Regex.IsMatch(el.Name.Substring(1, 1), @"\d"))
                    {

                        int nNivel = Int32.Parse(el.Name.Substring(1, 1));
                        // The heading's link may be a lowercase or uppercase "a". The step gets
                        // the ns1 prefix when the disc has a namespace manager.
                        XmlNode eTagA = el.SelectSingleNode(GetNsPath("a", dc.NManager), dc.NManager);
                        if (eTagA == null)
                            eTagA = el.SelectSingleNode(GetNsPath("A", dc.NManager), dc.NManager);

                        Capitulo cp = new Capitulo();
                        cp.Disco = dc;
                        cp.Libro = dc.Libro;
                        string hrefValue = eTagA.Attributes["href"].Value;
                        // The fragment is cut from the link, so "ch01.smil#txt_1" names the SMIL
                        // file "ch01.smil".
                        hrefValue = hrefValue.Substring(0, hrefValue.IndexOf(@"#"));
                        cp.FicheroSmil = hrefValue;
                        cp.Nombre = eTagA.InnerText.Trim();
                        pCapituloActual++;
                        cp.Num = pCapituloActual;
                        cp.Nivel = nNivel;
                        // Clips must load first, because FicheroMp3 is taken from the first kept
                        // clip. It is null if every clip was skipped.
                        ObtenerClipsCapitulo(cp, zf);
                        cp.FicheroMp3 = cp.Clips.Select(clp => clp.Fichero).FirstOrDefault();
                        cp.Duracion = ObtenerDuracionCapitulo(cp, zf);
                        dc.TodosCapitulos.Add(cp);

                        // The new chapter is placed against the last chapter added anywhere in the
                        // tree, found by following last children down. For example, h1 A, h2 B, h2
                        // C, h1 D gives A at the disc, B and C under A, and D back at the disc.
                        if (dc.Capitulos.Count > 0)
                        {
                            Capitulo cp_ultcap = dc.Capitulos.LastOrDefault();
                            for (; cp_ultcap.Capitulos != null && cp_ultcap.Capitulos.Count > 0; cp_ultcap = cp_ultcap.Capitulos.LastOrDefault())
                            { }

                            // A deeper level becomes a child, even when levels are skipped, as
                            // with h1 followed directly by h3.
                            if (cp_ultcap.Nivel < cp.Nivel)
                            {
                                cp.Padre = cp_ultcap;
                                cp_ultcap.Capitulos.Add(cp);
                            }
                            else if (cp_ultcap.Nivel == cp.Nivel)
                            {
                                cp.Padre = cp_ultcap.Padre;
                                cp_ultcap.Padre.Capitulos.Add(cp);
                            }
                            else if (cp_ultcap.Nivel > cp.Nivel)
                            {
                                // Climbs parents until reaching a chapter no deeper than the new
                                // one, then attaches the new chapter beside it.
                                for (; cp_ultcap.Nivel > cp.Nivel; cp_ultcap = (Capitulo)cp_ultcap.Padre) { }
                                cp.Padre = cp_ultcap.Padre;
                                cp_ultcap.Padre.Capitulos.Add(cp);
                            }
                        }
                        else
                        {
                            // The first chapter of the disc has the Disco itself as parent.
                            cp.Padre = dc;
                            dc.Capitulos.Add(cp);
                        }

                    }
                }
            }
            finally
            {
                // Closing here also covers a chapter that throws during loading.
                if (zf != null) zf.Close();
            }
        }

        static void ObtenerPaginasDisco(Disco d)
        {
            // Only page-normal spans that are direct children of the body are read. Without any,
            // no clip gets a page.
            XmlNodeList xlPags = d.NodoDatosDaisy.SelectNodes(GetNsPath("span[@class='page-normal']", d.NManager), d.NManager);
            Pagina i_page_ant = null;
            if (xlPags.Count == 0)
                return;

            foreach (XmlNode spn in xlPags)
            {
                String idPagina = null;
                // The page id is the fragment of the span's link, so "ch01.smil#pg_5" gives
                // "pg_5". Without a link, or with no '#', the span's own id is used.
                XmlNode aLinkTag = spn.SelectSingleNode(GetNsPath("a", d.NManager), d.NManager);
                if (aLinkTag != null)
                {
                    if (aLinkTag.Attributes["href"] != null)
                    {
                        idPagina = aLinkTag.Attributes["href"].Value;
                        if (idPagina.Contains("#"))
                        {
                            idPagina = idPagina.Substring(idPagina.IndexOf("#") + 1);
                        }
                        else
                            idPagina = null;
                    }
                }
                if (idPagina == null)
                    idPagina = spn.Attributes["id"].Value;

                // The page matches the first clip whose SMIL text id equals the page id. Pages
                // with no such clip are left out of Paginas.
                Clip iClip = d.TodosClips.Where(iclp => iclp.IdTexto == idPagina).FirstOrDefault();

                if (iClip == null)
                {
                    continue;
                }

                Pagina i_page_this = new Pagina();
                i_page_this.Clip = iClip;
                iClip.Pagina = i_page_this;
                // The span text must be an integer. A roman numeral such as "xii" throws a
                // FormatException.
                i_page_this.NumPagina = Int32.Parse(spn.InnerText);
                d.Paginas.Add(i_page_this);
            }

            foreach (Clip iClip in d.TodosClips)
            {
                if (iClip.Pagina != null)
                {
                    i_page_ant = iClip.Pagina;
                    continue;
                }
                else if (i_page_ant != null)
                    iClip.Pagina = i_page_ant;
            }

        }

        #endregion Métodos públicos
    }
}
