/*
 * Android entry activity for a Xamarin.Forms app: OnCreate reads a startup address from a bundled
 * asset, initialises Forms, and on Android 6.0 may prompt for the "Write Settings" permission
 * before loading App with a one-time connectivity flag. Location permission uses the runtime flow:
 * askPermission may show a rationale dialog, the system answers in OnRequestPermissionsResult, and
 * a denial leads to a dialog whose OK closes the activity. Further dialogs offer to open GPS
 * settings, and Back first navigates the exposed webView before requiring a second press within
 * two seconds to exit.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Locations;
using Android.Provider;
using Android.Net;
using System.Threading.Tasks;
using System.IO;
using Android;
using Android.Support.V4.Content;
using Android.Support.V4.App;
using Android.Webkit;
using Forms = Xamarin.Forms.Forms;

namespace ValveFentaVik.Droid
{
    /// <summary>
    /// Because orientation and screen-size changes are declared as handled, rotation does not
    /// recreate the activity, so OnCreate does not run again and open dialogs stay up.
    /// </summary>
    [Activity(Theme = "@style/MainTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsApplicationActivity
    {
        /// <summary>
        /// True for two seconds after a Back press that had nowhere to navigate; a second Back
        /// inside that window exits.
        /// </summary>
        private bool doubleBackPressOnce = false;
        /// <summary>
        /// Holds a single entry, so only index 0 (Location.coarse) is valid; the same array is also
        /// passed whole to RequestPermissions.
        /// </summary>
        private readonly string[] PermissionsLocation =
        {
            Manifest.Permission.AccessCoarseLocation
        };
        private readonly string[] PermissionsWriteSettings =
        {
            Manifest.Permission.WriteSettings
        };

        /// <summary>
        /// Values are used as array indexes; coarse = 0 lines up with the only entry in
        /// PermissionsLocation.
        /// </summary>
        public enum Location
        {
            coarse=0,
            fine=1,
            writeSetting=2
        }
       
        public WebView webView { get; set; }
        /// <summary>
        /// Set only in OnRequestPermissionsResult for request code 1, so it stays false until the
        /// user has answered a request.
        /// </summary>
        public bool HasPermission { get; set; }
        public string Url { get; set; }


        protected override void OnCreate(Bundle bundle)
        {
            // The address is read from the bundled asset before anything else, so Url is already
            // set when the Forms app is created.
            using (var reader = new StreamReader(Assets.Open("url.txt")))
                Url = reader.ReadToEnd();

            // base.OnCreate and Forms.Init must run before FirstCheck, because FirstCheck builds
            // its dialog from Forms.Context.
            base.OnCreate(bundle);

            global::Xamarin.Forms.Forms.Init(this, bundle);

            FirstCheck();

            // Connectivity is sampled once here, so App gets a startup snapshot rather than a live
            // value.
            LoadApplication(new App(InternetAvailable()));
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        public void FirstCheck()
        {

            // Exact string comparison: a device reporting "6.0" is checked, while "6.0.1" or "7.0"
            // skips the prompt entirely.
            if (Android.OS.Build.VERSION.Release == "6.0")
            {
                if (!(Settings.System.CanWrite(Forms.Context)))
                {
                    AlertDialog.Builder builder = new AlertDialog.Builder(Forms.Context);
                    // Not cancelable, so the only way out is OK, which opens the system page for
                    // this package's write-settings toggle.
                    builder.SetMessage("Water leak protection app requires “Write Settings” permission to work properly. Otherwise, the application will shut down at some point. \n \n To grant this permission: \n - click \'OK\', \n - drag the control to \'ON\', \n - then click on the \'Back\' button of your device.")
                           .SetCancelable(false)
                           .SetNeutralButton("OK", displayWarning);

                    AlertDialog alert = builder.Create();
                    alert.Show();
                }

            }            
        }

        private void displayWarning(System.Object sender, DialogClickEventArgs e)
        {

            var activity = Forms.Context as MainActivity;
            // The settings screen is started with request code 200; OnActivityResult only forwards
            // to base, so the user's choice is not read on return.
            var intent = new Intent(Android.Provider.Settings.ActionManageWriteSettings);
            intent.SetData(Android.Net.Uri.Parse("package:" + Forms.Context.PackageName));
            activity.StartActivityForResult(intent, 200);



        }

        /// <summary>
        /// Returns true at once when below API 23 or already granted; otherwise returns false
        /// straight away while the rationale or system dialog is shown, and the real answer arrives
        /// later through OnRequestPermissionsResult and HasPermission.
        /// </summary>
        public async Task<bool> askPermission()
        {
         
            bool response = false;
            var activity = Forms.Context as MainActivity;
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {

                if (ContextCompat.CheckSelfPermission(activity, PermissionsLocation[(int)Location.coarse]) != (int)Permission.Granted)
                {
                    // True after an earlier denial without "don't ask again"; the explanation is
                    // shown first and its OK button issues the request via ShowRequestPermission.
                    if (ActivityCompat.ShouldShowRequestPermissionRationale(activity, PermissionsLocation[(int)Location.coarse]))
                    {
                        
                       
                        string title = "Permission to access Device's Location";
                        string message = "Granted permission to access your device's \"Location\" is required to detect the valve's network nearby.";

                        DisplayRationale(title, message);
                    }
                    else
                    {
                        ActivityCompat.RequestPermissions(activity, PermissionsLocation, 1);
                    }
                    

                }

                else
                    response = true;

            }
            else
                response = true;            

            return response;
        }

        public void DisplayRationale(string title, string message)
        {

            AlertDialog.Builder builder;

            // Lollipop and later get the Material alert theme; older versions fall back to the
            // default dialog style, the same split used in QuitTheApp.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                builder = new AlertDialog.Builder(global::Xamarin.Forms.Forms.Context, global::Android.Resource.Style.ThemeMaterialDialogAlert);
            }

            else
            {
                builder = new AlertDialog.Builder(global::Xamarin.Forms.Forms.Context);
            }


            builder.SetTitle(title);
            builder.SetMessage(message);
            builder.SetNeutralButton("OK", ShowRequestPermission);
            builder.SetIcon(17301659);
            builder.Show();

        }

        private void ShowRequestPermission(object sender, DialogClickEventArgs e)
        {

            // Uses request code 1, the same as the direct request in askPermission, so both routes
            // end in the same case of OnRequestPermissionsResult.
            ActivityCompat.RequestPermissions(Forms.Context as MainActivity, PermissionsLocation, 1);
        }

        public void GPSStatusCheck()
        {
            LocationManager locationManager = (LocationManager)GetSystemService(LocationService);
            // Only the GPS provider is checked; an enabled network provider alone still triggers
            // the prompt.
            if (!locationManager.IsProviderEnabled(LocationManager.GpsProvider))
              {
                buildAlertMessageNoGps();
              }
        }

        private void buildAlertMessageNoGps()
        {
            var builder = new AlertDialog.Builder(this);
            builder.SetMessage("Your GPS must be enable to find the valve's network nearby, do you want to enable it?")
                   .SetCancelable(false)
                   .SetPositiveButton("Yes", EnableGPS)
                   .SetNegativeButton("No", CancelEnableGPS);

            AlertDialog alert = builder.Create();
            alert.Show();
        }

        private void EnableGPS(System.Object sender, DialogClickEventArgs e)
        {
            // No result is tracked, so GPS state is only seen again when GPSStatusCheck is called
            // once more.
            StartActivity(new Intent(Android.Provider.Settings.ActionLocationSourceSettings));

        }

        /// <summary>
        /// "No" just dismisses the dialog; nothing else happens.
        /// </summary>
        private void CancelEnableGPS(System.Object sender, DialogClickEventArgs e)
        {

        }

        public override void OnBackPressed()
        {
            if (!doubleBackPressOnce)
            {
                // The offline page never makes the WebView, so there Back arms the exit at once.
                if (webView != null && webView.CanGoBack())
                {
                    webView.GoBack();
                }
                else
                {
                    doubleBackPressOnce = true;
                    Toast.MakeText(this, "Please click BACK again to exit", ToastLength.Short).Show();
                    // Example: Back at 0 s shows the toast, Back at 1.5 s exits, but a Back at 2.5
                    // s finds the flag reset and shows the toast again.
                    new Handler().PostDelayed(() =>
                    {
                        doubleBackPressOnce = false;
                    }, 2000);
                }
            }
            else
            {
                // Second press within the window hands over to the default behaviour, which
                // finishes the activity.
                base.OnBackPressed();
            }
        }

        public bool InternetAvailable()
        {
            // Reports false when the service is missing or there is no active network; a network
            // that is still connecting counts as available.
            ConnectivityManager cm = (ConnectivityManager)(Application.Context.GetSystemService(Context.ConnectivityService));
            if (cm == null)
                return false;

            NetworkInfo netInfo = cm.ActiveNetworkInfo;
            return netInfo != null && netInfo.IsConnectedOrConnecting;

        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
           
            switch (requestCode)
            {
                case 1:
                    {
                        // An empty grantResults array, as after an interrupted request, falls into
                        // the denial branch; index 0 matches the single permission requested.
                        if (grantResults.Length > 0 && grantResults[(int)Location.coarse] == Permission.Granted)
                        {
                            
                           
                            HasPermission = true;
                        }
                        else
                        {                         
                            HasPermission = false;
                            // True here means the user denied without "don't ask again", so the
                            // short message is used; false means further requests are suppressed,
                            // so the message points to the app's permission settings instead.
                            if (ActivityCompat.ShouldShowRequestPermissionRationale(Forms.Context as MainActivity, PermissionsLocation[0]))
                            {

                                QuitTheApp("Access Location's Deny", "A granted permission to access your device \"Location\" is required. As you denied it, the App will close.");
                            }
                            else
                            {

                                QuitTheApp("Access Location's Deny", "A granted permission to access your device \"Location\" is required. As you denied it, the App will close.To give back permission go to :\n \nSettings > App > Brightwater Water Leak Protection > Permission\n \n and toggle the location switch");
                            }
                        }
                        break;
                    }                                
            }
        }

        /// <summary>
        /// Informs the user and closes the activity only when OK is pressed.
        /// </summary>
        private void QuitTheApp(string title, string message)
        {
            AlertDialog.Builder builder;

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                builder = new AlertDialog.Builder(global::Xamarin.Forms.Forms.Context, global::Android.Resource.Style.ThemeMaterialDialogAlert);
            }

            else
            {
                builder = new AlertDialog.Builder(global::Xamarin.Forms.Forms.Context);
            }

            builder.SetTitle(title);
            builder.SetMessage(message);
            builder.SetNeutralButton("OK", OkAction);
            builder.SetIcon(Android.Resource.Drawable.IcDialogAlert);
            builder.Show();        
        }

        private void OkAction(Object sender, DialogClickEventArgs e)
        {
            this.Finish();
        }

        public bool WriteSettingPermissionGranted()
        {
            // Queried fresh on each call, with no caching of the result.
            return Android.Provider.Settings.System.CanWrite(Xamarin.Forms.Forms.Context);
        }

        /// <summary>
        /// Request code 200 from displayWarning arrives here but gets no handling beyond the base
        /// call.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);            
        }

       
    }
}
