/*
 * Shows a dialog whose button opens the given marketplace address in another app through a view
 * intent and then closes the dialog; a second button only closes it. The address lives in
 * Arguments so that it survives the fragment being recreated through the empty constructor.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace CaldeZo.GarnoVan.Droid
{
    public class DialogServiceNotInstalledWarning : DialogFragment
    {
        public DialogServiceNotInstalledWarning() : base()
        {
        }

        public DialogServiceNotInstalledWarning(string marketplaceUrl) : base()
        {
            Arguments = new Bundle();
            Arguments.PutString("marketplaceUrl", marketplaceUrl);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = inflater.Inflate(Resource.Layout.DialogServiceNotInstalledWarning, container, false);

            // A tap outside the dialog does not dismiss it.
            Dialog.SetCanceledOnTouchOutside(false);
            view.FindViewById<Button>(Resource.Id.btnMarketplace).Click += (a, b) =>
            {
                Activity.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(Arguments.GetString("marketplaceUrl"))));
                Dismiss();
            };
            view.FindViewById<Button>(Resource.Id.closeDialog).Click += (a, b) => Dismiss();
            return view;
        }
    }
}
