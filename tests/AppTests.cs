using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using Android.App;
using Android.Content;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using CaldeZo.GarnoVan.BL.Shared.Services;
using CaldeZo.GarnoVan.BL.Shared.Utils;
using CaldeZo.GarnoVan.Droid;
using CaldeZo.GarnoVan.Droid.Utils;
using Xunit;

namespace CaldeZo.GarnoVan.Tests
{
    // One test a job of the design, driving the app on the device stand-in as a user would.
    [Collection("device")]
    public class AppTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this runs before each one. ServiceUrl is
        /// static and must be set again here, because some tests point it at an unreachable address
        /// partway through.
        /// </summary>
        public AppTests(SsoServer server)
        {
            UserService.ServiceUrl = server.Url;
            Device.Reset();
            Device.Launch(typeof(LoginActivity).Assembly);
        }

        /// <summary>
        /// Each user action goes through Device.Run, as the Device program does for its commands.
        /// Plain reads such as Text and Screen query Device directly.
        /// </summary>
        private static void Tap(string id) => Device.Run(() => Device.Find<View>(id).Tap());
        private static void Pull() => Device.Run(() => Device.Find<SwipeRefreshLayout>("refresher").Pull());
        private static void Type(string id, string text) => Device.Run(() => Device.Find<TextView>(id).Text = text);
        private static string Text(string id) => Device.Find<TextView>(id).Text;
        /// <summary>
        /// Null when no activity is on top, as after the cloud storage app is launched and the app
        /// closes.
        /// </summary>
        private static string Screen => Device.Top?.GetType().Name;
        /// <summary>
        /// Names the most recently shown dialog of the top activity, or null when it has none.
        /// </summary>
        private static string Dialog => Device.Top.Dialogs.LastOrDefault()?.GetType().Name;
        /// <summary>
        /// Only the last intent is compared; its text is the action followed by the address, or a
        /// bare package name when an installed app is started.
        /// </summary>
        private static string Opened => Device.Opened.Last().ToString();
        private static string String(int id) => Application.Context.Resources.GetString(id);
        /// <summary>
        /// Reads the "LoginPref" preferences through LoginHelper. The tests treat null as meaning
        /// no credentials are stored.
        /// </summary>
        private static string StoredUsername => LoginHelper.GetStoredCredentials(Application.Context.GetSharedPreferences("LoginPref", FileCreationMode.Private)).Username;

        /// <summary>
        /// Active services are expected at alpha 1f and missing ones at 0.5f with their Disabled
        /// image, as in AServiceTheUserLacksOffersTheMarketplace.
        /// </summary>
        private static void Image(string id, int image, float alpha)
        {
            Assert.Equal(image, Device.Find<ImageButton>(id).ImageResource);
            Assert.Equal(alpha, Device.Find<ImageButton>(id).Alpha);
        }

        /// <summary>
        /// rememberMe taps the check box, and CheckBox.PerformClick flips Checked. Calling this on
        /// a screen whose box is already ticked would therefore untick it.
        /// </summary>
        private static void SignIn(string username, string password, bool rememberMe = false)
        {
            Type("etUsername", username);
            Type("etPassword", password);
            if (rememberMe)
                Tap("chkRemember");
            Tap("btnLogin");
        }

        /// <summary>
        /// Enter in the password field signs in without btnLogin. The username is stored even
        /// though Remember was not ticked; RememberedCredentialsSignInAtStart shows that such
        /// credentials don't sign in at the next launch.
        /// </summary>
        [Fact]
        public void EnterInThePasswordSignsInAndStoresTheCredentials()
        {
            Assert.Equal("Version 1.0", Text("tvVersion"));
            Type("etUsername", "anna");
            Type("etPassword", "secret");
            Device.Run(() => Device.Find<View>("etPassword").Enter());

            Assert.Equal(nameof(CloudServiceListActivity), Screen);
            Assert.Equal("anna", StoredUsername);
        }

        /// <summary>
        /// Each error shows its message in a dialog, and closeDialog dismisses it before the next
        /// case. The order matters, because the network is switched back on and the service address
        /// stays broken only for the last case.
        /// </summary>
        [Fact]
        public void SignInErrorsShowTheirMessage()
        {
            Tap("btnLogin");
            Assert.Equal(String(Resource.String.NoUserNameOrPassword), Text("tvMessage"));
            Tap("closeDialog");

            Device.NetworkOn = false;
            SignIn("anna", "secret");
            Assert.Equal(String(Resource.String.InternetNotAvailable), Text("tvMessage"));
            Tap("closeDialog");
            Device.NetworkOn = true;

            // A wrong password clears both fields, so the next SignIn types them again from empty.
            SignIn("anna", "wrong");
            Assert.Equal(String(Resource.String.UserLoginEndpointNotAvailable), Text("tvMessage"));
            Tap("closeDialog");
            Assert.Equal("", Text("etUsername"));
            Assert.Equal("", Text("etPassword"));

            // This user's suspension comes from the server's data, since the password is accepted.
            SignIn("carl", "locked");
            Assert.Equal(String(Resource.String.AccountSuspended), Text("tvMessage"));
            Tap("closeDialog");

            // With the service unreachable, DialogLoginError is shown instead of a message,
            // nothing is stored, and after closing it the login button is visible again.
            UserService.ServiceUrl = "http://127.0.0.1:9/MobileApplicationApi/";
            SignIn("anna", "secret");
            Assert.Equal(nameof(DialogLoginError), Dialog);
            Assert.Equal(nameof(LoginActivity), Screen);
            Assert.Null(StoredUsername);
            Tap("closeDialog");
            Assert.Equal(ViewStates.Visible, Device.Find<Button>("btnLogin").Visibility);
        }

        [Fact]
        public void RememberedCredentialsSignInAtStart()
        {
            // Without Remember, a new launch stays on the login screen. After signing in again
            // with Remember ticked, the launch goes straight to the service list.
            SignIn("anna", "secret");
            Device.Launch(typeof(LoginActivity).Assembly);
            Assert.Equal(nameof(LoginActivity), Screen);

            SignIn("anna", "secret", rememberMe: true);
            Device.Launch(typeof(LoginActivity).Assembly);
            Assert.Equal(nameof(CloudServiceListActivity), Screen);
        }

        [Fact]
        public void MarketplaceButtonsOpenTheBrowser()
        {
            // The login screen's btnMarketplace and the list screen's btnMarketPlace are different
            // ids that differ only in case.
            Tap("btnMarketplace");
            Assert.Equal("android.intent.action.VIEW https://marketplace.example/", Opened);

            SignIn("anna", "secret");
            Tap("btnMarketPlace");
            Assert.Equal("android.intent.action.VIEW https://cloudshop.example/", Opened);
        }

        [Fact]
        public void AnActiveServiceOpensWithEncryptedCredentialCookies()
        {
            // This user holds all four services, so every button shows its Active image at full
            // alpha.
            SignIn("anna", "secret");
            Image("btnCloudExchange", Resource.Drawable.HexActive, 1f);
            Image("btnVirtualServer", Resource.Drawable.VPSActive, 1f);
            Image("btnVirtualDesktop", Resource.Drawable.VDIActive, 1f);
            Image("btnCloudStorage", Resource.Drawable.MyDropboxActive, 1f);

            Tap("btnVirtualServer");
            Assert.Equal(nameof(CloudServiceActivity), Screen);
            string url = Device.Find<WebView>("wbCloudService").Url;
            Assert.Equal("https://vps.example/monitor", url);

            // The key and salt are private static fields of CloudServiceListActivity, read by
            // reflection.
            string Constant(string name) => (string)typeof(CloudServiceListActivity).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Splitting each cookie on the first '=' only keeps any '=' inside the encrypted
            // value. For example, "password=ab==" gives the key "password" and the value "ab==".
            var cookies = CookieManager.Instance.GetCookie(url).Split("; ").Select(c => c.Split('=', 2)).ToDictionary(c => c[0], c => c[1]);
            string Decrypt(string cookie) => PasswordDecrypterEncrypter.Decrypt(cookies[cookie], Constant("CookieEncryptionKey"), Constant("CookieEncryptionSalt"));
            Assert.Equal("anna", Decrypt("username"));
            Assert.Equal("secret", Decrypt("password"));
        }

        [Fact]
        public void AServiceTheUserLacksOffersTheMarketplace()
        {
            // This user lacks the desktop service: its button is dimmed, and tapping it offers the
            // marketplace instead of opening a page.
            SignIn("ben", "hunter2");
            Image("btnCloudExchange", Resource.Drawable.HexActive, 1f);
            Image("btnVirtualDesktop", Resource.Drawable.VDIDisabled, 0.5f);

            Tap("btnVirtualDesktop");
            Assert.Equal(nameof(DialogServiceNotInstalledWarning), Dialog);
            Tap("btnMarketplace");
            // Unlike the login screen's button, this marketplace address ends with the username.
            // Following it also closes the dialog and leaves the list screen on top.
            Assert.Equal("android.intent.action.VIEW https://cloudshop.example/ben", Opened);
            Assert.Null(Dialog);
            Assert.Equal(nameof(CloudServiceListActivity), Screen);
        }

        /// <summary>
        /// The package's entry in Device.Installed chooses the case. Absent, it gives the warning
        /// dialog with store and web links; false gives the open-app error; true starts the app,
        /// and no activity is left on top.
        /// </summary>
        [Fact]
        public void CloudStorageLaunchesTheAppOrOffersItsLinks()
        {
            SignIn("anna", "secret");
            Pull();
            Tap("btnCloudStorage");
            // A single dialog confirms that a tap after the pull opens only one warning. The
            // dialog closes after each link, since btnCloudStorage is tapped again to reach
            // btnWebLink.
            Assert.Single(Device.Top.Dialogs);
            Assert.Equal(nameof(DialogCloudStorageWarning), Dialog);
            Tap("btnAppStore");
            Assert.Equal("android.intent.action.VIEW https://apps.example/details?id=example.cloudstorage", Opened);
            Tap("btnCloudStorage");
            Tap("btnWebLink");
            Assert.Equal("android.intent.action.VIEW https://storage.example/files", Opened);

            Device.Installed["example.cloudstorage"] = false;
            Tap("btnCloudStorage");
            Assert.Equal(String(Resource.String.OpenAppErrorMessage), Text("tvMessage"));
            Tap("closeDialog");

            Device.Installed["example.cloudstorage"] = true;
            Tap("btnCloudStorage");
            Assert.Equal("example.cloudstorage", Opened);
            Assert.Null(Screen);
        }

        [Fact]
        public void PullToRefreshShowsTheNewStateOrTheResultCodesMessage()
        {
            string usersFile = Path.Combine(System.AppContext.BaseDirectory, "users.json");
            string original = File.ReadAllText(usersFile);
            try
            {
                SignIn("ben", "hunter2");
                JsonNode users = JsonNode.Parse(original);
                // Entry 1 is the user whose screens the test checks after signing in as ben. The
                // email is changed here but only checked on the user information screen later.
                users[1]["Email"] = "ben@mail.example";
                // Adding a service of Type 2 makes the virtual server button active after a pull,
                // and the refresher is expected to stop.
                users[1]["CloudServices"].AsArray().Add(new JsonObject { ["Type"] = 2, ["Link"] = "https://vps.example/monitor/ht=ben" });
                File.WriteAllText(usersFile, users.ToJsonString());

                Pull();
                Image("btnVirtualServer", Resource.Drawable.VPSActive, 1f);
                Assert.False(Device.Find<SwipeRefreshLayout>("refresher").Refreshing);
                // Removing the first service makes the exchange button offer the not-installed
                // warning after the next pull.
                users[1]["CloudServices"].AsArray().RemoveAt(0);
                File.WriteAllText(usersFile, users.ToJsonString());
                Pull();
                Tap("btnCloudExchange");
                Assert.Equal(nameof(DialogServiceNotInstalledWarning), Dialog);
                Tap("closeDialog");

                Tap("btnUserInformation");
                // A non-zero result code on refresh shows the suspension message. The email shown
                // is still the one from the earlier successful pull.
                users[1]["ResultCode"] = 1;
                File.WriteAllText(usersFile, users.ToJsonString());
                Pull();
                Assert.Equal(String(Resource.String.AccountSuspended), Text("tvMessage"));
                Device.Back();
                Assert.Equal(nameof(DialogLoginError), Dialog);
                Tap("closeDialog");
                Assert.Equal("ben@mail.example", Text("tvEmail"));

                // With the service unreachable, a pull on either screen shows an error dialog and
                // still stops refreshing. The marketplace address then has no username appended.
                UserService.ServiceUrl = "http://127.0.0.1:9/MobileApplicationApi/";
                Pull();
                Tap("closeDialog");
                Tap("btnCloudService");
                Pull();
                Tap("closeDialog");
                Assert.False(Device.Find<SwipeRefreshLayout>("refresher").Refreshing);
                Tap("btnCloudExchange");
                Tap("btnMarketplace");
                Assert.Equal("android.intent.action.VIEW https://cloudshop.example/", Opened);
            }
            finally
            {
                // Restores the file even when an assertion fails, so later tests see the original
                // users.
                File.WriteAllText(usersFile, original);
            }
        }

        [Fact]
        public void TheServicePageLoadsGoesBackAndSignsOutOnItsLinks()
        {
            SignIn("anna", "secret", rememberMe: true);
            Tap("btnVirtualDesktop");
            WebView page = Device.Find<WebView>("wbCloudService");
            // The progress bar is hidden once LoadUrl has reported 100 and the page has finished.
            Assert.Equal(ViewStates.Gone, Device.Find<ProgressBar>("pbLoad").Visibility);
            Device.Run(() => page.TapLink("https://vdi.example/desktop/settings"));
            Assert.Equal("https://vdi.example/desktop/settings", page.Url);
            // The first Back steps the web view back one page. The second, with only one page
            // left, leaves the activity and returns to the list.
            Device.Back();
            Assert.Equal("https://vdi.example/desktop", page.Url);
            Device.Back();
            Assert.Equal(nameof(CloudServiceListActivity), Screen);

            // Each sign-out link returns to the login screen and clears the stored credentials.
            // The loop signs in again with Remember, so the next link starts from the same state.
            foreach (string link in new[] { "https://vdi.example/Logout.aspx", "https://vdi.example/UserLogin" })
            {
                Tap("btnVirtualDesktop");
                Device.Run(() => Device.Find<WebView>("wbCloudService").TapLink(link));
                Assert.Equal(nameof(LoginActivity), Screen);
                Assert.Null(StoredUsername);
                SignIn("anna", "secret", rememberMe: true);
            }
        }

        [Fact]
        public void UserInformationShowsTheAccountWithNAForEmptyContacts()
        {
            SignIn("ben", "hunter2");
            Tap("btnUserInformation");
            Assert.Equal(nameof(UserInformationActivity), Screen);
            // The footer shows the information button in its active image while that screen is on
            // top.
            Assert.Equal(Resource.Drawable.HomeActive, Device.Find<ImageButton>("btnUserInformation").ImageResource);
            Assert.Equal("Cole", Text("tvLastName"));
            Assert.Equal("5130", Text("tvZipCode"));
            // Empty email and phone fields show "N / A", while a filled mobile number is shown as
            // it is.
            Assert.Equal("N / A", Text("tvEmail"));
            Assert.Equal("N / A", Text("tvPhone"));
            Assert.Equal("+1 555 0202", Text("tvMobile"));
        }

        [Fact]
        public void TheFooterMovesBetweenScreensAndLogoutAsksFirst()
        {
            SignIn("anna", "secret", rememberMe: true);
            Tap("btnUserInformation");
            Tap("btnCloudService");
            Assert.Equal(nameof(CloudServiceListActivity), Screen);

            ImageButton logout = Device.Find<ImageButton>("btnLogout");
            // The logout button shows its pressed image while the warning is open, and its normal
            // image again after No.
            Tap("btnLogout");
            Assert.Equal(Resource.Drawable.LogoutPressed, logout.ImageResource);
            Tap("btnNo");
            Assert.Null(Dialog);
            Assert.Equal(Resource.Drawable.Logout, logout.ImageResource);

            // Back on the list screen asks through the same LogoutWarning. Yes signs out, clears
            // the stored user, and a new launch stays on the login screen.
            Device.Back();
            Assert.Equal(nameof(LogoutWarning), Dialog);
            Tap("btnYes");
            Assert.Equal(nameof(LoginActivity), Screen);
            Assert.Null(StoredUsername);
            Device.Launch(typeof(LoginActivity).Assembly);
            Assert.Equal(nameof(LoginActivity), Screen);
        }
    }
}
