/*
 * Checks the reader's bookmark store against a new database and a generated EPUB. GetBookmarks
 * returns only entries whose identifier matches the open book's. Adding a name that is already
 * stored replaces the older entry. The last-position entry, stored under a reserved name, stays
 * out of the list and out of the count and is read with GetUltimaPosicion instead.
 */
using System.IO;
using System.Linq;
using Calderel.BookFormats.Epub;
using EbookReader;
using EbookReader.Clases;
using EbookReader.Exceptions;
using Xunit;

namespace Calderel.Tests
{
    [Collection("EbookReader.s3db")]
    public class BookmarkUtilsTests
    {
        readonly Epub _libro;

        public BookmarkUtilsTests()
        {
            // Every test starts from a new copy of the template database, so bookmarks left by
            // another test are never seen; the collection attribute keeps these tests from running
            // beside others that replace the same file.
            BaseDatosLector.Nueva();
            string ruta = EpubDePrueba.CreaArchivo("urn:uuid:marcas");
            _libro = new Epub(ruta);
            // The tests keep using _libro after its file is gone, so everything GetIdParaBookmark
            // needs is read when the Epub is built.
            File.Delete(ruta);
        }

        // As the reader builds a bookmark from the open book.
        Bookmark Marca(string nombre, string capitulo, long sourceIndex)
        {
            return new Bookmark { Name = nombre, Capitulo = capitulo, SourceIndex = sourceIndex, Identificador = _libro.GetIdParaBookmark() };
        }

        [Fact]
        public void AgregarListarYUltimaPosicion()
        {
            BookmarkUtils.AddBookmark(Marca("uno", "Capítulo 1", 10));
            BookmarkUtils.AddBookmark(Marca("dos", "Capítulo 1", 20));
            // Same name as the first bookmark: the assertions below expect a single "uno", with
            // chapter 2 and index 30, so the second add replaced the first.
            BookmarkUtils.AddBookmark(Marca("uno", "Capítulo 2", 30));
            // The last position goes through the same AddBookmark under the reserved name;
            // GetBookmarks and GetNumBookmarks leave it out.
            BookmarkUtils.AddBookmark(Marca(BookmarkUtils.NOMBRE_ULTIMA_POSICION, "Sección 1.1", 15));
            // Another book's identifier, so it must not appear for _libro.
            BookmarkUtils.AddBookmark(new Bookmark { Name = "otro libro", Capitulo = "X", SourceIndex = 1, Identificador = "urn:uuid:otro" });

            var marcas = BookmarkUtils.GetBookmarks(_libro).OrderBy(b => b.Name).ToList();
            Assert.Equal(new[] { "dos", "uno" }, marcas.Select(b => b.Name));
            Assert.Equal("Capítulo 2", marcas[1].Capitulo);
            Assert.Equal(30, marcas[1].SourceIndex);

            Bookmark ultima = BookmarkUtils.GetUltimaPosicion(_libro);
            Assert.Equal("Sección 1.1", ultima.Capitulo);
            Assert.Equal(15, ultima.SourceIndex);
            // Como GetBookmarks, sin la última posición.
            Assert.Equal(2, BookmarkUtils.GetNumBookmarks(_libro));
        }

        [Fact]
        public void QuitarUnaMarcaYLaQueNoEstaLanzaBookmarkException()
        {
            // On a new database there is no last position, and the result is null rather than an
            // exception.
            Assert.Null(BookmarkUtils.GetUltimaPosicion(_libro));
            BookmarkUtils.AddBookmark(Marca("uno", "Capítulo 1", 10));

            // The object removed comes from GetBookmarks, not the one added, so removal matches
            // the stored entry rather than the instance.
            BookmarkUtils.RemoveBookmark(BookmarkUtils.GetBookmarks(_libro).Single());

            Assert.Equal(0, BookmarkUtils.GetNumBookmarks(_libro));
            // A second removal of a bookmark that is no longer stored throws instead of passing
            // silently.
            Assert.Throws<BookmarkException>(() => BookmarkUtils.RemoveBookmark(Marca("uno", "Capítulo 1", 10)));
        }
    }
}
