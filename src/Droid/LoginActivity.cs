using System;
using System.Net.Http;
using System.ServiceModel;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using CaldeZo.GarnoVan.Droid.Utils;
using CaldeZo.GarnoVan.BL.Shared.Model;
using ResultCode = CaldeZo.GarnoVan.BL.Shared.Model.ResultCode;
using Android.Views.InputMethods;
using Android.Net;

namespace CaldeZo.GarnoVan.Droid
{
    [Activity(Label = "@string/app_name", Theme = "@android:style/Theme.NoTitleBar", MainLauncher = true, Icon = "@drawable/icon", NoHistory = true, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class LoginActivity : Activity
    {
        private CheckBox chkRememberMe;
        private EditText etUsername;
        private EditText etPassword;

        private TextView tvVersion;

        private Button btnLogin;
        private ProgressBar pb;

        private Context context;
        private Android.Content.Res.Resources res;

        private const string MARKETPLACE_URL = "https://marketplace.example/";

        private Button btnMarketplace;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.Login);

            context = this;
            res = context.Resources;
            try
            {
                InitializeControls();
                TryAutomaticLogin();
            }
            catch (System.Exception ex)
            {
                FragmentTransaction transaction = FragmentManager.BeginTransaction();
                ApplicationManager.HandleException(ex, transaction);
            }
        }

        private void InitializeControls()
        {
            btnLogin = FindViewById<Button>(Resource.Id.btnLogin);
            btnMarketplace = FindViewById<Button>(Resource.Id.btnMarketplace);

            etUsername = FindViewById<EditText>(Resource.Id.etUsername);

            InputMethodManager inputManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
            inputManager.HideSoftInputFromWindow(etUsername.WindowToken, 0);

            etPassword = FindViewById<EditText>(Resource.Id.etPassword);

            chkRememberMe = FindViewById<CheckBox>(Resource.Id.chkRemember);
            pb = FindViewById<ProgressBar>(Resource.Id.progressBar);

            tvVersion = FindViewById<TextView>(Resource.Id.tvVersion);

            btnLogin.Click += async (a, b) =>
            {
                await Login();
            };

            etUsername.KeyPress += (object sender, View.KeyEventArgs e) =>
            {
                e.Handled = false;

                if (e.Event.Action == KeyEventActions.Down && e.KeyCode == Keycode.Enter)
                {
                    etPassword.RequestFocus();

                    InputMethodManager inputMgr = (InputMethodManager)GetSystemService(Context.InputMethodService);
                    inputManager.HideSoftInputFromWindow(etUsername.WindowToken, 0);
                    inputMgr.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.ImplicitOnly);
                }
            };

            etPassword.KeyPress += (object sender, View.KeyEventArgs e) =>
            {
                e.Handled = false;
                if (e.Event.Action == KeyEventActions.Down && e.KeyCode == Keycode.Enter)
                {
                    InputMethodManager inputMgr = (InputMethodManager)GetSystemService(Context.InputMethodService);
                    inputMgr.HideSoftInputFromWindow(etUsername.WindowToken, 0);
                    btnLogin.PerformClick();
                }
            };

            var pInfo = context.PackageManager.GetPackageInfo(PackageName, 0);
            tvVersion.Text = string.Format("{0} {1}", tvVersion.Text, pInfo.VersionName);

            //Marketing Button
            btnMarketplace.Click += (a, b) =>
            {
                var webIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(MARKETPLACE_URL));
                webIntent.AddFlags(ActivityFlags.NewTask);
                Android.App.Application.Context.StartActivity(webIntent);
            };

            btnMarketplace.Touch += (object sender, View.TouchEventArgs e) =>
            {
                if (e.Event.Action == MotionEventActions.Down)
                {
                    btnMarketplace.SetBackgroundColor(new Android.Graphics.Color(255, 255, 255, 128));
                }
                if (e.Event.Action == MotionEventActions.Up)
                {
                    btnMarketplace.SetBackgroundColor(new Android.Graphics.Color(226, 0, 116, 255));
                }
                e.Handled = false;
            };
        }

        private async void TryAutomaticLogin()
        {
            Credentials credentials = LoginHelper.GetStoredCredentials(GetSharedPreferences("LoginPref", FileCreationMode.Private));

            if (credentials != null && !string.IsNullOrEmpty(credentials.Username) && credentials.Password != null && credentials.RememberMe)
            {
                etUsername.Text = credentials.Username;
                etPassword.Text = new string(credentials.Password);
                chkRememberMe.Checked = credentials.RememberMe;
                await Login();
            }
        }

        private async System.Threading.Tasks.Task Login()
        {
            ToogleProgressBar(true);

            if (!LoginHelper.IsInternetAvailable((ConnectivityManager)GetSystemService(Context.ConnectivityService)))
            {
                ToogleProgressBar(false);
                ApplicationManager.ShowErrorDialog(FragmentManager.BeginTransaction(), res.GetString(Resource.String.InternetNotAvailable), true);
                return;
            }

            string username = etUsername.Text;
            char[] password = etPassword.Text.ToCharArray();
            bool rememberMe = chkRememberMe.Checked;

            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(new string(password)))
            {
                ToogleProgressBar(false);
                ApplicationManager.ShowErrorDialog(FragmentManager.BeginTransaction(), res.GetString(Resource.String.NoUserNameOrPassword), true);
                return;
            }

            Credentials credentials = new Credentials(username, password, rememberMe);
            try
            {
                var result = await LoginHelper.GetUserInformation(credentials);
                ResultCode restult = (ResultCode)result.GetUserInformationResult.ResultCode;
                if (restult == ResultCode.OK)
                {
                    LoginHelper.StoreCredentials(credentials, GetSharedPreferences("LoginPref", FileCreationMode.Private));
                    LoginHelper.StoreLastTimeActive(GetSharedPreferences("BasePref", FileCreationMode.Private));
                    OpenCloudServiceListActivity();
                }
                else
                {
                    ToogleProgressBar(false);
                    ApplicationManager.CheckResultCode(FragmentManager.BeginTransaction(), restult, res, true);
                }
            }
            catch (HttpRequestException)
            {
                ToogleProgressBar(false);
                ApplicationManager.ShowErrorDialog(FragmentManager.BeginTransaction(), res.GetString(Resource.String.UserLoginEndpointNotAvailable), true);
                etUsername.Text = string.Empty;
                etPassword.Text = string.Empty;
            }
            catch (Exception e)
            {
                Android.App.FragmentTransaction transaction = FragmentManager.BeginTransaction();
                ToogleProgressBar(false);

                if (e.InnerException is CommunicationException)
                {
                    ApplicationManager.ShowErrorDialog(transaction, res.GetString(Resource.String.InternetNotAvailable), true);
                }

                ApplicationManager.HandleException(e, transaction);
            }

        }

        private void OpenCloudServiceListActivity()
        {
            Intent intent = new Intent(this, typeof(CloudServiceListActivity));
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop | ActivityFlags.ClearTask);
            StartActivity(intent);
            Finish();
        }

        private void ToogleProgressBar(bool show)
        {
            if (show)
            {
                chkRememberMe.Enabled = false;
                etPassword.Focusable = false;
                etUsername.Focusable = false;
                btnLogin.Visibility = ViewStates.Invisible;
                pb.Visibility = ViewStates.Visible;
            }
            else
            {
                chkRememberMe.Enabled = true;
                etPassword.Focusable = true;
                etPassword.FocusableInTouchMode = true;
                etUsername.FocusableInTouchMode = true;
                etUsername.Focusable = true;
                btnLogin.Visibility = ViewStates.Visible;
                pb.Visibility = ViewStates.Invisible;
            }
        }
        public override void OnBackPressed()
        {
            Finish();
        }

        protected override void OnPause()
        {
#if DEBUG
            Log.Info("--CICLE--", "LoginActivity OnPause");
#endif
            base.OnPause();
        }

        protected override void OnResume()
        {
#if DEBUG
            Log.Info("--CICLE--", "LoginActivity OnResume");
#endif
            base.OnResume();
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            InputMethodManager inputManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
            inputManager.HideSoftInputFromWindow(etUsername.WindowToken, 0);
            return base.OnTouchEvent(e);
        }
    }

    public class DialogLoginError : DialogFragment
    {
        Button btnClose;
        TextView tvMessage;
        private string errorMessage;
        private float downAlpha = 0.5f;
        private float upAlpha = 1f;

        public DialogLoginError() : base()
        {
        }

        public DialogLoginError(string errorMessage) : base()
        {
            Arguments = new Bundle();
            Arguments.PutString("errorMessage", errorMessage);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            errorMessage = Arguments.GetString("errorMessage");
            View view = inflater.Inflate(Resource.Layout.DialogLogin, container, false);

            Dialog.SetCanceledOnTouchOutside(false);
            InitializeControls(view);
            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            base.OnActivityCreated(savedInstanceState);
            Dialog.Window.Attributes.WindowAnimations = Resource.Animation.push_up_in_dialog;
        }

        private void InitializeControls(View view)
        {
            btnClose = view.FindViewById<Button>(Resource.Id.closeDialog);
            tvMessage = view.FindViewById<TextView>(Resource.Id.tvMessage);
            tvMessage.Text = errorMessage;

            btnClose.Touch += (object sender, View.TouchEventArgs e) =>
            {
                if (e.Event.Action == MotionEventActions.Down)
                {
                    btnClose.Alpha = downAlpha;
                }
                if (e.Event.Action == MotionEventActions.Up)
                {
                    btnClose.Alpha = upAlpha;
                }
                e.Handled = false;
            };

            btnClose.Click += (a, b) =>
            {
                this.DismissAllowingStateLoss();
            };
        }
    }
}
