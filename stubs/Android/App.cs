// Stand-in for Android's activities, dialogs, contexts and intents (Android.App, Android.Content): they
// act on AndroidHost.Phone, which keeps what is shown.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using AndroidHost;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public enum Result { Canceled = 0, Ok = -1 }

    public class Application : Content.ContextWrapper
    {
        public static Content.Context Context => Phone.Current.AppContext;
    }

    public class Activity : Content.ContextWrapper
    {
        public bool IsFinishing { get; private set; }

        /// <summary>
        /// Only OnCreate and OnStart run here, whereas Android goes on to OnResume.
        /// </summary>
        internal void Create()
        {
            OnCreate(null);
            OnStart();
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        public virtual void OnBackPressed() => Finish();

        public void Finish()
        {
            IsFinishing = true;
            Phone.Current.Finished(this);
        }

        public void StartActivityForResult(Content.Intent intent, int requestCode) => Phone.Current.StartActivity(intent, requestCode);

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Content.Intent data)
        {
        }
    }

    public class AlertDialog
    {
        internal List<(string Label, int Which, EventHandler<Content.DialogClickEventArgs> Handler)> Buttons { get; } =
            new List<(string, int, EventHandler<Content.DialogClickEventArgs>)>();
        public string Title { get; private set; }
        public string Message { get; private set; }
        public int Icon { get; private set; }
        public bool Cancelable { get; private set; } = true;
        public IEnumerable<string> Labels => Buttons.ConvertAll(b => b.Label);

        public void Show() => Phone.Current.Dialogs.Add(this);

        public class Builder
        {
            readonly AlertDialog dialog = new AlertDialog();

            public Builder(Content.Context context)
            {
            }

            /// <summary>
            /// The theme id is ignored here, unlike Android, which styles the dialog with it.
            /// </summary>
            public Builder(Content.Context context, int themeResId)
            {
            }

            public Builder SetTitle(string title) => Set(() => dialog.Title = title);
            public Builder SetMessage(string message) => Set(() => dialog.Message = message);
            public Builder SetIcon(int iconId) => Set(() => dialog.Icon = iconId);
            public Builder SetCancelable(bool cancelable) => Set(() => dialog.Cancelable = cancelable);
            public Builder SetPositiveButton(string text, EventHandler<Content.DialogClickEventArgs> handler) => Set(() => dialog.Buttons.Add((text, -1, handler)));
            public Builder SetNegativeButton(string text, EventHandler<Content.DialogClickEventArgs> handler) => Set(() => dialog.Buttons.Add((text, -2, handler)));
            public Builder SetNeutralButton(string text, EventHandler<Content.DialogClickEventArgs> handler) => Set(() => dialog.Buttons.Add((text, -3, handler)));
            /// <summary>
            /// Each call gives back the same dialog object here, while Android's builder creates a
            /// new dialog on each call.
            /// </summary>
            public AlertDialog Create() => dialog;

            public AlertDialog Show()
            {
                dialog.Show();
                return dialog;
            }

            Builder Set(Action change)
            {
                change();
                return this;
            }
        }
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string WifiService = "wifi";
        public const string ConnectivityService = "connectivity";
        public const string LocationService = "location";

        public Context ApplicationContext => Phone.Current.AppContext;
        public string PackageName => Phone.Current.PackageName;
        public PackageManager PackageManager { get; } = new PackageManager();
        public ContentResolver ContentResolver { get; } = new ContentResolver();
        public AssetManager Assets { get; } = new AssetManager();

        public Java.Lang.Object GetSystemService(string name) => name switch
        {
            WifiService => Phone.Current.Wifi,
            ConnectivityService => Phone.Current.Connectivity,
            LocationService => new Locations.LocationManager(),
            _ => null
        };

        public void StartActivity(Intent intent) => Phone.Current.StartActivity(intent, -1);

        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            Phone.Current.Receivers.Add((receiver, filter.Action));
            return null;
        }

        /// <summary>
        /// Unregistering a receiver that was never registered does nothing here, whereas Android
        /// throws IllegalArgumentException.
        /// </summary>
        public void UnregisterReceiver(BroadcastReceiver receiver) => Phone.Current.Receivers.RemoveAll(r => r.Receiver == receiver);
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper()
        {
        }

        public ContextWrapper(Context context)
        {
        }
    }

    public class ContentResolver
    {
    }

    public class Intent
    {
        public Intent(Context context, Type type) => ActivityType = type;

        public Intent(string action) => Action = action;

        public string Action { get; }
        public Net.Uri Data { get; private set; }
        internal Type ActivityType { get; }

        public Intent SetData(Net.Uri data)
        {
            Data = data;
            return this;
        }
    }

    public class IntentFilter
    {
        public IntentFilter(string action) => Action = action;

        public string Action { get; }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) => Which = which;

        public int Which { get; }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }

    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }

    [Flags]
    public enum PackageInfoFlags { MatchDefaultOnly = 0x10000 }

    public class ResolveInfo
    {
    }

    public class PackageManager
    {
        /// <summary>Finds the phone's settings screens by their action.</summary>
        public ResolveInfo ResolveActivity(Intent intent, PackageInfoFlags flags) =>
            Phone.Current.SettingsScreens.Contains(intent.Action) ? new ResolveInfo() : null;
    }
}

namespace Android.Content.Res
{
    public class AssetManager
    {
        /// <summary>Reads the app's asset, copied beside the program under Assets.</summary>
        public Stream Open(string fileName) => File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
    }
}
