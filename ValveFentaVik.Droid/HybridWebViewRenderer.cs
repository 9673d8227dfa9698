using Android.Content;
using Android.Webkit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.OS;

using ValveFentaVik;
using ValveFentaVik.Droid;

[assembly: ExportRenderer(typeof(HybridWebView), typeof(HybridWebViewRenderer))]
namespace ValveFentaVik.Droid
{
    public class HybridWebViewRenderer : ViewRenderer<HybridWebView, Android.Webkit.WebView>
    {
        public void InvokeCallback(string functionName, string id, object data)
        {
            string json = Helpers.ToJson(data)
                .Replace("\\", "\\\\")
                .Replace("'", "\\'")
                .Replace("\r", "\\r")
                .Replace("\n", "\\n")
                .Replace("\u2028", "\\u2028")
                .Replace("\u2029", "\\u2029");
            string js = $"{functionName}('{id}', JSON.parse('{json}'))";

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
                Control.EvaluateJavascript(js, null);
            else
                Control.LoadUrl($"javascript:{js}");
        }

        protected override void OnElementChanged(ElementChangedEventArgs<HybridWebView> e)
        {
            base.OnElementChanged(e);

            MainActivity activity = Forms.Context as MainActivity;
            string url = activity.Url;
            
            if (CheckInternetAvailability())
            {
                if (Control == null)
                {
                    Android.Webkit.WebView webView = new Android.Webkit.WebView(Forms.Context);
                    webView.Settings.JavaScriptEnabled = true;
                    webView.Settings.DomStorageEnabled = true;
                    webView.Settings.SetAppCacheMaxSize(8 * 1024 * 1024); // 8MB
                    webView.Settings.SetAppCachePath("/data/data/ValveFentaVik/cache");
                    webView.Settings.AllowFileAccess = true;
                    webView.Settings.SetAppCacheEnabled(true);
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                        webView.Settings.MixedContentMode = MixedContentHandling.CompatibilityMode;

#if DEBUG
                    Android.Webkit.WebView.SetWebContentsDebuggingEnabled(true);
#endif
                    webView.SetWebViewClient(new WebViewClient());

                    activity.webView = webView;
                    SetNativeControl(webView);
                }
                if (e.NewElement != null)
                {
                    Control.AddJavascriptInterface(new WifiBridge(this), "wifiBridge");
                    Control.LoadUrl(url);
                }


            }
         
            
        }

        public bool CheckInternetAvailability()
        {
            MainActivity activity = Forms.Context as MainActivity;
            bool available = activity.InternetAvailable();
            if (!available)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                  
                    Application.Current.MainPage = new NoWifi();
                });
            }
            return available;
        }

    }
}
