/*
 * Reports errors to the user through a login error dialog. The message can be plain text, a result
 * code's string resource, or an exception's message; an exception is also written to the error log
 * in full.
 */
using System;
using Android.App;
using Android.Content.Res;
using Android.Util;
using CaldeZo.GarnoVan.BL.Shared.Model;

namespace CaldeZo.GarnoVan.Droid.Utils
{
    public static class ApplicationManager
    {
        public static void ShowErrorDialog(FragmentTransaction transaction, string message, bool cancelable)
        {
            DialogLoginError dialog = new DialogLoginError(message);
            dialog.Cancelable = cancelable;
            dialog.Show(transaction, "dialog fragment");
        }

        // Shows the result code's own string resource, named as the code; a code without one gets a general message.
        public static void CheckResultCode(FragmentTransaction transaction, ResultCode resultCode, Resources res, bool cancelable)
        {
            // GetIdentifier gives 0 when no string has that name. For example, OK has none among
            // the strings, so it shows UnknownResultCode.
            int message = res.GetIdentifier(resultCode.ToString(), "string", Application.Context.PackageName);
            ShowErrorDialog(transaction, res.GetString(message != 0 ? message : Resource.String.UnknownResultCode), cancelable);
        }

        public static void HandleException(Exception ex, FragmentTransaction transaction)
        {
            Log.Error("ApplicationManager", ex.ToString());
            // Only ex.Message is shown; the stack trace reaches the log alone.
            ShowErrorDialog(transaction, ex.Message, true);
        }
    }
}
