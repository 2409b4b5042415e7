// Stand-in for the Android host: activities, intents, dialogs, permissions and the small
// namespaces around them, each doing what the app needs on the device (Device.cs).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Host;
using Android.OS;
using Android.Views;

namespace Java.Lang
{
    public class Object
    {
    }
}

namespace Java.IO
{
    public class File
    {
    }
}

namespace Android.Provider
{
    public class MediaStore
    {
    }
}

namespace Android.Hardware
{
    public class Camera
    {
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable
    {
    }
}

namespace Android.Views.InputMethods
{
    public class InputMethodManager
    {
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        /// <summary>Ids are constants here; there is no library resource to renumber.</summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string Camera = "android.permission.CAMERA";
        }
    }

    public static class Resource
    {
        public static class Layout
        {
            /// <summary>The framework's own spinner row layout.</summary>
            public const int SimpleSpinnerItem = 17367048;
        }
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => text;
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Landscape = 0,
        Portrait = 1,
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public Context ApplicationContext => Device.Current.Application;
    }

    public class Intent
    {
        readonly Dictionary<string, string> extras = new Dictionary<string, string>();

        public Intent()
        {
        }

        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        /// <summary>The activity class that the intent starts.</summary>
        internal Type Component { get; }

        public Android.Net.Uri Data { get; private set; }

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => extras.TryGetValue(name, out var value) ? value : null;

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1,
    }

    public class Activity : Context
    {
        internal readonly List<View> Views = new List<View>();
        internal Activity Caller;
        internal int? RequestCode;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;

        public Intent Intent { get; set; }

        public Window Window { get; } = new Window();

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        internal void Create() => OnCreate(null);

        protected virtual void OnDestroy()
        {
        }

        internal void Destroy() => OnDestroy();

        public virtual void OnBackPressed() => Finish();

        protected internal virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        public bool RequestWindowFeature(WindowFeatures featureId) => Window.RequestFeature(featureId);

        public void SetContentView(int layoutResID)
        {
            Views.Clear();
            Views.Add(Device.Current.Inflate(layoutResID, this));
        }

        public T FindViewById<T>(int id) where T : View
        {
            foreach (var root in Views)
            {
                var found = root.Find(id);
                if (found != null)
                {
                    return (T)found;
                }
            }
            return null;
        }

        public void StartActivity(Intent intent) => Device.Current.Launch(this, intent, null);

        public void StartActivityForResult(Intent intent, int requestCode) => Device.Current.Launch(this, intent, requestCode);

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public void Finish() => Device.Current.Finish(this);

        public void FinishAffinity() => Device.Current.FinishAffinity(this);
    }

    public class AlertDialog
    {
        /// <summary>Button texts, in the order set, with what pressing each does.</summary>
        internal readonly Dictionary<string, Action> Buttons = new Dictionary<string, Action>();

        AlertDialog(Context context)
        {
            Context = context;
        }

        internal Context Context { get; }
        internal string Title { get; private set; }
        internal string Message { get; private set; }

        public class Builder
        {
            readonly Context context;

            public Builder(Context context)
            {
                this.context = context;
            }

            public AlertDialog Create() => new AlertDialog(context);
        }

        public void SetTitle(string title) => Title = title;

        public void SetMessage(string message) => Message = message;

        public void SetIcon(int iconId) => Device.Current.CheckImage(iconId);

        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) =>
            Buttons[text] = () => handler(this, new DialogClickEventArgs());

        /// <summary>
        /// Buttons are keyed by their text, so a second button with the same text as the first
        /// replaces it here; Android keeps the positive and negative buttons apart and shows both.
        /// </summary>
        public void SetButton2(string text, EventHandler<DialogClickEventArgs> handler) =>
            Buttons[text] = () => handler(this, new DialogClickEventArgs());

        /// <summary>Back never closes a dialog on this device: it waits for one of its buttons.</summary>
        public void SetCancelable(bool flag)
        {
        }

        /// <summary>
        /// The flag is ignored. No touch outside a dialog can happen on this device, while on
        /// Android passing true lets such a touch dismiss the dialog.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel)
        {
        }

        public void Show() => Device.Current.Show(this);
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity
    {
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        /// <summary>
        /// Only permissions that RequestPermissions has granted during this run count, so each run
        /// starts with nothing granted. That includes a declared normal permission, which Android
        /// grants at install.
        /// </summary>
        public static Permission CheckSelfPermission(Context context, string permission) => Device.Current.CheckPermission(permission);
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) =>
            Device.Current.RequestPermissions(activity, permissions, requestCode);
    }
}

namespace Xamarin.Essentials
{
    public static class Vibration
    {
        public static void Vibrate(TimeSpan duration) => Device.Current.Vibrate(duration);
    }
}
