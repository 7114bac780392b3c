using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MySites.Core.Entities;

namespace MySites.Core.ForumsStuff
{
    // Placeholder: replaced wholesale by the helper that writes the web stand-in.
    public class ForumsRequest
    {
        public ForumsRequest(Uri url)
        {
            throw new NotImplementedException();
        }

        public Task<List<ForumTopic>> GetForumTopicsPageAsync(int page, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        public Task<List<ForumCategory>> GetForumCategories(CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        public Task<List<ForumPost>> GetPostsFromForum(Uri topicLink, int page, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        public Uri GetUrlForTopicPage(Uri topicLink, int page)
        {
            throw new NotImplementedException();
        }
    }
}
