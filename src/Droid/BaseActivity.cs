/*
 * Gives screens a shared footer. InitializeFooterControls must be called once the layout holding
 * the footer ids is set, and it finds and wires the three buttons. Two of them replace the current
 * screen. The logout button shows its pressed image and opens a confirming dialog.
 */
using Android.App;
using Android.Content;
using Android.Widget;

namespace CaldeZo.GarnoVan.Droid
{
    public class BaseActivity : Activity
    {
        protected ImageButton btnCloudService;
        protected ImageButton btnUserInformation;
        protected ImageButton btnLogout;

        protected void InitializeFooterControls()
        {
            btnCloudService = FindViewById<ImageButton>(Resource.Id.btnCloudService);
            btnUserInformation = FindViewById<ImageButton>(Resource.Id.btnUserInformation);
            btnLogout = FindViewById<ImageButton>(Resource.Id.btnLogout);

            btnCloudService.Click += (a, b) => OpenCloudServiceListActivity();
            btnUserInformation.Click += (a, b) => OpenUserInformationActivity();
            btnLogout.Click += (a, b) =>
            {
                btnLogout.SetImageResource(Resource.Drawable.LogoutPressed);
                FragmentTransaction ftDialog = FragmentManager.BeginTransaction();
                // The dialog gets the button so that choosing No can restore its unpressed image.
                LogoutWarning dialog = new LogoutWarning(btnLogout);
                dialog.Show(ftDialog, "dialog fragment");
            };
        }

        protected virtual void OpenCloudServiceListActivity()
        {
            StartActivity(new Intent(this, typeof(CloudServiceListActivity)));
            // Finishing closes this screen, so Back will not return to it.
            Finish();
        }

        protected virtual void OpenUserInformationActivity()
        {
            StartActivity(new Intent(this, typeof(UserInformationActivity)));
            Finish();
        }
    }
}
