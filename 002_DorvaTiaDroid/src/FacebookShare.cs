/*
 * Shares a link on Android. It builds a plain-text send intent and points it at the installed
 * Facebook app if that app can handle it. Otherwise it opens the web sharer page with the link
 * appended. The intent is started from the current activity.
 */
using System;
using Android.Content;
using DorvaTia.Droid;
using DorvaTia.Services;
using Plugin.CurrentActivity;
using Xamarin.Forms;

[assembly: Dependency(typeof(FacebookShare))]
namespace DorvaTia.Droid
{
    public class FacebookShare : IShare
    {
        public FacebookShare()
        {
        }

        public void Share(string link, Action callback)
        {
            var uri = link;
            var intent = new Intent(Intent.ActionSend);
            intent.SetType("text/plain");
            intent.PutExtra(Intent.ExtraText, uri);

            bool facebookAppFound = false;
            var matches = Xamarin.Forms.Forms.Context.PackageManager.QueryIntentActivities(intent, 0);
            foreach (var info in matches)
            {
                // Package names are lowercased and matched by prefix, so any activity of that app
                // qualifies and the first match is used.
                if (info.ActivityInfo.PackageName.ToLower().StartsWith("com.facebook.katana", StringComparison.InvariantCulture))
                {
                    intent.SetPackage(info.ActivityInfo.PackageName);
                    facebookAppFound = true;
                    break;
                }
            }

            if (!facebookAppFound)
            {
                var sharerUrl = "https://www.facebook.com/sharer/sharer.php?u=" + uri;
                // The send intent is replaced with a view intent for the web page.
                intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(sharerUrl));
            }

            CrossCurrentActivity.Current.Activity.StartActivity(intent);
        }
    }
}
