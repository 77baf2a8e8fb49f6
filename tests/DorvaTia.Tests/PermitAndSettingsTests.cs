/*
 * Covers the permit page for a car, a car without a permit, and buying a permit from the grouped
 * list. It also calls the days-left circle's private colour rule by reflection. The first and
 * third tests open the permit page through the BoxView on the first car row. The second test opens
 * it through a Permit notification launch.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android;
using DorvaTia.Pages;
using DorvaTia.WebClient.DTO;
using Xamarin.Forms;
using Xunit;

namespace DorvaTia.Tests
{
    public class PermitAndSettingsTests : AppTest
    {
        [Fact]
        public async Task PermitShowsItsDaysDatesAndCircle()
        {
            await SignedIn(plates: "AA001AA");
            // The row's private sashviHoverHelperView opens the permit page.
            TapView(Field<BoxView>(Rows(Shown.FindByName<ListView>("myCarsListView"))[0], "sashviHoverHelperView"));
            var page = Shown;
            var webView = page.FindByName<WebView>("webView");
            // The circle is drawn by HTML set on the web view once data arrives, so the test waits
            // for an HtmlWebViewSource.
            await Until(() => webView.Source is HtmlWebViewSource);

            Assert.Equal("20", page.FindByName<Label>("amountLftDaysTxt").Text);
            // Dates use literal slashes, day/month/year. The permit runs from 10 days ago to 20
            // days ahead.
            Assert.Equal(DateTime.Today.AddDays(20).ToString("dd'/'MM'/'yyyy"), page.FindByName<Label>("dueDateText").Text);
            Assert.Equal(DateTime.Today.AddDays(-10).ToString("dd'/'MM'/'yyyy"), page.FindByName<Label>("activationDateTxt").Text);
            Assert.Equal("1 თვე", page.FindByName<Label>("durationText").Text);
            var html = ((HtmlWebViewSource)webView.Source).Html;
            // The script call carries the days left, the unit label, the two colours and 66.
            Assert.Contains("initCircle('20', 'დღე','#ffdc17','#2D8000',66);", html);
            Assert.DoesNotContain("JANOJANOJANOJANOJANOJANO", html);

            Tap(page, "onUpdateSashviTapped");
            Assert.IsType<BuyPermitPage>(Shown);
        }

        [Fact]
        public async Task NoPermitShowsTheNotice()
        {
            await SignedIn(null, "Permit", "BB002BB", null, "BB002BB");
            // BB002BB has no permit, so noSashviView shows and the web view is hidden.
            await Until(() => Shown is PargingSashviPage page && page.FindByName<ContentView>("noSashviView").IsVisible);
            Assert.False(Shown.FindByName<WebView>("webView").IsVisible);
        }

        [Fact]
        public async Task BuyPermitListsTbilisisTypesWhenNoCityIsStoredAndPaysTheTappedOne()
        {
            await SignedIn(plates: "AA001AA");
            TapView(Field<BoxView>(Rows(Shown.FindByName<ListView>("myCarsListView"))[0], "sashviHoverHelperView"));
            Tap(Shown, "onUpdateSashviTapped");
            var list = Shown.FindByName<ListView>("listView");
            // Waits for the list source and for loading overlays to be hidden.
            await Settled(() => list.ItemsSource != null);

            var groups = ((System.Collections.Generic.IEnumerable<BuyPermitPage.SashviGrouper>)list.ItemsSource).ToList();
            // Two categories come back with their permit types in order. The test checks the list
            // for Tbilisi with no city stored.
            Assert.Equal(new[] { "მსუბუქი", "მიკროავტობუსი" }, groups.Select(o => o.Category));
            Assert.Equal(new[] { "TB-CAR-1M", "TB-CAR-1Y", "TB-BUS-1M" }, groups.SelectMany(o => o).Select(o => o.PaymentServiceCode));

            var page = Shown;
            // Row 1 of group 0 is TB-CAR-1Y. Its payment uses that service code, the plate as
            // abonent code and the amount 300.
            list.NotifyRowTapped(0, 1);
            var paid = (await PaymentShown(page)).Transactions.Single();
            Assert.Equal(("TB-CAR-1Y", "AA001AA", 300m), (paid.ServiceCode, paid.AbonentCode, paid.Amount));
        }

        [Fact]
        public void CircleColoursFollowTheShareOfDaysLeft()
        {
            Launch();
            var page = new PargingSashviPage(new CarDTO { StateNumber = "AA001AA" });
            var method = typeof(PargingSashviPage).GetMethod("getCircleValues", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            // getCircleValues returns the days text and two colours. The local function builds a
            // permit whose due date is daysLeft days from today.
            Tuple<string, string, string> circle(int daysLeft, DateTime? activation) => (Tuple<string, string, string>)method.Invoke(page,
                new object[] { new ParkPermitDTO { DaysLeft = daysLeft, ActivationDateValue = activation, DueDateValue = DateTime.Today.AddDays(daysLeft) } });

            // The share of the period left picks the colour pair: 10 of 100 days, 50 of 100 and 80
            // of 100 give three different pairs.
            Assert.Equal(Tuple.Create("10", "#F52F26", "#DB9006"), circle(10, DateTime.Today.AddDays(-90)));
            Assert.Equal(Tuple.Create("50", "#ffdc17", "#2D8000"), circle(50, DateTime.Today.AddDays(-50)));
            Assert.Equal(Tuple.Create("80", "#806A00", "#1CFF33"), circle(80, DateTime.Today.AddDays(-20)));
            // With no activation date the days text is "0" whatever DaysLeft holds.
            Assert.Equal("0", circle(80, null).Item1);
        }
    }
}
