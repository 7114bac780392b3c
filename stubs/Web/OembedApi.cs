// Stands in for the video host's oEmbed endpoint that the app's HTML rendering asks about an
// embedded video (http://coub.com/api/oembed.json?url=<embed URL>): the title, the video's address
// and its thumbnail, computed from the video's page under sites/coub.com/view/<id>/ (its <title>;
// thumbnail.png beside it is served as a site file).
using System.IO;
using System.Net;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace MySites.Stubs.Web
{
    internal sealed class OembedApi
    {
        public const string Host = "coub.com";
        public const string PathName = "/api/oembed.json";

        private readonly string _siteFolder;

        public OembedApi(string siteFolder)
        {
            _siteFolder = siteFolder;
        }

        public WebResponse Handle(WebRequest request)
        {
            var id = Regex.Match(request.Param("url") ?? "", @"//coub\.com/embed/([\w-]+)$").Groups[1].Value;
            var page = Path.Combine(_siteFolder, "view", id, "index.html");
            if (id.Length == 0 || !File.Exists(page))
            {
                return WebResponse.Json(404, new JsonObject { ["error"] = "Video not found" });
            }

            var view = "http://" + Host + "/view/" + id;
            return WebResponse.Json(200, new JsonObject
            {
                ["type"] = "video",
                ["version"] = "1.0",
                ["title"] = WebUtility.HtmlDecode(Regex.Match(File.ReadAllText(page), "<title>(.*?)</title>").Groups[1].Value),
                ["url"] = view,
                ["thumbnail_url"] = view + "/thumbnail.png"
            });
        }
    }
}
