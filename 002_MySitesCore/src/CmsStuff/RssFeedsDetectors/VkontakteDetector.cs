/*
 * Handles pages on vk.com and m.vk.com by querying the VK API rather than reading page HTML.
 * CanProcessCurrentUrl inspects only the URL path and makes no request. DownloadActiveRssFeeds
 * derives the page id from the path and fetches wall posts, user info and group info in parallel.
 * It parses the wall into a feed and titles it, in English or Russian, from whichever of the user
 * or group lookups resolves.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MySites.Core.Entities;
using MySites.Core.Interfaces;
using Newtonsoft.Json.Linq;

namespace MySites.Core.CmsStuff.RssFeedsDetectors
{
    internal class VkontakteDetector : RssFeedsDetector
    {
        public VkontakteDetector()
        {
            DetectedCmsType = CmsType.Vkontakte;
        }

        public override Task<bool> CanProcessCurrentUrl(Uri urlToProcess, CancellationToken cancellationToken, DownloadContentResult downloadContentResult = null)
        {
            if (urlToProcess.Host == "vk.com" || urlToProcess.Host == "m.vk.com")
            {
                if (!string.IsNullOrWhiteSpace(urlToProcess.LocalPath.Replace("/", "")))
                {
                    return Task.FromResult(true);
                }
            }
            return Task.FromResult(false);
        }

        public override async Task<List<RssFeed>> DownloadActiveRssFeeds(Uri urlToProcess, CancellationToken cancellationToken, IAppSettings appSettings, IProgress<int> progress = null)
        {
            var resultList = new List<RssFeed>(1);

            //http://vk.com/dev/users.get
            //http://vk.com/dev/wall.get
            var vkEntityId = urlToProcess.LocalPath.Replace("/", "");

            Uri pageInfoUri; // важно, чтобы тут был https, иначе почему-то потом отваливается
            Uri wallPostsUrl;
            if (vkEntityId.StartsWith("club") || vkEntityId.StartsWith("public"))
            {
                // Both prefixes are removed wherever they occur, so club123 becomes 123; the wall
                // query then sends owner_id=-123 alongside the unchanged club123 as domain.
                var vkIdTrimmed = vkEntityId.Replace("club", "").Replace("public", "");
                wallPostsUrl = new Uri(string.Format("https://api.vk.com/method/wall.get?domain={0}&v=5.28&count=50&lang={1}&owner_id=-{2}", vkEntityId, appSettings.ApplicationLanguage, vkIdTrimmed));
                pageInfoUri = new Uri(string.Format("https://api.vk.com/method/groups.getById?group_ids={0}&v=5.28&lang={1}", vkIdTrimmed, appSettings.ApplicationLanguage));
            }
            else
            {
                // Any other id is used as a screen name: it becomes domain for the wall and
                // group_id for the group lookup.
                wallPostsUrl = new Uri(string.Format("https://api.vk.com/method/wall.get?domain={0}&v=5.28&count=50&lang={1}", vkEntityId, appSettings.ApplicationLanguage));
                pageInfoUri = new Uri(string.Format("https://api.vk.com/method/groups.getById?group_id={0}&v=5.28&lang={1}", vkEntityId, appSettings.ApplicationLanguage));
            }
            // users.get is asked about every id, including club ids, and the error check below
            // decides which lookup applies; name_case=gen requests the genitive case.
            var userInfoUri = new Uri(string.Format("https://api.vk.com/method/users.get?user_ids={0}&name_case=gen&v=5.28&lang={1}", vkEntityId, appSettings.ApplicationLanguage));

            var wallPostsTask = HttpUtils.DownloadContent(wallPostsUrl, cancellationToken);
            var userInfoTask = HttpUtils.DownloadContent(userInfoUri, cancellationToken);
            var groupInfoTask = HttpUtils.DownloadContent(pageInfoUri, cancellationToken);
            // The three requests run concurrently, and the method returns null unless every one
            // answers with HTTP 200.
            await Task.WhenAll(wallPostsTask, userInfoTask, groupInfoTask);

            if (wallPostsTask.Result.ResponseStatusCode == System.Net.HttpStatusCode.OK
                && userInfoTask.Result.ResponseStatusCode == System.Net.HttpStatusCode.OK
                && groupInfoTask.Result.ResponseStatusCode == System.Net.HttpStatusCode.OK)
            {
                var wallFeed = RssFeed.TryParseString(wallPostsTask.Result.Content, appSettings, CmsType.Vkontakte);
                // A wall that fails to parse gives an empty list, unlike the null returned for
                // failed requests or a missing title.
                if (wallFeed == null)
                {
                    return resultList;
                }


                var jsonObject = JObject.Parse(userInfoTask.Result.Content);
                var pageJsonObject = JObject.Parse(groupInfoTask.Result.Content);
                string feedTitle = null;
                string vkUserName = null, vkUserLastName = null, vkGroupName = null;

                bool isUserPage = false, isGroupPage = false;

                // User info wins when it has no error key, and the first response entry is taken;
                // group info is used only after a user lookup error, and if both lookups fail
                // neither flag is set.
                if (jsonObject["error"] == null)
                {
                    var userToken = jsonObject["response"][0];
                    vkUserName = userToken["first_name"].ToString();
                    vkUserLastName = userToken["last_name"].ToString();
                    isUserPage = true;
                }
                else if (pageJsonObject["error"] == null)
                {
                    vkGroupName = pageJsonObject["response"][0]["name"].ToString();
                    isGroupPage = true;
                }
                
                // Only en and ru produce a title; any other ApplicationLanguage leaves feedTitle
                // null.
                switch (appSettings.ApplicationLanguage)
                {
                    case "en":
                        if (isUserPage)
                        {
                            feedTitle = vkUserName + " " + vkUserLastName + " page";
                        }
                        else if (isGroupPage)
                        {
                            feedTitle = vkGroupName + " page";
                        }
                        break;
                    case "ru":
                        if (isUserPage)
                        {
                            feedTitle = "Страница " + vkUserName + " " + vkUserLastName;
                        }
                        else if (isGroupPage)
                        {
                            feedTitle = "Страница " + vkGroupName;
                        }
                        break;
                }

                if (feedTitle == null)
                {
                    // Without a title no feed is returned, even though the wall parsed.
                    return null;
                }

                // Only the final value 100 is reported, and only when a progress sink is given.
                if (progress != null)
                {
                    progress.Report(100);
                }

                wallFeed.FeedTitle = feedTitle;
                wallFeed.ContentUrl = new Uri("https://vk.com/" + vkEntityId);
                wallFeed.FeedUrl = wallPostsUrl;
                wallFeed.ModuleType = ModuleType.VkPage;
                wallFeed.IsActive = wallFeed.Items.Count > 0;
                resultList.Add(wallFeed);

                return resultList;
            }

            return null;
        }
    }
}
