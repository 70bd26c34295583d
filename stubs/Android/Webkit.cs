// Stand-in of Mono.Android's Android.Webkit: a WebView that keeps its history and calls its clients as
// a loading page would, and a cookie store kept per host. Only the members the app calls.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;

namespace Android.Webkit
{
    public class WebSettings
    {
        public bool JavaScriptEnabled { get; set; }
        public string UserAgentString { get; set; }
    }

    public class WebViewClient
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
        public virtual void OnPageFinished(WebView view, string url) { }
    }

    public class WebChromeClient
    {
        public virtual void OnProgressChanged(WebView view, int newProgress) { }
    }

    public class WebView : View
    {
        private readonly List<string> history = new List<string>();
        private WebViewClient client = new WebViewClient();
        private WebChromeClient chromeClient = new WebChromeClient();

        public WebSettings Settings { get; } = new WebSettings();
        public string Url => history.LastOrDefault();

        public void SetWebViewClient(WebViewClient client) => this.client = client;
        public void SetWebChromeClient(WebChromeClient client) => chromeClient = client;
        public void ClearCache(bool includeDiskFiles) { }
        public bool CanGoBack() => history.Count > 1;
        public void GoBack() => history.RemoveAt(history.Count - 1);

        public void LoadUrl(string url)
        {
            history.Add(url);
            chromeClient.OnProgressChanged(this, 50);
            chromeClient.OnProgressChanged(this, 100);
            client.OnPageFinished(this, url);
        }

        // A link tapped in the shown page: the client may take it over, else the page loads.
        public void TapLink(string url)
        {
            if (!client.ShouldOverrideUrlLoading(this, url))
                LoadUrl(url);
        }
    }

    public class CookieSyncManager
    {
        public static CookieSyncManager CreateInstance(Context context) => new CookieSyncManager();
    }

    public class CookieManager
    {
        private readonly Dictionary<string, Dictionary<string, string>> hosts = new Dictionary<string, Dictionary<string, string>>();
        private bool accept = true;

        public static CookieManager Instance { get; } = new CookieManager();

        public void SetAcceptCookie(bool accept) => this.accept = accept;
        public void RemoveAllCookie() => hosts.Clear();

        public void SetCookie(string url, string value)
        {
            if (!accept)
                return;
            string host = new System.Uri(url).Host;
            if (!hosts.ContainsKey(host))
                hosts[host] = new Dictionary<string, string>();
            hosts[host][value.Split('=')[0]] = value;
        }

        // The Cookie header a request to that URL sends.
        public string GetCookie(string url) =>
            hosts.TryGetValue(new System.Uri(url).Host, out var cookies) ? string.Join("; ", cookies.Values) : null;
    }
}
