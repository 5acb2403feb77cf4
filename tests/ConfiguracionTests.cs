/*
 * Tests ConfigCalderel and ConfigAudiobooksPlayer, which keep their settings in .config files.
 * Each class has a per-user file and falls back to a file beside the program when the per-user
 * file is missing. Every test clears a class's private _inicializada flag through reflection so
 * that the next LoadConfiguration reads the file again. Together the tests cover first-start
 * defaults, values surviving a save and load, the fallback, and ConfigurationErrorsException on a
 * broken file.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using BribeRa;
using Xunit;

namespace Calderel.Tests
{
    /// <summary>
    /// Los ficheros por usuario son reales: se apartan antes de cada prueba y se reponen después.
    /// </summary>
    public class ConfiguracionTests : IDisposable
    {
        /// <summary>
        /// Indexes 0 and 1 are the per-user files of ConfigCalderel and ConfigAudiobooksPlayer; 2
        /// and 3 are the files beside the program that the fallback test writes.
        /// </summary>
        static readonly string[] Ficheros =
        {
            Funciones.GetConfigurationFile(),
            Path.Combine(Path.GetDirectoryName(Funciones.GetConfigurationFile()), "audiobooksPlayer", "AudiobooksPlayer.exe.config"),
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "calderel.exe.config"),
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AudiobooksPlayer", "AudiobooksPlayer.Exe.Config"),
        };
        /// <summary>
        /// Saved bytes for each of the four files, or null where a file did not exist.
        /// </summary>
        readonly byte[][] _copias;

        public ConfiguracionTests()
        {
            // ToArray reads every file before the loop below deletes them.
            _copias = Ficheros.Select(f => File.Exists(f) ? File.ReadAllBytes(f) : null).ToArray();
            foreach (var f in Ficheros) File.Delete(f);
        }

        public void Dispose()
        {
            for (int n = 0; n < Ficheros.Length; n++)
            {
                // Deleted first because a test may have created a file where there was none; only
                // files that existed get their bytes back.
                File.Delete(Ficheros[n]);
                if (_copias[n] != null) File.WriteAllBytes(Ficheros[n], _copias[n]);
            }
        }

        /// <summary>
        /// Como al arrancar el programa otra vez: la clase vuelve a leer su fichero.
        /// </summary>
        static void NuevoInicio(Type config)
        {
            config.GetField("_inicializada", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        }

        [Fact]
        public void CalderelPrimerInicioGuardaYVuelveACargar()
        {
            NuevoInicio(typeof(ConfigCalderel));
            ConfigCalderel.LoadConfiguration();
            Assert.True(ConfigCalderel.InicioPorPrimeraVez);
            // First-start defaults of the program's settings.
            Assert.True(ConfigCalderel.RecordarDonacion && ConfigCalderel.MostrarAvisoLegalONCE);
            Assert.Equal(5, ConfigCalderel.NumReintentosParaCancelar);
            Assert.Equal(5, ConfigCalderel.NumMaximoDescargasSimultaneas);
            Assert.Equal(ConfigCalderel.TiposEnvioDepuracion.PedirConfirmacion, ConfigCalderel.TipoEnvioDepuracion);
            Assert.Null(ConfigCalderel.Nombre);

            ConfigCalderel.InicioPorPrimeraVez = false;
            ConfigCalderel.Nombre = "Ana";
            // After this save the file must not hold the password as plain text, yet the reload
            // further down still returns it.
            ConfigCalderel.PasswordONCE = "clave del servicio";
            ConfigCalderel.SaveConfiguration();
            Assert.DoesNotContain("clave del servicio", File.ReadAllText(Ficheros[0]));
            ConfigCalderel.Idioma = "es";
            ConfigCalderel.NumMaximoDescargasSimultaneas = 2;
            // Whole seconds, so the exact value must come back after the reload.
            ConfigCalderel.UltimaDescargaDesplegablesONCE = new DateTime(2024, 3, 25, 14, 5, 0);
            ConfigCalderel.TipoEnvioDepuracion = ConfigCalderel.TiposEnvioDepuracion.Automaticamente;
            ConfigCalderel.SaveConfiguration();

            // Cleared in memory, so the assertions below pass only if the values were read from
            // the file.
            ConfigCalderel.Nombre = null;
            ConfigCalderel.Idioma = null;
            NuevoInicio(typeof(ConfigCalderel));
            ConfigCalderel.LoadConfiguration();
            Assert.False(ConfigCalderel.InicioPorPrimeraVez);
            Assert.Equal("Ana", ConfigCalderel.Nombre);
            Assert.Equal("clave del servicio", ConfigCalderel.PasswordONCE);
            Assert.Equal("es", ConfigCalderel.Idioma);
            Assert.Equal(2, ConfigCalderel.NumMaximoDescargasSimultaneas);
            Assert.Equal(new DateTime(2024, 3, 25, 14, 5, 0), ConfigCalderel.UltimaDescargaDesplegablesONCE);
            Assert.Equal(ConfigCalderel.TiposEnvioDepuracion.Automaticamente, ConfigCalderel.TipoEnvioDepuracion);
        }

        [Fact]
        public void ReproductorPrimerInicioYLibrosRecientes()
        {
            NuevoInicio(typeof(ConfigAudiobooksPlayer));
            ConfigAudiobooksPlayer.LoadConfiguration();
            Assert.True(ConfigAudiobooksPlayer.InicioPorPrimeraVez);
            Assert.True(ConfigAudiobooksPlayer.RecordarDonacion);
            // First-start default speed of the player.
            Assert.Equal(-1, ConfigAudiobooksPlayer.VelocidadPorDefecto);
            Assert.Empty(ConfigAudiobooksPlayer.GetItemsRecientes());

            ConfigAudiobooksPlayer.VelocidadPorDefecto = 3;
            // Libro 0 to Libro 11, each with its own file, /libros/0.zip to /libros/11.zip.
            for (int n = 0; n < 12; n++)
                ConfigAudiobooksPlayer.AddItemReciente(new ConfigAudiobooksPlayer.ItemReciente("Libro " + n, "/libros/" + n + ".zip", null, 1, 1));
            // Otro título del mismo fichero entra delante; al leer la lista queda sólo el primero.
            ConfigAudiobooksPlayer.AddItemReciente(new ConfigAudiobooksPlayer.ItemReciente("Título; con | raros", "/libros/5.zip", "Autora", 2, 3));
            // Same title and file as an earlier entry, so it moves to the front.
            ConfigAudiobooksPlayer.AddItemReciente(new ConfigAudiobooksPlayer.ItemReciente("Libro 8", "/libros/8.zip", null, 1, 1));

            NuevoInicio(typeof(ConfigAudiobooksPlayer));
            ConfigAudiobooksPlayer.LoadConfiguration();
            Assert.False(ConfigAudiobooksPlayer.InicioPorPrimeraVez);
            Assert.Equal(3, ConfigAudiobooksPlayer.VelocidadPorDefecto);
            var items = ConfigAudiobooksPlayer.GetItemsRecientes();
            // Trace: after the twelve adds the list runs from 11 to 0; Título goes in front, then
            // Libro 8 moves ahead of it. On reading, Libro 5 is left out because Título has the
            // same file and comes first, and the list stops at Libro 3.
            Assert.Equal(new[] { "Libro 8", "Título; con | raros", "Libro 11", "Libro 10", "Libro 9", "Libro 7", "Libro 6", "Libro 4", "Libro 3" },
                items.Select(i => i.Titulo));
            // A null author comes back as "Anónimo".
            Assert.Equal("Anónimo", items[0].Autor);
            // The title with ';' and '|' comes back whole, and so do its author and both CD
            // numbers.
            Assert.Equal(new object[] { "/libros/5.zip", "Autora", 2, 3 }, new object[] { items[1].Archivo, items[1].Autor, items[1].numCd, items[1].numTotalCds });
        }

        [Fact]
        public void SinFicheroDeUsuarioSeTomaElDeJuntoAlPrograma()
        {
            const string xml = "<?xml version=\"1.0\"?><configuration><appSettings><add key=\"inicioPorPrimeraVez\" value=\"False\" />"
                + "<add key=\"nombre\" value=\"Beto\" /><add key=\"passwordONCE\" value=\"antigua\" /><add key=\"velocidadPorDefecto\" value=\"4\" /></appSettings></configuration>";
            // Only the files beside the program hold settings here; the per-user files were
            // deleted by the constructor.
            File.WriteAllText(Ficheros[2], xml);
            Directory.CreateDirectory(Path.GetDirectoryName(Ficheros[3]));
            File.WriteAllText(Ficheros[3], xml);

            NuevoInicio(typeof(ConfigCalderel));
            ConfigCalderel.LoadConfiguration();
            Assert.False(ConfigCalderel.InicioPorPrimeraVez);
            Assert.Equal("Beto", ConfigCalderel.Nombre);
            // Una contraseña guardada en claro por una versión anterior se sigue leyendo.
            Assert.Equal("antigua", ConfigCalderel.PasswordONCE);
            NuevoInicio(typeof(ConfigAudiobooksPlayer));
            ConfigAudiobooksPlayer.LoadConfiguration();
            Assert.False(ConfigAudiobooksPlayer.InicioPorPrimeraVez);
            Assert.Equal(4, ConfigAudiobooksPlayer.VelocidadPorDefecto);
            // Loading from the program-folder files also leaves both per-user files on disk.
            Assert.True(File.Exists(Ficheros[0]) && File.Exists(Ficheros[1]));
        }

        [Fact]
        public void ReproductorConFicheroIlegibleDaElErrorDeConfiguracion()
        {
            // Cut off inside an attribute, so the XML cannot be parsed.
            const string roto = "<configuration><appSettings><add key=";
            Directory.CreateDirectory(Path.GetDirectoryName(Ficheros[1]));
            File.WriteAllText(Ficheros[1], roto);
            NuevoInicio(typeof(ConfigAudiobooksPlayer));
            // The flag was cleared, so the load reads the broken file and throws.
            Assert.Throws<ConfigurationErrorsException>(() => ConfigAudiobooksPlayer.LoadConfiguration());

            File.Delete(Ficheros[1]);
            // With no file present the load succeeds.
            ConfigAudiobooksPlayer.LoadConfiguration();
            File.WriteAllText(Ficheros[1], roto);
            // Saving also throws on a broken file, even after a successful load, so the file is
            // not simply replaced by the values in memory.
            Assert.Throws<ConfigurationErrorsException>(() => ConfigAudiobooksPlayer.SaveConfiguration());
        }
    }
}
