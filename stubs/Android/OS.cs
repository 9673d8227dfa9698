// Stand-in for Android's OS services, settings, permissions and widgets (Android.OS, Android.Provider,
// Android.Locations, Android.Widget, the support library): each answers from AndroidHost.Phone.
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using AndroidHost;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string WriteSettings = "android.permission.WRITE_SETTINGS";
        }
    }

    public static class Resource
    {
        public static class Style
        {
            public const int ThemeMaterialDialogAlert = 16974374;
        }

        public static class Drawable
        {
            public const int IcDialogAlert = 17301543;
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Android.OS
{
    public enum BuildVersionCodes { IceCreamSandwichMr1 = 15, JellyBeanMr1 = 17, Kitkat = 19, Lollipop = 21, M = 23 }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)Phone.Current.Sdk;
            public static string Release => Phone.Current.Release;
        }
    }

    public class Bundle
    {
    }

    /// <summary>Posts onto the phone's main thread.</summary>
    public class Handler
    {
        public bool PostDelayed(Action action, long delayMillis)
        {
            Phone.Current.Post(action, delayMillis);
            return true;
        }

        public bool PostDelayed(Java.Lang.IRunnable runnable, long delayMillis) => PostDelayed(runnable.Run, delayMillis);
    }
}

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Context context) => Context = context;

        public Context Context { get; internal set; }
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast
    {
        string text;

        /// <summary>
        /// The duration and context are ignored. The text is only recorded on the phone when shown,
        /// not displayed for a time as on Android.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };

        public void Show() => Phone.Current.Toasts.Add(text);
    }
}

namespace Android.Locations
{
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";

        /// <summary>
        /// Every provider but GPS reports disabled here, unlike Android, where the network provider
        /// can be on too.
        /// </summary>
        public bool IsProviderEnabled(string provider) => provider == GpsProvider && Phone.Current.GpsEnabled;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionManageWriteSettings = "android.settings.action.MANAGE_WRITE_SETTINGS";
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";

        public static class System
        {
            public static bool CanWrite(Context context) => Phone.Current.CanWriteSettings;
        }

        public static class Global
        {
            public static int GetInt(ContentResolver resolver, string name, int def) => Phone.Current.GlobalSettings.TryGetValue(name, out int value) ? value : def;
        }

        public static class Secure
        {
            public static int GetInt(ContentResolver resolver, string name, int def) => Phone.Current.SecureSettings.TryGetValue(name, out int value) ? value : def;
        }
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static int CheckSelfPermission(Context context, string permission) =>
            (int)(Phone.Current.Granted(permission) ? Permission.Granted : Permission.Denied);
    }
}

namespace Android.Support.V4.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) =>
            Phone.Current.RequestPermissions(activity, permissions, requestCode);

        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission) => Phone.Current.ShowRationale(permission);
    }
}
