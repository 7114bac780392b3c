// Stands in for the social network's API (api.vk.com, v5.28) that the core's VkontakteDetector and
// the feed download call: users.get, groups.getById and wall.get, each answer computed from one
// data file per page, data/api.vk.com/<screen_name>.json:
//   {"type":"user","id":N,"first_name":..,"last_name":..[,"first_name_gen":..,"last_name_gen":..],"posts":[..]}
//   {"type":"group","id":N,"name":..,"posts":[..]}
// A post: {"date":"<ISO 8601>","text":..[,"photo":"<image URL>"][,"link":"<URL>"]}, newest first.
// A page is found by its screen name, by "id<N>" (user) or by "club<N>"/"public<N>"/N (group).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace MySites.Stubs.Web
{
    internal sealed class VkApi
    {
        public const string Host = "api.vk.com";

        private readonly string _dataFolder;

        public VkApi(string dataFolder)
        {
            _dataFolder = dataFolder;
        }

        public WebResponse Handle(WebRequest request)
        {
            switch (request.Path)
            {
                case "/method/users.get":
                    return Answer(request, (request.Param("user_ids") ?? "").Split(',').Select(x => Find(x, "user")), 113, "Invalid user id",
                        user => new JsonObject
                        {
                            ["id"] = (int)user["id"],
                            ["first_name"] = NameInCase(user, "first_name", request.Param("name_case")),
                            ["last_name"] = NameInCase(user, "last_name", request.Param("name_case"))
                        });
                case "/method/groups.getById":
                    return Answer(request, (request.Param("group_ids") ?? request.Param("group_id") ?? "").Split(',').Select(x => Find(x, "group")), 100, "Invalid group id",
                        group => new JsonObject
                        {
                            ["id"] = (int)group["id"],
                            ["name"] = (string)group["name"],
                            ["screen_name"] = (string)group["screen_name"],
                            ["type"] = "group"
                        });
                case "/method/wall.get":
                    return WallGet(request);
                default:
                    return WebResponse.Text(404, "Unknown method " + request.Path);
            }
        }

        private static WebResponse Answer(WebRequest request, IEnumerable<JsonObject> pages, int code, string error, Func<JsonObject, JsonObject> toJson)
        {
            var found = pages.ToList();
            return found.Count == 0 || found.Contains(null)
                ? Error(request, code, error)
                : WebResponse.Json(200, new JsonObject { ["response"] = new JsonArray(found.Select(x => (JsonNode)toJson(x)).ToArray()) });
        }

        private WebResponse WallGet(WebRequest request)
        {
            var ownerId = request.Param("owner_id");
            var page = ownerId != null
                ? Find(ownerId.TrimStart('-'), ownerId.StartsWith("-") ? "group" : "user")
                : Find(request.Param("domain") ?? "", null);
            if (page == null)
            {
                return Error(request, 100, "Invalid owner_id or domain");
            }

            var owner = (string)page["type"] == "group" ? -(int)page["id"] : (int)page["id"];
            var posts = page["posts"].AsArray();
            var offset = int.TryParse(request.Param("offset"), out var o) ? o : 0;
            var count = int.TryParse(request.Param("count"), out var c) ? Math.Min(c, 100) : 20;
            var items = posts.Skip(offset).Take(count).Select((post, i) =>
            {
                var attachments = new JsonArray();
                if (post["photo"] != null)
                {
                    attachments.Add(new JsonObject
                    {
                        ["type"] = "photo",
                        ["photo"] = new JsonObject { ["id"] = offset + i + 1, ["owner_id"] = owner, ["photo_604"] = (string)post["photo"] }
                    });
                }

                if (post["link"] != null)
                {
                    attachments.Add(new JsonObject { ["type"] = "link", ["link"] = new JsonObject { ["url"] = (string)post["link"] } });
                }

                return (JsonNode)new JsonObject
                {
                    ["id"] = posts.Count - offset - i,
                    ["owner_id"] = owner,
                    ["from_id"] = owner,
                    ["date"] = DateTimeOffset.Parse((string)post["date"]).ToUnixTimeSeconds(),
                    ["post_type"] = "post",
                    ["text"] = (string)post["text"],
                    ["attachments"] = attachments
                };
            }).ToArray();

            return WebResponse.Json(200, new JsonObject
            {
                ["response"] = new JsonObject { ["count"] = posts.Count, ["items"] = new JsonArray(items) }
            });
        }

        /// <summary>
        /// The page named by a screen name or by an id form; type "user" or "group" limits the id
        /// forms and the pages accepted, null accepts either.
        /// </summary>
        private JsonObject Find(string name, string type)
        {
            var byId = Regex.Match(name, type == "user" ? "^(?:id)?(\\d+)$" : type == "group" ? "^(?:club|public)?(\\d+)$" : "^(?:club|public|id)(\\d+)$");
            foreach (var file in Directory.GetFiles(_dataFolder, "*.json"))
            {
                var page = JsonNode.Parse(File.ReadAllText(file)).AsObject();
                page["screen_name"] = Path.GetFileNameWithoutExtension(file);
                var pageType = (string)page["type"];
                if ((type == null || type == pageType)
                    && ((string)page["screen_name"] == name
                        || byId.Success && (int)page["id"] == int.Parse(byId.Groups[1].Value)
                            && (type != null || name.StartsWith("id") == (pageType == "user"))))
                {
                    return page;
                }
            }

            return null;
        }

        private static string NameInCase(JsonObject user, string field, string nameCase)
        {
            // A name case with no matching field in the data file, or no name_case at all, falls
            // back to the plain name. The real users.get declines names for each case it supports.
            return (string)(user[field + "_" + nameCase] ?? user[field]);
        }

        private static WebResponse Error(WebRequest request, int code, string message)
        {
            return WebResponse.Json(200, new JsonObject
            {
                ["error"] = new JsonObject
                {
                    ["error_code"] = code,
                    ["error_msg"] = message,
                    ["request_params"] = new JsonArray(request.Query.Select(x => (JsonNode)new JsonObject { ["key"] = x.Key, ["value"] = x.Value }).ToArray())
                }
            });
        }
    }
}
