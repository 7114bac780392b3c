/*
 * Carries the data needed to show an item as a JSON object: the item, its favorited entry, a feed
 * from the web, a flag for whether it was opened from the news feed, and a list of items, each
 * under a fixed snake_case key.
 */
using System.Collections.Generic;
using MySites.Core.Entities;
using Newtonsoft.Json;

namespace MySites.Android.Views
{
    [JsonObject]
    public class SingleItemInfo
    {
        public SingleItemInfo()
        {
            // Starts with an empty list, so a new instance never has a null item list.
            ItemsToShowList = new List<RssFeedItem>();
        }

        [JsonProperty("item")]
        public RssFeedItem ItemToShow { get; set; }

        [JsonProperty("favorited")]
        public FavoritedItem Favorited { get; set; }

        [JsonProperty("from_web")]
        public RssFeed FeedFromWeb { get; set; }

        [JsonProperty("from_feed")]
        public bool IsFromNewsFeed { get; set; }

        [JsonProperty("items_list")]
        public List<RssFeedItem> ItemsToShowList { get; set; }
    }
}
