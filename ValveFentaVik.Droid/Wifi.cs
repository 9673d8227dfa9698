/*
 * Wraps Android's WifiManager for the web layer: each public operation checks that Wi-Fi is on,
 * calls the platform, and reports the outcome as a WifiResponse with an error code and, on
 * exception, the message, instead of throwing. On API 23 and later, constructing a Wifi requests a
 * Wi-Fi network, and NetworkCallbackCustom binds the whole process to it once it becomes
 * available. Scanning is asynchronous: Scan registers a private WifiReceiver and starts a platform
 * scan, and the receiver passes grouped results to the caller's callback and then unregisters
 * itself. The GPS and permission helpers work through the MainActivity held in Forms.Context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.Net;
using Android.Net.Wifi;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Widget;
using Xamarin.Forms;
using static Android.Net.ConnectivityManager;

namespace ValveFentaVik.Droid
{
    /// <summary>
    /// Network callback that binds this process to the requested network when it becomes available,
    /// so sockets the process opens afterwards go over that network instead of the system default.
    /// </summary>
    public class NetworkCallbackCustom : ConnectivityManager.NetworkCallback
    {

        public Network Network;
        /// <summary>
        /// Set once in the constructor; OnAvailable receives only the Network, so the manager
        /// needed for binding has to be stored here.
        /// </summary>
        private ConnectivityManager ConnManager;

        public NetworkCallbackCustom(ConnectivityManager cm)
        {
            ConnManager = cm;
        }

        public override void OnAvailable(Network network)
        {
            ConnManager.BindProcessToNetwork(network);
        }
    }

    public class Wifi
    {
        public Android.Content.Context Context { get; private set; }
        private WifiManager Manager { get; set; }
        private ConnectivityManager connectivityManager { get; set; }
        private AlertDialog alert { get; set; }
        /// <summary>
        /// Stays null below API 23, because the constructor creates and registers the callback only
        /// on API 23 and later.
        /// </summary>
        public NetworkCallbackCustom networkCb;

        public Wifi(Android.Content.Context ctx)
        {

            Context = ctx;
            Manager = (WifiManager)ctx.GetSystemService(Context.WifiService);

            // Requests any network with Wi-Fi transport; the answer does not come back here but
            // later, through networkCb.OnAvailable.
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {

                NetworkRequest.Builder requestBuilder = new NetworkRequest.Builder();
                requestBuilder.AddTransportType(TransportType.Wifi);
                connectivityManager = (ConnectivityManager)ctx.ApplicationContext.GetSystemService(Context.ConnectivityService);
                networkCb = new NetworkCallbackCustom(connectivityManager);
                connectivityManager.RequestNetwork(requestBuilder.Build(), networkCb);

            }

        }

        /// <summary>
        /// ResolveActivity with MatchDefaultOnly applies the same matching StartActivity uses for
        /// implicit intents, so a null result means StartActivity would throw
        /// ActivityNotFoundException.
        /// </summary>
        public bool ActivityExists(Intent intent)
        {
            PackageManager packageManager = Context.PackageManager;
            ResolveInfo resolveInfo = packageManager.ResolveActivity(intent, PackageInfoFlags.MatchDefaultOnly);
            return resolveInfo != null;
        }

        public void ShowAdvenceSetting()
        {

            // Opens the Wi-Fi IP settings screen by its raw action string; on devices where
            // nothing resolves that action, the method does nothing and the caller gets no signal.
            var intent = new Intent("android.settings.WIFI_IP_SETTINGS");
            if (ActivityExists(intent))
            {
                Context.StartActivity(intent);
            }


        }

        /// <summary>
        /// Connects to a network by SSID and returns a WifiResponse whose ErrorCode names the first
        /// step that failed; a netID below 1 matches on SSID alone, while a positive netID also
        /// requires the saved entry to have that id.
        /// </summary>
        public WifiResponse Connect(string ssid, int netID)
        {

            WifiResponse result = new WifiResponse();

            try
            {
                if (Manager.IsWifiEnabled)
                {
                    WifiConfiguration config = new WifiConfiguration
                    {
                        Ssid = $"\"{ssid}\"" // Please note the quotes. String should contain ssid in quotes
                    };
                    // Marks the config as open (no key management); it is used only when no saved
                    // entry matches, so a matched saved network keeps its own security settings.
                    config.AllowedKeyManagement.Set((int)KeyManagementType.None);

                    int networkId = -1;

                    // Example: with ssid Home and netID 0, the first saved entry whose Ssid is
                    // "Home" (quotes included) is chosen; with netID 7, only an entry that has
                    // both that Ssid and NetworkId 7 is chosen, and if there is none a new open
                    // entry is added even when other Home entries exist.
                    for (int i = 0; i < Manager.ConfiguredNetworks.Count; i++)
                    {
                        if (Manager.ConfiguredNetworks[i].Ssid != null && Manager.ConfiguredNetworks[i].Ssid == "\"" + ssid + "\"" && (netID < 1 || (netID > 0 && Manager.ConfiguredNetworks[i].NetworkId == netID)))
                        {
                            networkId = Manager.ConfiguredNetworks[i].NetworkId;
                            break;
                        }
                    }

                    // AddNetwork returns -1 when the platform rejects the config, and that case
                    // falls into the UnhandledException branch below.
                    if (networkId == -1)
                    {
                        networkId = Manager.AddNetwork(config);
                    }                        
                    
                    if (networkId != -1)
                    {
                        // The order is disconnect, then EnableNetwork with attemptConnect true,
                        // which also disables the other saved networks, then reconnect; each false
                        // return stops the chain with its own error code.
                        if (Manager.Disconnect())
                        {
                            if (Manager.EnableNetwork(networkId, true))
                            {

                                // Blocks the calling thread for one second between enabling and
                                // reconnecting.
                                System.Threading.Thread.Sleep(1000); //fix for request to network took too long
                                
                                if (!Manager.Reconnect())
                                {
                                    result.ErrorCode = WifiErrorCode.UnableToReconnect;
                                }
                            }
                            else
                            {
                                result.ErrorCode = WifiErrorCode.UnableToEnableNetwork;
                            }
                        }
                        else
                        {
                            result.ErrorCode = WifiErrorCode.UnableToDisconnect;
                        }
                    }
                    else
                    {
                        result.ErrorCode = WifiErrorCode.UnhandledException;
                    }
                }
                else
                {
                    // Wi-Fi being off is reported here as UnhandledException, not as the
                    // WifiIsDisabled code the other operations use.
                    result.ErrorCode = WifiErrorCode.UnhandledException;
                }

            }
            catch (Exception e)
            {

                // Exceptions raised by the platform calls become part of the response, so the
                // bridge still serializes a result instead of passing the exception up.
                result.ErrorMessage = e.Message;
                result.ErrorCode = WifiErrorCode.UnhandledException;
            }

            return result;
        }

        /// <summary>
        /// Drops only the current association; the saved network entries and the Wi-Fi radio state
        /// stay unchanged.
        /// </summary>
        public WifiResponse Disconnect()
        {

            WifiResponse result = new WifiResponse();

            try
            {
                if (Manager.IsWifiEnabled)
                {

                    if (!Manager.Disconnect())
                    {
                        result.ErrorCode = WifiErrorCode.UnableToDisconnect;
                    }

                }
                else
                {
                    result.ErrorCode = WifiErrorCode.WifiIsDisabled;
                }

            }
            catch (Exception e)
            {

                result.ErrorMessage = e.Message;
                result.ErrorCode = WifiErrorCode.UnhandledException;
            }

            return result;
        }

        /// <summary>
        /// Copies the current association into a ConnectionInfo; the SSID is passed on as the
        /// platform reports it, normally wrapped in double quotes, and the IP address is taken from
        /// DhcpInfo and converted by GetIPAddress.
        /// </summary>
        public WifiResponse GetConnectionInfo()
        {

            WifiResponse result = new WifiResponse();

            try
            {

                if (Manager.IsWifiEnabled)
                {

                    if(Manager.ConnectionInfo != null)
                    {

                        result.Data = new ConnectionInfo
                        {
                            BSSID = Manager.ConnectionInfo.BSSID,
                            Frequency = Manager.ConnectionInfo.Frequency,
                            IpAddress = GetIPAddress(Manager.DhcpInfo.IpAddress),
                            MacAddress = Manager.ConnectionInfo.MacAddress,
                            NetworkId = Manager.ConnectionInfo.NetworkId,
                            Rssi = Manager.ConnectionInfo.Rssi,
                            SSID = Manager.ConnectionInfo.SSID
                        };

                    }else
                    {
                        // NotConnected here only means the platform returned no connection info
                        // object.
                        result.ErrorCode = WifiErrorCode.NotConnected;
                    }
                }
                else
                {
                    result.ErrorCode = WifiErrorCode.WifiIsDisabled;
                }

            }
            catch (Exception e)
            {

                result.ErrorMessage = e.Message;
                result.ErrorCode = WifiErrorCode.UnhandledException;
            }

            return result;
        }

        /// <summary>
        /// Converts each DHCP-provided address from its int form into dotted text; a value that is
        /// not set is 0 and comes out as 0.0.0.0.
        /// </summary>
        public WifiResponse GetDhcpInfo()
        {

            WifiResponse result = new WifiResponse();

            try
            {

                if (Manager.IsWifiEnabled)
                {
                    
                    if (Manager.DhcpInfo != null)
                    {
                        result.Data = new DhcpInfo
                        {
                            Dns1 = GetIPAddress(Manager.DhcpInfo.Dns1),
                            Dns2 = GetIPAddress(Manager.DhcpInfo.Dns2),
                            Gateway = GetIPAddress(Manager.DhcpInfo.Gateway),
                            IpAddress = GetIPAddress(Manager.DhcpInfo.IpAddress),
                            Netmask = GetIPAddress(Manager.DhcpInfo.Netmask),
                            ServerAddress = GetIPAddress(Manager.DhcpInfo.ServerAddress),
                        };

                    }
                    else
                    {
                        result.ErrorCode = WifiErrorCode.NotConnected;
                    }

                }
                else
                {
                    result.ErrorCode = WifiErrorCode.WifiIsDisabled;
                }

            }
            catch (Exception e)
            {

                result.ErrorMessage = e.Message;
                result.ErrorCode = WifiErrorCode.UnhandledException;
            }

            return result;
        }

        private string GetIPAddress(int value)
        {
            return new System.Net.IPAddress(BitConverter.GetBytes(value)).ToString();
        }

        /// <summary>
        /// Removes the saved network with this id; a false return from the platform becomes
        /// UnableToRemoveNetwork.
        /// </summary>
        public WifiResponse RemoveNetwork(int netId)
        {

            WifiResponse result = new WifiResponse();

            try
            {

                if (Manager.IsWifiEnabled)
                {

                    if (!Manager.RemoveNetwork(netId))
                    {
                        result.ErrorCode = WifiErrorCode.UnableToRemoveNetwork;
                    }

                }
                else
                {
                    result.ErrorCode = WifiErrorCode.WifiIsDisabled;
                }

            }
            catch (Exception e)
            {

                result.ErrorMessage = e.Message;
                result.ErrorCode = WifiErrorCode.UnhandledException;
            }

            return result;

        }

        /// <summary>
        /// Returns right away with only a status; the network list arrives later through onReceive,
        /// when the scan-results broadcast reaches the receiver. It requires
        /// MainActivity.HasPermission to be true, which GeneratePermission sets.
        /// </summary>
        public WifiResponse Scan(Action<List<WifiNetwork>> onReceive)
        {

            WifiResponse result = new WifiResponse();

            try
            {

                MainActivity activity = Forms.Context as MainActivity;
                if (activity.HasPermission)
                {


                    if (Manager.IsWifiEnabled)
                    {

                        // The receiver registers itself before the scan starts, so the results
                        // broadcast cannot arrive unheard; if the scan does not start, no
                        // broadcast is expected and the receiver is removed at once.
                        WifiReceiver receiver = new WifiReceiver(this, onReceive);

                        //the startscan have limit only 4 times in 2 minutes
                        //when it limited it will throw the exception or just return false
                        if (!Manager.StartScan())
                        {
                            result.ErrorCode = WifiErrorCode.UnableToStartScan;
                            Context.UnregisterReceiver(receiver);
                        }

                    }
                    else
                    {
                        result.ErrorCode = WifiErrorCode.WifiIsDisabled;
                    }

                }
                else
                {
                    result.ErrorCode = WifiErrorCode.HasNoPermission;
                }

            }
            catch (Exception e)
            {
                result.ErrorCode = WifiErrorCode.UnhandledException;
                result.ErrorMessage = e.Message;
            }

            return result;
        }


        /// <summary>
        /// Only prompts: when the GPS provider is off it shows a dialog, and neither the current
        /// state nor the user's choice is reported back to the caller.
        /// </summary>
        public void GPSStatusCheck()
        {
            ContextWrapper context_wrap = new ContextWrapper(Forms.Context);
            LocationManager location = (LocationManager)context_wrap.GetSystemService(Context.LocationService);
            if (!location.IsProviderEnabled(LocationManager.GpsProvider))
            {
                buildAlertMessageNoGps();

            }
        }

        /// <summary>
        /// The dialog cannot be canceled, so the back key and taps outside it do not dismiss it and
        /// the user must pick Yes or No; it is built on MainActivity because a dialog needs an
        /// activity context.
        /// </summary>
        private void buildAlertMessageNoGps()
        {
            MainActivity activity = Forms.Context as MainActivity;
            var builder = new AlertDialog.Builder(activity);
            builder.SetMessage("Your GPS need to be enable to find your valve network nearby, do you want to enable it?")
                   .SetCancelable(false)
                   .SetPositiveButton("Yes", EnableGPS)
                   .SetNegativeButton("No", CancelEnableGPS);
            AlertDialog alert = builder.Create();
            alert.Show();
        }

        void EnableGPS(object sender, DialogClickEventArgs e)
        {

            // Opens the system location settings, where the user can turn GPS on; nothing in this
            // method checks the state again afterwards.
            Context.StartActivity(new Intent(Android.Provider.Settings.ActionLocationSourceSettings));
        }
        /// <summary>
        /// Choosing No only dismisses the dialog.
        /// </summary>
        void CancelEnableGPS(object sender, DialogClickEventArgs e)
        {

        }


        /// <summary>
        /// Asks MainActivity for permission only when it does not have it yet, waits synchronously
        /// on the returned task's Result, stores that outcome in HasPermission, and returns Data
        /// true whether or not the permission was granted.
        /// </summary>
        public WifiResponse GeneratePermission()
        {
            MainActivity activity = Forms.Context as MainActivity;
            if (!activity.HasPermission)
                activity.HasPermission = activity.askPermission().Result;

            
            return new WifiResponse {
            
                Data = true
            };
        }


        /// <summary>
        /// Reports whether poor-network avoidance is on, reading the watchdog setting from
        /// Settings.Global on API 17 and later and from Settings.Secure on API 15 and 16; below API
        /// 15 it returns false.
        /// </summary>
        public bool isPoorNetworkAvoidanceEnabled()
        {
            int DEFAULT = -1;  //undefined
            int ENABLED = 1;
            string WATCHDOG_ENABLE_SETTING = "wifi_watchdog_poor_network_test_enabled";
            string className = "android.net.wifi.WifiWatchdogStateMachine";
            string fieldName = "DEFAULT_POOR_NETWORK_AVOIDANCE_ENABLED";

            ContentResolver contentResolver = Context.ContentResolver;
            int settingVal;

            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1)
            {
                // Settings.Global not available until 17
                settingVal = Android.Provider.Settings.Global.GetInt(contentResolver, WATCHDOG_ENABLE_SETTING, DEFAULT);
            }
            else if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.IceCreamSandwichMr1)
            {
                settingVal = Android.Provider.Settings.Secure.GetInt(contentResolver,
                                                      WATCHDOG_ENABLE_SETTING,
                                                      DEFAULT);
            }
            else
            {
                return false;
            }

            // An explicit value decides the result: 1 gives true, 0 gives false, and -1 (unset)
            // falls through to the platform default below.
            if (settingVal != DEFAULT)
                return (settingVal == ENABLED);

            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1)
            {

                try
                {
                    // When the setting is unset on API 17 and later, the hidden static default
                    // field is read by reflection; the four listed Java exceptions give false, and
                    // any other exception reaches the caller.
                    Java.Lang.Class cls = Java.Lang.Class.ForName(className);
                    Java.Lang.Reflect.Field field = cls.GetField(fieldName);

                    if (!field.Accessible)
                        field.Accessible = true;

                    return field.GetBoolean(field.Accessible);
                }
                catch (Java.Lang.ClassNotFoundException)
                {
                    return false;
                }
                catch (Java.Lang.NoSuchFieldException)
                {
                    return false;
                }
                catch (Java.Lang.IllegalAccessException)
                {
                    return false;
                }
                catch (Java.Lang.IllegalArgumentException)
                {
                    return false;
                }

            }
            else
            {
                return true; // on API <= 16 (JELLE_BEAN) if not configured explicitly we can assume the default for watchdog is true (avoid-poor-connection enabled)
            }

        }

        /// <summary>
        /// One-shot receiver: it registers itself for scan-results broadcasts in its constructor
        /// and unregisters after handing the first delivery to its callback.
        /// </summary>
        private class WifiReceiver : BroadcastReceiver
        {
            public Action<List<WifiNetwork>> OnReceiveCallback { get; private set; }

            public WifiReceiver(Wifi wifi,Action<List<WifiNetwork>> onReceiveCallback)
            {

                wifi.Context.RegisterReceiver(this, new IntentFilter(WifiManager.ScanResultsAvailableAction));
                
                OnReceiveCallback = onReceiveCallback;
                Wifi = wifi;

            }

            public override void OnReceive(Context context, Intent intent)
            {

                // The platform's current SSID is quoted, while ScanResult SSIDs are not, so quotes
                // are added to each group key before comparing.
                string currentSsid = Wifi.Manager.ConnectionInfo.SSID;

                // Example: two access points named Lab at -70 and -55 dBm become one entry with
                // Level -55, the Capabilities of whichever came first, and Active true when the
                // device is currently on "Lab".
                var networks = Wifi.Manager.ScanResults
                            .GroupBy(r => r.Ssid)
                            .Select(r => new WifiNetwork() {

                                Active = "\"" + r.Key + "\"" == currentSsid,                   
                                Capabilities = r.First().Capabilities,
                                Level = r.Max(l => l.Level),
                                SSID = r.First().Ssid
                            })
                            .ToList();

                // In WifiBridge this callback pushes the list into the page through
                // HybridWebViewRenderer.InvokeCallback.
                OnReceiveCallback(networks);

                Wifi.Context.UnregisterReceiver(this);

            }

            public Wifi Wifi { get; private set; }
        }

    }
}
