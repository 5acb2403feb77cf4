/*
 * Saves one book through a CalderelEntities context and reads it back through a second one. The
 * book has a language, a state, a format and a three-level subject tree. The constructor builds
 * the library database from the schema script, and the test then checks lookup names, the stored
 * date, subject names and the links between subjects and books. Dispose deletes that database.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Calderel.Data;
using Calderel.Data.Calderel;
using Xunit;

namespace Calderel.Tests
{
    /// <summary>
    /// Runs over a library made from the shipped schema where CalderelEntities.Crear looks for it; a
    /// user's own library there is set aside and put back afterwards.
    /// </summary>
    public class CalderelEntitiesTests : IDisposable
    {
        static readonly string ruta = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "calderel", "biblioteca.s3db");
        /// <summary>
        /// Name the user's own library is moved to during the test; Dispose moves it back only if
        /// it exists.
        /// </summary>
        static readonly string apartada = ruta + ".antes-de-las-pruebas";

        public CalderelEntitiesTests()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ruta));
            if (File.Exists(ruta)) File.Move(ruta, apartada);
            try
            {
                using (var cn = new SQLiteConnection("data source=" + ruta))
                using (var cmd = cn.CreateCommand())
                {
                    cn.Open();
                    // The whole script runs as one command; System.Data.SQLite executes each
                    // statement in it, including the rows of the state and format lookups that the
                    // test reads by id.
                    cmd.CommandText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "biblioteca.sql"));
                    cmd.ExecuteNonQuery();
                }
            }
            catch
            {
                // xUnit does not call Dispose when a constructor throws, so it is called here to
                // put the user's library back before rethrowing.
                Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            // File.Delete does nothing when the file is missing, so this also works after the
            // database could not be created.
            File.Delete(ruta);
            if (File.Exists(apartada)) File.Move(apartada, ruta);
        }

        [Fact]
        public void UnLibroSeGuardaYSeLeeConSuEstadoFormatoIdiomaYMaterias()
        {
            var fecha = new DateTime(2020, 5, 1, 10, 30, 15);
            using (var db = CalderelEntities.Crear())
            {
                var ficcion = new Materia { Nivel = 2, Nombre = "Ficción", MateriaPadre = new Materia { Nivel = 1, Nombre = "Libros" } };
                // Only the ids of the state and format are set; the names asserted later come from
                // the lookup rows written by the script.
                var libro = new Libro { Titulo = "Niebla", IdEstado = Constantes.ID_ESTADO_DESCARGADO, IdFormato = Constantes.ID_FORMATO_DAISY,
                    Idioma = new Idioma { Nombre = "Español" }, FechaDescarga = fecha };
                libro.Materias.Add(ficcion);
                // The bar inside this name is expected to be dropped from NombreUnico, where a bar
                // joins name and parent: "Nove|la" under Ficción gives "Novela|Ficción", while
                // Ficción, whose parent is the level-1 root, stays "Ficción".
                libro.Materias.Add(new Materia { Nivel = 3, Nombre = "Nove|la", MateriaPadre = ficcion });
                db.Libros.Add(libro);
                db.SaveChanges();
            }
            // A second context, so the values come from the database and not from entities the
            // first one still tracks.
            using (var db = CalderelEntities.Crear())
            {
                var libro = db.Libros.Single();
                Assert.Equal("Descargado", libro.Estado.Nombre);
                Assert.Equal("Daisy", libro.Formato.Nombre);
                Assert.Equal("Español", libro.Idioma.Nombre);
                Assert.Equal(fecha, libro.FechaDescarga);
                Assert.Equal(new[] { "Ficción", "Novela|Ficción" }, libro.Materias.Select(m => m.NombreUnico).OrderBy(n => n));
                // Libros is the only subject without a parent and was never added to the book
                // itself; the book is reached through its child Ficción.
                var raiz = db.Materias.Single(m => m.IdMateriaPadre == null);
                // Assert.Same passes only if the context hands back one object for the same row.
                Assert.Same(libro, raiz.MateriasHijas.Single().Libros.Single());
            }
        }
    }
}
