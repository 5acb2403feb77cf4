/*
 * Tests helpers in BribeRa: file name cleaning and shortening with the extension kept,
 * human-readable sizes and durations, the debug log, cookie persistence that keeps expired cookies
 * on disk, and exact-length stream reads.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using BribeRa;
using Xunit;

namespace Calderel.Tests
{
    public class FuncionesTests
    {
        [Fact]
        public void GetValidFileNameQuitaCaracteresYAcortaConservandoLaExtension()
        {
            // '/' and '\0' are dropped, and the rest is kept in order.
            Assert.Equal("abc.txt", Funciones.GetValidFileName("a/b\0c.txt"));

            string largo = Funciones.GetValidFileName(new string('x', 300) + ".mp3");
            // The budget is 248 characters: 241 x plus "..." plus ".mp3". The mp3 case ends in
            // four dots because "..." is followed by ".mp3".
            Assert.Equal(new string('x', 241) + "....mp3", largo);
            // The 40-character second argument shrinks the name by exactly its length: 241 - 40 =
            // 201.
            Assert.Equal(new string('x', 201) + "....mp3", Funciones.GetValidFileName(new string('x', 300) + ".mp3", new string('p', 40)));
            // With no extension, 245 y plus "..." also gives 248 characters.
            Assert.Equal(new string('y', 245) + "...", Funciones.GetValidFileName(new string('y', 300)));
            // When the second argument leaves no room for a name, a plain Exception is thrown.
            // Assert.Throws demands exactly that type.
            Assert.Throws<Exception>(() => Funciones.GetValidFileName("a.txt", new string('p', 241)));
        }

        [Fact]
        public void TamanosYTiemposEnTexto()
        {
            // A null size gives "???" instead of an exception.
            Assert.Equal("???", Funciones.GetTamanoFichero(null));
            Assert.Equal("512 bytes", Funciones.GetTamanoFichero(512));
            // 1536 / 1024 = 1.5. The expected text is built with ToString, so the decimal
            // separator follows the current culture.
            Assert.Equal(1.5.ToString() + " KB", Funciones.GetTamanoFichero(1536));
            // The shifts give exact multiples of 1024, 1024² and so on, so each value has no
            // decimals.
            Assert.Equal("3 MB", Funciones.GetTamanoFichero(3L << 20));
            Assert.Equal("5 GB", Funciones.GetTamanoFichero(5L << 30));
            Assert.Equal("2 TB", Funciones.GetTamanoFichero(2L << 40));

            // The fraction is dropped: 0.4 s gives "0 segundos".
            Assert.Equal("0 segundos", Funciones.GetTiempoTranscurrido(0.4));
            // 3660 s is exactly 1 h 1 min, and the zero seconds are left out.
            Assert.Equal("1 horas y 1 minutos", Funciones.GetTiempoTranscurrido(3660));
            // 2*86400 + 3661.9 = 176461.9 s, which is 2 days, 1 h, 1 min and 1.9 s. The .9 is
            // truncated, not rounded to 2 s.
            Assert.Equal("2 días, 1 horas, 1 minutos y 1 segundos", Funciones.GetTiempoTranscurrido(2 * 86400 + 3661.9));
            Assert.Equal(new TimeSpan(2, 1, 1, 1), Funciones.GetTimeSpanTiempoTranscurrido(2 * 86400 + 3661.9));
        }

        [Fact]
        public void ElRegistroDeDepuracionNoFallaSinUnidadD()
        {
            // The test passes as long as Write does not throw.
            BribeRa.Debug.Write("registro con tildes: áé");
        }

        [Fact]
        public void CookiesAFicheroYDeVueltaSinLasCaducadas()
        {
            string fichero = Path.GetTempFileName();
            // GetTempFileName creates the file. Deleting it lets the next assertion show that an
            // empty collection writes nothing.
            File.Delete(fichero);
            try
            {
                Funciones.WriteCookieCollectionToFile(fichero, new CookieCollection());
                Assert.False(File.Exists(fichero));

                var cc = new CookieCollection();
                var viva = new Cookie("sesion", "ñ=1", "/biblioteca", "127.0.0.1") { Expires = DateTime.Now.AddDays(1), Secure = true, HttpOnly = true };
                cc.Add(viva);
                cc.Add(new Cookie("vieja", "2", "/", "127.0.0.1") { Expires = DateTime.Now.AddDays(-1) });
                Funciones.WriteCookieCollectionToFile(fichero, cc);

                var leidas = Funciones.ReadCookieCollectionFromFile(fichero);
                // The expired cookie is saved too. Filtering happens only through
                // GetUnexpiredCookies.
                Assert.Equal(2, leidas.Count);
                Cookie c = Assert.Single(Funciones.GetUnexpiredCookies(leidas).Cast<Cookie>());
                // Comparing object arrays checks every field in one assertion, including a value
                // with ñ and =, the expiry and both flags.
                Assert.Equal(new object[] { "sesion", "ñ=1", "/biblioteca", "127.0.0.1", viva.Expires, true, true },
                    new object[] { c.Name, c.Value, c.Path, c.Domain, c.Expires, c.Secure, c.HttpOnly });
            }
            finally
            {
                File.Delete(fichero);
            }
        }

        [Fact]
        public void ReadWholeStreamFallaAlAcabarseElStream()
        {
            var datos = new byte[3];
            // A buffer the same size as the stream is filled completely.
            Funciones.ReadWholeStream(new MemoryStream(new byte[] { 1, 2, 3 }), datos);
            Assert.Equal(new byte[] { 1, 2, 3 }, datos);
            // A buffer longer than the stream raises EndOfStreamException instead of leaving a
            // partial read.
            Assert.Throws<EndOfStreamException>(() => Funciones.ReadWholeStream(new MemoryStream(new byte[] { 1, 2, 3 }), new byte[5]));
        }
    }
}
