using System;
using System.Collections.Generic;
using System.Globalization;
using MySites.Core.Api;
using SQLite;

namespace MySites.Core.Entities
{
    /// <summary>
    /// A private message of a site. Id is the local row, MessageId the server's id.
    /// </summary>
    public class PrivateMessage : IApiObject
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public int MessageId { get; set; }

        [Indexed]
        public int SiteId { get; set; }

        public bool IsRead { get; set; }

        public MessageStatus MessageStatus { get; set; }

        public MessageFlag MessageFlag { get; set; }

        public string MessageUserName { get; set; }

        public string Subject { get; set; }

        public string MessageContent { get; set; }

        /// <summary>
        /// Unix seconds, UTC.
        /// </summary>
        public long MessageTimestamp { get; set; }

        /// <summary>
        /// MessageId of the message this one replies to, 0 for none.
        /// </summary>
        public int ParentId { get; set; }

        public DateTime MessageDate
        {
            get { return DateTimeOffset.FromUnixTimeSeconds(MessageTimestamp).UtcDateTime; }
        }

        public Dictionary<string, string> GetParamsToSend()
        {
            var result = new Dictionary<string, string>
            {
                {"user", MessageUserName},
                {"subject", Subject},
                {"message", MessageContent}
            };
            if (ParentId > 0)
            {
                result.Add("parent_id", ParentId.ToString(CultureInfo.InvariantCulture));
            }
            return result;
        }
    }
}
