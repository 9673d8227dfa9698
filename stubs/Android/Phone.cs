// Stand-in for the Android host: the phone itself, its settings, its main thread on a virtual clock and
// what its user sees and does. The example and the tests drive the app through it; one phone a process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.Net.Wifi;
using Android.Webkit;
using WebView = Android.Webkit.WebView;
using Java.Interop;
using Xamarin.Forms;

namespace AndroidHost
{
    /// <summary>An access point in range and the DHCP lease it gives.</summary>
    public class AccessPoint
    {
        public string SSID { get; set; }
        public string BSSID { get; set; }
        public string Capabilities { get; set; } = "[ESS]";
        public int Level { get; set; }
        public int Frequency { get; set; } = 2412;
        public string IpAddress { get; set; } = "0.0.0.0";
        public string Gateway { get; set; } = "0.0.0.0";
        public string Netmask { get; set; } = "255.255.255.0";
        public string Dns1 { get; set; } = "0.0.0.0";
        public string Dns2 { get; set; } = "0.0.0.0";
        public string ServerAddress { get; set; } = "0.0.0.0";
    }

    /// <summary>What the user answers to the next permission request.</summary>
    public enum PermissionAnswer { Grant, Deny, DenyAndNeverAskAgain }

    public class Phone
    {
        static readonly XNamespace AndroidXml = "http://schemas.android.com/apk/res/android";
        readonly List<(long Due, long Order, Action Run)> queue = new List<(long, long, Action)>();
        readonly List<Activity> activities = new List<Activity>();
        long posted;

        public Phone()
        {
            Current = this;
            var manifest = XDocument.Load(Path.Combine(System.AppContext.BaseDirectory, "Properties", "AndroidManifest.xml")).Root;
            PackageName = (string)manifest.Attribute("package");
            Declared = manifest.Elements("uses-permission").Select(p => (string)p.Attribute(AndroidXml + "name")).ToList();
            AppContext = new Android.App.Application();
        }

        public static Phone Current { get; private set; }

        // Settings.
        public bool Online { get; set; } = true;
        public bool WifiEnabled { get; set; } = true;
        public List<AccessPoint> AccessPoints { get; } = new List<AccessPoint>();
        public bool GpsEnabled { get; set; } = true;
        public string Release { get; set; } = "9";
        public int Sdk { get; set; } = 28;
        public bool CanWriteSettings { get; set; }
        public bool LocationGranted { get; set; }
        public bool LocationDeniedBefore { get; set; }
        public bool NeverAskAgain { get; set; }
        public PermissionAnswer NextAnswer { get; set; } = PermissionAnswer.Grant;
        public Dictionary<string, int> GlobalSettings { get; } = new Dictionary<string, int>();
        public Dictionary<string, int> SecureSettings { get; } = new Dictionary<string, int>();
        public HashSet<string> SettingsScreens { get; } = new HashSet<string>
        {
            Android.Provider.Settings.ActionLocationSourceSettings, Android.Provider.Settings.ActionManageWriteSettings, "android.settings.WIFI_IP_SETTINGS"
        };

        // The app, as the manifest declares it.
        public string PackageName { get; }
        public List<string> Declared { get; }
        internal Context AppContext { get; }
        internal WifiManager Wifi { get; } = new WifiManager();
        internal ConnectivityManager Connectivity { get; } = new ConnectivityManager();
        internal List<(BroadcastReceiver Receiver, string Action)> Receivers { get; } = new List<(BroadcastReceiver, string)>();

        // What is shown.
        public long Now { get; private set; }
        public Activity Top => activities.LastOrDefault();
        public bool Closed => activities.Count == 0;
        public List<AlertDialog> Dialogs { get; } = new List<AlertDialog>();
        public AlertDialog Dialog => Dialogs.LastOrDefault();
        public List<string> Toasts { get; } = new List<string>();
        public List<string> Screens { get; } = new List<string>();
        public List<string> PermissionRequests { get; } = new List<string>();
        public Page Page { get; internal set; }
        public WebView WebView { get; internal set; }
        public Network BoundNetwork => Connectivity.Bound;

        public IEnumerable<string> Labels => Elements
            .Select(e => (e as Label)?.Text ?? (e as Xamarin.Forms.Button)?.Text).Where(t => t != null);

        IEnumerable<Element> Elements => ((IElementController)Page).Descendants();

        /// <summary>Starts the assembly's main launcher activity, as tapping the app's icon does.</summary>
        public void Launch(Assembly app)
        {
            StartActivity(new Intent(AppContext, app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)), -1);
            RunDue();
        }

        /// <summary>Taps a button of the dialog up, or else a Forms button of the page shown.</summary>
        public void Tap(string label)
        {
            var dialog = Dialog;
            int index = dialog?.Buttons.FindIndex(b => b.Label == label) ?? -1;
            if (index >= 0)
            {
                var (_, which, handler) = dialog.Buttons[index];
                Dialogs.Remove(dialog);
                handler?.Invoke(dialog, new DialogClickEventArgs(which));
            }
            else
                ((IButtonController)Elements.OfType<Xamarin.Forms.Button>().Single(b => b.Text == label)).SendClicked();
            RunDue();
        }

        /// <summary>Back cancels a cancelable dialog, else goes to the top activity.</summary>
        public void Back()
        {
            if (Dialog == null)
                Top?.OnBackPressed();
            else if (Dialog.Cancelable)
                Dialogs.Remove(Dialog);
            RunDue();
        }

        /// <summary>Calls a method of a JavaScript interface by its exported name, as the page's script does.</summary>
        public string Call(string name, string method, params object[] args)
        {
            var target = WebView.Interfaces[name];
            var found = target.GetType().GetMethods().Single(m => m.GetCustomAttribute<ExportAttribute>()?.Name == method && m.IsDefined(typeof(JavascriptInterfaceAttribute)));
            // The method runs at once on the calling thread, and whatever it posted runs right
            // after, unlike Android, which calls JavaScript interface methods on a separate
            // background thread of the WebView.
            var result = (string)found.Invoke(target, found.GetParameters().Select((p, i) => Convert.ChangeType(args[i], p.ParameterType)).ToArray());
            RunDue();
            return result;
        }

        public void RunDue() => RunUntil(Now);

        public void Wait(long milliseconds) => RunUntil(Now + milliseconds);

        void RunUntil(long time)
        {
            for (var next = Next(time); next.Run != null; next = Next(time))
            {
                queue.Remove(next);
                Now = Math.Max(Now, next.Due);
                next.Run();
            }
            Now = time;
        }

        (long Due, long Order, Action Run) Next(long time) =>
            queue.Where(t => t.Due <= time).OrderBy(t => t.Due).ThenBy(t => t.Order).FirstOrDefault();

        internal void Post(Action action, long delay) => queue.Add((Now + delay, posted++, action));

        internal void StartActivity(Intent intent, int requestCode)
        {
            if (intent.ActivityType == null)
            {
                // An intent with no activity class only records a line of its action, its data and
                // any request code, then returns: nothing opens and it never throws, unlike
                // Android, which throws ActivityNotFoundException when no activity can handle it.
                Screens.Add(intent.Action + (intent.Data == null ? "" : " " + intent.Data) + (requestCode < 0 ? "" : " (request " + requestCode + ")"));
                return;
            }
            var previous = Top;
            var activity = (Activity)Activator.CreateInstance(intent.ActivityType);
            activities.Add(activity);
            if (previous?.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                previous.Finish();
            activity.Create();
        }

        internal void Finished(Activity activity) => activities.Remove(activity);

        /// <summary>
        /// Only coarse location depends on the user here; any other declared permission counts as
        /// granted, and Sdk is never consulted, unlike Android, which grants dangerous permissions
        /// at install below API 23 and asks for them at run time from 23.
        /// </summary>
        internal bool Granted(string permission) =>
            Declared.Contains(permission) && (permission != Android.Manifest.Permission.AccessCoarseLocation || LocationGranted);

        internal bool ShowRationale(string permission) => !Granted(permission) && LocationDeniedBefore && !NeverAskAgain;

        /// <summary>Shows Android's request; the user's answer comes back later on the main thread.</summary>
        internal void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            var results = permissions.Select(permission =>
            {
                if (!Granted(permission) && Declared.Contains(permission) && !NeverAskAgain)
                {
                    LocationGranted = NextAnswer == PermissionAnswer.Grant;
                    LocationDeniedBefore |= NextAnswer == PermissionAnswer.Deny;
                    NeverAskAgain = NextAnswer == PermissionAnswer.DenyAndNeverAskAgain;
                    PermissionRequests.Add(permission + ": " + NextAnswer);
                }
                return Granted(permission) ? Permission.Granted : Permission.Denied;
            }).ToArray();
            Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, results), 0);
        }

        internal void Broadcast(Intent intent)
        {
            // Matching receivers run at once, inside this call, unlike Android, which delivers a
            // broadcast later on the main thread.
            foreach (var (receiver, _) in Receivers.Where(r => r.Action == intent.Action).ToList())
                receiver.OnReceive(AppContext, intent);
        }
    }
}
