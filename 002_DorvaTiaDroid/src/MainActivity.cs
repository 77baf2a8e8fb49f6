/*
 * Launcher activity that starts the Forms app with a start page and optional car and receipt
 * numbers taken from the launching intent. Firebase, ZXing and Forms are initialised before
 * LoadApplication. It then hands camera-permission delegates to InstanceHolder for shared code to
 * call. Permission results go to ZXing's handler, and each resume sets the thread culture to
 * Georgian.
 */
using System;
using System.Globalization;
using System.Threading;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using DorvaTia.Extras;
using DorvaTia.Extras.Settings;
using DorvaTia.Pages;
using Xamarin.Forms.Platform.Android;
using Button = Android.Widget.Button;

namespace DorvaTia.Droid
{
    [Activity(Label = "LanroZo", Icon = "@mipmap/ic_launcher", Theme = "@style/splashscreen",
        ScreenOrientation = ScreenOrientation.Portrait, MainLauncher = true,  ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, HardwareAccelerated = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            // Both layout resources must be set before base.OnCreate, which uses them to build the
            // tab bar and toolbar.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;
            base.OnCreate(bundle);
            GetString(Resource.String.first_app_id);
            Firebase.FirebaseApp.InitializeApp(this);
            ZXing.Net.Mobile.Forms.Android.Platform.Init();
            Xamarin.Forms.Forms.Init(this, bundle);

            //Start app with premarked pages 
            var pageStr = Intent.GetStringExtra("PageType");
            var carNumber = Intent.GetStringExtra("CarNumber");
            var receiptNumber = Intent.GetStringExtra("ReceiptNumber");
            PageType page;
            // TryParse fails when the extra is missing or unrecognised, so a plain launch opens
            // with PageType.None.
            if (!Enum.TryParse(pageStr, out page))
                page = PageType.None;
            LoadApplication(new App(page, carNumber, receiptNumber));

            InstanceHolder.RequestCameraPermission = () =>
            {
                // Runtime permissions exist only above API 22, so older devices request nothing
                // and the check below reports the camera as granted.
                if (Build.VERSION.SdkInt > BuildVersionCodes.LollipopMr1)
                    RequestPermissions(new [] { Manifest.Permission.Camera }, 1);
            };

            InstanceHolder.CheckIfIHaveCamerapermission = () => Build.VERSION.SdkInt > BuildVersionCodes.LollipopMr1
                ? CheckSelfPermission(Manifest.Permission.Camera) == Permission.Granted : true;


            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                this.Window.SetStatusBarColor(App.PrimaryColor.ToAndroid());
        }


        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            ZXing.Net.Mobile.Android.PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Only CurrentCulture, which drives number and date formatting, is set, and it is set
            // again on every resume.
            var culture = new CultureInfo("ka-GE");
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }
}
