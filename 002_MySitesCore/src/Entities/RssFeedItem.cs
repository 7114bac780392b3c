/*
 * Holds a single feed entry as an SQLite row, linked to its feed through the indexed FeedId. It
 * also carries the site's name, host and icon, so it can be shown without looking up the site. The
 * two Uri properties are marked Ignore and mirror string columns, giving null for text that is not
 * an absolute URI.
 */
using System;
using SQLite;

namespace MySites.Core.Entities
{
    /// <summary>
    /// One entry of a feed, stored or shown as a preview.
    /// </summary>
    public class RssFeedItem
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [Indexed]
        public int FeedId { get; set; }

        public int SiteId { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string Content { get; set; }

        public DateTime PubDateTime { get; set; }

        public string Guid { get; set; }

        public ModuleType ModuleType { get; set; }

        public bool IsRead { get; set; }

        public bool IsInFavorites { get; set; }

        [Ignore]
        public Uri FaviconUrl
        {
            get { return FaviconUrlAsString.ToUri(); }
            set { FaviconUrlAsString = value == null ? null : value.ToString(); }
        }

        public string FaviconUrlAsString { get; set; }

        public string SiteDisplayName { get; set; }

        public string Host { get; set; }

        [Ignore]
        public Uri ItemContentUrl
        {
            get { return ItemContentUrlAsString.ToUri(); }
            set { ItemContentUrlAsString = value == null ? null : value.ToString(); }
        }

        public string ItemContentUrlAsString { get; set; }

        /// <summary>
        /// Copies display fields only. Id, FeedId, SiteId, Guid, IsRead and IsInFavorites are not
        /// carried over, so the copy has no link back to this row. Its key stays 0 until it is
        /// inserted. The Uri values pass through the copy's string columns, so a URL that did not
        /// parse here stays null there.
        /// </summary>
        public FavoritedItem ToFavoritedItem()
        {
            return new FavoritedItem
            {
                Title = Title,
                Description = Description,
                Content = Content,
                PubDateTime = PubDateTime,
                ContentUrl = ItemContentUrl,
                FaviconUrl = FaviconUrl,
                Host = Host,
                SiteDisplayName = SiteDisplayName,
                ModuleType = ModuleType
            };
        }
    }
}
