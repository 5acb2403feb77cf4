/*
 * Runs the FuncionesWeb GET and POST helpers against a loopback HttpListener that echoes back what
 * it received. Each test can then compare one returned string with the exact request line, Cookie
 * header and body that the helper sent. Each test instance starts its own listener on a free port
 * in the constructor, and a background task serves requests until Dispose closes it. Query
 * parameters steer the reply's compression and declared charset, and every reply sets the cookie
 * respuesta=42, which the tests read back from the out collection.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using BribeRa;
using Xunit;

namespace Calderel.Tests
{
    public class FuncionesWebTests : IDisposable
    {
        readonly HttpListener _servidor = new HttpListener();
        readonly string _url;

        /// <summary>
        /// Servidor en 127.0.0.1 que contesta con la URL pedida, las cookies recibidas y el cuerpo,
        /// comprimido según el parámetro "comp", y pone la cookie "respuesta".
        /// </summary>
        public FuncionesWebTests()
        {
            _url = "http://127.0.0.1:" + ServidoresTests.PuertoLibre() + "/";
            _servidor.Prefixes.Add(_url);
            _servidor.Start();
            Task.Run(() =>
            {
                while (_servidor.IsListening)
                {
                    HttpListenerContext ctx;
                    // Once Dispose closes the listener, GetContext throws and the task ends here
                    // instead of looping.
                    try { ctx = _servidor.GetContext(); } catch (Exception) { return; }
                    string cuerpo = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                    // The reply format is RawUrl|Cookie|body|ñ; a GET has an empty body, and the
                    // final ñ shows whether the client decoded non-ASCII text correctly.
                    byte[] datos = Encoding.UTF8.GetBytes(ctx.Request.RawUrl + "|" + ctx.Request.Headers["Cookie"] + "|" + cuerpo + "|ñ");
                    var ms = new MemoryStream();
                    string comp = ctx.Request.QueryString["comp"];
                    // leaveOpen is true so ms can still be read after disposing the compressor
                    // flushes its tail; without comp the bytes go to a throwaway stream and datos
                    // is sent unchanged.
                    using (Stream s = comp == "gzip" ? new GZipStream(ms, CompressionMode.Compress, true)
                        : comp == "deflate" ? new DeflateStream(ms, CompressionMode.Compress, true) : (Stream)new MemoryStream())
                        s.Write(datos, 0, datos.Length);
                    if (comp != null) { datos = ms.ToArray(); ctx.Response.AddHeader("Content-Encoding", comp); }
                    ctx.Response.ContentType = "text/html; charset=" + (ctx.Request.QueryString["charset"] ?? "utf-8");
                    ctx.Response.AppendHeader("Set-Cookie", "respuesta=42; path=/");
                    ctx.Response.OutputStream.Write(datos, 0, datos.Length);
                    ctx.Response.Close();
                }
            });
        }

        public void Dispose()
        {
            // Closing stops the listener, which is what ends the background loop above.
            _servidor.Close();
        }

        static CookieCollection Cookies()
        {
            return new CookieCollection { new Cookie("sesion", "abc", "/", "127.0.0.1") };
        }

        [Fact]
        public void GetConConsultaEnLatin1YCookiesDeIdaYVuelta()
        {
            CookieCollection recibidas;
            // The expected encoding turns the ñ of año into the single Latin-1 byte %f1 and the
            // space into +, while the already escaped %26 and %3D are not escaped twice, only
            // lower-cased.
            string texto = FuncionesWeb.GetStringFromWeb(_url + "buscar?titulo=año uno&autor=x%26y%3Dz", Cookies(), out recibidas);
            Assert.Equal("/buscar?titulo=a%f1o+uno&autor=x%26y%3dz|sesion=abc||ñ", texto);
            Assert.Equal("42", recibidas["respuesta"].Value);
        }

        [Theory]
        [InlineData("gzip")]
        [InlineData("deflate")]
        public void GetDescomprimeLaRespuesta(string comp)
        {
            CookieCollection recibidas;
            // With null cookies the Cookie field stays empty; getting the plain echo back shows
            // the body was inflated according to Content-Encoding.
            Assert.Equal("/?comp=" + comp + "|||ñ", FuncionesWeb.GetStringFromWeb(_url + "?comp=" + comp, null, out recibidas));
        }

        [Fact]
        public void GetConJuegoDeCaracteresDesconocidoLeeLaPagina()
        {
            CookieCollection recibidas;
            // The server declares a charset nobody knows, yet the expected text still keeps its ñ.
            Assert.Equal("/?charset=desconocido|||ñ", FuncionesWeb.GetStringFromWeb(_url + "?charset=desconocido", null, out recibidas));
        }

        [Fact]
        public void PostEnLatin1ConCookies()
        {
            CookieCollection recibidas;
            string url;
            // The body gets the same form encoding as a query, so Iñigo becomes I%f1igo and the
            // space becomes +; the out url is expected to equal the requested one.
            string texto = FuncionesWeb.GetStringFromWebWithPost(_url + "enviar?comp=gzip", "nombre=Iñigo&nota=muy bien", false, Cookies(), out recibidas, out url);
            Assert.Equal("/enviar?comp=gzip|sesion=abc|nombre=I%f1igo&nota=muy+bien|ñ", texto);
            Assert.Equal(_url + "enviar?comp=gzip", url);
            Assert.Equal("42", recibidas["respuesta"].Value);
        }
    }
}
