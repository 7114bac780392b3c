/*
 * Data shapes for the site catalogue read from JSON by Newtonsoft.Json: a catalogue is a titled
 * group of sites with an icon, and each site carries its title, description, icon, feed address
 * and host. Id, Language, CatalogueId and AlreadyAdded have no JsonProperty name, so they bind by
 * their own property names.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MySites.Core.Services
{
    [JsonObject]
    public class Catalogue
    {
        public int Id { get; set; }

        [JsonProperty(PropertyName = "sites")]
        public List<CatalogueSiteEntity> Sites { get; set; }


        [JsonProperty(PropertyName = "cat_title")]
        public string Title { get; set; }

        private string iconUrl;

        [JsonProperty(PropertyName = "icon")]
        public string IconUrl
        {
            get
            {
                return iconUrl;
            }
            set
            {
                iconUrl = value;
            }
        }

        public string Language { get; set; }
    }

    public class CatalogueSiteEntity
    {
        public int Id { get; set; }
        public int CatalogueId { get; set; }
        public bool AlreadyAdded { get; set; }
        
        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }
        [JsonProperty(PropertyName = "desc")]
        public string Desc { get; set; }
        [JsonProperty(PropertyName = "favIcon")]
        public string FavIcon { get; set; }
        [JsonProperty(PropertyName = "feedUrl")]
        public string FeedUrl { get; set; }
        [JsonProperty(PropertyName = "host")]
        public string Host { get; set; }

        /// <summary>
        /// Defaults to true, so a site whose JSON leaves out the autodetect key still has it
        /// switched on.
        /// </summary>
        private bool _autodetect = true;

        [JsonProperty(PropertyName = "autodetect")]
        public bool Autodetect
        {
            get { return _autodetect; }
            set { _autodetect = value; }
        }
    }
}
