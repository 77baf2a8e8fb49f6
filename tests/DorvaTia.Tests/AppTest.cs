/*
 * Hosts the app for the tests. A static constructor starts the parking server in-process once per
 * run and publishes its address through DORVATIA_API_URL. Each test instance points
 * DORVATIA_DEVICE_DIR at a new temporary folder and collects alert requests. Tests start the
 * activity with Launch, seed state with SignedIn, then poll with Until and its wrappers Loaded,
 * Settled, PaymentShown and Alert. Element helpers walk the logical tree and raise taps through
 * gesture recognizers, not screen positions. Test parallelization is off for the whole assembly,
 * because the server, environment variables, MessagingCenter and the shown page are shared by
 * every test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android;
using Android.Content;
using DorvaTia.Droid;
using DorvaTia.Extras.Settings;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using ParkingApi;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorvaTia.Tests
{
    /// <summary>
    /// The app on the stand-in device against the stand-in server, started in-process once for the
    /// run; each test gets a fresh device folder. Tests act as a finger would and read the pages.
    /// </summary>
    public abstract class AppTest
    {
        /// <summary>
        /// The server's store, read and seeded by tests directly and shared by every test in the
        /// run.
        /// </summary>
        protected static readonly Store Server;
        /// <summary>
        /// Filled by the MessagingCenter callback while Alert polls it, so both sides take a lock
        /// on it.
        /// </summary>
        protected readonly List<AlertArguments> Alerts = new List<AlertArguments>();

        static AppTest()
        {
            // Port 0 lets the operating system pick a free port, and app.Urls then reports the
            // address that was actually bound.
            var app = ParkingServer.Build(new[] { "--urls", "http://127.0.0.1:0" });
            // Blocks until the server is listening, since a static constructor cannot await.
            app.StartAsync().Wait();
            Environment.SetEnvironmentVariable("DORVATIA_API_URL", app.Urls.First());
            Server = app.Services.GetRequiredService<Store>();
        }

        protected AppTest()
        {
            // Each test instance gets a new, previously unused device folder path.
            Environment.SetEnvironmentVariable("DORVATIA_DEVICE_DIR", Path.Combine(Path.GetTempPath(), "dorvatia-test-" + Guid.NewGuid().ToString("N")));
            // Every instance subscribes under the same subscriber key, typeof(AppTest).
            // Unsubscribing first replaces the previous test's handler, which adds to that test's
            // list, instead of leaving it alongside.
            MessagingCenter.Unsubscribe<Page, AlertArguments>(typeof(AppTest), Page.AlertSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(AppTest), Page.AlertSignalName, (p, a) => { lock (Alerts) Alerts.Add(a); });
        }

        protected static Page Shown => FormsAppCompatActivity.Shown;

        protected static MainActivity Launch(string pageType = null, string carNumber = null, string receiptNumber = null)
        {
            // Each extra goes on the intent only when given. NavigationTests uses PageType,
            // CarNumber and ReceiptNumber to open a notification's target page.
            var intent = new Intent(Intent.ActionMain);
            if (pageType != null) intent.PutExtra("PageType", pageType);
            if (carNumber != null) intent.PutExtra("CarNumber", carNumber);
            if (receiptNumber != null) intent.PutExtra("ReceiptNumber", receiptNumber);
            return AndroidHost.Launch<MainActivity>(intent);
        }

        /// <summary>A customer who agreed and saw the intro, with these cars, the app launched again.</summary>
        protected static async Task<Customer> SignedIn(string personalNumber = null, string pageType = null, string carNumber = null, string receiptNumber = null, params string[] plates)
        {
            // A first launch runs before the stored flags and registration id are written. The
            // second launch below then runs with them set.
            Launch();
            var regId = Guid.NewGuid().ToString("N");
            // A new customer under a fresh id, already marked as agreed.
            var customer = Server.Customers[regId] = new Customer { Agreed = true };
            customer.Configuration.PersonalNumber = personalNumber;
            foreach (var plate in plates)
                customer.Cars.Add(new Car { Id = Server.NextCarId(), StateNumber = plate, TechPassportNumber = "TP" + plate });
            InstanceHolder.RegId = regId;
            InstanceHolder.UserPrivateNumber = personalNumber;
            // Both flags are set, so the relaunch goes past the terms and the intro.
            InstanceHolder.HasAlreadyAgreedWithTerms = InstanceHolder.HasAlreadySeenInitialPages = true;
            Launch(pageType, carNumber, receiptNumber);
            // With a page type the launch opens another page, so the car list is awaited only when
            // none is given.
            if (pageType == null)
                await Loaded();
            return customer;
        }

        /// <summary>Waits for my cars to finish loading its list, and returns that list.</summary>
        protected static async Task<ListView> Loaded()
        {
            // Loaded means the list has an ItemsSource and the page's private _loading overlay is
            // hidden.
            await Until(() => Shown is Pages.MyCarsPage page && page.FindByName<ListView>("myCarsListView").ItemsSource != null
                && !Field<Extras.CustomViews.LoadingView>(page, "_loading").IsVisible);
            return Shown.FindByName<ListView>("myCarsListView");
        }

        /// <summary>Waits for the payment page, goes back from it, and returns what it was asked to pay.</summary>
        protected static async Task<PaymentRequest> PaymentShown(Page from)
        {
            await Until(() => Shown is Pages.WebViewPaymentPage);
            // The payment address ends in the payment id, and that id is the key into
            // Server.Payments.
            var url = ((UrlWebViewSource)All<WebView>(Shown).Single().Source).Url;
            await Shown.Navigation.PopAsync();
            // Pops back and waits for the caller's page, so the next tap lands on it.
            await Until(() => Shown == from);
            return Server.Payments[url.Split('/').Last()];
        }

        /// <summary>Waits for the condition with the page on top done loading.</summary>
        protected static Task Settled(Func<bool> condition) =>
            Until(() => condition() && All<Extras.CustomViews.LoadingView>(Shown).All(o => !o.IsVisible));

        /// <summary>
        /// Reads a private instance field of the runtime type by reflection. A wrong name makes
        /// GetField return null, and the call then throws.
        /// </summary>
        protected static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

        protected static async Task Until(Func<bool> condition, int seconds = 15)
        {
            // Polls every 20 ms. Past the deadline (15 s by default) it throws, naming the page on
            // top.
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                    throw new TimeoutException("waited in vain; the device shows " + Shown?.GetType().Name);
                await Task.Delay(20);
            }
        }

        protected async Task<AlertArguments> Alert(string message)
        {
            AlertArguments found = null;
            // Matches the first alert with exactly this message. Earlier alerts stay in the list,
            // so a repeated message matches the same first one again.
            await Until(() => { lock (Alerts) return (found = Alerts.FirstOrDefault(a => a.Message == message)) != null; });
            return found;
        }

        /// <summary>Every element under root, itself first.</summary>
        protected static IEnumerable<Element> All(Element root) =>
            new[] { root }.Concat(((IElementController)root).LogicalChildren
                .Concat(root is ListView list && list.Header is Element header ? new[] { header } : new Element[0]).SelectMany(All));

        protected static IEnumerable<T> All<T>(Element root) => All(root).OfType<T>();

        /// <summary>
        /// Uses Text, else the FormattedText string, and skips labels that have neither.
        /// </summary>
        protected static IEnumerable<string> Texts(Element root) => All<Label>(root).Select(l => l.Text ?? l.FormattedText?.ToString()).Where(t => t != null);

        /// <summary>Taps the view whose tap recognizer calls the page's handler of that name.</summary>
        protected static void Tap(Element root, string handler)
        {
            // The private backing field of the Tapped event holds the attached handlers, so its
            // invocation list gives their method names.
            var field = typeof(TapGestureRecognizer).GetField("Tapped", BindingFlags.Instance | BindingFlags.NonPublic);
            // Takes the first view in tree order with a handler of that name. First throws when no
            // view matches.
            var view = All<View>(root).First(v => v.GestureRecognizers.OfType<TapGestureRecognizer>()
                .Any(g => (field.GetValue(g) as Delegate)?.GetInvocationList().Any(d => d.Method.Name == handler) == true));
            // The tap is sent through that view's first TapGestureRecognizer.
            view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);
        }

        protected static void TapView(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);

        /// <summary>
        /// Reads TemplatedItems by index for every item, so a cell is built for each row.
        /// </summary>
        protected static IList<Cell> Rows(ListView list) =>
            Enumerable.Range(0, list.TemplatedItems.Count).Select(i => list.TemplatedItems[i]).ToList();
    }
}
