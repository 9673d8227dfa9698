// The start: does Android's part for the app on the stand-in phone (stubs/Android). The settings set the
// phone; the app is then launched through its main launcher, the splash passes, and each action is done in
// turn, with what the phone shows printed after it. A setting after the first action changes the phone then.
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidHost;
using ValveFentaVik.Droid;

var phone = new Phone();
bool launched = false;
int toasts = 0, screens = 0, requests = 0, scripts = 0;
Android.Webkit.WebView shownWebView = null;
string boundNetwork = null;

foreach (var arg in args)
{
    int equals = arg.IndexOf('='), colon = arg.IndexOf(':');
    if (equals > 0 && (colon < 0 || equals < colon))
    {
        Set(arg.Substring(0, equals), arg.Substring(equals + 1));
        // A setting given after launch is echoed but not followed by Show, so its effect appears
        // only with the next action.
        if (launched)
            Console.WriteLine("> " + arg);
        continue;
    }
    if (!launched)
        Launch();
    Console.WriteLine("> " + arg);
    Act(arg);
    Show();
}
if (!launched)
    Launch();

void Set(string key, string value)
{
    bool yes = value == "yes";
    switch (key)
    {
        case "online": phone.Online = yes; break;
        case "wifi": phone.WifiEnabled = yes; break;
        case "gps": phone.GpsEnabled = yes; break;
        case "release": phone.Release = value; break;
        case "sdk": phone.Sdk = int.Parse(value); break;
        case "writesettings": phone.CanWriteSettings = yes; break;
        case "location":
            phone.LocationGranted = value == "granted";
            // Only 'granted' grants the permission now. 'deny' and 'never' choose the answer to
            // the next request, and any other value leaves the permission ungranted with Grant as
            // that answer.
            phone.NextAnswer = value == "deny" ? PermissionAnswer.Deny : value == "never" ? PermissionAnswer.DenyAndNeverAskAgain : PermissionAnswer.Grant;
            break;
        case "ap":
            // SSID/BSSID/LEVEL[/CAPABILITIES[/FREQUENCY[/IP/GATEWAY]]]: the gateway also serves DHCP and DNS.
            string[] p = value.Split('/');
            var ap = new AccessPoint { SSID = p[0], BSSID = p[1], Level = int.Parse(p[2]) };
            if (p.Length > 3)
                ap.Capabilities = p[3];
            if (p.Length > 4)
                ap.Frequency = int.Parse(p[4]);
            // The addresses need all seven parts; with only six, the sixth part is ignored.
            if (p.Length > 6)
                (ap.IpAddress, ap.Gateway, ap.ServerAddress, ap.Dns1) = (p[5], p[6], p[6], p[6]);
            phone.AccessPoints.Add(ap);
            break;
        default: throw new ArgumentException("unknown setting: " + key);
    }
}

void Launch()
{
    launched = true;
    Console.WriteLine("> launch");
    phone.Launch(typeof(SplashScreen).Assembly);
    phone.Wait(1000);
    Show();
}

void Act(string action)
{
    string[] parts = action.Split(':');
    if (parts[0] == "tap")
        phone.Tap(action.Substring("tap:".Length));
    else if (parts[0] == "back")
        phone.Back();
    else if (parts[0] == "wait")
        phone.Wait(long.Parse(parts[1]));
    else if (phone.WebView == null)
        Console.WriteLine("no web page is shown");
    else if (parts[0] == "open")
        phone.WebView.LoadUrl(action.Substring("open:".Length));
    else
        Console.WriteLine("bridge: " + phone.Call("wifiBridge", parts[0], parts.Skip(1).Concat(parts[0] == "connect" && parts.Length < 3 ? new[] { "0" } : new string[0]).ToArray()));
}

void Show()
{
    if (phone.WebView != shownWebView)
        (shownWebView, scripts) = (phone.WebView, 0);
    scripts = Print(shownWebView?.Scripts ?? new List<string>(), scripts, "script: ");
    requests = Print(phone.PermissionRequests, requests, "permission request: ");
    toasts = Print(phone.Toasts, toasts, "toast: ");
    screens = Print(phone.Screens, screens, "screen opened: ");
    if (phone.BoundNetwork?.ToString() != boundNetwork)
        Console.WriteLine("process bound to network " + (boundNetwork = phone.BoundNetwork?.ToString()));
    if (phone.Dialog != null)
        Console.WriteLine($"dialog{(phone.Dialog.Icon == 0 ? "" : " (icon " + phone.Dialog.Icon + ")")}: {(phone.Dialog.Title == null ? "" : phone.Dialog.Title + ": ")}" +
            $"{phone.Dialog.Message} [{string.Join("] [", phone.Dialog.Labels)}]");
    if (phone.Closed)
        Console.WriteLine("app closed");
    else if (phone.WebView != null)
        Console.WriteLine($"page: {phone.Page.GetType().Name}, web view at {phone.WebView.Url} (JavaScript {phone.WebView.Settings.JavaScriptEnabled}, " +
            $"DOM storage {phone.WebView.Settings.DomStorageEnabled}, interfaces: {string.Join(", ", phone.WebView.Interfaces.Keys)})");
    else
        Console.WriteLine($"page: {phone.Page?.GetType().Name} [{string.Join(" | ", phone.Labels)}]");
}

int Print(List<string> items, int seen, string what)
{
    foreach (var item in items.Skip(seen))
        Console.WriteLine(what + item);
    // Returning the full count makes the next call skip everything printed now.
    return items.Count;
}
