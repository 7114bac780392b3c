// Stands in for the web the app talks to: a forward HTTP/HTTPS proxy on 127.0.0.1 that serves the
// made-up sites under sites/<host>/ and the web APIs the app calls, and nothing else.
// Usage: Web <ca-pem-path> [port]. Prints "127.0.0.1:<port>" once it listens.
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace MySites.Stubs.Web
{
    internal static class Program
    {
        private static CertificateAuthority _authority;
        private static Router _router;

        private static async Task Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Web <ca-pem-path> [port]");
                Environment.Exit(2);
            }

            _authority = new CertificateAuthority();
            File.WriteAllText(args[0], _authority.Pem);
            _router = new Router(AppContext.BaseDirectory);

            var listener = new TcpListener(IPAddress.Loopback, args.Length > 1 ? int.Parse(args[1]) : 0);
            listener.Start();
            Console.WriteLine("127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            while (true)
            {
                var client = await listener.AcceptTcpClientAsync();
                _ = Task.Run(() => ServeAsync(client));
            }
        }

        /// <summary>
        /// Serves one client connection: absolute-form requests for http, or a CONNECT that turns
        /// the connection into a TLS tunnel whose requests are served for the tunnel's host.
        /// </summary>
        private static async Task ServeAsync(TcpClient client)
        {
            using (client)
            {
                Stream stream = client.GetStream();
                string tunnelHost = null;
                try
                {
                    while (true)
                    {
                        var head = await ReadHeadAsync(stream);
                        if (head == null)
                        {
                            return;
                        }

                        var lines = head.Split("\r\n");
                        var requestLine = lines[0].Split(' ');
                        var request = new WebRequest { Method = requestLine[0] };
                        for (var i = 1; i < lines.Length; i++)
                        {
                            var colon = lines[i].IndexOf(':');
                            if (colon > 0)
                            {
                                request.Headers[lines[i].Substring(0, colon).Trim()] = lines[i].Substring(colon + 1).Trim();
                            }
                        }

                        if (request.Method == "CONNECT")
                        {
                            var host = requestLine[1].Split(':')[0];
                            // Only hosts the router knows get a tunnel, and any other host is
                            // answered with 502 before the connection closes. A real forwarding
                            // proxy would open a tunnel to any reachable host.
                            if (!_router.Knows(host))
                            {
                                await WriteAsync(stream, WebResponse.Text(502, "Unknown host " + host));
                                return;
                            }

                            await WriteRawAsync(stream, "HTTP/1.1 200 Connection established\r\n\r\n", null);
                            var ssl = new SslStream(stream);
                            await ssl.AuthenticateAsServerAsync(_authority.CertificateFor(host));
                            stream = ssl;
                            tunnelHost = host;
                            continue;
                        }

                        // A body is read only when Content-Length is given. A chunked request
                        // body, which HTTP/1.1 servers must accept, is not decoded here, so its
                        // bytes would be read as the next request head.
                        if (request.Headers.TryGetValue("Content-Length", out var length))
                        {
                            request.Body = new byte[int.Parse(length)];
                            await stream.ReadExactlyAsync(request.Body);
                        }

                        var target = tunnelHost != null ? "https://" + tunnelHost + requestLine[1] : requestLine[1];
                        if (!Uri.TryCreate(target, UriKind.Absolute, out var url))
                        {
                            await WriteAsync(stream, WebResponse.Text(400, "Absolute URL expected"));
                            return;
                        }

                        request.SetUrl(url);
                        WebResponse response;
                        try
                        {
                            response = _router.Handle(request);
                        }
                        catch (Exception e)
                        {
                            response = WebResponse.Text(500, e.ToString());
                        }

                        await WriteAsync(stream, response);
                    }
                }
                catch (IOException)
                {
                }
                catch (AuthenticationException)
                {
                }
                finally
                {
                    stream.Dispose();
                }
            }
        }

        private static async Task<string> ReadHeadAsync(Stream stream)
        {
            var head = new MemoryStream();
            var one = new byte[1];
            while (await stream.ReadAsync(one) == 1)
            {
                head.WriteByte(one[0]);
                var n = head.Length;
                if (n >= 4 && head.GetBuffer()[n - 4] == '\r' && head.GetBuffer()[n - 3] == '\n'
                    && head.GetBuffer()[n - 2] == '\r' && head.GetBuffer()[n - 1] == '\n')
                {
                    return Encoding.Latin1.GetString(head.GetBuffer(), 0, (int)n - 4);
                }
            }

            return null;
        }

        private static Task WriteAsync(Stream stream, WebResponse response)
        {
            var head = new StringBuilder();
            head.Append("HTTP/1.1 ").Append(response.Status).Append(' ').Append(Regex.Replace(((HttpStatusCode)response.Status).ToString(), "(?<=[a-z])(?=[A-Z])", " ")).Append("\r\n");
            head.Append("Content-Type: ").Append(response.ContentType).Append("\r\n");
            head.Append("Content-Length: ").Append(response.Body.Length).Append("\r\n");
            if (response.Location != null)
            {
                head.Append("Location: ").Append(response.Location).Append("\r\n");
            }

            return WriteRawAsync(stream, head.Append("\r\n").ToString(), response.Body);
        }

        private static async Task WriteRawAsync(Stream stream, string head, byte[] body)
        {
            await stream.WriteAsync(Encoding.Latin1.GetBytes(head));
            if (body != null)
            {
                await stream.WriteAsync(body);
            }

            await stream.FlushAsync();
        }
    }
}
