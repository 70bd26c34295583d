/*
 * Shows the signed-in user's cloud services as four image buttons plus a marketplace button, and
 * opens whichever service the user picks. Every button starts dimmed, with a click handler that
 * shows a not-installed warning. InitilaizeAvailableCloudServices then walks the user's
 * CloudServices list and, for each known type, swaps in active images, full alpha and a handler
 * that opens the service. Opening a web service trims its link, stores encrypted username and
 * password cookies for it and passes it to CloudServiceActivity, while cloud storage launches an
 * installed app or shows a store dialog. Pull-to-refresh reloads the user data and repeats the
 * disable-then-enable pass.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content;
using CaldeZo.GarnoVan.BL.Shared.Services;
using CaldeZo.GarnoVan.Droid.Utils;
using CaldeZo.GarnoVan.BL.Shared.Utils;
using Android.Views;
using CaldeZo.GarnoVan.BL.Shared.Model;
using System.Linq;
using CaldeZo.GarnoVan.BL.Shared.Helpers;
using Android.Support.V4.Widget;
using Android.Content.PM;
using Android.Content.Res;
using Android.Net;
using Android.Graphics;
using Android.Webkit;

namespace CaldeZo.GarnoVan.Droid
{
    /// <summary>
    /// Portrait-only screen with no title bar; btnCloudService, btnLogout and
    /// InitializeFooterControls are inherited from BaseActivity, since this class does not declare
    /// them.
    /// </summary>
    [Activity(Label = "ApplicationListActivity", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@android:style/Theme.NoTitleBar")]
    public class CloudServiceListActivity : BaseActivity
    {
        /// <summary>
        /// Alpha for a service the user does not have; every button starts here and keeps it unless
        /// a Setup method raises it to enabledButtonAlpha.
        /// </summary>
        private float disabledButtonAlpha = 0.5f;
        private float enabledButtonAlpha = 1.0f;
        /// <summary>
        /// Extra name under which ViewCloudService passes the trimmed service link to
        /// CloudServiceActivity.
        /// </summary>
        private string intentKey = "ServiceLink";

        private ImageButton btnCloudExchange;
        private ImageButton btnVirtualServer;
        private ImageButton btnVirtualDataCenter;
        private ImageButton btnVirtualDesktop;
        private ImageButton btnCloudStorage;
        private Button btnMarketplace;
        private TextView tvHeader;
        private SwipeRefreshLayout refresher;

        /// <summary>
        /// Key and salt handed to PasswordDecrypterEncrypter.Encrypt for both the username and the
        /// password cookie values in SetCookie.
        /// </summary>
        const string CookieEncryptionKey = "COOKIE_ENCRYPTION_KEY_PLACEHOLDER";
        const string CookieEncryptionSalt = "COOKIE_ENCRYPTION_SALT_PLACEHOLDER";

        private Context context;
        private Resources res;
        private UserInformation userInformation;
        /// <summary>
        /// Holds the cloud storage click delegate built in SetupBtnCS, so later passes can
        /// unsubscribe that exact delegate; removing it while it is still null does nothing.
        /// </summary>
        private EventHandler cloudStorageClick;
        private const string cookieUsernameKey = "username";
        private const string cookiePasswordKey = "password";
        /// <summary>
        /// Opened by the marketplace button, and used by ShowCloudServiceWarning when the user data
        /// carries no marketplace URL.
        /// </summary>
        private const string MARKETPLACE_URL = "https://cloudshop.example/";

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.CloudServiceList);

            context = this;
            res = context.Resources;

            // Loads the stored user data synchronously; it may be null, which the later steps
            // check before reading it.
            UserService userService = new UserService();
            userInformation = userService.GetUserInformation();

            // Order matters: the footer must exist before btnCloudService is set on the last line,
            // and InitializeControls must find the buttons and header before InitializeHeader and
            // the service pass use them.
            InitializeFooterControls();
            InitializeControls();
            InitializeHeader();
            InitilaizeAvailableCloudServices();
            btnCloudService.SetImageResource(Resource.Drawable.ServiceActive);
        }

        private void InitializeControls()
        {
            InitializeButtons();
            tvHeader = FindViewById<TextView>(Resource.Id.tvHeader);
            refresher = FindViewById<SwipeRefreshLayout>(Resource.Id.refresher);
            btnMarketplace = FindViewById<Button>(Resource.Id.btnMarketPlace);
            // Copies the logout label's text colour so the marketplace button text matches it.
            int c = FindViewById<TextView>(Resource.Id.tvLogout).CurrentTextColor;
            Android.Graphics.Color textColor = new Android.Graphics.Color(c);
            btnMarketplace.SetTextColor(textColor);
            btnMarketplace.Click += delegate
            {
                var uri = Android.Net.Uri.Parse(MARKETPLACE_URL);
                var intent = new Intent(Intent.ActionView, uri);
                // NewTask is needed because the browser is started from the application context
                // rather than from this activity.
                intent.AddFlags(ActivityFlags.NewTask);
                Android.App.Application.Context.StartActivity(intent);  
            };
            // Gives press feedback: a translucent gray while the finger is down and an opaque
            // light gray on release. Handled stays false so the Click event still fires.
            btnMarketplace.Touch += delegate(object sender, View.TouchEventArgs e) {
                if (e.Event.Action == MotionEventActions.Down)
                {
                    btnMarketplace.SetBackgroundColor(new Android.Graphics.Color(128, 128, 128, 128));
                }
                if (e.Event.Action == MotionEventActions.Up)
                {
                    btnMarketplace.SetBackgroundColor(new Android.Graphics.Color(242, 242, 242, 255));
                }
                e.Handled = false;
            };
            SetupRefresher();
        }

        /// <summary>
        /// Puts all four service buttons into their disabled state; the Setup methods later enable
        /// only the services the user has.
        /// </summary>
        private void InitializeButtons() 
        {
            InitializeHexButton();
            InitializeVpsButton();
            InitializeVdiButton();
            InitializeCloudStorageButton();
        }

        /// <summary>
        /// Returns the four buttons to their inactive images, so a refresh does not leave a removed
        /// service looking active.
        /// </summary>
        private void ResetImages()
        {
            btnCloudExchange.SetImageResource(Resource.Drawable.HexInactive);
            btnCloudStorage.SetImageResource(Resource.Drawable.MyDropboxDisabled);
            btnVirtualServer.SetImageResource(Resource.Drawable.VPSDisabled);
            btnVirtualDesktop.SetImageResource(Resource.Drawable.VDIDisabled);
        }

        private void SetupRefresher()
        {
            refresher.SetColorSchemeResources(Resource.Color.GrayColorScheme, Resource.Color.RedColorScheme, Resource.Color.HtmlDark,
                                    Resource.Color.HtmlLight);
            // Refreshing is cleared after the try/catch, so the spinner stops whether the reload
            // succeeds or throws.
            refresher.Refresh += async delegate
            {
                try
                {
                    await RefreshUserInformation();
                }
                catch (Exception ex)
                {
                    ApplicationManager.HandleException(ex, FragmentManager.BeginTransaction());
                }
                refresher.Refreshing = false;
            };
        }

        private async System.Threading.Tasks.Task RefreshUserInformation()
        {
            // Fetches fresh user data through LoginHelper using the "LoginPref" shared
            // preferences.
            UserInformation refreshedUserInformation = await LoginHelper.GetUserInformation(GetSharedPreferences("LoginPref", Android.Content.FileCreationMode.Private));
            // On a non-OK result the old userInformation and button states are kept and only the
            // result-code handling runs.
            if (refreshedUserInformation.GetUserInformationResult.ResultCode != (int)ResultCode.OK)
            {
                ApplicationManager.CheckResultCode(FragmentManager.BeginTransaction(), (ResultCode)refreshedUserInformation.GetUserInformationResult.ResultCode, res, false);
            }
            else
            {
                userInformation = refreshedUserInformation;
                // Disable everything first, then re-enable from the new list; a service dropped
                // from the list therefore ends up inactive.
                ResetImages();
                InitializeButtons();
                InitilaizeAvailableCloudServices();
            }
        }

        /// <summary>
        /// Finds the exchange button and gives it the disabled look and the warning handler.
        /// </summary>
        private void InitializeHexButton() 
        {
            btnCloudExchange = FindViewById<ImageButton>(Resource.Id.btnCloudExchange);
            btnCloudExchange.Alpha = disabledButtonAlpha;
            // Touch handlers are added, never replaced, so one more is attached on each call. When
            // SetupBtnHEX later adds its own handler, that one runs after this one, and its active
            // image is the one left showing.
            btnCloudExchange.Touch += delegate(object sender, View.TouchEventArgs e)
            {
                if (e.Event.Action == MotionEventActions.Down)
                {
                    btnCloudExchange.SetImageResource(Resource.Drawable.HexInactivePressed);
                }
                if (e.Event.Action == MotionEventActions.Up)
                {
                    btnCloudExchange.SetImageResource(Resource.Drawable.HexInactive);
                }
                e.Handled = false;
            };
            // Both possible click handlers are removed before the warning is added, so the button
            // ends up with exactly one click handler whether it was disabled or enabled before.
            btnCloudExchange.Click -= ShowCloudServiceWarning;
            btnCloudExchange.Click -= ViewCloudService;
            btnCloudExchange.Click += ShowCloudServiceWarning;
        }

        private void InitializeVpsButton()
        {
            btnVirtualServer = FindViewById<ImageButton>(Resource.Id.btnVirtualServer);
            btnVirtualServer.Alpha = disabledButtonAlpha;
            btnVirtualServer.Touch += delegate(object sender, View.TouchEventArgs e)
            {
                if (e.Event.Action == MotionEventActions.Down)
                {
                    btnVirtualServer.SetImageResource(Resource.Drawable.VPSDisabledPressed);
                }
                if (e.Event.Action == MotionEventActions.Up)
                {
                    btnVirtualServer.SetImageResource(Resource.Drawable.VPSDisabled);
                }
                e.Handled = false;
            };
            btnVirtualServer.Click -= ShowCloudServiceWarning;
            btnVirtualServer.Click -= ViewCloudService;
            btnVirtualServer.Click += ShowCloudServiceWarning;
        }

        private void InitializeVdiButton() 
        {
            btnVirtualDesktop = FindViewById<ImageButton>(Resource.Id.btnVirtualDesktop);
            btnVirtualDesktop.Alpha = disabledButtonAlpha;
            btnVirtualDesktop.Touch += delegate(object sender, View.TouchEventArgs e)
            {
                if (e.Event.Action == MotionEventActions.Down)
                {
                    btnVirtualDesktop.SetImageResource(Resource.Drawable.VDIDisabledPressed);
                }
                if (e.Event.Action == MotionEventActions.Up)
                {
                    btnVirtualDesktop.SetImageResource(Resource.Drawable.VDIDisabled);
                }
                e.Handled = false;
            };
            btnVirtualDesktop.Click -= ShowCloudServiceWarning;
            btnVirtualDesktop.Click -= ViewCloudService;
            btnVirtualDesktop.Click += ShowCloudServiceWarning;
        }

        private void InitializeCloudStorageButton() 
        {
            btnCloudStorage = FindViewById<ImageButton>(Resource.Id.btnCloudStorage);
            btnCloudStorage.Alpha = disabledButtonAlpha;
            btnCloudStorage.Touch += delegate(object sender, View.TouchEventArgs e)
            {
                if (e.Event.Action == MotionEventActions.Down)
                {
                    btnCloudStorage.SetImageResource(Resource.Drawable.MyDropboxDisabledPressed);
                }
                if (e.Event.Action == MotionEventActions.Up)
                {
                    btnCloudStorage.SetImageResource(Resource.Drawable.MyDropboxDisabled);
                }
                e.Handled = false;
            };
            btnCloudStorage.Click -= ShowCloudServiceWarning;
            // Cloud storage uses the saved cloudStorageClick delegate rather than
            // ViewCloudService, so that is the delegate taken off here.
            btnCloudStorage.Click -= cloudStorageClick;
            btnCloudStorage.Click += ShowCloudServiceWarning;
        }

        /// <summary>
        /// Treats any exception from GetPackageInfo, such as the one thrown for an unknown package
        /// name, as "not installed".
        /// </summary>
        private bool CheckIfCloudStorageIsInstalled(string packageName)
        {
            bool isInstalled = false;

            try
            {
                PackageManager.GetPackageInfo(packageName, PackageInfoFlags.Activities);
                isInstalled = true;
            }
            catch (Exception)
            {
                isInstalled = false;
            }
            return isInstalled;
        }

        private void InitializeHeader()
        {
            tvHeader.SetText(Resource.String.CloudServiceListHeader);
        }

        /// <summary>
        /// Enables a button for each of four known service types. Any other type leaves its button
        /// disabled, and a null userInformation leaves all four disabled.
        /// </summary>
        private void InitilaizeAvailableCloudServices()
        {
            if (userInformation != null)
            {
                // ToList iterates over a copy of the service list.
                foreach (CloudService cloudService in userInformation.GetUserInformationResult.CloudServices.ToList())
                {
                    if (cloudService.Type == (int)CloudServiceType.CloudExchange)
                    {
                        SetupBtnHEX(cloudService.Link);
                    }
                    else if (cloudService.Type == (int)CloudServiceType.VirtualServerMonitoring)
                    {
                        SetupBtnVPS(cloudService.Link);
                    }
                    else if (cloudService.Type == (int)CloudServiceType.VirtualDesktopIntegrationMonitoring)
                    {
                        SetupBtnVDI(cloudService.Link);
                    }
                    else if (cloudService.Type == (int)CloudServiceType.CloudStorage)
                    {
                        SetupBtnCS(cloudService.Link);
                    }
                }
            }
        }

        /// <summary>
        /// The link parameter is not read: the click handler finds the link again from the button's
        /// tag in ViewCloudService.
        /// </summary>
        private void SetupBtnHEX(string link)
        {
            btnCloudExchange.SetImageResource(Resource.Drawable.HexActive);
            btnCloudExchange.Alpha = enabledButtonAlpha;
            btnCloudExchange.Touch += delegate(object sender, View.TouchEventArgs e)
            {
                if (e.Event.Action == MotionEventActions.Down)
                {
                    btnCloudExchange.SetImageResource(Resource.Drawable.HexActivePressed);
                }
                if (e.Event.Action == MotionEventActions.Up)
                {
                    btnCloudExchange.SetImageResource(Resource.Drawable.HexActive);
                }
                e.Handled = false;
            };
            // Swaps the warning handler for ViewCloudService; removing ViewCloudService first
            // stops a second subscription on repeated passes.
            btnCloudExchange.Click -= ShowCloudServiceWarning;
            btnCloudExchange.Click -= ViewCloudService;
            btnCloudExchange.Click += ViewCloudService;
        }

        private void SetupBtnVPS(string link)
        {
            btnVirtualServer.SetImageResource(Resource.Drawable.VPSActive);
            btnVirtualServer.Alpha = enabledButtonAlpha;
            btnVirtualServer.Touch += delegate(object sender, View.TouchEventArgs e)
            {
                if (e.Event.Action == MotionEventActions.Down)
                {
                    btnVirtualServer.SetImageResource(Resource.Drawable.VPSActivePressed);
                }
                if (e.Event.Action == MotionEventActions.Up)
                {
                    btnVirtualServer.SetImageResource(Resource.Drawable.VPSActive);
                }
                e.Handled = false;
            };
            btnVirtualServer.Click -= ShowCloudServiceWarning;
            btnVirtualServer.Click -= ViewCloudService;
            btnVirtualServer.Click += ViewCloudService;
        }

        private void SetupBtnVDI(string link) 
        {
            btnVirtualDesktop.SetImageResource(Resource.Drawable.VDIActive);
            btnVirtualDesktop.Alpha = enabledButtonAlpha;
            btnVirtualDesktop.Touch += delegate(object sender, View.TouchEventArgs e)
            {
                if (e.Event.Action == MotionEventActions.Down)
                {
                    btnVirtualDesktop.SetImageResource(Resource.Drawable.VDIActivePressed);
                }
                if (e.Event.Action == MotionEventActions.Up)
                {
                    btnVirtualDesktop.SetImageResource(Resource.Drawable.VDIActive);
                }
                e.Handled = false;
            };
            btnVirtualDesktop.Click -= ShowCloudServiceWarning;
            btnVirtualDesktop.Click -= ViewCloudService;
            btnVirtualDesktop.Click += ViewCloudService;
        }

        private void SetupBtnCS(string link)
        {
            // Cuts the link at the first "/ht"; with "/ht" at position 12, only the first 12
            // characters are kept. A link without "/ht" is used unchanged.
            int identifierIndex = link.IndexOf("/ht");
            string cloudStorageWebURL = identifierIndex >= 0 ? link.Substring(0, identifierIndex) : link;

            btnCloudStorage.SetImageResource(Resource.Drawable.MyDropboxActive);
            btnCloudStorage.Alpha = enabledButtonAlpha;

            string cloudStoragePackageName = string.Empty;
            string cloudStorageAppStoreID = string.Empty;

            if (userInformation != null)
            {
                // Package name and store ID are read once here and captured by the click delegate
                // below. A later refresh calls this method again, which replaces the delegate with
                // one holding the new values.
                cloudStorageAppStoreID = userInformation.GetUserInformationResult.CloudStorageInfo.CloudStorageAppStore.AndrodidLink;
                cloudStoragePackageName = userInformation.GetUserInformationResult.CloudStorageInfo.CloudStorageAppUrl.AndroidLink;
            }        

                btnCloudStorage.Touch += delegate(object sender, View.TouchEventArgs e)
                {
                    if (e.Event.Action == MotionEventActions.Down)
                    {
                        btnCloudStorage.SetImageResource(Resource.Drawable.MyDropboxActivePressed);
                    }
                    if (e.Event.Action == MotionEventActions.Up)
                    {
                        btnCloudStorage.SetImageResource(Resource.Drawable.MyDropboxActive);
                    }
                    e.Handled = false;
                };
                btnCloudStorage.Click -= ShowCloudServiceWarning;  
                btnCloudStorage.Click -= cloudStorageClick;
                // The new delegate is stored in cloudStorageClick while being subscribed, so the
                // next disable or setup pass can remove it.
                btnCloudStorage.Click += cloudStorageClick = delegate
                {
                    try
                    {
                        // If the app is installed it is launched and this screen closes; otherwise
                        // a dialog gets the store ID and the trimmed web URL to offer
                        // alternatives.
                        if (CheckIfCloudStorageIsInstalled(cloudStoragePackageName))
                        {
                            Intent intent = PackageManager.GetLaunchIntentForPackage(cloudStoragePackageName);
                            StartActivity(intent);
                            Finish();
                        }
                        else
                        {
                            FragmentTransaction ftDialog = FragmentManager.BeginTransaction();
                            DialogCloudStorageWarning dialog = new DialogCloudStorageWarning(cloudStorageAppStoreID, cloudStorageWebURL);
                            dialog.Show(ftDialog, "dialog fragment");
                        }
                    }
                    catch (Exception)
                    {
                        FragmentTransaction ftDialog = FragmentManager.BeginTransaction();
                        string message = Resources.GetString(Resource.String.OpenAppErrorMessage);
                        ApplicationManager.ShowErrorDialog(ftDialog, message, true);
                    }
                };
        }

        /// <summary>
        /// Trims the link at "/ht" only when it is found past position 0, so a link that starts
        /// with "/ht" is kept whole. It then sets the login cookies, opens CloudServiceActivity
        /// with the result and closes this screen.
        /// </summary>
        private void ViewCloudService(string link) 
        {
            string cloudServiceLink = string.Empty;
            if (link.IndexOf("/ht") > 0)
            {
                int index = link.IndexOf("/ht");
                cloudServiceLink = link.Substring(0, index);
            }
            else
            {
                cloudServiceLink = link;
            }

            // Cookies must be in place before CloudServiceActivity starts so they are available
            // for the link it opens.
            SetCookie(cloudServiceLink);

            Intent intent = new Intent(this, typeof(CloudServiceActivity));
            intent.PutExtra(intentKey, cloudServiceLink);
            StartActivity(intent);
            Finish();
        }

        private void SetCookie(string cloudServiceLink)
        {
            CookieSyncManager.CreateInstance(this);
            CookieManager cookieManager = CookieManager.Instance;
            // Clears every stored cookie first, so only the two cookies set below exist for the
            // new service.
            cookieManager.RemoveAllCookie();
            cookieManager.SetAcceptCookie(true);
            string username = userInformation.GetUserInformationResult.Username;
            string encryptedUsername = PasswordDecrypterEncrypter.Encrypt(username, CookieEncryptionKey, CookieEncryptionSalt);
            string cookieValueUsername = string.Format("{0}={1}", cookieUsernameKey, encryptedUsername);

            string encryptedPasswordString = string.Empty;
            // Joins each element of the stored password into one string, which is then encrypted
            // with the same key and salt as the username.
            foreach (string char_ in userInformation.GetUserInformationResult.Password)
            {
                encryptedPasswordString += char_;
            }
            string encryptedPassword = PasswordDecrypterEncrypter.Encrypt(encryptedPasswordString, CookieEncryptionKey, CookieEncryptionSalt);

            string cookieValuePassword = string.Format("{0}={1}", cookiePasswordKey, encryptedPassword);

            // Both cookies are stored for the same link, as name=value pairs named by
            // cookieUsernameKey and cookiePasswordKey.
            cookieManager.SetCookie(cloudServiceLink, cookieValueUsername);
            cookieManager.SetCookie(cloudServiceLink, cookieValuePassword);
        }

        /// <summary>
        /// Back does not leave the screen; it asks whether to log out, handing the dialog the
        /// inherited btnLogout.
        /// </summary>
        public override void OnBackPressed()
        {
            OpenLogoutWarning();
        }

        private void OpenLogoutWarning()
        {
            FragmentTransaction ftDialog = FragmentManager.BeginTransaction();
            LogoutWarning dialog = new LogoutWarning(btnLogout);
            dialog.Show(ftDialog, "dialog fragment");
        }

        private void ShowCloudServiceWarning(object sender, EventArgs e)
        {
            FragmentTransaction ftDialog = FragmentManager.BeginTransaction();
            // Falls back to MARKETPLACE_URL when userInformation is null or carries no marketplace
            // URL.
            DialogServiceNotInstalledWarning dialog = new DialogServiceNotInstalledWarning(userInformation?.GetUserInformationResult.MarketplaceURL ?? MARKETPLACE_URL);
            dialog.Show(ftDialog, "dialog fragment");
        }

        /// <summary>
        /// Picks the service type from the pressed button's Tag and looks up that type's link. If
        /// the type has no entry the link is null, and two entries make SingleOrDefault throw.
        /// </summary>
        private void ViewCloudService(object sender, EventArgs e)
        {
            string link = string.Empty;

            string tag = ((ImageButton)sender).Tag.ToString();

            // When userInformation is null the link stays an empty string and is passed on as-is.
            if (userInformation != null)
            {
                switch (tag)
                {
                    case "hex":
                        {
                            link = userInformation.GetUserInformationResult.CloudServices.Where(x => x.Type == (int)CloudServiceType.CloudExchange).Select(x => x.Link).SingleOrDefault();
                            break;
                        }
                    case "vps":
                        {
                            link = userInformation.GetUserInformationResult.CloudServices.Where(x => x.Type == (int)CloudServiceType.VirtualServerMonitoring).Select(x => x.Link).SingleOrDefault();
                            break;
                        }
                    case "vdc":
                        {
                            link = userInformation.GetUserInformationResult.CloudServices.Where(x => x.Type == (int)CloudServiceType.VirtualDataCenter).Select(x => x.Link).SingleOrDefault();
                            break;
                        }
                    case "vdi":
                        {
                            link = userInformation.GetUserInformationResult.CloudServices.Where(x => x.Type == (int)CloudServiceType.VirtualDesktopIntegrationMonitoring).Select(x => x.Link).SingleOrDefault();
                            break;
                        }
                }
            }
            ViewCloudService(link);
        }

        /// <summary>
        /// Empty override, so asking this screen to open itself does nothing.
        /// </summary>
        protected override void OpenCloudServiceListActivity()
        {
        }
    }
}
