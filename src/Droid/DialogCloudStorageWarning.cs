/*
 * Shows a dialog with two links, an app store link and a web address. Either one is opened in
 * another app through a view intent, and then the dialog closes; a close button only dismisses it.
 * The links are kept in Arguments rather than fields because Android restores Arguments when it
 * recreates the fragment through the parameterless constructor.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace CaldeZo.GarnoVan.Droid
{
    public class DialogCloudStorageWarning : DialogFragment
    {
        public DialogCloudStorageWarning() : base()
        {
        }

        public DialogCloudStorageWarning(string appStoreLink, string webUrl) : base()
        {
            Arguments = new Bundle();
            Arguments.PutString("appStoreLink", appStoreLink);
            Arguments.PutString("webUrl", webUrl);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = inflater.Inflate(Resource.Layout.DialogCloudStorageWarning, container, false);

            // A tap outside the dialog does not close it; only its buttons or Back do.
            Dialog.SetCanceledOnTouchOutside(false);
            view.FindViewById<Button>(Resource.Id.btnAppStore).Click += (a, b) => OpenLink(Arguments.GetString("appStoreLink"));
            view.FindViewById<Button>(Resource.Id.btnWebLink).Click += (a, b) => OpenLink(Arguments.GetString("webUrl"));
            view.FindViewById<Button>(Resource.Id.closeDialog).Click += (a, b) => Dismiss();
            return view;
        }

        private void OpenLink(string link)
        {
            Activity.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(link)));
            Dismiss();
        }
    }
}
