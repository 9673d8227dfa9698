/*
 * Calls wifiBridge the way the portal's script does, through Phone.Call, and parses each JSON
 * answer into a JObject to read its ErrorCode, Success and Data. Access points are put in range
 * before launch, and the WifiManager taken from the top activity shows what a call changed. Scan
 * is the one call whose data arrives apart from its answer, as a script run in the web view.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Net.Wifi;
using AndroidHost;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ValveFentaVik.Tests
{
    /// <summary>The portal page's Wi-Fi calls through wifiBridge, as its JavaScript makes them.</summary>
    public class WifiTests
    {
        /// <summary>
        /// Two access points of one SSID with different BSSIDs and levels let the tests see which
        /// one is picked; the lease fields feed the DHCP and connection checks.
        /// </summary>
        static AccessPoint Valve(string bssid, int level) => new AccessPoint
        {
            SSID = "Valve-01", BSSID = bssid, Level = level, Frequency = 2437,
            IpAddress = "192.168.4.2", Gateway = "192.168.4.1", ServerAddress = "192.168.4.1", Dns1 = "192.168.4.1"
        };

        /// <summary>
        /// Its WPA2 capabilities make it a secured network, which connect refuses with code 5.
        /// </summary>
        static AccessPoint Locked => new AccessPoint { SSID = "Home", BSSID = "aa:bb:cc:00:00:03", Level = -60, Capabilities = "[WPA2-PSK-CCMP][ESS]" };

        static Phone Start(params AccessPoint[] accessPoints) => Launcher.Start(p => p.AccessPoints.AddRange(accessPoints));

        static JObject Call(Phone phone, string method, params object[] args) => JObject.Parse(phone.Call("wifiBridge", method, args));

        static int Code(Phone phone, string method, params object[] args) => (int)Call(phone, method, args)["ErrorCode"];

        static WifiManager Wifi(Phone phone) => (WifiManager)phone.Top.GetSystemService(Context.WifiService);

        [Fact]
        public void ScanAnswersAtOnceThenGivesThePageOneNetworkPerSsid()
        {
            var phone = Start(Valve("aa:bb:cc:00:00:02", -70), Valve("aa:bb:cc:00:00:01", -40), Locked);
            // Granting directly means generatepermission finds the permission already held, with
            // no request made.
            phone.LocationGranted = true;
            Call(phone, "generatepermission");
            Call(phone, "connect", "Valve-01", 0);

            var answer = Call(phone, "scan");
            Assert.True((bool)answer["Success"]);
            // The two Valve-01 points merge into one entry that carries the stronger level, -40,
            // and Active true for the SSID joined just before, while Home keeps Active false; the
            // script hands the list to the page's callback under the Id from the immediate answer.
            Assert.Equal($"wifi.invokeCallback('{answer["Id"]}', JSON.parse('[" +
                "{\"Active\":true,\"Capabilities\":\"[ESS]\",\"Level\":-40,\"SSID\":\"Valve-01\"}," +
                "{\"Active\":false,\"Capabilities\":\"[WPA2-PSK-CCMP][ESS]\",\"Level\":-60,\"SSID\":\"Home\"}]'))", phone.WebView.Scripts.Single());
        }

        [Fact]
        public void ScanIsRefusedWithoutPermissionWithWifiOffAndPastTheScanLimit()
        {
            var phone = Start(Locked);
            // Code 8 comes before any grant, with Wi-Fi on.
            Assert.Equal(8, Code(phone, "scan"));

            phone.LocationGranted = true;
            Call(phone, "generatepermission");
            phone.WifiEnabled = false;
            Assert.Equal(1, Code(phone, "scan"));

            phone.WifiEnabled = true;
            // No Wait runs between the calls, so virtual time stands still: four scans succeed and
            // the fifth in a row is refused with code 2.
            Assert.Equal(new[] { 0, 0, 0, 0, 2 }, Enumerable.Range(0, 5).Select(_ => Code(phone, "scan")));
        }

        [Fact]
        public void ScanEscapesQuotesAndLineBreaksInSsidsForThePageScript()
        {
            var phone = Start(new AccessPoint { SSID = "it's \"a\"\nb", BSSID = "aa:bb:cc:00:00:04", Level = -50 });
            phone.LocationGranted = true;
            Call(phone, "generatepermission");
            Call(phone, "scan");
            // The SSID goes through JSON escaping, which turns each quote into \" and the line
            // break into \n, and then into the single-quoted script string, which escapes the
            // apostrophe and doubles each backslash.
            Assert.Contains("\"SSID\":\"it\\'s \\\\\"a\\\\\"\\\\nb\"", phone.WebView.Scripts.Single());
        }

        [Fact]
        public void ConnectJoinsTheSsidAndReusesItsConfiguredNetwork()
        {
            var phone = Start(Valve("aa:bb:cc:00:00:02", -70), Valve("aa:bb:cc:00:00:01", -40));
            Assert.True((bool)Call(phone, "connect", "Valve-01", 0)["Success"]);
            // ConnectionInfo wraps the SSID in quotes, and the BSSID joined is that of the
            // stronger -40 point.
            Assert.Equal("\"Valve-01\"", Wifi(phone).ConnectionInfo.SSID);
            Assert.Equal("aa:bb:cc:00:00:01", Wifi(phone).ConnectionInfo.BSSID);

            Call(phone, "connect", "Valve-01", 0);
            // Connecting again to the same SSID reuses its saved configuration instead of adding
            // one.
            Assert.Single(Wifi(phone).ConfiguredNetworks);

            // An id that no network of that SSID has adds an open network; the id it got is then reused.
            Call(phone, "connect", "Valve-01", 7);
            int added = Wifi(phone).ConnectionInfo.NetworkId;
            Call(phone, "connect", "Valve-01", added);
            Assert.Equal(2, Wifi(phone).ConfiguredNetworks.Count);
            Assert.Equal(added, Wifi(phone).ConnectionInfo.NetworkId);
            // The first saved network has id 0, so the added one must differ from it.
            Assert.True(added > 0);
        }

        [Fact]
        public void ConnectFailsOutOfRangeOnASecuredNetworkAndWithWifiOff()
        {
            var phone = Start(Locked);
            Assert.Equal(4, Code(phone, "connect", "Valve-01", 0));
            Assert.Equal(5, Code(phone, "connect", "Home", 0));
            phone.WifiEnabled = false;
            // With Wi-Fi off, connect answers 999, not the code 1 that the other calls give.
            Assert.Equal(999, Code(phone, "connect", "Home", 0));
        }

        [Fact]
        public void DisconnectLeavesTheNetwork()
        {
            var phone = Start(Valve("aa:bb:cc:00:00:01", -40));
            Call(phone, "connect", "Valve-01", 0);
            Assert.True((bool)Call(phone, "disconnect")["Success"]);
            Assert.Equal("<unknown ssid>", (string)Call(phone, "getConnectionInfo")["Data"]["SSID"]);
        }

        [Fact]
        public void ConnectionInfoDescribesTheAccessPointJoinedAfterAGarbageCollectionToo()
        {
            var phone = Start(Valve("aa:bb:cc:00:00:01", -40));
            Call(phone, "connect", "Valve-01", 0);
            // A full collection, with finalizers run, comes between connect and the read, and the
            // details must come back unchanged.
            GC.Collect();
            GC.WaitForPendingFinalizers();

            var info = Call(phone, "getConnectionInfo")["Data"];
            Assert.Equal("\"Valve-01\"", (string)info["SSID"]);
            Assert.Equal("aa:bb:cc:00:00:01", (string)info["BSSID"]);
            // Frequency and Rssi come from the access point joined: 2437 as set by Valve instead
            // of the default 2412, and its level of -40.
            Assert.Equal(2437, (int)info["Frequency"]);
            Assert.Equal(-40, (int)info["Rssi"]);
            Assert.Equal(0, (int)info["NetworkId"]);
            Assert.Equal("192.168.4.2", (string)info["IpAddress"]);
        }

        [Fact]
        public void DhcpInfoGivesTheLeaseAsDottedAddresses()
        {
            var phone = Start(Valve("aa:bb:cc:00:00:01", -40));
            Call(phone, "connect", "Valve-01", 0);
            var lease = Call(phone, "getDhcpInfo")["Data"];
            Assert.Equal(
                new[] { "192.168.4.1", "0.0.0.0", "192.168.4.1", "192.168.4.2", "255.255.255.0", "192.168.4.1" },
                new[] { "Dns1", "Dns2", "Gateway", "IpAddress", "Netmask", "ServerAddress" }.Select(name => (string)lease[name]));
        }

        [Fact]
        public void RemoveNetworkForgetsItAndFailsForAnIdNotThere()
        {
            var phone = Start(Valve("aa:bb:cc:00:00:01", -40));
            Call(phone, "connect", "Valve-01", 0);
            Assert.Equal(0, Code(phone, "removeNetwork", 0));
            Assert.Empty(Wifi(phone).ConfiguredNetworks);
            // Removing id 0 a second time finds nothing and answers code 7.
            Assert.Equal(7, Code(phone, "removeNetwork", 0));
        }

        [Fact]
        public void WifiCallsAnswerWifiIsDisabledWhenWifiIsOff()
        {
            var phone = Launcher.Start(p => p.WifiEnabled = false);
            Assert.Equal(new[] { 1, 1, 1, 1 },
                new[] { Code(phone, "disconnect"), Code(phone, "getConnectionInfo"), Code(phone, "getDhcpInfo"), Code(phone, "removeNetwork", 0) });
        }

        [Theory]
        [InlineData(23, true)]
        [InlineData(22, false)]
        public void TheProcessIsBoundToTheWifiNetworkFromSdk23(int sdk, bool bound)
        {
            var phone = Launcher.Start(p =>
            {
                p.Sdk = sdk;
                p.AccessPoints.Add(Valve("aa:bb:cc:00:00:01", -40));
            });
            Call(phone, "connect", "Valve-01", 0);
            // From SDK 23 the process is bound to the joined network, whose string is its network
            // id; on SDK 22 nothing is bound.
            Assert.Equal(bound ? Wifi(phone).ConnectionInfo.NetworkId.ToString() : null, phone.BoundNetwork?.ToString());
        }
    }
}
