using System;
using Newtonsoft.Json;

namespace MySites.Android.ViewModels
{
    /// <summary>
    /// A site of a catalogue category, read under the JSON names of the core's
    /// MySites.Core.Services.CatalogueSiteEntity.
    /// </summary>
    public class CategorySite : BaseModel
    {
        private bool _alreadyAdded;

        public CategorySite()
            : base(null)
        {
        }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("desc")]
        public string Description { get; set; }

        [JsonProperty("favIcon")]
        public string FaviconUrl { get; set; }

        [JsonProperty("host")]
        public string Host { get; set; }

        [JsonProperty("feedUrl")]
        public Uri MainFeedUrl { get; set; }

        /// <summary>
        /// Whether the user already follows the site's feed.
        /// </summary>
        public bool AlreadyAdded
        {
            get { return _alreadyAdded; }
            set { SetProperty(ref _alreadyAdded, value); }
        }
    }
}
