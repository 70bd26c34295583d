// Stand-in of an Android device for the app (not part of Mono.Android): the main-thread looper, the
// activity stack, shared preferences, other apps and the network switch.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Views;

namespace Android.App
{
    public static class Device
    {
        private static Looper looper = new Looper();
        private static readonly Dictionary<string, SharedPreferences> preferences = new Dictionary<string, SharedPreferences>();

        public static readonly List<Activity> Activities = new List<Activity>();
        public static readonly List<Intent> Opened = new List<Intent>();
        public static readonly Dictionary<string, bool> Installed = new Dictionary<string, bool>();
        public static bool NetworkOn = true;
        public static Activity Top => Activities.LastOrDefault();
        internal static readonly Context Context = new Context();
        internal static Resources Resources;
        internal static PackageManager PackageManager;

        public static void Reset()
        {
            looper = new Looper();
            Activities.Clear();
            Opened.Clear();
            Installed.Clear();
            preferences.Clear();
            NetworkOn = true;
            Webkit.CookieManager.Instance.RemoveAllCookie();
        }

        // The launcher icon: starts the app's MainLauncher activity in a new task.
        public static void Launch(Assembly app)
        {
            Resources = new Resources(app.GetTypes().First(t => t.Name == "Resource" && !t.IsNested));
            PackageManager = new PackageManager();
            Type launcher = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Run(() => Context.StartActivity(new Intent(Context, launcher).SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask)));
        }

        // Runs the action on the main thread, then everything it posts, until the app is idle.
        public static void Run(Action action)
        {
            looper.Post(_ => action(), null);
            looper.RunUntilIdle();
        }

        // The view with that id name on the screen: the topmost dialog where one is shown, else the top activity.
        public static T Find<T>(string idName) where T : View =>
            (Top.Dialogs.LastOrDefault()?.View ?? Top.ContentView).FindViewById<T>(Resources.GetIdentifier(idName, "id", null))
            ?? throw new ArgumentException("no view " + idName + " on the screen");

        public static void Back() => Run(() =>
        {
            DialogFragment dialog = Top.Dialogs.LastOrDefault();
            if (dialog == null)
                Top.OnBackPressed();
            else if (dialog.Cancelable)
                dialog.Dismiss();
        });

        internal static ISharedPreferences Preferences(string name) =>
            preferences.TryGetValue(name, out var kept) ? kept : preferences[name] = new SharedPreferences();

        internal static void StartActivity(Intent intent)
        {
            // An intent without an activity type is only recorded in Opened, where Android would
            // resolve it to another app's activity.
            if (intent.ActivityType == null)
            {
                Opened.Add(intent);
                return;
            }
            looper.Post(_ =>
            {
                // ClearTask empties the stack even without NewTask, which Android requires
                // alongside it. ClearTop is not looked at, and cleared activities get no lifecycle
                // calls.
                if (intent.Flags.HasFlag(ActivityFlags.ClearTask))
                    Activities.Clear();
                var activity = (Activity)Activator.CreateInstance(intent.ActivityType);
                activity.Intent = intent;
                Activities.Add(activity);
                activity.Create();
            }, null);
        }

        private sealed class Looper : SynchronizationContext
        {
            private readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
            private int operations;

            public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override void OperationStarted() => Interlocked.Increment(ref operations);
            public override void OperationCompleted() => Interlocked.Decrement(ref operations);

            public void RunUntilIdle()
            {
                SynchronizationContext previous = Current;
                SetSynchronizationContext(this);
                try
                {
                    while (true)
                    {
                        bool busy = Volatile.Read(ref operations) > 0;
                        if (queue.TryTake(out var work, busy ? 30000 : 0))
                            work.Item1(work.Item2);
                        else if (busy)
                            throw new TimeoutException("the app did not become idle");
                        else
                            return;
                    }
                }
                finally
                {
                    SetSynchronizationContext(previous);
                }
            }
        }
    }
}
