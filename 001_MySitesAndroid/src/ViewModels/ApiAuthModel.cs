/*
 * Runs a token-based sign-in for one site through a web view. Init creates the auth client,
 * fetches a request token and publishes the web view URL; after the page returns a token and
 * verifier, GetAccessTokenAsync exchanges them, and SendNewAuthInfo broadcasts the result with the
 * site. Init must complete before GetAccessTokenAsync.
 */
using System;
using System.Threading.Tasks;
using MySites.Core.Api;
using MySites.Core.Entities;

namespace MySites.Android.ViewModels {
	public class ApiAuthModel : BaseModel {
		SiteEntity _site;
		Uri _webViewUrl;
		ApiAuth _apiAuth;

		public ApiAuthModel(BaseActivity context, SiteEntity site, Uri faviconUrl) : base(context, faviconUrl) {

			_site = site;
		}

		public async Task<bool> Init()
		{
			IsLoading = true;

			_apiAuth = new ApiAuth();

			// The request uses the base model's cancellation token, so cancelling the model's
			// tasks aborts it.
			bool gotToken = await _apiAuth.GetRequestTokenAsync(CancellationTokenSource.Token);

			if (!gotToken)
				return false;

			var url = _apiAuth.GenerateWebViewUrl();

			if (url == null)
				return false;

			WebViewUrl = url;

			IsLoading = false;

			return true;
		}

		public Uri WebViewUrl {
			get { return _webViewUrl; }
			set { SetProperty(ref _webViewUrl, value); }
		}

		public SiteEntity Site { 
			get { return _site; }
			private set { SetProperty (ref _site, value); }
		}

		/// <summary>
		/// This depends on the _apiAuth instance that Init creates; it is null before Init runs.
		/// </summary>
		public Task<AccessTokenResponse> GetAccessTokenAsync(string oauthToken, string verifier) {
			return _apiAuth.GetAccessTokenAsync(oauthToken, verifier, CancellationTokenSource.Token);
		}

		public void SendNewAuthInfo(AccessTokenResponse result)
		{
			EventsManager.Instance.SendApiAuthFinished(_site, result);
		}
	}
}
