using System;

namespace MySites.Core.Entities
{
    /// <summary>
    /// One row of a forum's list of recently updated topics. TopicLink identifies the topic;
    /// IsRead is set by the caller from the stored last post ids.
    /// </summary>
    public class ForumTopic
    {
        public Uri TopicLink { get; set; }

        public string TopicName { get; set; }

        public string TopicDescription { get; set; }

        public string ForumName { get; set; }

        public int ForumId { get; set; }

        public int ParentForumId { get; set; }

        public string LastPostAuthor { get; set; }

        public int LastPostId { get; set; }

        public DateTime LastPostDateTime { get; set; }

        public int RepliesCount { get; set; }

        /// <summary>
        /// Pages of posts, 1 or more.
        /// </summary>
        public int TotalPagesCount { get; set; }

        public bool IsRead { get; set; }

        public Uri FaviconUrl { get; set; }

        public string Host { get; set; }
    }
}
