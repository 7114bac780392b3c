using System;
using System.Security.Cryptography;
using System.Text;
using MySites.Core.Api;
using MySites.Core.Interfaces;

namespace MySites.Android.Api
{
    /// <summary>
    /// OAuth 1.0 HMAC-SHA1: the base string signed with "consumer secret&amp;token secret", both
    /// percent-encoded, the token secret empty before a token is held. The result is plain Base64;
    /// ApiAuth escapes it for the header.
    /// </summary>
    public class OauthSignatureProvider : IOauthSignatureProvider
    {
        public string GetSignature(string sigBaseString, string consumerSecretKey, string requestTokenSecretKey = null)
        {
            var key = ApiAuth.EscapeString(consumerSecretKey) + "&" + ApiAuth.EscapeString(requestTokenSecretKey ?? string.Empty);
            using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(key)))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(sigBaseString)));
            }
        }
    }
}
