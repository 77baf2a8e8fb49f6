// Stand-in for the Android host (Mono.Android): only the types and members the app's Android head calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Util;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string Camera = "android.permission.CAMERA";
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class GeneratedEnumAttribute : Attribute { }
}

namespace Android.OS
{
    public class Bundle { }

    public enum BuildVersionCodes { JellyBean = 16, Lollipop = 21, LollipopMr1 = 22, M = 23, P = 28 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The stand-in device runs Android 9 (API 28).</summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Debug(string tag, string msg)
        {
            Console.WriteLine($"[{tag}] {msg}");
            return 0;
        }
    }

    public class DisplayMetrics
    {
        public float Density { get; set; } = 1;
    }

    public enum ComplexUnitType { Px = 0, Dip = 1 }

    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) =>
            unit == ComplexUnitType.Dip ? value * metrics.Density : value;
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string _text;

        Uri(string text) { _text = text; }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => _text;
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public byte A, R, G, B;

        public Color(int r, int g, int b, int a) { R = (byte)r; G = (byte)g; B = (byte)b; A = (byte)a; }

        public static Color Transparent => new Color(0, 0, 0, 0);
    }

    public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2 }

    public class Typeface
    {
        /// <summary>
        /// Ignores the path in this stub, unlike Android, which throws when the font asset is
        /// missing.
        /// </summary>
        public static Typeface CreateFromAsset(AssetManager mgr, string path) => new Typeface();
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable { }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Android.Graphics.Color color) { }
    }

    public class GradientDrawable : Drawable
    {
        public void SetColor(Android.Graphics.Color color) { }
        public void SetCornerRadius(float radius) { }
        public void SetStroke(int width, Android.Graphics.Color color) { }
    }
}

namespace Android.Views
{
    public enum GravityFlags { Center = 17 }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3 }

    public class MotionEvent
    {
        public MotionEventActions Action { get; set; }
    }

    public class View
    {
        public Android.Graphics.Drawables.Drawable Background { get; set; }
        public float Alpha { get; set; } = 1;
        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable drawable) { Background = drawable; }
        /// <summary>
        /// Leaves Background unchanged in this stub, unlike Android, which sets a color background.
        /// </summary>
        public void SetBackgroundColor(Android.Graphics.Color color) { }
        public virtual bool OnTouchEvent(MotionEvent e) => false;
    }

    public class ViewGroup : View { }

    public class Window
    {
        public void SetStatusBarColor(Android.Graphics.Color color) { }
    }
}

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        public Android.Graphics.Typeface Typeface { get; set; }
        public Android.Views.GravityFlags Gravity { get; set; }
        public void SetTypeface(Android.Graphics.Typeface tf, Android.Graphics.TypefaceStyle style) { Typeface = tf; }
        public void SetLineSpacing(float add, float mult) { }
    }

    public class Button : TextView { }

    public class EditText : TextView { }

    public class ImageView : Android.Views.View { }

    public class ListView : Android.Views.ViewGroup
    {
        public Android.Graphics.Drawables.Drawable Divider { get; set; }
        public int DividerHeight { get; set; }
    }
}

namespace Android.Content.Res
{
    public class AssetManager { }

    public class Resources
    {
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }

    public enum ScreenOrientation { Unspecified = -1, Portrait = 1 }

    [Flags]
    public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }

    public class PackageInfo
    {
        public string PackageName { get; set; }
        public int VersionCode { get; set; }
        public string VersionName { get; set; }
    }

    public class ActivityInfo
    {
        public string PackageName { get; set; }
    }

    public class ResolveInfo
    {
        public ActivityInfo ActivityInfo { get; set; }
    }

    /// <summary>Knows the app from its AndroidManifest.xml and no other app.</summary>
    public class PackageManager
    {
        static readonly Lazy<XElement> _manifest = new Lazy<XElement>(() =>
            XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")).Root);

        internal static XElement Manifest => _manifest.Value;

        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            XNamespace android = "http://schemas.android.com/apk/res/android";
            var manifest = Manifest;
            // A package other than the app's throws InvalidOperationException here, not
            // PackageManager.NameNotFoundException as on Android.
            if ((string)manifest.Attribute("package") != packageName)
                throw new InvalidOperationException("NameNotFoundException: " + packageName);
            return new PackageInfo
            {
                PackageName = packageName,
                VersionCode = (int)manifest.Attribute(android + "versionCode"),
                VersionName = (string)manifest.Attribute(android + "versionName")
            };
        }

        /// <summary>
        /// Always gives an empty list here, whatever the intent, unlike Android, which lists the
        /// activities that match it.
        /// </summary>
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, int flags) => new List<ResolveInfo>();
    }
}

namespace Android.Content
{
    public enum FileCreationMode { Private = 0 }

    public class Intent
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ExtraText = "android.intent.extra.TEXT";

        readonly Dictionary<string, string> _extras = new Dictionary<string, string>();

        public Intent(string action) { Action = action; }

        public Intent(string action, Android.Net.Uri uri) : this(action) { Data = uri; }

        public string Action { get; }
        public Android.Net.Uri Data { get; }
        public string Type { get; private set; }
        public string Package { get; private set; }

        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetPackage(string packageName) { Package = packageName; return this; }
        public Intent PutExtra(string name, string value) { _extras[name] = value; return this; }
        public string GetStringExtra(string name) => _extras.TryGetValue(name, out var value) ? value : null;

        public override string ToString() =>
            $"{Action} {Data} {Type} {string.Join(" ", _extras.Select(o => o.Key + "=" + o.Value))}".Trim();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        bool Commit();
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        int GetInt(string key, int defValue);
        bool GetBoolean(string key, bool defValue);
        ISharedPreferencesEditor Edit();
    }

    /// <summary>Preferences kept in a file per name under the device folder, a key=value line each.</summary>
    class FileSharedPreferences : ISharedPreferences
    {
        static readonly object _lock = new object();
        readonly string _name;

        public FileSharedPreferences(string name) { _name = name; }

        string path => Path.Combine(Android.AndroidHost.DeviceDir, _name + ".prefs");

        Dictionary<string, string> read() => File.Exists(path)
            ? File.ReadAllLines(path).Select(l => l.Split(new[] { '=' }, 2)).ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p[1]))
            : new Dictionary<string, string>();

        string get(string key)
        {
            lock (_lock)
                return read().TryGetValue(key, out var value) ? value : null;
        }

        public string GetString(string key, string defValue) => get(key) ?? defValue;
        public int GetInt(string key, int defValue) => int.TryParse(get(key), out var v) ? v : defValue;
        public bool GetBoolean(string key, bool defValue) => bool.TryParse(get(key), out var v) ? v : defValue;

        public ISharedPreferencesEditor Edit() => new Editor(this);

        /// <summary>Holds its changes until Commit writes them into the file.</summary>
        class Editor : ISharedPreferencesEditor
        {
            readonly FileSharedPreferences _prefs;
            readonly Dictionary<string, string> _changes = new Dictionary<string, string>();

            public Editor(FileSharedPreferences prefs) { _prefs = prefs; }

            /// <summary>
            /// Null is stored as an empty string here, unlike Android, where putString with null
            /// removes the key.
            /// </summary>
            public ISharedPreferencesEditor PutString(string key, string value) { _changes[key] = value ?? string.Empty; return this; }
            public ISharedPreferencesEditor PutInt(string key, int value) { _changes[key] = value.ToString(); return this; }
            public ISharedPreferencesEditor PutBoolean(string key, bool value) { _changes[key] = value.ToString(); return this; }

            public bool Commit()
            {
                lock (_lock)
                {
                    var values = _prefs.read();
                    foreach (var change in _changes)
                        values[change.Key] = change.Value;
                    File.WriteAllLines(_prefs.path, values.Select(o => Uri.EscapeDataString(o.Key) + "=" + Uri.EscapeDataString(o.Value)));
                }
                // A failed write throws rather than making Commit return false as on Android.
                return true;
            }
        }
    }

    public class Context
    {
        public virtual Context ApplicationContext => Android.App.Application.Context;
        public AssetManager Assets { get; } = new AssetManager();
        public Resources Resources { get; } = new Resources();
        public PackageManager PackageManager { get; } = new PackageManager();
        public string PackageName => (string)PackageManager.Manifest.Attribute("package");

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => new FileSharedPreferences(name);

        /// <summary>
        /// Gives an empty string for any id in this stub, unlike Android, which returns the
        /// resource's text or throws Resources.NotFoundException for an unknown id.
        /// </summary>
        public string GetString(int resId) => string.Empty;

        public virtual void StartActivity(Intent intent) => Android.AndroidHost.Started(intent);
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public bool HardwareAccelerated { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
    }

    public class Application : Context
    {
        public static Context Context { get; internal set; }
    }

    public class Service : Context { }

    public class NotificationManager
    {
        public static NotificationManager FromContext(Context context) => new NotificationManager();

        public bool AreNotificationsEnabled() => Android.AndroidHost.NotificationsEnabled;
    }

    public class Activity : Context
    {
        public Intent Intent { get; set; }
        public Android.Views.Window Window { get; } = new Android.Views.Window();

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        internal void Create() => OnCreate(null);
        internal void Resume() => OnResume();

        public Permission CheckSelfPermission(string permission) =>
            Android.AndroidHost.GrantedPermissions.Contains(permission) ? Permission.Granted : Permission.Denied;

        /// <summary>The user taps Allow on every permission asked.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            foreach (var p in permissions)
                Android.AndroidHost.GrantedPermissions.Add(p);
            // The result comes back before RequestPermissions returns, unlike Android, which
            // answers later, after the dialog.
            OnRequestPermissionsResult(requestCode, permissions, permissions.Select(o => Permission.Granted).ToArray());
        }
    }
}
