using System.Collections.Generic;

namespace MySites.Core
{
    /// <summary>
    /// Outcome of trimming a feed's stored items: the ids of all items left, and how many unread
    /// ones were deleted.
    /// </summary>
    public class RemovedEntriesResult
    {
        public RemovedEntriesResult()
        {
            KeptEntriesIds = new HashSet<int>();
        }

        public HashSet<int> KeptEntriesIds { get; set; }

        public int DeletedUnreadEntriesCount { get; set; }
    }
}
