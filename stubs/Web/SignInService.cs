// Stands in for the sign-in service (OAuth 1.0 on uapi.ucoz.com) that the core's ApiAuth calls:
// request token, an authorize page that approves at once and redirects to the callback, access
// token. Every call must carry a valid HMAC-SHA1 signature made with the consumer secret the app
// signs with and the token secret issued here. Tokens live in memory; each access token is a new
// user ("user1", "user2", ...).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace MySites.Stubs.Web
{
    internal sealed class SignInService
    {
        public const string Host = "uapi.ucoz.com";

        // The consumer the app signs as (ApiAuth.cs).
        private const string ConsumerKey = "YOUR_CONSUMER_KEY";
        private const string ConsumerSecret = "YOUR_CONSUMER_SECRET";

        private readonly Dictionary<string, RequestToken> _requestTokens = new Dictionary<string, RequestToken>();
        private readonly Dictionary<string, AccessToken> _accessTokens = new Dictionary<string, AccessToken>();

        private sealed class RequestToken
        {
            public string Secret;
            public string Callback;
            public string Verifier;
        }

        private sealed class AccessToken
        {
            public string Secret;
            public string User;
        }

        public WebResponse Handle(WebRequest request)
        {
            lock (_requestTokens)
            {
                switch (request.Path)
                {
                    case "/accounts/oauthgetrequesttoken":
                        return GetRequestToken(request);
                    case "/accounts/oauthauthorizetoken":
                        return Authorize(request);
                    case "/accounts/oauthgetaccesstoken":
                        return GetAccessToken(request);
                    default:
                        return WebResponse.Text(404, "Not found: " + request.Path);
                }
            }
        }

        /// <summary>
        /// The user whose access token signed the request, or null when the token is unknown or
        /// the signature does not verify.
        /// </summary>
        public string UserOf(WebRequest request)
        {
            lock (_requestTokens)
            {
                var oauth = Verify(request, token => _accessTokens.TryGetValue(token, out var access) ? access.Secret : null);
                return oauth != null && oauth.TryGetValue("oauth_token", out var accessToken) ? _accessTokens[accessToken].User : null;
            }
        }

        private WebResponse GetRequestToken(WebRequest request)
        {
            var oauth = Verify(request, token => null);
            if (oauth == null || !oauth.TryGetValue("oauth_callback", out var callback))
            {
                return Unauthorized();
            }

            var token = NewSecret(8);
            _requestTokens[token] = new RequestToken { Secret = NewSecret(16), Callback = Uri.UnescapeDataString(callback) };
            return WebResponse.Json(200, new JsonObject
            {
                ["oauth_token"] = token,
                ["oauth_token_secret"] = _requestTokens[token].Secret,
                ["oauth_callback_confirmed"] = true
            });
        }

        /// <summary>
        /// The page the user sees in the app's web view; it approves at once.
        /// </summary>
        private WebResponse Authorize(WebRequest request)
        {
            var token = request.Param("oauth_token");
            if (token == null || !_requestTokens.TryGetValue(token, out var requestToken))
            {
                return WebResponse.Text(404, "Unknown request token");
            }

            requestToken.Verifier = NewSecret(6);
            var location = requestToken.Callback + (requestToken.Callback.Contains('?') ? "&" : "?")
                + "oauth_token=" + token + "&oauth_verifier=" + requestToken.Verifier;
            var response = WebResponse.Text(302, "Access granted, returning to " + location);
            response.Location = location;
            return response;
        }

        private WebResponse GetAccessToken(WebRequest request)
        {
            var oauth = Verify(request, token => _requestTokens.TryGetValue(token, out var requestToken) ? requestToken.Secret : null);
            if (oauth == null || !oauth.TryGetValue("oauth_token", out var token)
                || !oauth.TryGetValue("oauth_verifier", out var verifier) || verifier != _requestTokens[token].Verifier)
            {
                return Unauthorized();
            }

            _requestTokens.Remove(token);
            var accessToken = NewSecret(8);
            _accessTokens[accessToken] = new AccessToken { Secret = NewSecret(16), User = "user" + (_accessTokens.Count + 1) };
            return WebResponse.Json(200, new JsonObject
            {
                ["oauth_token"] = accessToken,
                ["oauth_token_secret"] = _accessTokens[accessToken].Secret
            });
        }

        /// <summary>
        /// Checks the OAuth signature the way ApiAuth builds it: method, scheme://host/path, and
        /// the header's oauth parameters with the escaped query parameters, sorted by key. Returns
        /// the header's parameters, or null when the consumer, token or signature is wrong.
        /// </summary>
        private static Dictionary<string, string> Verify(WebRequest request, Func<string, string> tokenSecretOf)
        {
            if (!request.Headers.TryGetValue("Authorization", out var header) || !header.StartsWith("OAuth "))
            {
                return null;
            }

            var oauth = Regex.Matches(header, "(\\w+)=\"([^\"]*)\"").ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
            if (!oauth.Remove("oauth_signature", out var signature) || oauth.GetValueOrDefault("oauth_consumer_key") != ConsumerKey)
            {
                return null;
            }

            string tokenSecret = null;
            if (oauth.TryGetValue("oauth_token", out var token) && (tokenSecret = tokenSecretOf(token)) == null)
            {
                return null;
            }

            var parameters = new Dictionary<string, string>(oauth);
            foreach (var pair in request.Query)
            {
                parameters.Add(pair.Key, Escape(pair.Value));
            }

            var baseString = request.Method + "&" + Escape(request.Scheme + "://" + request.Host + request.Path) + "&"
                + Escape(string.Join("&", parameters.OrderBy(x => x.Key).Select(x => x.Key + "=" + x.Value)));
            using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(Escape(ConsumerSecret) + "&" + Escape(tokenSecret ?? ""))))
            {
                var expected = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(baseString)));
                return expected == Uri.UnescapeDataString(signature) ? oauth : null;
            }
        }

        /// <summary>
        /// RFC 3986 percent-encoding of the UTF-8 bytes, as OAuth 1.0 signs.
        /// </summary>
        private static string Escape(string value)
        {
            var escaped = new StringBuilder();
            foreach (var b in Encoding.UTF8.GetBytes(value))
            {
                if (char.IsAsciiLetterOrDigit((char)b) || b == '-' || b == '.' || b == '_' || b == '~')
                {
                    escaped.Append((char)b);
                }
                else
                {
                    escaped.Append('%').Append(b.ToString("X2"));
                }
            }

            return escaped.ToString();
        }

        private static string NewSecret(int bytes)
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();
        }

        private static WebResponse Unauthorized()
        {
            return WebResponse.Json(401, new JsonObject
            {
                ["error"] = new JsonObject { ["code"] = 401, ["message"] = "The request is not signed with a valid consumer and token" }
            });
        }
    }
}
