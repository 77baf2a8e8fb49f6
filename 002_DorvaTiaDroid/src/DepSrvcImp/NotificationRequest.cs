using Android.App;
using DorvaTia.Extras.DependencyServices;
using Xamarin.Forms;

[assembly: Dependency(typeof(DorvaTia.Droid.DepSrvcImp.NotificationRequest))]

namespace DorvaTia.Droid.DepSrvcImp
{
    /// <summary>
    /// Android asks nothing at run time: the answer is whether the app's notifications are on in
    /// the device's settings.
    /// </summary>
    internal class NotificationRequest : INotificationRequest
    {
        public bool RequestNotification()
        {
            return NotificationManager.FromContext(Forms.Context).AreNotificationsEnabled();
        }
    }
}
