// Stand-in for Android's WebView (Android.Webkit): no page is fetched or rendered; it keeps its settings,
// its JavaScript interfaces, the addresses it loaded and the scripts it ran.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace Android.Webkit
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class JavascriptInterfaceAttribute : Attribute
    {
    }

    public enum MixedContentHandling { AlwaysAllow = 0, NeverAllow = 1, CompatibilityMode = 2 }

    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public class WebViewClient : Java.Lang.Object
    {
    }

    public class WebSettings
    {
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool AllowFileAccess { get; set; }
        public MixedContentHandling MixedContentMode { get; set; }
        public long AppCacheMaxSize { get; private set; }
        public string AppCachePath { get; private set; }
        public bool AppCacheEnabled { get; private set; }

        public void SetAppCacheMaxSize(long appCacheMaxSize) => AppCacheMaxSize = appCacheMaxSize;
        public void SetAppCachePath(string appCachePath) => AppCachePath = appCachePath;
        public void SetAppCacheEnabled(bool flag) => AppCacheEnabled = flag;
    }

    public class WebView : Views.View
    {
        readonly List<string> history = new List<string>();

        public WebView(Context context) : base(context)
        {
        }

        public static bool ContentsDebuggingEnabled { get; private set; }
        public WebSettings Settings { get; } = new WebSettings();
        public WebViewClient Client { get; private set; }
        public Dictionary<string, Java.Lang.Object> Interfaces { get; } = new Dictionary<string, Java.Lang.Object>();
        public List<string> Scripts { get; } = new List<string>();
        public string Url => history.LastOrDefault();

        public static void SetWebContentsDebuggingEnabled(bool enabled) => ContentsDebuggingEnabled = enabled;

        public void SetWebViewClient(WebViewClient client) => Client = client;

        public void AddJavascriptInterface(Java.Lang.Object @object, string name) => Interfaces[name] = @object;

        /// <summary>A "javascript:" address runs its script; any other is loaded, as the page does when it follows a link.</summary>
        public void LoadUrl(string url)
        {
            // A javascript: address only records its script and nothing runs, unlike Android,
            // where the WebView executes it in the page.
            if (url.StartsWith("javascript:"))
                Scripts.Add(url.Substring("javascript:".Length));
            else
                history.Add(url);
        }

        /// <summary>
        /// The callback is ignored and never called, unlike Android, which passes the script's
        /// result to it on the main thread.
        /// </summary>
        public void EvaluateJavascript(string script, IValueCallback resultCallback) => Scripts.Add(script);

        public bool CanGoBack() => history.Count > 1;

        public void GoBack() => history.RemoveAt(history.Count - 1);
    }
}
