using System;

namespace MySites.Core.Entities
{
    /// <summary>
    /// One post of a topic page; DirectUrl is the post's own link.
    /// </summary>
    public class ForumPost
    {
        public int PostId { get; set; }

        public int PostNumber { get; set; }

        public string AuthorName { get; set; }

        public DateTime PostDateTime { get; set; }

        /// <summary>
        /// HTML.
        /// </summary>
        public string PostMessage { get; set; }

        public Uri DirectUrl { get; set; }
    }
}
