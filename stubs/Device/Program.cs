// The start: does the device's part for the app on the Android stand-in. It points UserService at the SSO
// service address given, starts the launcher activity, then reads one user action a line from standard
// input and prints the screen after each.
using System;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using CaldeZo.GarnoVan.BL.Shared.Services;

if (args.Length > 0)
    UserService.ServiceUrl = args[0];
var app = typeof(CaldeZo.GarnoVan.Droid.LoginActivity).Assembly;
Device.Launch(app);
Console.WriteLine("Commands: type ID TEXT, tap ID, enter ID, pull ID, back, link URL, network on|off, install PACKAGE, start, quit");
Print();
for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
{
    string[] words = line.Trim().Split(' ', 3);
    string argument = words.Length > 1 ? words[1] : "";
    try
    {
        switch (words[0])
        {
            case "type": Device.Run(() => Device.Find<TextView>(argument).Text = words.Length > 2 ? words[2] : ""); break;
            case "tap": Device.Run(() => Device.Find<View>(argument).Tap()); break;
            case "enter": Device.Run(() => Device.Find<View>(argument).Enter()); break;
            case "pull": Device.Run(() => Device.Find<Android.Support.V4.Widget.SwipeRefreshLayout>(argument).Pull()); break;
            case "back": Device.Back(); break;
            case "link": Device.Run(() => Device.Top.ContentView.Views().OfType<WebView>().Single().TapLink(argument)); break;
            case "network": Device.NetworkOn = argument == "on"; break;
            case "install": Device.Installed[argument] = true; break;
            case "start": Device.Launch(app); break;
            default: Console.WriteLine("unknown command: " + line); continue;
        }
    }
    catch (Exception e)
    {
        Console.WriteLine("! " + e.Message);
    }
    Print();
}

static void Print()
{
    Activity activity = Device.Top;
    Console.WriteLine();
    if (activity == null)
        Console.WriteLine("== (no activity: the app is closed)");
    else
    {
        Console.WriteLine("== " + activity.GetType().Name);
        PrintViews(activity.ContentView.Views());
        foreach (DialogFragment dialog in activity.Dialogs)
        {
            Console.WriteLine("-- dialog " + dialog.GetType().Name);
            PrintViews(dialog.View.Views());
        }
    }
    foreach (var intent in Device.Opened)
        Console.WriteLine("opened outside the app: " + intent);
    Device.Opened.Clear();
}

static void PrintViews(System.Collections.Generic.IEnumerable<View> views)
{
    var res = Application.Context.Resources;
    foreach (View view in views.Where(v => v.Id != 0))
    {
        string line = "  " + res.GetResourceEntryName(view.Id) + " " + view.GetType().Name;
        if (view is TextView text) line += " \"" + text.Text + "\"";
        if (view is ImageView image && image.ImageResource != 0) line += " [" + res.GetResourceEntryName(image.ImageResource) + "]";
        if (view is CheckBox box && box.Checked) line += " checked";
        if (view.Visibility != ViewStates.Visible) line += " hidden";
        if (!view.Enabled) line += " disabled";
        if (view.Alpha != 1f) line += " alpha " + view.Alpha;
        if (view is WebView web) line += " " + web.Url + " cookies: " + CookieManager.Instance.GetCookie(web.Url ?? "about:blank");
        Console.WriteLine(line);
    }
}
