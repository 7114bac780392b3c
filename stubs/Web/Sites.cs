// Stands in for the made-up web sites the app reads: static files under sites/<host>/ served by
// host and path. "/" ends in index.html; a query is appended to the file name after '@'
// (http://wp.example/?feed=rss is sites/wp.example/index.html@feed=rss). The content type and
// charset are read from the file itself.
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace MySites.Stubs.Web
{
    internal sealed class Sites
    {
        private readonly string _root;

        public Sites(string root)
        {
            _root = root;
        }

        public bool Serves(string host)
        {
            return host.Length > 0 && !host.Contains("..") && Directory.Exists(Path.Combine(_root, host));
        }

        public WebResponse Handle(WebRequest request)
        {
            var file = Path.Combine(_root, request.Host) + request.Path;
            if (Directory.Exists(file))
            {
                file = Path.Combine(file, "index.html");
            }

            if (request.RawQuery.Length > 0)
            {
                file += "@" + request.RawQuery;
            }

            if (request.Method != "GET" || !File.Exists(file))
            {
                return WebResponse.Text(404, "Not found: " + request.Path);
            }

            var body = File.ReadAllBytes(file);
            return new WebResponse { Status = 200, ContentType = ContentTypeOf(body), Body = body };
        }

        private static string ContentTypeOf(byte[] body)
        {
            if (body.Length > 4 && body[0] == 0x89 && body[1] == 'P')
            {
                return "image/png";
            }

            if (body.Length > 4 && body[0] == 0 && body[1] == 0 && body[2] == 1 && body[3] == 0)
            {
                return "image/x-icon";
            }

            var head = Encoding.Latin1.GetString(body, 0, System.Math.Min(body.Length, 512)).TrimStart();
            var charset = Regex.Match(head, "(?:charset|encoding)=[\"']?([\\w-]+)").Groups[1].Value;
            var type = head.StartsWith("<?xml") || head.StartsWith("<rss") || head.StartsWith("<feed")
                ? head.Contains("<feed") ? "application/atom+xml" : "application/rss+xml"
                : head.StartsWith("<") ? "text/html"
                : head.StartsWith("[") || head.StartsWith("{") ? "application/json" : "text/plain";
            return type + "; charset=" + (charset.Length > 0 ? charset : "utf-8");
        }
    }
}
