/*
 * Asks the user to confirm logging out. Yes clears every value in the app's shared preferences
 * file, starts the login screen in a fresh task and finishes the current activity. No restores the
 * footer button's normal image and closes the dialog.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace CaldeZo.GarnoVan.Droid
{
    public class LogoutWarning : DialogFragment
    {
        private ImageButton btnLogout;

        public LogoutWarning() : base()
        {
        }

        public LogoutWarning(ImageButton btnLogout) : base()
        {
            this.btnLogout = btnLogout;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = inflater.Inflate(Resource.Layout.LogoutWarning, container, false);

            Dialog.SetCanceledOnTouchOutside(false);
            view.FindViewById<Button>(Resource.Id.btnYes).Click += (a, b) => Logout();
            view.FindViewById<Button>(Resource.Id.btnNo).Click += (a, b) =>
            {
                // btnLogout is null when the fragment came from the empty constructor, as after
                // recreation, so the image is then left unchanged.
                btnLogout?.SetImageResource(Resource.Drawable.Logout);
                Dismiss();
            };
            return view;
        }

        private void Logout()
        {
            ISharedPreferencesEditor editor = Activity.GetSharedPreferences(WebViewDelegator.PREFS_NAME, FileCreationMode.Private).Edit();
            editor.Clear();
            editor.Commit();

            Intent intent = new Intent(Activity, typeof(LoginActivity));
            // ClearTask together with NewTask removes every activity in the task, so Back cannot
            // return to a logged-in screen.
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop | ActivityFlags.ClearTask);
            Activity.StartActivity(intent);
            Activity.Finish();
        }
    }
}
