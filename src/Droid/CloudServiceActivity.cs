/*
 * Shows a web page in a WebView, taking its address from the "ServiceLink" intent extra or, when
 * that is missing, from a string resource. A chrome client passes page-load progress to a progress
 * bar, and a web client checks each navigation before it loads. Addresses that contain the logout
 * or login path clear the saved login preferences and restart the login screen on a fresh task.
 * Any other address loads in the same view. The back button steps through the WebView's history
 * first and only opens the service list once there is nothing left to go back to.
 */
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using CaldeZo.GarnoVan.Droid.Utils;

namespace CaldeZo.GarnoVan.Droid
{
    [Activity(Label = "CloudServiceActivity", Theme = "@android:style/Theme.NoTitleBar")]
    public class CloudServiceActivity : BaseActivity
    {
        private int progressMax = 100;
        private ProgressBar pbLoad;
        private WebView webView;
        private string intentKey = "ServiceLink"; /*must be the given key in the prev activity*/
        private Context context;
        private Android.Content.Res.Resources res;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.CloudService);

            context = this;
            res = context.Resources;

            InitializeFooterControls();
            InitalizeControls();
            SetupWebView();

            btnCloudService.SetImageResource(Resource.Drawable.CloudServiceHighlighted);
        }

        private void InitalizeControls()
        {
            pbLoad = FindViewById<ProgressBar>(Resource.Id.pbLoad);
            pbLoad.Max = progressMax;

            webView = FindViewById<WebView>(Resource.Id.wbCloudService);
        }

        private void SetupWebView()
        {
            // A null extra falls back to the NoServiceLinkUrl resource, so LoadUrl always gets a
            // string.
            string serviceLinkUrl = Intent.GetStringExtra(intentKey) ?? res.GetString(Resource.String.NoServiceLinkUrl);
            webView.SetWebViewClient(new WebViewDelegator(this));
            webView.SetWebChromeClient(new WebChromeClientDelegator
            {
                ProgressChanged = (WebView view, int progress) =>
                {
                    pbLoad.Visibility = ViewStates.Visible;
                    pbLoad.Progress = progress;
                    // For example, progress 40 leaves the bar visible at 40, and 100 equals
                    // progressMax, so the bar is hidden once loading ends.
                    if (progress == progressMax)
                    {
                        pbLoad.Visibility = ViewStates.Gone;
                    }
                }
            });

            // Passing true also removes cached files on disk, so each visit fetches the page
            // again.
            webView.ClearCache(true);
            webView.Settings.JavaScriptEnabled = true;
            webView.LoadUrl(serviceLinkUrl);
        }

        public override void OnBackPressed()
        {
            if (webView.CanGoBack())
            {
                webView.GoBack();
            }
            else
            {
                Intent intent = new Intent(this, typeof(CloudServiceListActivity));
                StartActivity(intent);
                this.Finish();
            }
        }
    }

    class WebViewDelegator : WebViewClient
    {
        Context context;

        /// <summary>
        /// These are matched with Contains as substrings, so any URL holding "UserLogin" anywhere
        /// counts as a login URL.
        /// </summary>
        private string logoutUrl = "Logout.aspx";
        private string loginUrl = "UserLogin";
        private string blankPageUrl = "about:blank";
        private string userAgent = "Mozilla/5.0 (Linux; Android 5.1.1; Nexus 5 Build/LMY48B; wv) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/45.0.2454.37 Mobile Safari/537.36";

        /// <summary>
        /// This is the same "LoginPref" preference file that LoginActivity reads stored credentials
        /// from. Clearing it stops the automatic login there.
        /// </summary>
        public static string PREFS_NAME = "LoginPref";

        public WebViewDelegator(Context context)
        {
            this.context = context;
        }
        private void ClearPrefs()
        {
            ISharedPreferences preferences = ((Activity)context).GetSharedPreferences(PREFS_NAME, FileCreationMode.Private);
            if (preferences != null)
            {
                ISharedPreferencesEditor editor = preferences.Edit();
                editor.Clear();
                editor.Commit();
            }
        }

        public override bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            // The user agent is reset on every navigation that passes through this method, before
            // the URL is checked.
            view.Settings.UserAgentString = userAgent;

            // Logout is tested before login, so a URL that contains both takes the logout branch
            // and first loads the blank page.
            if (url.Contains(logoutUrl))
            {
                ClearPrefs();
                view.LoadUrl(blankPageUrl);
                Intent intent = new Intent(context, typeof(LoginActivity));
                // These flags clear the existing task, so back cannot return to this web view
                // after the logout.
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop | ActivityFlags.ClearTask);
                context.StartActivity(intent);
                ((Activity)context).Finish();
                return true;
            }
            else if (url.Contains(loginUrl))
            {
                ClearPrefs();
                Intent intent = new Intent(context, typeof(LoginActivity));
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop | ActivityFlags.ClearTask);
                context.StartActivity(intent);
                ((Activity)context).Finish();
            }
            else
            {
                // The URL is loaded in this same view and the method returns true, so the page
                // never opens in an outside browser.
                view.LoadUrl(url);
            }
            return true;
        }

        public override void OnPageFinished(WebView view, string url)
        {
            base.OnPageFinished(view, url);
        }
    }

    class WebChromeClientDelegator : WebChromeClient
    {
        /// <summary>
        /// When this is left null, progress updates are ignored.
        /// </summary>
        public System.Action<WebView, int> ProgressChanged;
        public override void OnProgressChanged(WebView view, int newProgress)
        {
            if (ProgressChanged != null)
            {
                ProgressChanged(view, newProgress);
            }
        }
    }
}
