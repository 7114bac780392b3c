using System.Collections.Generic;
using Newtonsoft.Json;

namespace MySites.Android.ViewModels
{
    /// <summary>
    /// A category of the sites catalogue, read from the same JSON as the core's
    /// MySites.Core.Services.Catalogue (mysites.&lt;language&gt;.json) under the same names.
    /// </summary>
    public class CatalogCategory : BaseModel
    {
        public CatalogCategory()
            : base(null)
        {
        }

        [JsonProperty("cat_title")]
        public string CategoryName { get; set; }

        [JsonProperty("icon")]
        public string CategoryIconUrl { get; set; }

        [JsonProperty("sites")]
        public List<CategorySite> SitesList { get; set; }
    }
}
