// Stand-in of Mono.Android's views (Android.Views, Android.Views.InputMethods, Android.Widget,
// Android.Graphics) and of the support library's SwipeRefreshLayout: only the members the app calls.
// Layouts are built from the app's Resources/layout files; Tap, Enter and Pull are what the user does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
    public enum MotionEventActions { Down = 0, Up = 1 }
    public enum KeyEventActions { Down = 0, Up = 1 }
    public enum Keycode { Enter = 66 }
    public enum WindowFeatures { NoTitle = 1 }

    public class MotionEvent
    {
        public MotionEventActions Action { get; internal set; }
    }

    public class KeyEvent
    {
        public KeyEventActions Action { get; internal set; }
    }

    public class WindowManagerLayoutParams
    {
        public int WindowAnimations { get; set; }
    }

    public class Window
    {
        public WindowManagerLayoutParams Attributes { get; } = new WindowManagerLayoutParams();
        public bool RequestFeature(WindowFeatures featureId) => true;
    }

    public class View
    {
        public int Id { get; set; }
        public object Tag { get; set; }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Focusable { get; set; } = true;
        public bool FocusableInTouchMode { get; set; } = true;
        public float Alpha { get; set; } = 1f;
        public ColorDrawable Background { get; private set; }
        public object WindowToken => this;

        public event EventHandler Click;
        public event EventHandler<TouchEventArgs> Touch;
        public event EventHandler<KeyEventArgs> KeyPress;

        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
        public bool RequestFocus() => Focusable;
        public virtual IEnumerable<View> Views() => new[] { this };
        public T FindViewById<T>(int id) where T : View => (T)Views().FirstOrDefault(v => v.Id == id);

        public virtual bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        // A finger's tap: Touch down and up, then, unless a Touch handler kept the event, Click.
        public void Tap()
        {
            if (!Enabled || Visibility != ViewStates.Visible)
                return;
            bool handled = false;
            foreach (var action in new[] { MotionEventActions.Down, MotionEventActions.Up })
            {
                var args = new TouchEventArgs { Event = new MotionEvent { Action = action } };
                if (Touch == null)
                    continue;
                Touch(this, args);
                handled |= args.Handled;
            }
            if (!handled)
                PerformClick();
        }

        // The Enter key pressed and released in this view.
        public void Enter()
        {
            foreach (var action in new[] { KeyEventActions.Down, KeyEventActions.Up })
                KeyPress?.Invoke(this, new KeyEventArgs { KeyCode = Keycode.Enter, Event = new KeyEvent { Action = action } });
        }

        public class TouchEventArgs : EventArgs
        {
            public bool Handled { get; set; } = true;
            public MotionEvent Event { get; internal set; }
        }

        public class KeyEventArgs : EventArgs
        {
            public bool Handled { get; set; } = true;
            public KeyEvent Event { get; internal set; }
            public Keycode KeyCode { get; internal set; }
        }
    }

    public class ViewGroup : View
    {
        public readonly List<View> Children = new List<View>();

        public override IEnumerable<View> Views() => base.Views().Concat(Children.SelectMany(c => c.Views()));
    }

    public class LayoutInflater
    {
        internal static readonly XNamespace Android = "http://schemas.android.com/apk/res/android";

        /// <summary>
        /// Ignores root and attachToRoot in this stub and always returns the inflated view.
        /// Android's LayoutInflater adds the view to root and returns root when attachToRoot is
        /// true.
        /// </summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            string name = Device.Resources.GetResourceEntryName(resource);
            return Build(XDocument.Load(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "layout", name + ".axml")).Root);
        }

        // The element name gives the view class; containers such as LinearLayout are plain view groups.
        private View Build(XElement element)
        {
            if (element.Name.LocalName == "include")
                return Inflate(Device.Resources.Require((string)element.Attribute("layout")), null, false);
            string name = element.Name.LocalName.Split('.').Last();
            Type type = typeof(View).Assembly.GetTypes().FirstOrDefault(t => t.Name == name && typeof(View).IsAssignableFrom(t)) ?? typeof(ViewGroup);
            var view = (View)Activator.CreateInstance(type);
            string Attribute(string attribute) => (string)element.Attribute(Android + attribute);
            if (Attribute("id") != null)
                view.Id = Device.Resources.Require(Attribute("id"));
            if (Attribute("text") != null)
                ((TextView)view).Text = Device.Resources.Text(Attribute("text"));
            if (Attribute("src") != null)
                ((ImageView)view).SetImageResource(Device.Resources.Require(Attribute("src")));
            if (Attribute("visibility") != null)
                view.Visibility = Enum.Parse<ViewStates>(Attribute("visibility"), true);
            view.Tag = Attribute("tag");
            if (view is ViewGroup group)
                group.Children.AddRange(element.Elements().Select(Build));
            return view;
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum ShowFlags { Forced = 2 }
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1 }

    // The device has no soft keyboard: showing and hiding it change nothing.
    public class InputMethodManager
    {
        public bool HideSoftInputFromWindow(object windowToken, HideSoftInputFlags flags) => true;
        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) { }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class TextView : View
    {
        public string Text { get; set; } = "";
        /// <summary>
        /// Starts as opaque black in this stub; on Android the default text color comes from the
        /// theme.
        /// </summary>
        public int CurrentTextColor { get; private set; } = unchecked((int)0xFF000000);

        public void SetText(int resid) => Text = Device.Resources.GetString(resid);
        public void SetTextColor(Color color) => CurrentTextColor = color.ToArgb();
    }

    public class EditText : TextView { }

    public class Button : TextView { }

    public class CheckBox : Button
    {
        public bool Checked { get; set; }

        public override bool PerformClick()
        {
            Checked = !Checked;
            return base.PerformClick();
        }
    }

    public class ImageView : View
    {
        public int ImageResource { get; private set; }
        public void SetImageResource(int resId) => ImageResource = resId;
    }

    public class ImageButton : ImageView { }

    public class ProgressBar : View
    {
        public int Max { get; set; } = 100;
        public int Progress { get; set; }
    }
}

namespace Android.Support.V4.Widget
{
    using Android.Views;

    public class SwipeRefreshLayout : ViewGroup
    {
        public bool Refreshing { get; set; }
        public event EventHandler Refresh;

        /// <summary>
        /// Does nothing in this stub; the support library's SwipeRefreshLayout uses these colors
        /// for its refresh spinner.
        /// </summary>
        public void SetColorSchemeResources(params int[] colorResIds) { }

        // The user's pull down on the content.
        public void Pull()
        {
            Refreshing = true;
            Refresh?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        private readonly int argb;

        public Color(int r, int g, int b, int a) => argb = a << 24 | r << 16 | g << 8 | b;
        public Color(int argb) => this.argb = argb;
        public int ToArgb() => argb;
    }
}

namespace Android.Graphics.Drawables
{
    public class ColorDrawable
    {
        public ColorDrawable(Color color) => Color = color;
        public Color Color { get; }
    }
}
