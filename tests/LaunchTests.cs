/*
 * Drives the app from its launcher icon through the splash, then to the portal page or to the
 * offline warning and its Retry button. Launcher.Start is shared by the other test classes: it
 * applies the settings before Launch, so the app's first activity already sees them, and then
 * waits out the splash.
 */
using System;
using AndroidHost;
using ValveFentaVik;
using ValveFentaVik.Droid;
using Xunit;

// The phone, and Forms behind it, is one per process: tests run one at a time, each on a fresh phone.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValveFentaVik.Tests
{
    static class Launcher
    {
        /// <summary>Sets up a fresh phone, launches the app through its main launcher and lets the splash pass.</summary>
        public static Phone Start(Action<Phone> settings = null)
        {
            var phone = new Phone();
            settings?.Invoke(phone);
            phone.Launch(typeof(SplashScreen).Assembly);
            // One second is the least wait that gets past the splash: the first test still finds
            // the splash on top at 999 ms and the main activity at 1000.
            phone.Wait(1000);
            return phone;
        }
    }

    public class LaunchTests
    {
        const string Retry = "Retry / Réessayer";

        [Fact]
        public void OnlineLaunchOpensThePortalAfterTheSplash()
        {
            var phone = new Phone();
            phone.Launch(typeof(SplashScreen).Assembly);
            phone.Wait(999);
            var splash = Assert.IsType<SplashScreen>(phone.Top);

            phone.Wait(1);
            var main = Assert.IsType<MainActivity>(phone.Top);
            Assert.True(splash.IsFinishing);
            Assert.Equal("https://waterleakprotection.example/", main.Url);
            Assert.IsType<MainPage>(phone.Page);
            Assert.Same(main.webView, phone.WebView);
            Assert.True(phone.WebView.Settings.JavaScriptEnabled);
            Assert.True(phone.WebView.Settings.DomStorageEnabled);
            Assert.IsType<WifiBridge>(phone.WebView.Interfaces["wifiBridge"]);
            Assert.Equal(main.Url, phone.WebView.Url);
        }

        [Fact]
        public void OfflineLaunchShowsTheWarningAndRetryKeepsThePortalOnceOnline()
        {
            var phone = Launcher.Start(p => p.Online = false);
            Assert.IsType<NoWifi>(phone.Page);
            Assert.Contains("Please check if your Internet connection is working, then press \"Retry\"", phone.Labels);
            Assert.Contains("Veuillez vérifier que votre connexion Internet fonctionne, puis appuyez sur « Réessayer »", phone.Labels);

            phone.Tap(Retry);
            Assert.IsType<NoWifi>(phone.Page);
            // While offline, Retry keeps the warning and leaves the main activity without a web
            // view, so no portal was built behind it.
            Assert.Null(((MainActivity)phone.Top).webView);

            phone.Online = true;
            phone.Tap(Retry);
            // Tap only runs actions already due; this wait also runs any that the second Retry
            // posted with a delay of up to 1000 ms.
            phone.Wait(1000);
            Assert.IsType<MainPage>(phone.Page);
            Assert.Equal("https://waterleakprotection.example/", phone.WebView.Url);
        }
    }
}
