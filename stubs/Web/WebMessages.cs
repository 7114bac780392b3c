// Stands in for the web: one HTTP request as the proxy received it and the answer it gives, and
// the router that hands each request to the site or API serving its host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace MySites.Stubs.Web
{
    internal sealed class WebRequest
    {
        public string Method { get; set; }
        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body { get; set; } = Array.Empty<byte>();
        public string Scheme { get; private set; }
        public string Host { get; private set; }
        public string Path { get; private set; }
        public string RawQuery { get; private set; }

        /// <summary>
        /// Query parameters in their order, unescaped.
        /// </summary>
        public List<KeyValuePair<string, string>> Query { get; private set; }

        public void SetUrl(Uri url)
        {
            Scheme = url.Scheme;
            Host = url.Host;
            Path = url.AbsolutePath;
            RawQuery = url.Query.TrimStart('?');
            // A '+' stays a plus here, while servers that read the query as form data take it as a
            // space.
            Query = RawQuery.Split('&', StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split('=', 2))
                .Select(pair => new KeyValuePair<string, string>(Uri.UnescapeDataString(pair[0]),
                    pair.Length > 1 ? Uri.UnescapeDataString(pair[1]) : ""))
                .ToList();
        }

        public string Param(string name)
        {
            return Query.Where(x => x.Key == name).Select(x => x.Value).FirstOrDefault();
        }
    }

    internal sealed class WebResponse
    {
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public int Status { get; set; }
        public string ContentType { get; set; }
        public byte[] Body { get; set; }
        public string Location { get; set; }

        public static WebResponse Text(int status, string text)
        {
            return new WebResponse { Status = status, ContentType = "text/plain; charset=utf-8", Body = Encoding.UTF8.GetBytes(text) };
        }

        public static WebResponse Json(int status, JsonNode json)
        {
            return new WebResponse { Status = status, ContentType = "application/json; charset=utf-8", Body = Encoding.UTF8.GetBytes(json.ToJsonString(JsonOptions)) };
        }
    }

    internal sealed class Router
    {
        private readonly Sites _sites;
        private readonly VkApi _vkApi;
        private readonly SignInService _signIn;
        private readonly PrivateMessagesApi _privateMessages;
        private readonly OembedApi _oembed;

        public Router(string root)
        {
            _sites = new Sites(Path.Combine(root, "sites"));
            _vkApi = new VkApi(Path.Combine(root, "data", VkApi.Host));
            _signIn = new SignInService();
            _privateMessages = new PrivateMessagesApi(_signIn);
            _oembed = new OembedApi(Path.Combine(root, "sites", OembedApi.Host));
        }

        public bool Knows(string host)
        {
            return host == VkApi.Host || host == SignInService.Host || _sites.Serves(host);
        }

        public WebResponse Handle(WebRequest request)
        {
            if (request.Host == VkApi.Host)
            {
                return _vkApi.Handle(request);
            }

            if (request.Host == SignInService.Host)
            {
                return request.Path.StartsWith(PrivateMessagesApi.PathPrefix)
                    ? _privateMessages.Handle(request)
                    : _signIn.Handle(request);
            }

            if (request.Host == OembedApi.Host && request.Path == OembedApi.PathName)
            {
                return _oembed.Handle(request);
            }

            return _sites.Serves(request.Host)
                ? _sites.Handle(request)
                : WebResponse.Text(502, "Unknown host " + request.Host);
        }
    }
}
