/*
 * Keeps login data in shared preferences under fixed keys and calls the user service. Where
 * nothing is stored, reading gives a null username and password and false for remember-me. The
 * preferences overload of GetUserInformation sends whatever was stored to the service. The helper
 * also records the last active time and reports whether a connected network exists.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Net;
using CaldeZo.GarnoVan.BL.Shared.Model;
using CaldeZo.GarnoVan.BL.Shared.Services;

namespace CaldeZo.GarnoVan.Droid.Utils
{
    public static class LoginHelper
    {
        private const string UsernameKey = "Username";
        private const string PasswordKey = "Password";
        private const string RememberMeKey = "RememberMe";
        private const string LastTimeActiveKey = "LastTimeActive";

        public static Credentials GetStoredCredentials(ISharedPreferences preferences)
        {
            // A missing password stays null rather than becoming an empty char array.
            string password = preferences.GetString(PasswordKey, null);
            return new Credentials(preferences.GetString(UsernameKey, null), password?.ToCharArray(), preferences.GetBoolean(RememberMeKey, false));
        }

        // Stored whatever remember-me says, since a refresh reads them back; only the automatic login asks for it.
        public static void StoreCredentials(Credentials credentials, ISharedPreferences preferences)
        {
            ISharedPreferencesEditor editor = preferences.Edit();
            editor.PutString(UsernameKey, credentials.Username);
            editor.PutString(PasswordKey, new string(credentials.Password));
            editor.PutBoolean(RememberMeKey, credentials.RememberMe);
            editor.Commit();
        }

        public static void StoreLastTimeActive(ISharedPreferences preferences)
        {
            ISharedPreferencesEditor editor = preferences.Edit();
            // The round-trip "o" format keeps fractions of a second and the local offset, so the
            // value can be parsed back exactly.
            editor.PutString(LastTimeActiveKey, DateTime.Now.ToString("o"));
            editor.Commit();
        }

        public static bool IsInternetAvailable(ConnectivityManager connectivityManager)
        {
            // ActiveNetworkInfo is null when there is no default network, which counts as offline.
            return connectivityManager.ActiveNetworkInfo != null && connectivityManager.ActiveNetworkInfo.IsConnected;
        }

        public static Task<UserInformation> GetUserInformation(Credentials credentials)
        {
            // A new UserService is made for each call, so nothing is cached between calls.
            return new UserService().GetUserInformation(credentials);
        }

        public static Task<UserInformation> GetUserInformation(ISharedPreferences preferences)
        {
            return GetUserInformation(GetStoredCredentials(preferences));
        }
    }
}
