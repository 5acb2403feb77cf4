/*
 * Reads the EpubDePrueba book with Epub and checks its metadata, bookmark id, content order,
 * nested index and content links. It also checks the combined HTML, which has chapter separators,
 * and the plain text. The last test runs the .ltfl path: an embedded resource is decrypted into a
 * key, and the book is encrypted and decrypted with that key before parsing.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security;
using Calderel.BookFormats.Epub;
using Cifrado = Calderel.Crypto.Crypto;
using EbookReader;
using Xunit;

namespace Calderel.Tests
{
    public class EpubTests
    {
        /// <summary>
        /// El id de capítulo tal como lo calcula el lector (FrmPrincipal.GetIdCapitulo).
        /// </summary>
        static string IdCapitulo(string fileName)
        {
            // GetUninitializedObject creates the form without running its constructor, so no
            // window is built and every field stays at its default. Reflection then reaches the
            // private instance method GetIdCapitulo.
            object frm = FormatterServices.GetUninitializedObject(typeof(FrmPrincipal));
            return (string)typeof(FrmPrincipal).GetMethod("GetIdCapitulo", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(frm, new object[] { fileName });
        }

        [Fact]
        public void EpubLeeMetadatosIndiceYContenidosEnOrdenDelSpine()
        {
            string ruta = EpubDePrueba.CreaArchivo("urn:uuid:1234");
            var libro = new Epub(ruta);
            // The file is deleted right away, so the assertions below rely on what the constructor
            // has already read.
            File.Delete(ruta);

            Assert.Equal(new[] { EpubDePrueba.Titulo }, libro.Title);
            Assert.Equal(new[] { EpubDePrueba.Autor }, libro.Creator);
            // The bookmark id is the bookid identifier, not the ISBN that comes first.
            Assert.Equal("urn:uuid:1234", libro.GetIdParaBookmark());

            // Content is enumerated as DictionaryEntry values. The expected order is the spine's,
            // although the manifest lists cap02 first.
            var contenidos = libro.Content.Cast<DictionaryEntry>().Select(e => (ContentData)e.Value).ToList();
            Assert.Equal(new[] { "Text/cap01.xhtml", "Text/notas.xhtml", "Text/cap02.xhtml" }, contenidos.Select(c => c.FileName));

            // notas is in the spine but not in the NCX, so the index has only two top-level
            // entries.
            Assert.Equal(new[] { "Capítulo 1", "Capítulo 2" }, libro.TOC.Select(np => np.Title));
            NavPoint seccion = Assert.Single(libro.TOC[0].Children);
            Assert.Equal("Sección 1.1", seccion.Title);
            Assert.Equal("Text/cap01.xhtml#s11", seccion.Source);
            Assert.Empty(seccion.Children);
            // FrmPrincipal empareja índice y contenidos por referencia.
            Assert.Same(contenidos[0], libro.TOC[0].ContentData);
            Assert.Same(contenidos[0], seccion.ContentData);
            Assert.Same(contenidos[2], libro.TOC[1].ContentData);

            string html = libro.GetContentAsHtml();
            // Each content file must have its separator anchor, found by the id the form computes.
            // The anchors must appear in spine order.
            int[] posiciones = contenidos.Select(c => html.IndexOf("name=\"separadorCapitulos\" id=\"" + IdCapitulo(c.FileName) + "\"")).ToArray();
            Assert.True(posiciones[0] >= 0 && posiciones[0] < posiciones[1] && posiciones[1] < posiciones[2]);
            int texto = html.IndexOf("<p>Texto uno.</p>");
            // The text of cap01 must fall between its own separator and the next one.
            Assert.True(texto > posiciones[0] && texto < posiciones[1]);
            // The body tags of the content files must not be copied into the combined HTML.
            Assert.DoesNotContain("<body class", html);
        }

        [Fact]
        public void GetContentAsPlainTextDaUnaLineaPorBloqueSinEtiquetas()
        {
            // The stream constructor reads from memory, so no temporary file is needed.
            var libro = new Epub(new MemoryStream(EpubDePrueba.Crea()));
            var notas = (ContentData)libro.Content["Text/notas.xhtml"];
            // The heading and the paragraph become separate lines. The paragraph's inner line
            // break and indentation collapse to one space, and &amp; becomes &.
            Assert.Equal("Notas" + System.Environment.NewLine + "Primera nota & más", notas.GetContentAsPlainText());
        }

        [Fact]
        public void LibroLtflSeAbreConLaClaveDelRecursoEmbebido()
        {
            // Los mismos pasos que FrmPrincipal.AbreLibro para un .ltfl.
            string txtDatos;
            using (Stream stream = typeof(FrmPrincipal).Assembly.GetManifestResourceStream("EbookReader.Resources.traducciones.txt"))
            using (var sr = new StreamReader(stream))
                txtDatos = sr.ReadToEnd();
            // The resource text is encrypted. Its plaintext then becomes the key for the book.
            SecureString ss = Cifrado.GetSecureStringFromString("CLAVE_RECURSO_PLACEHOLDER");
            txtDatos = Cifrado.DecryptStringAES(txtDatos, ss);
            // The same SecureString is cleared and refilled with the decrypted text, so it now
            // holds the book key.
            ss.Clear();
            foreach (char c in txtDatos) ss.AppendChar(c);

            // Encrypting and then decrypting with one key must give back bytes that Epub can
            // parse.
            byte[] ltfl = Cifrado.EncryptBinaryAES(EpubDePrueba.Crea(), ss);
            var libro = new Epub(new MemoryStream(Cifrado.DecryptBinaryAES(ltfl, ss)));

            Assert.Equal(new[] { EpubDePrueba.Titulo }, libro.Title);
            Assert.Equal(3, libro.Content.Count);
        }
    }
}
