using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace MySites.Core
{
    /// <summary>
    /// HTTP requests through one shared client on the default handler, so the system proxy
    /// settings (http_proxy, https_proxy) and certificate store apply. Redirects are followed.
    /// </summary>
    public static class HttpUtils
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        // charset of a meta tag or encoding of an XML declaration, looked for when the header has none.
        private static readonly Regex DeclaredCharset = new Regex(@"(?:charset|encoding)\s*=\s*[""']?([\w-]+)", RegexOptions.IgnoreCase);

        public static Task<DownloadContentResult> DownloadContent(Uri url, CancellationToken token, string authorization = null)
        {
            return SendRequest(HttpMethod.Get, url, token, authorization);
        }

        /// <summary>
        /// The body of a successful GET, or null.
        /// </summary>
        public static async Task<byte[]> DownloadBytes(Uri url, CancellationToken token)
        {
            var result = await SendRequest(HttpMethod.Get, url, token).ConfigureAwait(false);
            return result.ResponseStatusCode == HttpStatusCode.OK ? result.ContentBytes : null;
        }

        /// <summary>
        /// Sends one request and never returns null. authorization is the OAuth parameter list and
        /// goes out as "Authorization: OAuth &lt;value&gt;"; formFields become a form-urlencoded body.
        /// A request that gets no answer ends with status 0, or RequestTimeout when it runs out of
        /// time. OperationCanceledException is thrown only when token is cancelled.
        /// </summary>
        public static async Task<DownloadContentResult> SendRequest(HttpMethod method, Uri url, CancellationToken token,
            string authorization = null, IDictionary<string, string> formFields = null)
        {
            var result = new DownloadContentResult { RealContentUri = url };
            try
            {
                using (var request = new HttpRequestMessage(method, url))
                {
                    if (authorization != null)
                    {
                        request.Headers.Authorization = new AuthenticationHeaderValue("OAuth", authorization);
                    }
                    if (formFields != null)
                    {
                        request.Content = new FormUrlEncodedContent(formFields);
                    }

                    using (var response = await Client.SendAsync(request, token).ConfigureAwait(false))
                    {
                        result.ResponseStatusCode = response.StatusCode;
                        result.RealContentUri = response.RequestMessage.RequestUri;
                        result.ContentBytes = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                        var charset = response.Content.Headers.ContentType == null ? null : response.Content.Headers.ContentType.CharSet;
                        result.Content = Decode(result.ContentBytes, charset);
                    }
                }
            }
            catch (OperationCanceledException) when (!token.IsCancellationRequested)
            {
                result.ResponseStatusCode = HttpStatusCode.RequestTimeout;
            }
            catch (HttpRequestException)
            {
            }
            catch (IOException)
            {
            }
            catch (InvalidOperationException)
            {
            }
            return result;
        }

        private static string Decode(byte[] bytes, string charset)
        {
            if (string.IsNullOrEmpty(charset))
            {
                var match = DeclaredCharset.Match(Encoding.ASCII.GetString(bytes, 0, Math.Min(bytes.Length, 1024)));
                charset = match.Success ? match.Groups[1].Value : null;
            }

            charset = (charset ?? "utf-8").Trim('"', '\'').ToLowerInvariant();
            Encoding encoding;
            switch (charset)
            {
                case "windows-1251":
                case "cp1251":
                    encoding = new Windows1251Encoding();
                    break;
                default:
                    try
                    {
                        encoding = Encoding.GetEncoding(charset);
                    }
                    catch (ArgumentException)
                    {
                        encoding = Encoding.UTF8;
                    }
                    break;
            }

            using (var reader = new StreamReader(new MemoryStream(bytes), encoding, true))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
