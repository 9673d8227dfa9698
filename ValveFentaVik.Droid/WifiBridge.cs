/*
 * Exposes the Wifi operations to JavaScript in the WebView: HybridWebViewRenderer registers an
 * instance under the name wifiBridge, and each exported method creates the shared Wifi lazily on
 * first use, calls the matching Wifi method and returns its WifiResponse serialized by
 * Helpers.ToJson. Exceptions inside a call's try block come back as an error code and message
 * inside the JSON, and when either weak reference cannot be resolved, a freshly constructed
 * response is returned unchanged. Scan is the only method with a second, asynchronous reply, which
 * is delivered to the page's wifi.invokeCallback.
 */
using System;
using Android.Net;
using Android.Webkit;
using Java.Interop;

namespace ValveFentaVik.Droid
{
    public class WifiBridge : Java.Lang.Object
    {
        /// <summary>
        /// Weak references to the renderer and to Wifi; the strong fields below hold the same
        /// objects, so TryGetTarget succeeds for as long as this bridge is alive.
        /// </summary>
        private readonly WeakReference<HybridWebViewRenderer> HybridWebViewRenderer;
        private WeakReference<ValveFentaVik.Droid.Wifi> Wifi;
        // Holds the Wifi alive: the WeakReference alone lets any garbage collection drop it.
        private ValveFentaVik.Droid.Wifi wifiInstance;
        /// <summary>
        /// Supplies the Context when Wifi is created, and keeps the renderer reachable for the weak
        /// reference above.
        /// </summary>
        private HybridWebViewRenderer hybridRenderer;
        /// <summary>
        /// Makes initiateWifi create Wifi only once; each construction registers a new network
        /// request on API 23 and later, so every repeat would add another request.
        /// </summary>
        private Boolean started = false;

        public WifiBridge(HybridWebViewRenderer hybridRenderer)
        {
            this.hybridRenderer = hybridRenderer;
            HybridWebViewRenderer = new WeakReference<HybridWebViewRenderer>(hybridRenderer);
        }

        /// <summary>
        /// Called first by every exported method, outside its try block, so an exception thrown
        /// while constructing Wifi is not turned into JSON there.
        /// </summary>
        private void initiateWifi()
        {
            if (!started )
            {
                Wifi = new WeakReference<ValveFentaVik.Droid.Wifi>(wifiInstance = new ValveFentaVik.Droid.Wifi(hybridRenderer.Context));
                started = true;
            }
        }

        /// <summary>
        /// Exported to the page as wifiBridge.connect(ssid, netId); netId is passed through
        /// unchanged, so a value below 1 means matching by SSID only.
        /// </summary>
        [Export("connect")]
        [JavascriptInterface]
        public string Connect(string ssid, int netId)
        {
            initiateWifi();
            WifiResponse result = new WifiResponse();
            try
            {
                if (HybridWebViewRenderer != null && HybridWebViewRenderer.TryGetTarget(out HybridWebViewRenderer hybridRenderer) &&
                   Wifi != null && Wifi.TryGetTarget(out ValveFentaVik.Droid.Wifi wifi))
                {

                    result = wifi.Connect(ssid, netId);

                }
            }
            catch (Exception e)
            {
                result.ErrorCode = WifiErrorCode.UnhandledException;
                result.ErrorMessage = e.Message;
            }
            return Helpers.ToJson(result);
        }

        /// <summary>
        /// Exported as disconnect; it returns the JSON of Wifi.Disconnect, or an empty response if
        /// a reference is gone.
        /// </summary>
        [Export("disconnect")]
        [JavascriptInterface]
        public string Disconnect()
        {
            initiateWifi();
            WifiResponse result = new WifiResponse();
            try
            {
                if (HybridWebViewRenderer != null && HybridWebViewRenderer.TryGetTarget(out HybridWebViewRenderer hybridRenderer) &&
                   Wifi != null && Wifi.TryGetTarget(out ValveFentaVik.Droid.Wifi wifi))
                {

                    result = wifi.Disconnect();

                }
            }
            catch (Exception e)
            {
                result.ErrorCode = WifiErrorCode.UnhandledException;
                result.ErrorMessage = e.Message;
            }
            return Helpers.ToJson(result);
        }

        /// <summary>
        /// Exported as getConnectionInfo; the SSID in the returned JSON keeps the platform's
        /// surrounding quotes.
        /// </summary>
        [Export("getConnectionInfo")]
        [JavascriptInterface]
        public string GetConnectionInfo()
        {
            initiateWifi();
            WifiResponse result = new WifiResponse();
            try
            {
                if (HybridWebViewRenderer != null && HybridWebViewRenderer.TryGetTarget(out HybridWebViewRenderer hybridRenderer) &&
                   Wifi != null && Wifi.TryGetTarget(out ValveFentaVik.Droid.Wifi wifi))
                {

                    result = wifi.GetConnectionInfo();

                }
            }
            catch (Exception e)
            {
                result.ErrorCode = WifiErrorCode.UnhandledException;
                result.ErrorMessage = e.Message;
            }
            return Helpers.ToJson(result);
        }

        /// <summary>
        /// Exported as getDhcpInfo; every address in it is returned as dotted text.
        /// </summary>
        [Export("getDhcpInfo")]
        [JavascriptInterface]
        public string GetDhcpInfo()
        {
            initiateWifi();
            WifiResponse result = new WifiResponse();
            try
            {
                if (HybridWebViewRenderer != null && HybridWebViewRenderer.TryGetTarget(out HybridWebViewRenderer hybridRenderer) &&
                   Wifi != null && Wifi.TryGetTarget(out ValveFentaVik.Droid.Wifi wifi))
                {

                    result = wifi.GetDhcpInfo();

                }
            }
            catch (Exception e)
            {
                result.ErrorCode = WifiErrorCode.UnhandledException;
                result.ErrorMessage = e.Message;
            }
            return Helpers.ToJson(result);
        }

        /// <summary>
        /// Exported as removeNetwork(netId); the id would normally come from a connection info or
        /// Connect call.
        /// </summary>
        [Export("removeNetwork")]
        [JavascriptInterface]
        public string RemoveNetwork(int netId)
        {
            initiateWifi();
            WifiResponse result = new WifiResponse();
            try
            {
                if (HybridWebViewRenderer != null && HybridWebViewRenderer.TryGetTarget(out HybridWebViewRenderer hybridRenderer) &&
                   Wifi != null && Wifi.TryGetTarget(out ValveFentaVik.Droid.Wifi wifi))
                {

                    result = wifi.RemoveNetwork(netId);

                }
            }
            catch (Exception e)
            {
                result.ErrorCode = WifiErrorCode.UnhandledException;
                result.ErrorMessage = e.Message;
            }
            return Helpers.ToJson(result);
        }

        /// <summary>
        /// The lambda captures the variable response, not its value, so when results arrive it
        /// reads the Id of the WifiResponse that wifi.Scan returned, which is the same Id this call
        /// returns in its JSON; the page uses that Id to match the later callback to this request.
        /// </summary>
        [Export("scan")]
        [JavascriptInterface]
        public string Scan()
        {
            initiateWifi();
            WifiResponse response = new WifiResponse();

            try
            {
                if (HybridWebViewRenderer != null && HybridWebViewRenderer.TryGetTarget(out HybridWebViewRenderer hybridRenderer) &&
                   Wifi != null && Wifi.TryGetTarget(out ValveFentaVik.Droid.Wifi wifi))
                {

                    response = wifi.Scan(
                        results =>
                        {
                            // Calls the page function wifi.invokeCallback with the Id and the
                            // grouped network list.
                            hybridRenderer.InvokeCallback("wifi.invokeCallback", response.Id, results);
                        }
                    );
                    

                }
            }
            catch (Exception e)
            {
                response.ErrorCode = WifiErrorCode.UnhandledException;
                response.ErrorMessage = e.Message;
            }

            return Helpers.ToJson(response);
        }

        /// <summary>
        /// Exported as gpsstatuscheck; it returns an empty response after showing or skipping the
        /// GPS dialog, because the user's choice is not reported.
        /// </summary>
        [Export("gpsstatuscheck")]
        [JavascriptInterface]
        public string GPSStatusCheck()
        {
            initiateWifi();
            WifiResponse result = new WifiResponse();
            try
            {
                if (HybridWebViewRenderer != null && HybridWebViewRenderer.TryGetTarget(out HybridWebViewRenderer hybridRenderer) &&
                   Wifi != null && Wifi.TryGetTarget(out ValveFentaVik.Droid.Wifi wifi))
                {

                    wifi.GPSStatusCheck();
                }
                
            }
            catch (Exception e)
            {
                result.ErrorCode = WifiErrorCode.UnhandledException;
                result.ErrorMessage = e.Message;
            }
            return Helpers.ToJson(result);
        }


        /// <summary>
        /// Exported as generatepermission; the page's call stays blocked until the permission
        /// request's task completes, and the response then carries Data true.
        /// </summary>
        [Export("generatepermission")]
        [JavascriptInterface]
        public string GeneratePermission()
        {
            initiateWifi();
            WifiResponse result = new WifiResponse();
            try
            {
                if (HybridWebViewRenderer != null && HybridWebViewRenderer.TryGetTarget(out HybridWebViewRenderer hybridRenderer) &&
                   Wifi != null && Wifi.TryGetTarget(out ValveFentaVik.Droid.Wifi wifi))
                {

                    result = wifi.GeneratePermission();
                }

            }
            catch (Exception e)
            {
                result.ErrorCode = WifiErrorCode.UnhandledException;
                result.ErrorMessage = e.Message;
            }
            return Helpers.ToJson(result);
        }

    }
}
