using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using MySites.Core.Entities;
using MySites.Core.Objects;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MySites.Core.Api
{
    /// <summary>
    /// Calls the site service's private-message API (https://uapi.ucoz.com/pm/) with the site's
    /// access token. Each call is signed with ApiAuth.GetAuthHeaderForUri, and its parameters go in
    /// the query string because only those take part in the signature. Cancelling the token passed
    /// to the constructor throws OperationCanceledException.
    /// </summary>
    public class PrivateMessagesRequest
    {
        private const string ApiUrl = "https://uapi.ucoz.com/pm/";
        private readonly SiteEntity _site;
        private readonly CancellationToken _cancellationToken;

        public PrivateMessagesRequest(SiteEntity site, CancellationToken cancellationToken)
        {
            _site = site;
            _cancellationToken = cancellationToken;
        }

        public Task<ApiResponse<List<PrivateMessage>>> GetAllMessagesAsync()
        {
            return CallAsync(HttpMethod.Get, "messages", null, ReadMessages);
        }

        public Task<ApiResponse<AllMessagesInfo>> GetAllMessagesInfoAsync()
        {
            return CallAsync(HttpMethod.Get, "info", null, json => new AllMessagesInfo
            {
                ReceivedMessagesIdsList = json["received"].ToObject<List<int>>(),
                SentMessagesIdsList = json["sent"].ToObject<List<int>>(),
                NewMessagesIdsList = json["new"].ToObject<List<int>>()
            });
        }

        /// <summary>
        /// Messages whose ids lie between the two, both included.
        /// </summary>
        public Task<ApiResponse<List<PrivateMessage>>> GetMessagesByRangeAsync(int fromMessageId, int toMessageId)
        {
            var parameters = new Dictionary<string, string>
            {
                {"from", fromMessageId.ToString(CultureInfo.InvariantCulture)},
                {"to", toMessageId.ToString(CultureInfo.InvariantCulture)}
            };
            return CallAsync(HttpMethod.Get, "messages", parameters, ReadMessages);
        }

        /// <summary>
        /// On success the message gets the server id of the sent copy.
        /// </summary>
        public Task<ApiResponse<PrivateMessage>> SendMessageAsync(PrivateMessage message)
        {
            return CallAsync(HttpMethod.Post, "messages", message.GetParamsToSend(), json =>
            {
                message.MessageId = (int)json["id"];
                return message;
            });
        }

        public Task<ApiResponse<PrivateMessage>> MarkMessageAsReadAsync(PrivateMessage message)
        {
            return SetReadAsync(message, true);
        }

        public Task<ApiResponse<PrivateMessage>> MarkMessageAsUnreadAsync(PrivateMessage message)
        {
            return SetReadAsync(message, false);
        }

        public Task<ApiResponse<PrivateMessage>> DeleteMessageAsync(PrivateMessage message)
        {
            return CallAsync(HttpMethod.Delete, "messages/" + message.MessageId.ToString(CultureInfo.InvariantCulture), null, json => message);
        }

        private Task<ApiResponse<PrivateMessage>> SetReadAsync(PrivateMessage message, bool isRead)
        {
            var parameters = new Dictionary<string, string> { { "read", isRead ? "true" : "false" } };
            return CallAsync(HttpMethod.Put, "messages/" + message.MessageId.ToString(CultureInfo.InvariantCulture), parameters, ReadMessage);
        }

        private async Task<ApiResponse<T>> CallAsync<T>(HttpMethod method, string path, Dictionary<string, string> parameters, Func<JToken, T> read)
        {
            var query = parameters == null
                ? string.Empty
                : "?" + string.Join("&", parameters.Select(x => x.Key + "=" + Uri.EscapeDataString(x.Value ?? string.Empty)));
            var url = new Uri(ApiUrl + path + query);
            var authorization = ApiAuth.GetAuthHeaderForUri(url, method, _site.AccessToken, _site.AccessTokenSecret);
            var result = await HttpUtils.SendRequest(method, url, _cancellationToken, authorization).ConfigureAwait(false);

            var response = new ApiResponse<T> { HttpStatusCode = (int)result.ResponseStatusCode };
            JToken json;
            try
            {
                json = string.IsNullOrWhiteSpace(result.Content) ? null : JToken.Parse(result.Content);
            }
            catch (JsonException)
            {
                json = null;
            }

            if (response.HttpStatusCode == 200 && json != null)
            {
                response.ResponseObject = read(json);
            }
            else if (json is JObject && json["error"] is JObject)
            {
                response.ErrorResponse = new ApiError { Message = (string)json["error"]["message"] };
            }

            return response;
        }

        private static List<PrivateMessage> ReadMessages(JToken json)
        {
            return json.Select(ReadMessage).ToList();
        }

        /// <summary>
        /// The API gives the box ("received" or "sent") and the read flag; together they make the
        /// MessageStatus.
        /// </summary>
        private static PrivateMessage ReadMessage(JToken json)
        {
            var isReceived = (string)json["box"] == "received";
            var isRead = (bool)json["read"];
            return new PrivateMessage
            {
                MessageId = (int)json["id"],
                MessageUserName = (string)json["user"],
                Subject = (string)json["subject"],
                MessageContent = (string)json["text"],
                MessageTimestamp = (long)json["date"],
                ParentId = (int)json["parent"],
                IsRead = isRead,
                MessageStatus = isReceived
                    ? (isRead ? MessageStatus.Received : MessageStatus.ReceivedNotRead)
                    : (isRead ? MessageStatus.Sent : MessageStatus.SentNotReadByRecepient)
            };
        }
    }
}
