/*
 * Fetches web pages with GET or form POST and returns the body as a decoded string, along with the
 * cookies the reply set and the URL finally reached. The shorter GET overloads fill in defaults
 * and all reach the six-argument version. The shorter POST overload does the same for the full
 * POST one. Both request paths send the same browser-like headers through the system proxy,
 * starting from an empty cookie jar seeded only from cc_request. GetStreamForResponse then undoes
 * gzip or deflate, and GetEncodingForResponse picks the charset. Cookies carry between calls only
 * when the caller passes one call's cc_response into the next call's cc_request.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Management;
using System.Text;
using System.Web;

namespace BribeRa
{
    public static class FuncionesWeb
    {

        /// <summary>
        /// Uses the defaults of following redirects and re-encoding the query to Latin-1, and
        /// discards the final URL.
        /// </summary>
        public static string GetStringFromWeb(string url, CookieCollection cc_request, out CookieCollection cc_response)
        {
            string urlFinal;
            return GetStringFromWeb(url, cc_request, out cc_response, out urlFinal, true);
        }

        public static string GetStringFromWeb(string url, CookieCollection cc_request, out CookieCollection cc_response, bool allowRedirections)
        {
            string urlFinal;
            return GetStringFromWeb(url, cc_request, out cc_response, out urlFinal, allowRedirections);
        }

        /// <summary>
        /// Keeps the Latin-1 re-encoding of the query on; only the six-argument overload can send
        /// the URL exactly as given.
        /// </summary>
        public static string GetStringFromWeb(string url, CookieCollection cc_request, out CookieCollection cc_response, out string urlFinal, bool allowRedirections)
        {
            return GetStringFromWeb(url, cc_request, out cc_response, out urlFinal, allowRedirections, true);
        }

        public static string GetStringFromWeb(string url, CookieCollection cc_request, out CookieCollection cc_response, out string urlFinal, bool allowRedirections, bool transformaCodificacionAIso)
        {
            // DefaultCachePolicy is static, so this turns off caching for every HttpWebRequest
            // created afterward in the process, not just this one.
            var pol = new System.Net.Cache.HttpRequestCachePolicy(System.Net.Cache.HttpRequestCacheLevel.NoCacheNoStore);
            System.Net.HttpWebRequest.DefaultCachePolicy = pol;

            //Si el URL tiene parámetros, Hace la codificación del URL a ISO
            if (url.Contains("?") && transformaCodificacionAIso)
            {
                // Example: a query x=%C3%B1 is the UTF-8 form of ñ. It decodes to ñ and is
                // re-encoded as x=%f1, the single Latin-1 byte, in the lowercase hex HttpUtility
                // writes.
                Encoding iso = System.Text.Encoding.GetEncoding("ISO-8859-1");

                string query = url.Substring(url.IndexOf("?") + 1);
                // Each name and value is decoded as UTF-8 and encoded again as Latin-1 on its own,
                // between the "&" and "=" separators, so an encoded "&" or "=" inside a value
                // stays encoded.
                query = string.Join("&", query.Split('&').Select(par => string.Join("=", par.Split('=').Select(parte =>
                    System.Web.HttpUtility.UrlEncode(System.Web.HttpUtility.UrlDecode(parte, System.Text.Encoding.UTF8), iso)).ToArray())).ToArray());  //de UTF-8 a URLEncoding ISO

                // Only the part after the first "?" is rewritten; the path and the "?" itself are
                // kept as given.
                url = url.Substring(0, url.IndexOf("?") + 1) + query;
            }

            HttpWebRequest request = System.Net.WebRequest.Create(url) as HttpWebRequest;
            request.KeepAlive = true;
            request.AllowAutoRedirect = allowRedirections;
            // A new container per request means nothing persists between calls; only the cookies
            // in cc_request are sent.
            request.CookieContainer = new CookieContainer();

            request.UserAgent = "Mozilla/5.0 (compatible; MSIE 9.0; Windows NT 6.1; Trident/5.0)";
            request.Accept = "image/gif, image/jpeg, image/pjpeg, image/pjpeg, application/x-shockwave-flash, application/x-ms-application, application/x-ms-xbap, application/vnd.ms-xpsdocument, application/xaml+xml, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, */*";
            request.Headers.Add("Accept-Language", "es");
            // Advertising gzip and deflate is why GetStreamForResponse must decompress the body,
            // so the two must change together.
            request.Headers.Add("Accept-Encoding", "gzip, deflate");

            //Adiciona las cookies a la petición
            if (cc_request != null && cc_request.Count > 0)
                request.CookieContainer.Add(cc_request);

            // Reading the response
            Stream stream;
            HttpWebResponse response = null;

            // Uses the system proxy settings and authenticates to the proxy as the current Windows
            // user.
            request.Proxy = System.Net.WebRequest.GetSystemWebProxy();
            request.Proxy.Credentials = CredentialCache.DefaultCredentials;

            try
            {
                // Error statuses surface as a WebException from GetResponse; the finally block
                // still runs, with response left null.
                response = request.GetResponse() as HttpWebResponse;
                // cc_response is null, not an empty collection, when the reply sets no cookies. It
                // holds only this reply's cookies, not those sent in cc_request.
                if (response.Cookies != null && response.Cookies.Count > 0)
                {
                    cc_response = response.Cookies;
                }
                else
                {
                    cc_response = null;
                }

                stream = GetStreamForResponse(response);

                string postResult = "";
                // Disposing the reader also closes the decompression or response stream it wraps.
                using (StreamReader sr = new StreamReader(stream, GetEncodingForResponse(response)))
                {
                    postResult = sr.ReadToEnd();
                }

                // After followed redirects this is the last address reached, which can differ from
                // url.
                urlFinal = response.ResponseUri.AbsoluteUri;
                return postResult;
            }
            finally
            {
                // Closing here frees the connection on both the success and the exception paths.
                if (response != null)
                    response.Close();
            }
        }

        /// <summary>
        /// Picks the body stream by Content-Encoding, compared case-insensitively; an empty or
        /// unlisted encoding returns the raw response stream.
        /// </summary>
        private static Stream GetStreamForResponse(HttpWebResponse webResponse)
        {
            Stream stream;
            switch (webResponse.ContentEncoding.ToUpperInvariant())
            {
                case "GZIP":
                    stream = new GZipStream(webResponse.GetResponseStream(), CompressionMode.Decompress);
                    break;
                case "DEFLATE":
                    // HTTP's deflate is zlib data: its two-byte header is skipped. Raw deflate data,
                    // which some servers send instead, is read from its start.
                    MemoryStream datos = new MemoryStream();
                    // The whole compressed body is buffered in memory so its first two bytes can
                    // be inspected before decompressing.
                    webResponse.GetResponseStream().CopyTo(datos);
                    byte[] cabecera = datos.GetBuffer();
                    // GetBuffer can be longer than the data, so Length > 1 guards the two-byte
                    // read. Example: for 0x78 0x9C the low nibble is 8 and 0x78*256+0x9C = 30876 =
                    // 31*996, so reading starts at 2. A body of 0 or 1 bytes starts at 0.
                    datos.Position = datos.Length > 1 && (cabecera[0] & 0x0F) == 8 && (cabecera[0] * 256 + cabecera[1]) % 31 == 0 ? 2 : 0;
                    stream = new DeflateStream(datos, CompressionMode.Decompress);
                    break;

                default:
                    stream = webResponse.GetResponseStream();
                    break;
            }
            return stream;
        }

        /// <summary>
        /// The reply's charset, or UTF-8 when the reply names none or one that is not known.
        /// </summary>
        private static Encoding GetEncodingForResponse(HttpWebResponse webResponse)
        {
            try
            {
                // A null CharacterSet throws ArgumentNullException, which the catch below also
                // takes because it derives from ArgumentException.
                return Encoding.GetEncoding(webResponse.CharacterSet);
            }
            catch (System.ArgumentException)
            {
                return Encoding.UTF8;
            }
        }

        /// <summary>
        /// Same as the full POST overload, with the final URL discarded.
        /// </summary>
        public static string GetStringFromWebWithPost(string url, string post_data, bool allowRedirectInResponse, CookieCollection cc_request, out CookieCollection cc_response)
        {
            string urlFinal;
            return GetStringFromWebWithPost(url, post_data, allowRedirectInResponse, cc_request, out cc_response, out urlFinal);
        }

        /// <summary>
        /// Unlike the GET path, it does not set the cache policy itself and does not re-encode the
        /// URL's query.
        /// </summary>
        public static string GetStringFromWebWithPost(string url, string post_data, bool allowRedirectInResponse, CookieCollection cc_request, out CookieCollection cc_response, out string urlFinal)
        {

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

            request.CookieContainer = new CookieContainer();
            request.AllowAutoRedirect = allowRedirectInResponse;
            request.KeepAlive = true;

            request.Proxy = System.Net.WebRequest.GetSystemWebProxy();
            request.Proxy.Credentials = CredentialCache.DefaultCredentials;

            request.UserAgent = "Mozilla/5.0 (compatible; MSIE 9.0; Windows NT 6.1; Trident/5.0)";
            request.Accept = "image/gif, image/jpeg, image/pjpeg, image/pjpeg, application/x-shockwave-flash, application/x-ms-application, application/x-ms-xbap, application/vnd.ms-xpsdocument, application/xaml+xml, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, */*";
            request.Headers.Add("Accept-Language", "es");
            request.Headers.Add("Accept-Encoding", "gzip, deflate");

            Stream stream;
            StreamReader sr;

            HttpWebResponse response = null;

            request.Proxy = System.Net.WebRequest.GetSystemWebProxy();
            request.Proxy.Credentials = CredentialCache.DefaultCredentials;

            if (cc_request != null && cc_request.Count > 0)
                request.CookieContainer.Add(cc_request);


            try
            { 
                System.Text.Encoding latin = System.Text.Encoding.GetEncoding("ISO-8859-1");

                // post_data must already be name=value pairs joined by "&"; every "&" and "=" in
                // it is kept as a separator. Example: "n=José&x=1" encodes to
                // "n%3dJos%e9%26x%3d1", which becomes "n=Jos%e9&x=1". "%3d" is lowercase because
                // HttpUtility writes lowercase hex.
                string varsPosen8859 = HttpUtility.UrlEncode(post_data, latin).Replace("%26", "&").Replace("%3d", "=");
                Stream requeststr;

                // The encoded text is all ASCII, so Latin-1 gives one byte per character and
                // ContentLength matches the bytes written.
                byte[] bytes = latin.GetBytes(varsPosen8859);

                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = bytes.Length;
                // ContentLength promises exactly this many bytes, so the whole body is written and
                // the stream closed before GetResponse is called.
                requeststr = request.GetRequestStream();
                requeststr.Write(bytes, 0, bytes.Length);
                requeststr.Close();

                response = request.GetResponse() as HttpWebResponse;
                if (response.Cookies != null && response.Cookies.Count > 0)
                {
                    cc_response = response.Cookies;
                }
                else
                {
                    cc_response = null;
                }

                stream = GetStreamForResponse(response);

                sr = new StreamReader(stream, GetEncodingForResponse(response));

                string postResult = sr.ReadToEnd();
                urlFinal = response.ResponseUri.AbsoluteUri;
                return postResult;
            }
            finally
            {
                if (response != null)
                    response.Close();
            }
        }

    }

}
