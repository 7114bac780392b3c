// Stand-in for Android.Webkit (Mono.Android): a WebView that fetches pages through the ordinary
// HTTP stack (HttpClient, so http_proxy/https_proxy and SSL_CERT_FILE apply), following redirects
// itself and telling its clients of each page it reaches.
using System;
using System.Net;
using System.Net.Http;
using Android.Content;
using Android.Graphics;
using Android.Host;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
    /// <summary>
    /// These settings are only stored: scripts never run and zoom or viewport options have no
    /// effect, unlike Android's WebView.
    /// </summary>
    public class WebSettings : Java.Lang.Object
    {
        public bool BuiltInZoomControls { get; set; }

        public bool LoadWithOverviewMode { get; set; }

        public bool UseWideViewPort { get; set; }

        public bool JavaScriptEnabled { get; set; }

        public bool JavaScriptCanOpenWindowsAutomatically { get; set; }

        public bool SupportMultipleWindows { get; private set; }

        public void SetSupportMultipleWindows(bool support) => SupportMultipleWindows = support;
    }

    public class WebViewClient : Java.Lang.Object
    {
        /// <summary>True keeps the WebView from loading the URL (asked for every redirect and link).</summary>
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;

        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public virtual void OnProgressChanged(WebView view, int newProgress)
        {
        }
    }

    public class WebView : ViewGroup
    {
        private const int MaxRedirects = 20;

        private static readonly HttpClient Http = new HttpClient(new HttpClientHandler
        {
            AllowAutoRedirect = false,
            CookieContainer = new CookieContainer(),
            AutomaticDecompression = DecompressionMethods.All,
        });

        private WebViewClient _client = new WebViewClient();
        private WebChromeClient _chromeClient = new WebChromeClient();
        private int _generation;

        public WebView(Context context)
            : base(context)
        {
        }

        public WebView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();

        /// <summary>The page shown: its address and its HTML.</summary>
        public string Url { get; private set; }

        public string Content { get; private set; }

        public int Progress { get; private set; }

        public void SetWebViewClient(WebViewClient client) => _client = client;

        public void SetWebChromeClient(WebChromeClient client) => _chromeClient = client;

        /// <summary>Starts loading a page; the clients hear of it on the UI thread.</summary>
        public void LoadUrl(string url) => Navigate(url, false);

        /// <summary>The user follows a link on the page: the client may take it over first.</summary>
        public void FollowLink(string url) => Navigate(new Uri(new Uri(Url), url).ToString(), true);

        public void StopLoading() => _generation++;

        private async void Navigate(string url, bool askClient)
        {
            var generation = ++_generation;
                for (var hop = 0; hop <= MaxRedirects; hop++)
                {
                    if (askClient && _client.ShouldOverrideUrlLoading(this, url))
                    {
                        return;
                    }
                    _client.OnPageStarted(this, url, null);
                    // Progress here only ever reports 10 and then 100, unlike Android, which
                    // reports finer steps as the page loads.
                    SetProgress(10);
                    if (generation != _generation)
                    {
                        return;
                    }
                    string location = null;
                    string content;
                    try
                    {
                        using var response = await Http.GetAsync(url);
                        content = await response.Content.ReadAsStringAsync();
                        if ((int)response.StatusCode is >= 300 and < 400 && response.Headers.Location is { } target)
                        {
                            location = new Uri(new Uri(url), target).ToString();
                        }
                    }
                    catch (HttpRequestException e)
                    {
                        // A failed request becomes the shown page, followed by OnPageFinished,
                        // unlike Android, which also reports the failure through an error callback
                        // that this stub lacks.
                        content = "<html><body>Web page not available: " + WebUtility.HtmlEncode(e.Message) + "</body></html>";
                    }
                    if (generation != _generation)
                    {
                        return;
                    }
                    if (location != null)
                    {
                        url = location;
                        askClient = true;
                        continue;
                    }
                    Url = url;
                    Content = content;
                    SetProgress(100);
                    _client.OnPageFinished(this, url);
                    return;
                }
        }

        private void SetProgress(int progress)
        {
            Progress = progress;
            _chromeClient.OnProgressChanged(this, progress);
        }
    }
}
