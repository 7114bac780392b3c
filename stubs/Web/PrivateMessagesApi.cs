// Stands in for the private-message API of the site service (uapi.ucoz.com/pm/...), which the
// core's PrivateMessagesRequest calls. Every call is signed with an access token issued by the
// SignInService; messages are kept in memory per user, and a user's box starts with three
// messages. Parameters come in the query string (only those take part in the signature).
//   GET    /pm/messages[?from=A&to=B]           messages (ids A..B inclusive when given)
//   GET    /pm/info                             {"received":[ids],"sent":[ids],"new":[received ids unread]}
//   POST   /pm/messages?user=&subject=&message=[&parent_id=]   {"id":sent copy id}; a known receiver gets it as new
//   PUT    /pm/messages/{id}?read=true|false    the changed message
//   DELETE /pm/messages/{id}                    {"id":id}
// A message: {"id","user" (the other side),"subject","text" (HTML),"date" (unix s),"box":"received"|"sent","read","parent"}.
// Errors: {"error":{"code":status,"message":"..."}} with status 400, 401 or 404.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace MySites.Stubs.Web
{
    internal sealed class PrivateMessagesApi
    {
        public const string PathPrefix = "/pm/";

        private readonly SignInService _signIn;
        private readonly Dictionary<string, List<Message>> _boxes = new Dictionary<string, List<Message>>();
        private int _lastId;

        private sealed class Message
        {
            public int Id;
            public string User;
            public string Subject;
            public string Text;
            public long Date;
            public bool Sent;
            public bool Read;
            public int Parent;

            public JsonObject ToJson()
            {
                return new JsonObject
                {
                    ["id"] = Id, ["user"] = User, ["subject"] = Subject, ["text"] = Text, ["date"] = Date,
                    ["box"] = Sent ? "sent" : "received", ["read"] = Read, ["parent"] = Parent
                };
            }
        }

        public PrivateMessagesApi(SignInService signIn)
        {
            _signIn = signIn;
        }

        public WebResponse Handle(WebRequest request)
        {
            var user = _signIn.UserOf(request);
            if (user == null)
            {
                return Error(401, "The request is not signed with a valid access token");
            }

            lock (_boxes)
            {
                var box = BoxOf(user);
                var path = request.Path.Substring(PathPrefix.Length).Split('/');
                switch (request.Method + " " + path[0] + (path.Length > 1 ? "/id" : ""))
                {
                    case "GET info":
                        return WebResponse.Json(200, new JsonObject
                        {
                            ["received"] = Ids(box.Where(m => !m.Sent)),
                            ["sent"] = Ids(box.Where(m => m.Sent)),
                            ["new"] = Ids(box.Where(m => !m.Sent && !m.Read))
                        });
                    case "GET messages":
                        var from = int.TryParse(request.Param("from"), out var f) ? f : int.MinValue;
                        var to = int.TryParse(request.Param("to"), out var t) ? t : int.MaxValue;
                        return WebResponse.Json(200, new JsonArray(box.Where(m => m.Id >= from && m.Id <= to).Select(m => (JsonNode)m.ToJson()).ToArray()));
                    case "POST messages":
                        return Send(user, box, request);
                    case "PUT messages/id":
                    case "DELETE messages/id":
                        var message = box.FirstOrDefault(m => m.Id.ToString() == path[1]);
                        if (message == null)
                        {
                            return Error(404, "No message " + path[1]);
                        }

                        if (request.Method == "DELETE")
                        {
                            box.Remove(message);
                            return WebResponse.Json(200, new JsonObject { ["id"] = message.Id });
                        }

                        if (!bool.TryParse(request.Param("read"), out var read))
                        {
                            return Error(400, "read must be true or false");
                        }

                        message.Read = read;
                        return WebResponse.Json(200, message.ToJson());
                    default:
                        return Error(404, "Not found: " + request.Method + " " + request.Path);
                }
            }
        }

        private WebResponse Send(string user, List<Message> box, WebRequest request)
        {
            var receiver = request.Param("user");
            var subject = request.Param("subject");
            var text = request.Param("message");
            if (string.IsNullOrWhiteSpace(receiver) || string.IsNullOrWhiteSpace(subject) || string.IsNullOrWhiteSpace(text))
            {
                return Error(400, "user, subject and message are required");
            }

            int.TryParse(request.Param("parent_id"), out var parent);
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var sent = Add(box, receiver, subject, text, now, true, true, parent);
            // A copy reaches the receiver only when that name already has a box in this stub,
            // which happens once it has made a signed call. A message to any other name stays only
            // in the sender's sent box, whereas a real messaging service delivers to a registered
            // user whether or not that user has signed in.
            if (_boxes.TryGetValue(receiver, out var receiverBox))
            {
                Add(receiverBox, user, subject, text, now, false, false, 0);
            }

            return WebResponse.Json(200, new JsonObject { ["id"] = sent.Id });
        }

        private List<Message> BoxOf(string user)
        {
            if (!_boxes.TryGetValue(user, out var box))
            {
                _boxes[user] = box = new List<Message>();
                var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                var welcome = Add(box, "anna", "Welcome", "<p>Welcome! Read <a href=\"http://news.example/\">our news</a>.</p>", now - 3 * 86400, false, true, 0);
                Add(box, "anna", "Re: Welcome", "<p>Thank you, glad to be here.</p>", now - 2 * 86400, true, true, welcome.Id);
                Add(box, "boris", "Meeting on Friday", "<p>Shall we meet on Friday at <b>six</b>?</p>", now - 86400, false, false, 0);
            }

            return box;
        }

        private Message Add(List<Message> box, string user, string subject, string text, long date, bool sent, bool read, int parent)
        {
            var message = new Message
            {
                Id = ++_lastId, User = user, Subject = subject, Text = text, Date = date, Sent = sent, Read = read, Parent = parent
            };
            box.Add(message);
            return message;
        }

        private static JsonArray Ids(IEnumerable<Message> messages)
        {
            return new JsonArray(messages.Select(m => (JsonNode)m.Id).ToArray());
        }

        private static WebResponse Error(int status, string message)
        {
            return WebResponse.Json(status, new JsonObject { ["error"] = new JsonObject { ["code"] = status, ["message"] = message } });
        }
    }
}
