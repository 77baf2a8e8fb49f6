/*
 * Android answers to the shared IPlatformSpecifics questions, registered with the Xamarin.Forms
 * DependencyService. The platform flags are constants. The circular-progress check, the push token
 * and the version are read from the running device and app each time they are asked for.
 */
using Android.OS;
using DorvaTia.Extras.DependencyServices;
using System;
using Xamarin.Forms;
using Android.Views;
using Xamarin.Forms.Platform.Android;
using Firebase.Iid;

[assembly: Dependency(typeof(DorvaTia.Droid.DepSrvcImp.DroidSpecifics))]

namespace DorvaTia.Droid.DepSrvcImp
{
    internal class DroidSpecifics : IPlatformSpecifics
    {
        public bool IsIOS
        {
            get
            {
                return false;
            }
        }

        public bool IsDroid
        {
            get
            {
                return true;
            }
        }

        public bool IsUwp
        {
            get
            {
                return false;
            }
        }
        public event EventHandler<DorvaTia.Extras.DependencyServices.SizeChangedEventArgs> OnAppSizeChanged;
        public bool HasProblemsWithCircularProgress
        {
            get
            {
                // True only below API 21 (Lollipop).
                return Build.VERSION.SdkInt < BuildVersionCodes.Lollipop;
            }
        }

        public string DeviceTypeStringified
        {
            get
            {
                return "Android";
            }
        }

        public string NotificationsToken
        {
            get
            {
                // Reads the current token from Firebase Instance ID on every access; nothing is
                // cached.
                return FirebaseInstanceId.Instance.Token;
            }
        }

        public string GetAppStoreVersion()
        {
            int versionNumber = Xamarin.Forms.Forms.Context.PackageManager.GetPackageInfo(Xamarin.Forms.Forms.Context.PackageName, 0).VersionCode;
            // Returns the package's versionName text, not its numeric versionCode.
            return Xamarin.Forms.Forms.Context.PackageManager.GetPackageInfo(Xamarin.Forms.Forms.Context.PackageName, 0).VersionName;
        }
    }
}
