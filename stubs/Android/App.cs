// Stand-in of Mono.Android's Android.App: only the members the app calls, run on the device stand-in.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public static class Application
    {
        public static Context Context => Device.Context;
    }

    public class Activity : Context
    {
        public readonly List<DialogFragment> Dialogs = new List<DialogFragment>();

        public Intent Intent { get; set; }
        public View ContentView { get; private set; }
        public FragmentManager FragmentManager => new FragmentManager(this);

        internal void Create() => OnCreate(null);
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnPause() { }
        protected virtual void OnResume() { }
        public virtual void OnBackPressed() => Finish();
        public virtual bool OnTouchEvent(MotionEvent e) => false;

        public void SetContentView(int layoutResID) => ContentView = new LayoutInflater().Inflate(layoutResID, null, false);
        public T FindViewById<T>(int id) where T : View => ContentView.FindViewById<T>(id);
        /// <summary>
        /// Removes the activity at once without calling OnPause, unlike Android, which finishes it
        /// later through its lifecycle callbacks.
        /// </summary>
        public void Finish() => Device.Activities.Remove(this);
    }

    public class FragmentManager
    {
        private readonly Activity activity;

        internal FragmentManager(Activity activity) => this.activity = activity;
        public FragmentTransaction BeginTransaction() => new FragmentTransaction(activity);
    }

    public class FragmentTransaction
    {
        internal readonly Activity Activity;

        internal FragmentTransaction(Activity activity) => Activity = activity;
    }

    public class Dialog
    {
        public Window Window { get; } = new Window();
        /// <summary>
        /// Does nothing in this stub, unlike Android, where it decides whether a tap outside closes
        /// the dialog.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel) { }
    }

    public class DialogFragment
    {
        public Activity Activity { get; private set; }
        public Dialog Dialog { get; private set; }
        public View View { get; private set; }
        public bool Cancelable { get; set; } = true;
        public Bundle Arguments { get; set; }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }

        /// <summary>
        /// Creates the view at once, unlike Android, which commits the transaction later on the
        /// main thread.
        /// </summary>
        public void Show(FragmentTransaction transaction, string tag)
        {
            Activity = transaction.Activity;
            Dialog = new Dialog();
            View = OnCreateView(new LayoutInflater(), null, null);
            OnActivityCreated(null);
            Activity.Dialogs.Add(this);
        }

        public void Dismiss() => Activity.Dialogs.Remove(this);
        public void DismissAllowingStateLoss() => Dismiss();
    }
}

namespace Android.OS
{
    public class Bundle
    {
        private readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        public void PutString(string key, string value) => strings[key] = value;
        public string GetString(string key) => strings.TryGetValue(key, out string value) ? value : null;
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static void Info(string tag, string msg) => Console.Error.WriteLine("I/" + tag + ": " + msg);
        public static void Error(string tag, string msg) => Console.Error.WriteLine("E/" + tag + ": " + msg);
    }
}
