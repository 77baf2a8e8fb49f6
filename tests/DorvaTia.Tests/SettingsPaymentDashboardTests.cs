/*
 * Covers the settings page, the payment page and the dashboard's fines tile. The settings tests
 * load values from the server and reject a malformed phone number. They also check that the
 * notifications switch follows the device setting and that the developer link opens. A successful
 * save sends the values, stores city and personal number locally and reloads the car list. The
 * payment page shows its overlay while navigating and hides it on arrival.
 */
using System.Linq;
using System.Threading.Tasks;
using Android;
using DorvaTia.Extras.CustomViews;
using DorvaTia.Extras.Settings;
using DorvaTia.Pages;
using DorvaTia.WebClient.DTO;
using ParkingApi;
using Xamarin.Forms;
using Xunit;

namespace DorvaTia.Tests
{
    public class SettingsPaymentDashboardTests : AppTest
    {
        [Fact]
        public async Task SettingsLoadCheckSaveAndReloadTheCars()
        {
            var customer = await SignedIn(plates: "AA001AA");
            // Replaces the server configuration after sign-in, before the settings page is opened
            // and loads it.
            customer.Configuration = new Configuration { City = 2, PhoneNumber = "555000000" };
            ((IMenuItemController)Shown.ToolbarItems[1]).Activate();
            var page = (MyConfigurationPage)Shown;
            var picker = page.FindByName<Picker>("cityPicker");
            var notifications = page.FindByName<Switch>("notificationsSwitch");
            var mobile = page.FindByName<Entry>("mobileEntry");
            // Server city 2 shows as picker index 1, and saving index 0 below stores city 1: the
            // index is the city minus one.
            await Settled(() => picker.SelectedIndex == 1);
            Assert.Equal((false, false, "555000000"), (notifications.IsToggled, page.FindByName<Switch>("smsSwitch").IsToggled, mobile.Text));

            mobile.Text = "5550";
            Tap(page, "onSaveTapped");
            (await Alert("ტელეფონის ნომრის ფორმატი არასწორია")).SetResult(true);
            Assert.Equal(2, customer.Configuration.City);

            AndroidHost.NotificationsEnabled = false;
            notifications.IsToggled = true;
            // With notifications disabled on the device, switching them on is turned back off.
            Assert.False(notifications.IsToggled);

            Tap(page, "onMiviriaTapped");
            Assert.Equal("android.intent.action.VIEW https://developer.example/", AndroidHost.StartedIntents.Single().ToString());

            // Spaces and dashes are dropped when saving: "555 12-34-56" is stored as "555123456".
            mobile.Text = "555 12-34-56";
            page.FindByName<Entry>("privNumEntry").Text = "01001012345";
            picker.SelectedIndex = 0;
            Tap(page, "onSaveTapped");
            (await Alert("მონაცემები წარმატებით განახლდა")).SetResult(true);
            // The car list is reloaded after the save, and the new personal number makes AA001AA's
            // police count of 2 appear.
            await Until(() => Shown is MyCarsPage cars && cars.FindByName<ListView>("myCarsListView").ItemsSource is System.Collections.Generic.List<CarDTO> list && list[0].PatrolPenalties == 2);
            Assert.Equal((1, "555123456", "01001012345"), (customer.Configuration.City, customer.Configuration.PhoneNumber, customer.Configuration.PersonalNumber));
            // City and personal number are also kept in InstanceHolder.
            Assert.Equal((CityEnum.Tbilisi, "01001012345"), (InstanceHolder.CurrentCity, InstanceHolder.UserPrivateNumber));
        }

        [Fact]
        public async Task SettingsSaveWithoutAPhoneWhileSmsIsOff()
        {
            var customer = await SignedIn();
            customer.Configuration.PhoneNumber = null;
            ((IMenuItemController)Shown.ToolbarItems[1]).Activate();
            var page = Shown;
            var picker = page.FindByName<Picker>("cityPicker");
            await Settled(() => picker.SelectedIndex == 0);

            picker.SelectedIndex = 2;
            page.FindByName<Entry>("privNumEntry").Text = "01001012345";
            Tap(page, "onSaveTapped");
            (await Alert("მონაცემები წარმატებით განახლდა")).SetResult(true);
            // With SMS off, the missing phone is saved as an empty string, and picker index 2
            // saves city 3.
            Assert.Equal((3, "", false), (customer.Configuration.City, customer.Configuration.PhoneNumber, customer.Configuration.EnableSMSCriticalNotifications));
        }

        [Fact]
        public async Task PaymentPageLoadsTheAddressUnderTheOverlay()
        {
            await SignedIn();
            await Shown.Navigation.PushAsync(new WebViewPaymentPage("http://127.0.0.1/pay/1"));
            var webView = Shown.FindByName<WebView>("webView");
            var loading = All<LoadingView>(Shown).Single();
            Assert.Equal("http://127.0.0.1/pay/1", ((UrlWebViewSource)webView.Source).Url);

            // The overlay hides when a navigation completes and shows again when the next one
            // starts.
            webView.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, webView.Source, "http://127.0.0.1/pay/1", WebNavigationResult.Success));
            Assert.False(loading.IsVisible);
            webView.SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, webView.Source, "http://127.0.0.1/pay/2"));
            Assert.True(loading.IsVisible);
        }

        [Fact]
        public async Task DashboardFinesTileOpensMyCars()
        {
            await SignedIn();
            await Shown.Navigation.PushAsync(new DashboardPage());
            var tiles = All<DashboardItem>(Shown).ToList();
            // Eight tiles. The first tile's roundedView pushes the car list on top of the
            // dashboard, giving three pages on the stack.
            Assert.Equal(8, tiles.Count);

            TapView(tiles[0].FindByName<View>("roundedView"));
            await Until(() => Shown is MyCarsPage && Application.Current.MainPage.Navigation.NavigationStack.Count == 3);
        }
    }
}
