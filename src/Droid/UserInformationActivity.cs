/*
 * Shows the signed-in user's profile fields and lets the user reload them with a pull-to-refresh
 * gesture. OnCreate loads stored user data, finds the views, and fills them only if data was
 * found. A refresh fetches new data through LoginHelper; on an OK result it replaces
 * userInformation and refills the views, and otherwise the result-code handler runs and the old
 * text stays. Back navigates to the cloud service list.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content;
using CaldeZo.GarnoVan.BL.Shared.Services;
using CaldeZo.GarnoVan.BL.Shared.Model;
using Android.Views;
using CaldeZo.GarnoVan.Droid.Utils;
using Android.Support.V4.Widget;
using Android.Content.Res;
using Android.Content.PM;

namespace CaldeZo.GarnoVan.Droid
{
    [Activity(Label = "UserInformationActivity", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@android:style/Theme.NoTitleBar")]
    public class UserInformationActivity : BaseActivity
    {
        TextView tvUsername;
        TextView tvFirstName;
        TextView tvLastName;
        TextView tvAddress;
        TextView tvZipCode;
        TextView tvCity;
        TextView tvEmail;
        TextView tvPhone;
        TextView tvMobile;
        TextView tvHeader;
        SwipeRefreshLayout refresher;
        /// <summary>
        /// Shown in place of an empty or null email, phone or mobile number; the other fields are
        /// displayed as they arrive.
        /// </summary>
        private const string EMPTY_TEXT_TEMPLATE = "N / A";

        private Context context;

        private Resources res;

        private UserService userService;

        private UserInformation userInformation;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.UserInformation);

            context = this;
            res = context.Resources;

            // Data is loaded before the views are found, but FillUserInformation runs only after
            // InitializeControls because it writes into those views.
            GetUserInformation();

            InitializeControls();
            InitializeHeader();
            InitializeFooterControls();
            if (userInformation != null)
            {
                FillUserInformation();
            }
            // btnUserInformation is inherited from BaseActivity, and this marks it active while
            // this screen is shown.
            btnUserInformation.SetImageResource(Resource.Drawable.HomeActive);
        }

        /// <summary>
        /// Empty override, so asking this screen to open itself does nothing.
        /// </summary>
        protected override void OpenUserInformationActivity()
        {
        }

        private void GetUserInformation()
        {
            userService = new UserService();
            userInformation = userService.GetUserInformation();
        }

        private void InitializeControls()
        {
            tvUsername = FindViewById<TextView>(Resource.Id.tvUsername);
            tvFirstName = FindViewById<TextView>(Resource.Id.tvFirstName);
            tvLastName = FindViewById<TextView>(Resource.Id.tvLastName);
            tvAddress = FindViewById<TextView>(Resource.Id.tvAddress);
            tvZipCode = FindViewById<TextView>(Resource.Id.tvZipCode);
            tvCity = FindViewById<TextView>(Resource.Id.tvCity);
            tvEmail = FindViewById<TextView>(Resource.Id.tvEmail);
            tvPhone = FindViewById<TextView>(Resource.Id.tvPhone);
            tvMobile = FindViewById<TextView>(Resource.Id.tvMobile);
            tvHeader = FindViewById<TextView>(Resource.Id.tvHeader);
            refresher = FindViewById<SwipeRefreshLayout>(Resource.Id.refresher);
            SetupRefresher();
        }

        private void SetupRefresher()
        {
            refresher.SetColorSchemeResources(Resource.Color.GrayColorScheme, Resource.Color.RedColorScheme, Resource.Color.HtmlDark, 
                    Resource.Color.HtmlLight);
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
                // Refreshing is cleared after the try/catch, so the spinner stops on success and
                // on failure alike.
                refresher.Refreshing = false;
            };
        }

        private async System.Threading.Tasks.Task RefreshUserInformation()
        {
            UserInformation refreshedUserInformation = await LoginHelper.GetUserInformation(GetSharedPreferences("LoginPref", Android.Content.FileCreationMode.Private));
            // A non-OK result keeps the previous userInformation and text; only an OK result
            // replaces them.
            if (refreshedUserInformation.GetUserInformationResult.ResultCode != (int)ResultCode.OK)
            {
                ApplicationManager.CheckResultCode(FragmentManager.BeginTransaction(), (ResultCode)refreshedUserInformation.GetUserInformationResult.ResultCode, res, false);
            }
            else
            {
                userInformation = refreshedUserInformation;
                FillUserInformation();
            }
        }

        private void InitializeHeader()
        {
            tvHeader.SetText(Resource.String.UserInformationHeader);
        }

        private void FillUserInformation() 
        {
            tvUsername.Text = userInformation.GetUserInformationResult.Username;
            tvFirstName.Text = userInformation.GetUserInformationResult.FirstName;
            tvLastName.Text = userInformation.GetUserInformationResult.LastName;
            tvAddress.Text = userInformation.GetUserInformationResult.Address;
            // The zip code is turned into text with ToString, and Location is read without a null
            // check.
            tvZipCode.Text = userInformation.GetUserInformationResult.Location.ZipCode.ToString();
            tvCity.Text = userInformation.GetUserInformationResult.Location.City;
            tvEmail.Text = string.IsNullOrEmpty(userInformation.GetUserInformationResult.Email) ? EMPTY_TEXT_TEMPLATE : userInformation.GetUserInformationResult.Email;
            tvPhone.Text = string.IsNullOrEmpty(userInformation.GetUserInformationResult.Phone) ? EMPTY_TEXT_TEMPLATE : userInformation.GetUserInformationResult.Phone;
            tvMobile.Text = string.IsNullOrEmpty(userInformation.GetUserInformationResult.MobilePhone) ? EMPTY_TEXT_TEMPLATE : userInformation.GetUserInformationResult.MobilePhone;
        }

        /// <summary>
        /// Back goes to the cloud service list through the inherited OpenCloudServiceListActivity
        /// instead of the default back behaviour.
        /// </summary>
        public override void OnBackPressed()
        {
            OpenCloudServiceListActivity();
        }
    }
}
