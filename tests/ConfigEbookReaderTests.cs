/*
 * Tests ConfigEbookReader against the reader's database. Each test copies databaseEmpty.s3db over
 * EbookReader.s3db and then clears the class's private _inicializada flag through reflection. The
 * first test checks the values on a first start and what a save followed by a load gives back. The
 * second checks the order and size of the recent-books list after a restart. BookmarkUtilsTests
 * also uses BaseDatosLector and its collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BribeRa;
using Xunit;

namespace Calderel.Tests
{
    /// <summary>
    /// Tests that use the reader's database (EbookReader.s3db beside the program) run one at a time.
    /// </summary>
    [CollectionDefinition("EbookReader.s3db", DisableParallelization = true)]
    public class BaseDatosLector
    {
        /// <summary>
        /// Puts a new copy of the template where the program opens its database, as its first start does.
        /// </summary>
        public static void Nueva()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // File.Copy without overwrite throws if the target exists, so the old database is
            // deleted first; File.Delete does nothing when there is none.
            File.Delete(Path.Combine(dir, "EbookReader.s3db"));
            File.Copy(Path.Combine(dir, "databaseEmpty.s3db"), Path.Combine(dir, "EbookReader.s3db"));
        }
    }

    [Collection("EbookReader.s3db")]
    public class ConfigEbookReaderTests
    {
        // Lets the next LoadConfiguration read the database again, as a new start of the program does.
        static void NuevoInicio() =>
            typeof(ConfigEbookReader).GetField("_inicializada", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);

        public ConfigEbookReaderTests()
        {
            BaseDatosLector.Nueva();
            // The flag is cleared after the new file is in place, because the static class can
            // still be marked as loaded from an earlier test.
            NuevoInicio();
        }

        [Fact]
        public void PrimerInicioYValoresQueSobrevivenAGuardarYCargar()
        {
            ConfigEbookReader.LoadConfiguration();
            // Values a first start gives on the empty template.
            Assert.True(ConfigEbookReader.InicioPorPrimeraVez);
            Assert.True(ConfigEbookReader.buscarActualizaciones);
            Assert.False(ConfigEbookReader.buscarActualizacionesBeta);
            Assert.True(ConfigEbookReader.MantenerPosicionAlEntrar);

            ConfigEbookReader.Email = "lector@example.com";
            ConfigEbookReader.PidProcesoAutoupdater = 42;
            ConfigEbookReader.buscarActualizaciones = false;
            ConfigEbookReader.SaveConfiguration();

            // Only the database can give these back.
            ConfigEbookReader.Email = null;
            ConfigEbookReader.PidProcesoAutoupdater = 0;
            ConfigEbookReader.buscarActualizaciones = true;
            // Saved as true; set false here and expected true after loading, which shows the load
            // overwrites it from the database.
            ConfigEbookReader.MantenerPosicionAlEntrar = false;
            NuevoInicio();
            ConfigEbookReader.LoadConfiguration();

            // The test never set this flag false, yet after saving and reloading it reads false.
            Assert.False(ConfigEbookReader.InicioPorPrimeraVez);
            Assert.Equal("lector@example.com", ConfigEbookReader.Email);
            Assert.Equal(42, ConfigEbookReader.PidProcesoAutoupdater);
            Assert.False(ConfigEbookReader.buscarActualizaciones);
            Assert.True(ConfigEbookReader.MantenerPosicionAlEntrar);
        }

        [Fact]
        public void AddItemRecientePoneElLibroPrimeroSinRepetirloYGuardaDiez()
        {
            ConfigEbookReader.LoadConfiguration();
            // Adds Libro 0 to Libro 10, eleven books, each in front of the last.
            for (int i = 0; i <= 10; i++)
                ConfigEbookReader.AddItemReciente(new ConfigEbookReader.ItemReciente("Libro " + i, "libro" + i + ".epub", "Autor"));
            // Libro 5 is added again with the same title and file.
            ConfigEbookReader.AddItemReciente(new ConfigEbookReader.ItemReciente("Libro 5", "libro5.epub", "Autor"));

            // The list must come back from the database, not from memory.
            NuevoInicio();
            ConfigEbookReader.LoadConfiguration();
            var recientes = ConfigEbookReader.GetItemsRecientes().Select(it => it.Archivo).ToList();
            // Trace: after the loop the list runs libro10 down to libro0; re-adding libro5 moves
            // it to the front instead of repeating it, and only ten are kept, so libro0, the
            // oldest, is gone.
            Assert.Equal(new[] { "libro5.epub", "libro10.epub", "libro9.epub", "libro8.epub", "libro7.epub",
                "libro6.epub", "libro4.epub", "libro3.epub", "libro2.epub", "libro1.epub" }, recientes);
        }
    }
}
