/*
 * Runs a three-legged OAuth 1.0 login against a remote account API and signs later API requests.
 * GetRequestTokenAsync fetches and stores a request token, GenerateWebViewUrl turns it into the
 * authorization page address, and GetAccessTokenAsync trades the returned token and verifier for
 * an access token, signing with the stored request secret. All signing goes through GetAuthHeader,
 * which builds the signature base string and hands the HMAC work to a static provider that
 * Initialize must set first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MySites.Core.Interfaces;
using Newtonsoft.Json;

namespace MySites.Core.Api
{
    /// <summary>
    /// Each instance holds one login's request token; the signing helpers are static and share one
    /// signature provider.
    /// </summary>
    public class ApiAuth
    {
        private const string ConsumerKey = "YOUR_CONSUMER_KEY";
        private const string ConsumerSecretKey = "YOUR_CONSUMER_SECRET";
        private const string Callback = "http%3A%2F%2Fapps.ucoz.net%2Fauth%2Fmysites";

        private static volatile object _lockObject = new object();
        private RequestTokenResult _requestTokenResult;
        /// <summary>
        /// Shared by every instance and must be set by Initialize before any header is built,
        /// because GetAuthHeader calls it directly.
        /// </summary>
        private static IOauthSignatureProvider _signatureProvider;

        public static void Initialize(IOauthSignatureProvider signatureProvider)
        {
            lock (_lockObject)
            {
                _signatureProvider = signatureProvider;
            }
        }

        /// <summary>
        /// Takes the first four bytes of a new GUID as an unsigned integer and keeps the last nine
        /// decimal digits, e.g. 4294967295 % 1000000000 gives "294967295".
        /// </summary>
        private static string GetNonce()
        {
            var bytes = Guid.NewGuid().ToByteArray();
            return (BitConverter.ToUInt32(bytes, 0) % 1000000000).ToString();
        }

        private static string GetTimeStamp()
        {
            return DateTime.UtcNow.GetTimestamp().ToString();
        }

        /// <summary>
        /// Returns null until GetRequestTokenAsync has succeeded and stored a token.
        /// </summary>
        public Uri GenerateWebViewUrl()
        {
            return _requestTokenResult == null
                ? null
                : new Uri(string.Format("https://uapi.ucoz.com/accounts/oauthauthorizetoken?type=mobile&oauth_token={0}",
                    _requestTokenResult.OauthToken));
        }

        /// <summary>
        /// Needs a prior successful GetRequestTokenAsync, since it signs with the stored request
        /// token secret. Returns null on a non-OK status or cancellation; other exceptions
        /// propagate.
        /// </summary>
        public async Task<AccessTokenResponse> GetAccessTokenAsync(string oauthToken, string verifier,
            CancellationToken cancellationToken)
        {
            try
            {
                var nonce = GetNonce();
                var timestamp = GetTimeStamp();

                var authKeyValues = new Dictionary<string, string>
                {
                    {"oauth_consumer_key", ConsumerKey},
                    {"oauth_nonce", nonce},
                    {"oauth_signature_method", "HMAC-SHA1"},
                    {"oauth_timestamp", timestamp},
                    {"oauth_token", oauthToken},
                    {"oauth_verifier", verifier}
                };

                var resourceUrl = new Uri("https://uapi.ucoz.com/accounts/oauthgetaccesstoken");
                // The request token secret is the second signing key at this step.
                var authorization = GetAuthHeader(resourceUrl, authKeyValues, HttpMethod.Get,
                    _requestTokenResult.OauthTokenSecret);

                var downloadContentResult = await HttpUtils.DownloadContent(resourceUrl, cancellationToken, authorization);
                return downloadContentResult.ResponseStatusCode != HttpStatusCode.OK
                    ? null
                    : JsonConvert.DeserializeObject<AccessTokenResponse>(downloadContentResult.Content);
            }
            catch (OperationCanceledException)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns true and stores the token only on an OK response; cancellation gives false, and
        /// other exceptions propagate.
        /// </summary>
        public async Task<bool> GetRequestTokenAsync(CancellationToken cancellationToken)
        {
            try
            {
                var nonce = GetNonce();
                var timestamp = GetTimeStamp();

                var authKeyValues = new Dictionary<string, string>
                {
                    {"oauth_callback", Callback},
                    {"oauth_consumer_key", ConsumerKey},
                    {"oauth_nonce", nonce},
                    {"oauth_signature_method", "HMAC-SHA1"},
                    {"oauth_timestamp", timestamp}
                };

                var resourceUrl = new Uri("https://uapi.ucoz.com/accounts/oauthgetrequesttoken");
                // No token secret exists yet, so the provider receives null.
                var authorization = GetAuthHeader(resourceUrl, authKeyValues, HttpMethod.Get);

                var downloadContentResult = await HttpUtils.DownloadContent(resourceUrl, cancellationToken, authorization);
                if (downloadContentResult.ResponseStatusCode != HttpStatusCode.OK)
                    return false;

                // Replaces any earlier request token, so the following authorization and exchange
                // use this one.
                _requestTokenResult = JsonConvert.DeserializeObject<RequestTokenResult>(downloadContentResult.Content);
                return true;
            }
            catch (OperationCanceledException)
            {
                return false;
            }
        }

        /// <summary>
        /// Merges the OAuth fields with the URL's query parameters, sorts them into the signature
        /// base string, signs it, and returns the OAuth fields plus the signature as a header
        /// value.
        /// </summary>
        private static string GetAuthHeader(Uri resourceUrl, Dictionary<string, string> authKeyValues,
            HttpMethod httpMethod,
            string oauthTokenSecret = null)
        {
            // Works on a copy so the query parameters are signed but never put into the header.
            // Add throws if a query parameter has the same name as an OAuth field.
            var allKeyValues = new Dictionary<string, string>(authKeyValues);
            foreach (var keyValuePair in resourceUrl.GetQueryParamsDictionary())
            {
                // Query values are percent-encoded here; the OAuth values are used as given.
                allKeyValues.Add(keyValuePair.Key, EscapeString(keyValuePair.Value));
            }

            var concatenatedKeyValues = new List<string>(authKeyValues.Count);
            concatenatedKeyValues.AddRange(allKeyValues
                .OrderBy(x => x.Key)
                .Select(authKeyValue => string.Format("{0}={1}", authKeyValue.Key, authKeyValue.Value)));

            var signatureBase = httpMethod.ToString().ToUpperInvariant() + "&";
            var parameterString = string.Join("&", concatenatedKeyValues);
            // The query string is left out because its parameters are already in the parameter
            // string.
            var urlString = resourceUrl.Scheme + "://" + resourceUrl.Host + resourceUrl.AbsolutePath;
            signatureBase += EscapeString(urlString) + "&" + EscapeString(parameterString);

            var signature = _signatureProvider.GetSignature(signatureBase, ConsumerSecretKey, oauthTokenSecret);
            // This changes the caller's dictionary, so reusing the same dictionary for a second
            // call throws on the duplicate key.
            authKeyValues.Add("oauth_signature", EscapeString(signature));

            // Produces, for example, oauth_consumer_key="...", oauth_nonce="..." in key order.
            return string.Join(", ",
                authKeyValues
                    .OrderBy(x => x.Key)
                    .Select(keyValue => string.Format("{0}=\"{1}\"", keyValue.Key, keyValue.Value)));
        }

        /// <summary>
        /// Signs an API call made after login with the access token and secret, using a fresh nonce
        /// and timestamp on every call.
        /// </summary>
        public static string GetAuthHeaderForUri(Uri requestUri, HttpMethod httpMethod, string accessToken,
            string accessTokenSecret)
        {
            var nonce = GetNonce();
            var timestamp = GetTimeStamp();

            var authKeyValues = new Dictionary<string, string>
            {
                {"oauth_consumer_key", ConsumerKey},
                {"oauth_nonce", nonce},
                {"oauth_signature_method", "HMAC-SHA1"},
                {"oauth_timestamp", timestamp},
                {"oauth_token", accessToken}
            };

            return GetAuthHeader(requestUri, authKeyValues, httpMethod, accessTokenSecret);
        }

        /// <summary>
        /// Percent-encodes the UTF-8 bytes of the string, keeping only the unreserved characters,
        /// e.g. "a b" becomes "a%20b" and "é" becomes "%C3%A9".
        /// </summary>
        public static string EscapeString(string unencoded)
        {
            var unencodedBytes = Encoding.UTF8.GetBytes(unencoded);
            var escaped = new StringBuilder();
            for (var i = 0; i < unencodedBytes.Length; i++)
            {
                var b = unencodedBytes[i];
                // Keeps A–Z, a–z, 0–9 and '-', '.', '_', '~' unchanged.
                if ((0x41 <= b && b <= 0x5a) || (0x61 <= b && b <= 0x7a) || (0x30 <= b && b <= 0x39) || (b == 0x2d) ||
                    (b == 0x2e) || (b == 0x5f) || (b == 0x7e))
                {
                    escaped.Append((char) b);
                }
                else
                {
                    // Every other byte becomes '%' plus two uppercase hex digits, whatever the
                    // current culture.
                    escaped.AppendFormat(CultureInfo.InvariantCulture, "%{0:X2}", b);
                }
            }

            return escaped.ToString();
        }
    }

    /// <summary>
    /// Holds the access token and secret parsed from the exchange response.
    /// </summary>
    [JsonObject]
    public class AccessTokenResponse
    {
        [JsonProperty("oauth_token")]
        public string OauthToken { get; set; }

        [JsonProperty("oauth_token_secret")]
        public string OauthTokenSecret { get; set; }
    }

    /// <summary>
    /// Holds the parsed request token; its secret signs the access-token exchange.
    /// </summary>
    [JsonObject]
    internal class RequestTokenResult
    {
        [JsonProperty("oauth_callback_confirmed")]
        public bool CallbackConfirmed { get; set; }

        [JsonProperty("oauth_token")]
        public string OauthToken { get; set; }

        [JsonProperty("oauth_token_secret")]
        public string OauthTokenSecret { get; set; }
    }
}
