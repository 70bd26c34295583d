// Stand-in of Mono.Android's Android.Content, Android.Content.PM, Android.Content.Res and Android.Net:
// only the members the app calls; resources, packages and preferences come from the device stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Net;
using Android.Views.InputMethods;

namespace Android.Content
{
    public enum FileCreationMode { Private = 0 }

    [Flags]
    public enum ActivityFlags { ClearTask = 0x8000, ClearTop = 0x4000000, NewTask = 0x10000000 }

    public class Context
    {
        public const string InputMethodService = "input_method";
        public const string ConnectivityService = "connectivity";

        public Res.Resources Resources => Device.Resources;
        public PackageManager PackageManager => Device.PackageManager;
        public string PackageName => Device.PackageManager.AppPackage;

        public void StartActivity(Intent intent) => Device.StartActivity(intent);
        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => Device.Preferences(name);
        /// <summary>
        /// Any name other than connectivity gives an input method manager here, unlike Android,
        /// which returns the named service or null.
        /// </summary>
        public object GetSystemService(string name) => name == ConnectivityService ? new ConnectivityManager() : new InputMethodManager();
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionMain = "android.intent.action.MAIN";
        private readonly Dictionary<string, string> extras = new Dictionary<string, string>();

        internal readonly Type ActivityType;
        public string Action { get; }
        public Android.Net.Uri Data { get; }
        public string Package { get; set; }
        public ActivityFlags Flags { get; private set; }

        public Intent(Context context, Type type) => ActivityType = type;

        public Intent(string action, Android.Net.Uri uri = null)
        {
            Action = action;
            Data = uri;
        }

        public Intent AddFlags(ActivityFlags flags) => SetFlags(Flags | flags);

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => extras.TryGetValue(name, out var value) ? value : null;

        public override string ToString() => ActivityType?.Name ?? Package ?? Action + " " + Data;
    }

    public interface ISharedPreferences
    {
        ISharedPreferencesEditor Edit();
        string GetString(string key, string defValue);
        bool GetBoolean(string key, bool defValue);
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor Clear();
        bool Commit();
    }

    internal class SharedPreferences : ISharedPreferences
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public ISharedPreferencesEditor Edit() => new Editor(this);
        public string GetString(string key, string defValue) => values.TryGetValue(key, out var value) ? (string)value : defValue;
        public bool GetBoolean(string key, bool defValue) => values.TryGetValue(key, out var value) ? (bool)value : defValue;

        private class Editor : ISharedPreferencesEditor
        {
            private readonly SharedPreferences preferences;
            private readonly Dictionary<string, object> changes = new Dictionary<string, object>();
            private bool clear;

            public Editor(SharedPreferences preferences) => this.preferences = preferences;

            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);

            public ISharedPreferencesEditor Clear()
            {
                clear = true;
                return this;
            }

            /// <summary>
            /// Always returns true, whereas Android returns false when writing to storage fails.
            /// </summary>
            public bool Commit()
            {
                if (clear)
                    preferences.values.Clear();
                foreach (var change in changes)
                    preferences.values[change.Key] = change.Value;
                return true;
            }

            private ISharedPreferencesEditor Put(string key, object value)
            {
                changes[key] = value;
                return this;
            }
        }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Portrait = 1 }

    [Flags]
    public enum PackageInfoFlags { Activities = 1 }

    public class PackageInfo
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
    }

    // The app's own package and version name come from its manifest; other packages are installed
    // when the device is told so (Device.Installed, true where the package has a launcher activity).
    public class PackageManager
    {
        internal readonly string AppPackage;
        private readonly string versionName;

        internal PackageManager()
        {
            XElement manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml")).Root;
            AppPackage = (string)manifest.Attribute("package");
            versionName = (string)manifest.Attribute(Views.LayoutInflater.Android + "versionName");
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName == AppPackage)
                return new PackageInfo { PackageName = packageName, VersionName = versionName };
            // Other installed packages get no version name here, unlike Android, which reports
            // their own.
            if (packageName != null && Device.Installed.ContainsKey(packageName))
                return new PackageInfo { PackageName = packageName };
            throw new NameNotFoundException(packageName);
        }

        public Intent GetLaunchIntentForPackage(string packageName) =>
            Device.Installed.TryGetValue(packageName, out bool launchable) && launchable ? new Intent(Intent.ActionMain) { Package = packageName } : null;

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }
}

namespace Android.Content.Res
{
    // The app's resources: ids from its Resource class, files from the Resources folder beside it.
    public class Resources
    {
        private readonly Type resource;
        private readonly Dictionary<string, string> strings;

        internal Resources(Type resource)
        {
            this.resource = resource;
            strings = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "values", "Strings.xml")).Root
                .Elements("string").ToDictionary(e => (string)e.Attribute("name"), e => e.Value);
        }

        /// <summary>
        /// An id with no string entry throws KeyNotFoundException here, and an unknown id throws
        /// InvalidOperationException, where Android throws Resources.NotFoundException.
        /// </summary>
        public string GetString(int id) => strings[GetResourceEntryName(id)];

        /// <summary>
        /// The package argument is ignored here, whereas Android uses it to resolve the name.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage) =>
            (int?)resource.GetNestedTypes().FirstOrDefault(t => t.Name.Equals(defType, StringComparison.OrdinalIgnoreCase))?.GetField(name)?.GetValue(null) ?? 0;

        public string GetResourceEntryName(int id) =>
            resource.GetNestedTypes().SelectMany(t => t.GetFields()).First(f => (int)f.GetValue(null) == id).Name;

        // "@string/x", "@+id/x", "@layout/x" or "@drawable/x": the id, or an error where there is none.
        internal int Require(string reference)
        {
            string[] parts = reference.TrimStart('@', '+').Split('/');
            int id = GetIdentifier(parts[1], parts[0], null);
            return id != 0 ? id : throw new InvalidOperationException("no resource " + reference);
        }

        internal string Text(string value) => value.StartsWith("@string/") ? GetString(Require(value)) : value;
    }
}

namespace Android.Net
{
    public class Uri
    {
        private readonly string text;

        private Uri(string text) => this.text = text;
        public static Uri Parse(string uriString) => new Uri(uriString);
        public override string ToString() => text;
    }

    public class NetworkInfo
    {
        /// <summary>
        /// Always true here; Android reports the network's actual state.
        /// </summary>
        public bool IsConnected => true;
    }

    public class ConnectivityManager
    {
        public NetworkInfo ActiveNetworkInfo => Device.NetworkOn ? new NetworkInfo() : null;
    }
}
