using System.Collections.Generic;

namespace MySites.Core.Entities
{
    /// <summary>
    /// The server's message ids by box: all received, all sent, and the received ones still unread.
    /// </summary>
    public class AllMessagesInfo
    {
        public AllMessagesInfo()
        {
            ReceivedMessagesIdsList = new List<int>();
            SentMessagesIdsList = new List<int>();
            NewMessagesIdsList = new List<int>();
        }

        public List<int> ReceivedMessagesIdsList { get; set; }

        public List<int> SentMessagesIdsList { get; set; }

        public List<int> NewMessagesIdsList { get; set; }
    }
}
