/*
 * Shows the splash-themed launcher activity, then posts a one-second delayed Runnable that starts
 * MainActivity; NoHistory removes the splash from the back stack, so pressing back from
 * MainActivity does not return to it.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace ValveFentaVik.Droid
{
    [Activity(Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = true)]
    public class SplashScreen : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var r = new Java.Lang.Runnable(() =>
            {
                var intent = new Intent(this, typeof(MainActivity));
                StartActivity(intent);
            });

            new Handler().PostDelayed(r, 1000); // delay for 1s
        }
    }
}
