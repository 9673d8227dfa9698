// Stand-in for Android's connectivity and Wi-Fi services (Android.Net, Android.Net.Wifi): the radio is
// AndroidHost.Phone's access points; configured networks, the connection and the scans live here.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using AndroidHost;

namespace Android.Net
{
    public class Uri
    {
        readonly string text;

        Uri(string text) => this.text = text;

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => text;
    }

    public class NetworkInfo
    {
        public bool IsConnectedOrConnecting => true;
    }

    public class Network : Java.Lang.Object
    {
        internal Network(int netId) => NetId = netId;

        internal int NetId { get; }

        public override string ToString() => NetId.ToString();
    }

    public enum TransportType { Cellular = 0, Wifi = 1 }

    public class NetworkRequest
    {
        internal List<TransportType> Transports { get; } = new List<TransportType>();

        public class Builder
        {
            readonly NetworkRequest request = new NetworkRequest();

            public Builder AddTransportType(TransportType transportType)
            {
                request.Transports.Add(transportType);
                return this;
            }

            public NetworkRequest Build() => request;
        }
    }

    public class DhcpInfo
    {
        public int Dns1, Dns2, Gateway, IpAddress, Netmask, ServerAddress;
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        readonly List<NetworkCallback> wifiCallbacks = new List<NetworkCallback>();

        /// <summary>Null when the phone is offline.</summary>
        public NetworkInfo ActiveNetworkInfo => Phone.Current.Online ? new NetworkInfo() : null;

        internal Network Bound { get; private set; }

        public bool BindProcessToNetwork(Network network)
        {
            Bound = network;
            return true;
        }

        /// <summary>A Wi-Fi request is answered once Wi-Fi is connected, and again at each connection.</summary>
        public void RequestNetwork(NetworkRequest request, NetworkCallback networkCallback)
        {
            // Requests without the Wi-Fi transport are dropped and never answered here, whereas
            // Android would match them to a cellular or other network.
            if (!request.Transports.Contains(TransportType.Wifi))
                return;
            wifiCallbacks.Add(networkCallback);
            if (Phone.Current.Wifi.Connected != null)
                Available(networkCallback, Phone.Current.Wifi.ConnectedNetwork);
        }

        internal void WifiConnected(Network network) => wifiCallbacks.ForEach(callback => Available(callback, network));

        static void Available(NetworkCallback callback, Network network) => Phone.Current.Post(() => callback.OnAvailable(network), 0);

        public class NetworkCallback : Java.Lang.Object
        {
            public virtual void OnAvailable(Network network)
            {
            }
        }
    }
}

namespace Android.Net.Wifi
{
    public enum KeyManagementType { None = 0 }

    public class WifiConfiguration
    {
        public string Ssid { get; set; }
        public int NetworkId { get; internal set; } = -1;
        public Java.Util.BitSet AllowedKeyManagement { get; } = new Java.Util.BitSet();
    }

    public class WifiInfo
    {
        public string SSID { get; internal set; } = "<unknown ssid>";
        public string BSSID { get; internal set; }
        public int Frequency { get; internal set; } = -1;
        public string MacAddress => "02:00:00:00:00:00";
        public int NetworkId { get; internal set; } = -1;
        public int Rssi { get; internal set; } = -127;
    }

    public class ScanResult
    {
        internal ScanResult(AccessPoint accessPoint)
        {
            Ssid = accessPoint.SSID;
            Capabilities = accessPoint.Capabilities;
            Level = accessPoint.Level;
        }

        public string Ssid { get; }
        public string Capabilities { get; }
        public int Level { get; }
    }

    public class WifiManager : Java.Lang.Object
    {
        public const string ScanResultsAvailableAction = "android.net.wifi.SCAN_RESULTS";
        readonly List<WifiConfiguration> configured = new List<WifiConfiguration>();
        readonly List<long> scans = new List<long>();
        int nextNetworkId;
        WifiConfiguration selected;

        internal AccessPoint Connected { get; private set; }
        internal Network ConnectedNetwork => new Network(selected.NetworkId);
        static Phone Phone => Phone.Current;

        public bool IsWifiEnabled => Phone.WifiEnabled;
        public IList<WifiConfiguration> ConfiguredNetworks => configured.ToList();
        /// <summary>
        /// Every access point on the phone is listed whether or not a scan has run, unlike Android,
        /// which returns the results of the last scan.
        /// </summary>
        public IList<ScanResult> ScanResults => Phone.WifiEnabled ? Phone.AccessPoints.Select(ap => new ScanResult(ap)).ToList() : new List<ScanResult>();

        /// <summary>Android gives the SSID in double quotes.</summary>
        public WifiInfo ConnectionInfo => Connected == null ? new WifiInfo() : new WifiInfo
        {
            SSID = "\"" + Connected.SSID + "\"",
            BSSID = Connected.BSSID,
            Frequency = Connected.Frequency,
            NetworkId = selected.NetworkId,
            Rssi = Connected.Level
        };

        /// <summary>The lease's addresses as ints in Android's byte order, zero when not connected.</summary>
        public DhcpInfo DhcpInfo => Connected == null ? new DhcpInfo() : new DhcpInfo
        {
            Dns1 = Address(Connected.Dns1),
            Dns2 = Address(Connected.Dns2),
            Gateway = Address(Connected.Gateway),
            IpAddress = Address(Connected.IpAddress),
            Netmask = Address(Connected.Netmask),
            ServerAddress = Address(Connected.ServerAddress)
        };

        static int Address(string dotted) => BitConverter.ToInt32(System.Net.IPAddress.Parse(dotted).GetAddressBytes(), 0);

        public int AddNetwork(WifiConfiguration config)
        {
            if (!Phone.WifiEnabled)
                return -1;
            config.NetworkId = nextNetworkId++;
            configured.Add(config);
            return config.NetworkId;
        }

        public bool RemoveNetwork(int netId)
        {
            if (!Phone.WifiEnabled || configured.RemoveAll(c => c.NetworkId == netId) == 0)
                return false;
            if (selected?.NetworkId == netId)
                (selected, Connected) = (null, null);
            return true;
        }

        /// <summary>Selects a configured network whose SSID is in range and, with attemptConnect, tries to join it.</summary>
        public bool EnableNetwork(int netId, bool attemptConnect)
        {
            var config = configured.FirstOrDefault(c => c.NetworkId == netId);
            // Unlike Android, enabling also fails here when no access point with the configured
            // SSID is present.
            if (!Phone.WifiEnabled || !InRange(config).Any())
                return false;
            selected = config;
            if (attemptConnect)
                Join();
            return true;
        }

        public bool Disconnect()
        {
            if (!Phone.WifiEnabled)
                return false;
            Connected = null;
            return true;
        }

        public bool Reconnect() => Phone.WifiEnabled && (Connected != null || Join());

        /// <summary>Joins the strongest access point of the selected SSID; an open configuration can't join a secured one.</summary>
        bool Join()
        {
            var accessPoint = InRange(selected).FirstOrDefault();
            if (accessPoint == null || (selected.AllowedKeyManagement.Get((int)KeyManagementType.None) && new[] { "WEP", "PSK", "EAP" }.Any(accessPoint.Capabilities.Contains)))
                return false;
            Connected = accessPoint;
            Phone.Connectivity.WifiConnected(ConnectedNetwork);
            return true;
        }

        IEnumerable<AccessPoint> InRange(WifiConfiguration config) =>
            Phone.AccessPoints.Where(ap => config != null && "\"" + ap.SSID + "\"" == config.Ssid).OrderByDescending(ap => ap.Level);

        /// <summary>Refused when Wi-Fi is off and after 4 scans in 2 minutes; else the results are broadcast.</summary>
        public bool StartScan()
        {
            scans.RemoveAll(time => time <= Phone.Now - 120000);
            // This limit applies at every Sdk here, while Android throttles scans this way only
            // from version 9.
            if (!Phone.WifiEnabled || scans.Count >= 4)
                return false;
            scans.Add(Phone.Now);
            Phone.Post(() => Phone.Broadcast(new Intent(ScanResultsAvailableAction)), 0);
            return true;
        }
    }
}

namespace Java.Util
{
    public class BitSet : Java.Lang.Object
    {
        long bits;

        /// <summary>
        /// Only indices 0 to 63 fit here, because C# masks the shift count, so index 64 sets bit 0.
        /// Java's BitSet instead grows, and throws on a negative index.
        /// </summary>
        public void Set(int bitIndex) => bits |= 1L << bitIndex;

        internal bool Get(int bitIndex) => (bits & (1L << bitIndex)) != 0;
    }
}
