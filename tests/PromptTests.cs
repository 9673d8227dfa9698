/*
 * Sets up each phone in Launcher.Start's callback so the setting holds from launch, acts through
 * Call, Tap, Back or Wait, and then checks what the phone recorded: the top dialog, the screens
 * opened, the toasts and the permission requests. The phone appends to PermissionRequests only
 * when it really asks the user, so an empty list proves that no request was made.
 */
using System.Linq;
using AndroidHost;
using ValveFentaVik.Droid;
using Xunit;

namespace ValveFentaVik.Tests
{
    /// <summary>The location permission, the GPS and write-settings prompts, Back, and the Wi-Fi helpers.</summary>
    public class PromptTests
    {
        const string Location = "android.permission.ACCESS_COARSE_LOCATION";
        const string Denied = "A granted permission to access your device \"Location\" is required. As you denied it, the App will close.";

        /// <summary>
        /// Returns the bridge's raw JSON answer; these tests only search it as text.
        /// </summary>
        static string Call(Phone phone, string method) => phone.Call("wifiBridge", method);

        static MainActivity Main(Phone phone) => (MainActivity)phone.Top;

        [Fact]
        public void GeneratePermissionAsksAndTheGrantLetsTheScanRun()
        {
            var phone = Launcher.Start();
            Assert.Contains("\"Data\":true", Call(phone, "generatepermission"));
            Assert.Equal(new[] { Location + ": Grant" }, phone.PermissionRequests);
            Assert.True(Main(phone).HasPermission);
            Assert.Contains("\"ErrorCode\":0", Call(phone, "scan"));
        }

        [Fact]
        public void GeneratePermissionWhenAlreadyGrantedAsksNothing()
        {
            var phone = Launcher.Start(p => p.LocationGranted = true);
            Call(phone, "generatepermission");
            Assert.True(Main(phone).HasPermission);
            Assert.Empty(phone.PermissionRequests);
        }

        [Fact]
        public void AfterADenialTheRationaleComesFirstAndItsOkMakesTheRequest()
        {
            // A past denial without never-ask-again makes the rationale due, so the app explains
            // itself in a dialog and holds the request back until OK.
            var phone = Launcher.Start(p => p.LocationDeniedBefore = true);
            Call(phone, "generatepermission");
            Assert.Equal("Permission to access Device's Location", phone.Dialog.Title);
            Assert.Equal(17301659, phone.Dialog.Icon);
            Assert.Empty(phone.PermissionRequests);

            // NextAnswer is still Grant, so the one request made on OK grants the permission.
            phone.Tap("OK");
            Assert.Single(phone.PermissionRequests);
            Assert.True(Main(phone).HasPermission);
        }

        [Theory]
        [InlineData(PermissionAnswer.Deny, false)]
        [InlineData(PermissionAnswer.DenyAndNeverAskAgain, true)]
        public void ADenialWarnsAndItsOkClosesTheApp(PermissionAnswer answer, bool settingsHint)
        {
            var phone = Launcher.Start(p => p.NextAnswer = answer);
            Call(phone, "generatepermission");
            Assert.False(Main(phone).HasPermission);
            Assert.Equal("Access Location's Deny", phone.Dialog.Title);
            Assert.StartsWith(Denied, phone.Dialog.Message);
            // Only the never-ask-again answer adds the hint on giving the permission back; a plain
            // denial gives the warning alone.
            Assert.Equal(settingsHint, phone.Dialog.Message.Contains("To give back permission"));

            phone.Tap("OK");
            // OK finishes the last activity, which Closed reports as an empty activity stack.
            Assert.True(phone.Closed);
        }

        [Fact]
        public void GpsOffAsksAndYesOpensTheLocationSettings()
        {
            var phone = Launcher.Start(p => p.GpsEnabled = false);
            Call(phone, "gpsstatuscheck");
            Assert.Equal(new[] { "Yes", "No" }, phone.Dialog.Labels);
            phone.Tap("Yes");
            Assert.Equal(new[] { "android.settings.LOCATION_SOURCE_SETTINGS" }, phone.Screens);
        }

        [Fact]
        public void GpsPromptsNoOpensNothingAndGpsOnAsksNothing()
        {
            var phone = Launcher.Start(p => p.GpsEnabled = false);
            Call(phone, "gpsstatuscheck");
            phone.Tap("No");
            Assert.Null(phone.Dialog);
            Assert.Empty(phone.Screens);

            phone.GpsEnabled = true;
            Call(phone, "gpsstatuscheck");
            Assert.Null(phone.Dialog);
        }

        [Fact]
        public void OnAndroid60TheWriteSettingsPromptOpensTheAppsScreen()
        {
            // The write-settings prompt comes up at launch with no call from the page; the theory
            // below shows that it needs Release to be exactly "6.0" and CanWriteSettings to be
            // false.
            var phone = Launcher.Start(p => p.Release = "6.0");
            Assert.StartsWith("Water leak protection app requires “Write Settings” permission", phone.Dialog.Message);
            phone.Tap("OK");
            // The screen line joins the intent's action, its package: data and the request code it
            // was started with.
            Assert.Equal(new[] { "android.settings.action.MANAGE_WRITE_SETTINGS package:ValveFentaVik.Droid (request 200)" }, phone.Screens);
        }

        [Theory]
        [InlineData("6.0.1", false)]
        [InlineData("6.0", true)]
        public void NoWriteSettingsPromptOnOtherReleasesOrWhenAllowed(string release, bool canWrite)
        {
            var phone = Launcher.Start(p => (p.Release, p.CanWriteSettings) = (release, canWrite));
            Assert.Null(phone.Dialog);
        }

        [Fact]
        public void BackGoesThroughTheHistoryThenTwiceWithinTwoSecondsCloses()
        {
            var phone = Launcher.Start();
            // Loading a second address gives the web view a history, so the first Back goes back a
            // page instead of arming the exit.
            phone.WebView.LoadUrl("https://waterleakprotection.example/valve");
            phone.Back();
            Assert.Equal("https://waterleakprotection.example/", phone.WebView.Url);
            Assert.Empty(phone.Toasts);

            phone.Back();
            Assert.Equal(new[] { "Please click BACK again to exit" }, phone.Toasts);
            // 1999 ms after the toast is still inside the window; the next test shows that 2000 ms
            // is not.
            phone.Wait(1999);
            phone.Back();
            Assert.True(phone.Closed);
        }

        [Fact]
        public void ALateSecondBackCountsAsAFirstPress()
        {
            var phone = Launcher.Start();
            phone.Back();
            phone.Wait(2000);
            phone.Back();
            // A second toast means that the late press armed the exit again rather than closing
            // the app.
            Assert.Equal(2, phone.Toasts.Count);
            Assert.False(phone.Closed);
        }

        [Fact]
        public void BackOnTheOfflinePageArmsTheExit()
        {
            var phone = Launcher.Start(p => p.Online = false);
            // With no web view on the offline page, the first Back arms the exit straight away.
            phone.Back();
            Assert.Single(phone.Toasts);
            phone.Back();
            Assert.True(phone.Closed);
        }

        [Fact]
        public void ShowAdvenceSettingOpensTheWifiIpSettingsWhereThePhoneHasThem()
        {
            var phone = Launcher.Start();
            var wifi = new Wifi(phone.Top);
            wifi.ShowAdvenceSetting();
            Assert.Equal(new[] { "android.settings.WIFI_IP_SETTINGS" }, phone.Screens);

            phone.SettingsScreens.Remove("android.settings.WIFI_IP_SETTINGS");
            wifi.ShowAdvenceSetting();
            // Once the phone lacks that screen, the second call opens nothing, and Screens keeps
            // its one earlier entry.
            Assert.Single(phone.Screens);
        }

        /// <summary>
        /// The rows trace the rule: on SDK 28 a global 1 gives true and no setting gives false; on
        /// SDK 16 a secure 0 gives false and no setting gives true; on SDK 14 the answer stays
        /// false even with 1 in both tables.
        /// </summary>
        [Theory]
        [InlineData(28, 1, null, true)]
        [InlineData(28, null, null, false)]
        [InlineData(16, null, 0, false)]
        [InlineData(16, null, null, true)]
        [InlineData(14, 1, 1, false)]
        public void PoorNetworkAvoidanceReadsTheWatchdogSettingOrTheDefaultBySdk(int sdk, int? global, int? secure, bool enabled)
        {
            const string Watchdog = "wifi_watchdog_poor_network_test_enabled";
            var phone = Launcher.Start(p => p.Sdk = sdk);
            if (global != null)
                phone.GlobalSettings[Watchdog] = global.Value;
            if (secure != null)
                phone.SecureSettings[Watchdog] = secure.Value;
            Assert.Equal(enabled, new Wifi(phone.Top).isPoorNetworkAvoidanceEnabled());
        }
    }
}
