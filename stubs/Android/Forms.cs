// Stand-in for Xamarin.Forms.Platform.Android on the stand-in Android host: Forms.Init's platform
// services and a device with no display that "shows" the app's pages by running their life cycle.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        public static Context Context { get; private set; }

        public static bool IsInitialized { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            if (IsInitialized)
                return;
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }

        class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class AndroidDeviceInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        /// <summary>A device with animations disabled: Forms ends each animation at once.</summary>
        class AnimationsOffTicker : Ticker
        {
            public override bool SystemEnabled => false;
            protected override void EnableTimer() { }
            protected override void DisableTimer() { }
        }

        /// <summary>The app's own files, in a folder of the device.</summary>
        class IsolatedStorage : IIsolatedStorageFile
        {
            readonly string _root;

            public IsolatedStorage(string root) { _root = root; Directory.CreateDirectory(root); }

            string full(string path) => Path.Combine(_root, path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(full(path)));
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(full(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(full(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(full(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(full(path), mode, access, share));
        }

        class AndroidPlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => false;
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => Device.Android;

            /// <summary>
            /// Runs the action at once on the calling thread, unlike Android, which posts it to the
            /// main looper.
            /// </summary>
            public void BeginInvokeOnMainThread(Action action) => action();
            public Ticker CreateTicker() => new AnimationsOffTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) =>
                string.Concat(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Caption: return 12;
                    case NamedSize.Header: return 96;
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Title: return 24;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri);
            public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStorage(Path.Combine(Android.AndroidHost.DeviceDir, "files"));

            public void OpenUriAction(Uri uri) =>
                Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri.ToString())));

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                // The callback runs on a thread-pool thread here, unlike Android, which calls it
                // on the UI thread.
                Task.Run(async () =>
                {
                    do await Task.Delay(interval); while (callback());
                });
            }

            /// <summary>
            /// Does nothing here, unlike Android, which finishes the activity.
            /// </summary>
            public void QuitApplication() { }
            /// <summary>
            /// Always 0 by 0 in this stub, unlike Android, which measures the native view.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color color) =>
            new global::Android.Graphics.Color((int)(color.R * 255), (int)(color.G * 255), (int)(color.B * 255), (int)(color.A * 255));
    }

    /// <summary>
    /// Shows the app on a device with no display: the page on top (the top modal, else MainPage,
    /// through navigation pages to their current page) is sent Appearing, the one it replaces
    /// Disappearing, as Android's renderers do; each page shown and each alert is printed.
    /// </summary>
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        public int TabLayoutResource { get; set; }
        public int ToolbarResource { get; set; }

        /// <summary>The page the device shows now.</summary>
        public static Page Shown { get; private set; }

        static readonly HashSet<NavigationPage> _followed = new HashSet<NavigationPage>();
        static Application _app;

        static FormsAppCompatActivity()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(FormsAppCompatActivity), Page.AlertSignalName, (page, args) =>
                Console.WriteLine($"[device] alert '{args.Title}': {args.Message} [{args.Accept}] [{args.Cancel}]"));
        }

        protected void LoadApplication(Application app)
        {
            _app = app;
            Shown = null;
            _followed.Clear();
            app.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) show(); };
            app.ModalPushed += (s, e) => show();
            app.ModalPopped += (s, e) => show();
            show();
        }

        static void show()
        {
            var modals = _app.MainPage?.Navigation.ModalStack;
            var page = modals != null && modals.Count > 0 ? modals.Last() : _app.MainPage;
            page.IsPlatformEnabled = true;
            while (page is NavigationPage nav)
            {
                if (_followed.Add(nav))
                {
                    nav.Pushed += (s, e) => show();
                    nav.Popped += (s, e) => show();
                    nav.PoppedToRoot += (s, e) => show();
                }
                page = nav.CurrentPage;
                page.IsPlatformEnabled = true;
            }
            if (page == Shown)
                return;
            var old = Shown;
            Shown = page;
            old?.SendDisappearing();
            Console.WriteLine($"[device] shows {page.GetType().Name} '{page.Title}'");
            page.SendAppearing();
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    /// <summary>Renderers are registered but never attached: there is no display.</summary>
    public abstract class ViewRenderer<TView, TNativeView> : global::Android.Views.View
        where TView : View where TNativeView : global::Android.Views.View
    {
        public TView Element { get; private set; }
        public TNativeView Control { get; private set; }
        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }
        protected virtual void UpdateBackgroundColor() { }
    }

    public class LabelRenderer : ViewRenderer<Label, global::Android.Widget.TextView> { }
    public class ButtonRenderer : ViewRenderer<Button, global::Android.Widget.Button> { }
    public class EntryRenderer : ViewRenderer<Entry, global::Android.Widget.EditText> { }
    public class ListViewRenderer : ViewRenderer<ListView, global::Android.Widget.ListView> { }
    public class ImageRenderer : ViewRenderer<Image, global::Android.Widget.ImageView> { }

    public abstract class PlatformEffect : PlatformEffect<global::Android.Views.ViewGroup, global::Android.Views.View> { }
}
