using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MySites.Core.Entities;
using MySites.Core.Objects;

namespace MySites.Core.Api
{
    // Placeholder: replaced wholesale by the helper that writes the web stand-in.
    public class PrivateMessagesRequest
    {
        public PrivateMessagesRequest(SiteEntity site, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        public Task<ApiResponse<List<PrivateMessage>>> GetAllMessagesAsync()
        {
            throw new NotImplementedException();
        }

        public Task<ApiResponse<AllMessagesInfo>> GetAllMessagesInfoAsync()
        {
            throw new NotImplementedException();
        }

        public Task<ApiResponse<List<PrivateMessage>>> GetMessagesByRangeAsync(int fromMessageId, int toMessageId)
        {
            throw new NotImplementedException();
        }

        public Task<ApiResponse<PrivateMessage>> SendMessageAsync(PrivateMessage message)
        {
            throw new NotImplementedException();
        }

        public Task<ApiResponse<PrivateMessage>> MarkMessageAsReadAsync(PrivateMessage message)
        {
            throw new NotImplementedException();
        }

        public Task<ApiResponse<PrivateMessage>> MarkMessageAsUnreadAsync(PrivateMessage message)
        {
            throw new NotImplementedException();
        }

        public Task<ApiResponse<PrivateMessage>> DeleteMessageAsync(PrivateMessage message)
        {
            throw new NotImplementedException();
        }
    }
}
