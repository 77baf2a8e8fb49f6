using Android.App;
using Firebase.Iid;
using Android.Util;
using DorvaTia.WebClient;

namespace DorvaTia.Droid
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class MyFirebaseIIDService : FirebaseInstanceIdService
    {
        // Tag shared by every log line this service writes, so logcat can be filtered on it.
        const string TAG = "MyFirebaseIIDService";

        public override void OnTokenRefresh()
        {
            // Read inside the refresh callback because the token has just changed here.
            var refreshedToken = FirebaseInstanceId.Instance.Token;
            Log.Debug(TAG, "Refreshed token: " + refreshedToken);
            // The token goes on to SendRegistrationToServer, which registers the device again.
            SendRegistrationToServer(refreshedToken);
        }

        async void SendRegistrationToServer(string token)
        {
            // Where the app has not started, Forms is not set up; App registers the token at its next start.
            if (!Xamarin.Forms.Forms.IsInitialized) return;

            // RegisterForNotificationAsync reads the new token through IPlatformSpecifics.
            await HttpWebClient.Instance.RegisterForNotificationAsync();
        }
    }
}
