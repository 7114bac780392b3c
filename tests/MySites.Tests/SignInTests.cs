/*
 * Signs in end to end against the OAuth service: get a request token, fetch the authorize page as
 * a browser would, then exchange the callback's token and verifier for an access token.
 * SignInAsync returns the tokens so other tests can reuse the sign-in.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using MySites.Android.Api;
using MySites.Core;
using MySites.Core.Api;
using Xunit;

namespace MySites.Tests
{
    public class SignInTests
    {
        /// <summary>
        /// The sign-in as ApiAuthView runs it: request token, the authorize page in a browser that
        /// stops at the redirect to the callback, access token.
        /// </summary>
        public static async Task<AccessTokenResponse> SignInAsync()
        {
            // The signature provider has to be set before ApiAuth signs any request.
            ApiAuth.Initialize(new OauthSignatureProvider());
            var auth = new ApiAuth();
            Assert.True(await auth.GetRequestTokenAsync(CancellationToken.None));
            Dictionary<string, string> callback;
            // Redirects are turned off so the callback address stays in the Location header
            // instead of being followed.
            using (var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            using (var page = await browser.GetAsync(auth.GenerateWebViewUrl()))
            {
                callback = page.Headers.Location.GetQueryParamsDictionary();
            }

            // Both values come from the callback query, so a missing key throws
            // KeyNotFoundException.
            var tokens = await auth.GetAccessTokenAsync(callback["oauth_token"], callback["oauth_verifier"], CancellationToken.None);

            Assert.False(string.IsNullOrEmpty(tokens?.OauthToken) || string.IsNullOrEmpty(tokens.OauthTokenSecret));
            return tokens;
        }

        [Fact]
        public Task SignIn_ThroughTheAuthorizePage_GivesAnAccessToken()
        {
            return SignInAsync();
        }
    }
}
