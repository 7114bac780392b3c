/*
 * Stores a favourite entry as its own SQLite row, filled by RssFeedItem.ToFavoritedItem, so it
 * does not depend on the feed item it came from. Each Uri property is marked Ignore and mirrors a
 * string column, so only the string is stored. The Uri getter parses that string back and gives
 * null when it is null or not an absolute URI.
 */
using System;
using MySites.Core.Interfaces;
using SQLite;

namespace MySites.Core.Entities
{
    /// <summary>
    /// A stand-alone copy of a favourite entry; it stays when the feed entry is trimmed away.
    /// </summary>
    public class FavoritedItem : IFavoritable
    {
        /// <summary>
        /// Left 0 by ToFavoritedItem; the AutoIncrement key is assigned when the row is inserted.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public ModuleType ModuleType { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string Content { get; set; }

        public DateTime PubDateTime { get; set; }

        [Ignore]
        public Uri ContentUrl
        {
            get { return ContentUrlAsString.ToUri(); }
            set { ContentUrlAsString = value == null ? null : value.ToString(); }
        }

        public string ContentUrlAsString { get; set; }

        [Ignore]
        public Uri FaviconUrl
        {
            get { return FaviconUrlAsString.ToUri(); }
            set { FaviconUrlAsString = value == null ? null : value.ToString(); }
        }

        public string FaviconUrlAsString { get; set; }

        public string Host { get; set; }

        public string SiteDisplayName { get; set; }
    }
}
