// Stand-in for the Android host: the device, its launcher and the intents it is asked to start.
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content;
using Plugin.CurrentActivity;

namespace Android
{
    public static class AndroidHost
    {
        /// <summary>The device's folder for the app's stored data.</summary>
        public static string DeviceDir
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("DORVATIA_DEVICE_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Path.GetTempPath(), "dorvatia-device");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>The intents the app started, in order.</summary>
        public static List<Intent> StartedIntents { get; } = new List<Intent>();

        /// <summary>Whether the app's notifications are on in the device's settings.</summary>
        public static bool NotificationsEnabled { get; set; } = true;

        internal static readonly HashSet<string> GrantedPermissions = new HashSet<string>();

        /// <summary>
        /// Plays Android's launcher: creates the activity with the intent, and runs OnCreate and
        /// OnResume.
        /// </summary>
        public static TActivity Launch<TActivity>(Intent intent = null) where TActivity : Activity, new()
        {
            StartedIntents.Clear();
            GrantedPermissions.Clear();
            NotificationsEnabled = true;
            Application.Context = new Application();
            var activity = new TActivity { Intent = intent ?? new Intent(Intent.ActionMain) };
            CrossCurrentActivity.Current.Activity = activity;
            activity.Create();
            activity.Resume();
            return activity;
        }

        internal static void Started(Intent intent)
        {
            StartedIntents.Add(intent);
            Console.WriteLine($"[device] intent {intent}");
        }
    }
}
