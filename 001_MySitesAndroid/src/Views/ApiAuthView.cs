/*
 * Shows a site's authorization page in a WebView and catches the redirect to the fixed callback
 * address to finish the token exchange. OnCreate builds the model and loads its WebViewUrl only
 * after Init succeeds; otherwise it shows a toast and closes. Both WebView client hooks pass every
 * URL to WebPageStarted, which acts only on callback URLs and uses _gettingToken so that just the
 * first call counts. A "refused" parameter sends an empty AccessTokenResponse. Otherwise the
 * request token and verifier are exchanged through GetAccessTokenAsync, and the result, or an
 * empty response on failure, goes to SendNewAuthInfo before the activity closes.
 */
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Webkit;
using MySites.Android.Services;
using MySites.Android.ViewModels;
using MySites.Core;
using MySites.Core.Entities;


namespace MySites.Android.Views
{
	[Activity(Theme = "@style/PageWithBackButtonTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	public class ApiAuthView : BaseActivity
	{
		private WebView _webView;
		private ApiAuthModel _apiAuthModel;
		/// <summary>
		/// Set on the first callback URL and never cleared, so a later hook call for the same
		/// redirect returns at once.
		/// </summary>
		private bool _gettingToken;
		private const string CallbackUrl = "http://apps.ucoz.net/auth/mysites";

		/// <summary>
		/// async void: the view is in place before Init is awaited, so nothing loads until Init
		/// returns true.
		/// </summary>
		protected override async void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			var navigationArgument = GetNavigationArgs<SiteEntity>();

			SetTitle(navigationArgument.DisplayName);
			SetActionBarIcon(navigationArgument.FaviconUrl);

			_apiAuthModel = new ApiAuthModel(this, navigationArgument, navigationArgument.FaviconUrl);
			RegisterDisposable(_apiAuthModel);

			_webView = new WebView(this)
			{
				Settings = { BuiltInZoomControls = true, LoadWithOverviewMode = true, JavaScriptEnabled = true, JavaScriptCanOpenWindowsAutomatically = false },

			};
			// With multiple-window support off, links that ask for a new window load in this same
			// view.
			_webView.Settings.SetSupportMultipleWindows(false);
			_webView.SetWebViewClient(new CustomWebViewClient(this));
			_webView.SetWebChromeClient(new CustomChromeClient(this));
			SetContentView(_webView);


			using (var analytics = new Analytics(this))
			{
				analytics.SendView("Авторизация для личных сообщений");
			}

			var initResult = await _apiAuthModel.Init();
			if (!initResult)
			{
				this.ShowToast(Resource.String.apiAuthView_toast_pageLoadError);
				using (var analytics = new Analytics(this))
				{
					analytics.SendEvent("Авторизация для личных сообщений", "Ошибка загрузки страницы авторизации", _apiAuthModel.Site.HostName);
				}
				Finish();
				this.OverridePendingTransition(Resource.Animation.activity_in_back, Resource.Animation.activity_out_back);
				return;
			}

			_webView.LoadUrl(_apiAuthModel.WebViewUrl.ToString());
		}

		public async void WebPageStarted(WebView view, string url)
		{
			if (_gettingToken)
				return;

			// Prefix match, so the callback address with any query string attached counts.
			if (url.StartsWith(CallbackUrl))
			{
				_gettingToken = true;

				// The callback address is not loaded (ShouldOverrideUrlLoading keeps it from
				// starting); only its query string is needed.
				view.StopLoading();
				var parameters = new System.Uri(url).GetQueryParamsDictionary();

				if (parameters.ContainsKey("refused"))
				{
					using (var analytics = new Analytics(this))
					{
						analytics.SendEvent("Авторизация для личных сообщений", "Авторизация отклонена пользователем", _apiAuthModel.Site.HostName);
					}
					// On refusal, listeners get an empty response and loading stops, but the
					// activity stays open.
					_apiAuthModel.SendNewAuthInfo(new Core.Api.AccessTokenResponse());
					_apiAuthModel.IsLoading = false;
				}
				else
				{
					var requestToken = parameters["oauth_token"];
					var verificationCode = parameters["oauth_verifier"];
					var apiAuthInfo = await _apiAuthModel.GetAccessTokenAsync(requestToken, verificationCode);
					// Null means the exchange failed. An empty response is sent in its place, so
					// listeners are told in both cases before the screen closes.
					if (apiAuthInfo == null)
					{
						using (var analytics = new Analytics(this))
						{
							analytics.SendEvent("Авторизация для личных сообщений", "Ошибка авторизации", _apiAuthModel.Site.HostName);
						}
						apiAuthInfo = new Core.Api.AccessTokenResponse();
						_apiAuthModel.SendNewAuthInfo(apiAuthInfo);
						_apiAuthModel.IsLoading = false;
						this.ShowToast(Resource.String.apiAuthView_toast_authError);
						Finish();
						this.OverridePendingTransition(Resource.Animation.activity_in_back, Resource.Animation.activity_out_back);
						return;
					}

					using (var analytics = new Analytics(this))
					{
						analytics.SendEvent("Авторизация для личных сообщений", "Авторизация успешна", _apiAuthModel.Site.HostName);
					}
					// Success path: the received auth info is handed to the model before the
					// activity finishes with the back animation.
					_apiAuthModel.SendNewAuthInfo(apiAuthInfo);
					_apiAuthModel.IsLoading = false;
					Finish();
					this.OverridePendingTransition(Resource.Animation.activity_in_back, Resource.Animation.activity_out_back);
				}
			}
		}

		public override void OnNavigatingBack()
		{
			// Going back stops any token exchange or page loading the model still has running.
			_apiAuthModel.CancelAllTasks();
		}

		private class CustomWebViewClient : WebViewClient
		{
			private readonly ApiAuthView _context;

			public CustomWebViewClient(ApiAuthView context)
			{
				_context = context;
			}

			public override void OnPageStarted(WebView view, string url, Bitmap favicon)
			{
				// Every page start goes through the same check as overridden URLs; _gettingToken
				// makes a repeat call harmless.
				_context.WebPageStarted(view, url);
			}

			// The redirect to the callback is taken here, before any request for it starts, so the
			// token and verifier never leave the device.
			public override bool ShouldOverrideUrlLoading(WebView view, string url)
			{
				_context.WebPageStarted(view, url);
				// True tells the WebView not to load the callback itself; any other URL returns
				// false and loads normally.
				return url.StartsWith(CallbackUrl);
			}
		}

		private class CustomChromeClient : WebChromeClient
		{
			private readonly BaseActivity _context;

			public CustomChromeClient(BaseActivity context)
			{
				_context = context;
			}

			public override void OnProgressChanged(WebView view, int newProgress)
			{
				// Progress runs 0–100, so the spinner shows for 0–99 and hides at 100; both the
				// platform and support action-bar spinners are set.
				bool visible = newProgress < 100;
				_context.SetProgressBarIndeterminateVisibility(visible);
				_context.SetSupportProgressBarIndeterminateVisibility(visible);
			}
		}
	}
}
