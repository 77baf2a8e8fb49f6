/*
 * Exercises the police and parking fine lists and the fine details page against the server's fines
 * for plate AA001AA. OpenFromRow taps a BoxView on the first car row to open a list and waits
 * until the list holds items. PaymentShown then returns the payment each pay tap sent to the
 * server, so its receipt codes can be checked. The details tests reach the page through a
 * notification launch with page type Parking and a receipt number.
 */
using System.Linq;
using System.Threading.Tasks;
using DorvaTia.Pages;
using Xamarin.Forms;
using Xunit;

namespace DorvaTia.Tests
{
    public class FinesTests : AppTest
    {
        /// <summary>
        /// The content view of the row's ViewCell, used as the root when searching for that row's
        /// pay handler.
        /// </summary>
        static View Row(ListView list, int index) => ((ViewCell)Rows(list)[index]).View;

        static async Task<ListView> OpenFromRow(string area, string listName)
        {
            // Taps the named private BoxView of the first car row.
            TapView(Field<BoxView>(Rows(Shown.FindByName<ListView>("myCarsListView"))[0], area));
            // Waits for the named list to hold at least one item, with loading overlays hidden.
            await Settled(() => Shown.FindByName<ListView>(listName)?.ItemsSource is System.Collections.IList { Count: > 0 });
            return Shown.FindByName<ListView>(listName);
        }

        [Fact]
        public async Task PoliceFinesListTotalsAndPayTheUnpaid()
        {
            await SignedIn("01001012345", plates: "AA001AA");
            var list = await OpenFromRow("policeHoverHelperView", "policeFeesList");
            var page = Shown;
            Assert.Equal(3, Rows(list).Count);
            // Texts reads every label on the page, the list header included, so the total and the
            // "2" can sit anywhere on it.
            Assert.Contains("ჯამში 80¢", Texts(page));
            Assert.Contains("2", Texts(page));

            // Paying a single row sends one transaction carrying that fine's code.
            Tap(Row(list, 1), "payViewBoxTapped");
            Assert.Equal("PT3002", (await PaymentShown(page)).Transactions.Single().AbonentCode);

            // Pay-all sends the unpaid fines in list order.
            Tap(page, "AllPoliceFeesPaymentRequest");
            Assert.Equal(new[] { "PT3001", "PT3002" }, (await PaymentShown(page)).Transactions.Select(o => o.AbonentCode));

            // The pay tap on row 2 and the video button on row 0 must create no payment. The count
            // is compared after both, and only the alert about the video appears.
            var payments = Server.Payments.Count;
            Tap(Row(list, 2), "payViewBoxTapped");
            TapView(Field<Image>(Rows(list)[0], "videoBtn"));
            await Alert("ვიდეო ხელმისაწვდომი არ არის");
            Assert.Equal(payments, Server.Payments.Count);
            Assert.Same(page, Shown);
        }

        [Fact]
        public async Task NoPersonalNumberShowsTheWarningThatLeadsToSettings()
        {
            await SignedIn(plates: "AA001AA");
            var row = Rows(Shown.FindByName<ListView>("myCarsListView"))[0];
            // Without a personal number the row shows policeError and hides the BoxView that opens
            // the police list.
            Assert.True(Field<StackLayout>(row, "policeError").IsVisible);
            Assert.False(Field<BoxView>(row, "policeHoverHelperView").IsVisible);

            // Tapping the view wired to AddPrivateNumTapped leads to the settings page.
            Tap(((ViewCell)row).View, "AddPrivateNumTapped");
            Assert.IsType<MyConfigurationPage>(Shown);
        }

        [Fact]
        public async Task ParkingFinesListTotalsPaysAndOpensDetails()
        {
            await SignedIn(plates: "AA001AA");
            var list = await OpenFromRow("ctParkHoverHelperView", "ctParkFeesList");
            var page = Shown;
            Assert.Equal(4, Rows(list).Count);
            Assert.Contains("ჯამში 120¢", Texts(page));

            // Single pay sends only PK1001, while pay-all sends PK1001 and PK1002 of the four
            // rows.
            Tap(Row(list, 0), "payViewBoxTapped");
            Assert.Equal("PK1001", (await PaymentShown(page)).Transactions.Single().AbonentCode);
            Tap(page, "allCtParkFeesPayment");
            Assert.Equal(new[] { "PK1001", "PK1002" }, (await PaymentShown(page)).Transactions.Select(o => o.AbonentCode));

            // A row tap outside the pay button opens the details page.
            list.NotifyRowTapped(1);
            await Until(() => Shown is CtParkDetailsPg);
        }

        [Fact]
        public async Task FineDetailsShowRowsPhotosTabsAndPay()
        {
            // Positional arguments: no personal number, page type Parking, car AA001AA, receipt
            // PK1001, then the single plate.
            await SignedIn(null, "Parking", "AA001AA", "PK1001", "AA001AA");
            // Three children in the right grid mark the details as loaded.
            await Until(() => Shown is CtParkDetailsPg page && page.FindByName<Grid>("rightSideViewGrid").Children.Count == 3);
            var details = Shown;
            // The first three label texts of the left grid are checked in order.
            Assert.Equal(new[] { "ქვითარი", "PK1001", "მიღების თარიღი" }, Texts(details.FindByName<Grid>("leftSideViewGrid")).Take(3));
            Assert.Contains("27 დღე", Texts(details));
            Assert.Contains("რუსთაველის გამზირი", Texts(details));
            var photos = details.FindByName<Grid>("rightSideViewGrid").Children;
            // Photos fill a two-column grid row by row: indices 0, 1 and 2 land at (0,0), (0,1)
            // and (1,0).
            Assert.Equal(new[] { (0, 0), (0, 1), (1, 0) }, photos.Select(o => (Grid.GetRow(o), Grid.GetColumn(o))));

            // Tapping the right tab shows rightScrl and hides leftScrl.
            TapView(details.FindByName<View>("rightTab"));
            Assert.True(details.FindByName<ScrollView>("rightScrl").IsVisible);
            Assert.False(details.FindByName<ScrollView>("leftScrl").IsVisible);

            Tap(details, "payFeeTapped");
            Assert.Equal("PK1001", (await PaymentShown(details)).Transactions.Single().AbonentCode);

            // Tapping the second photo opens the scroller with that photo first in its items,
            // ending in pk1001-b.png.
            TapView(photos[1]);
            await Until(() => Shown is ImageScrollerPage);
            var carousel = Shown.FindByName<CarouselView>("carouselImages");
            var first = ((System.Collections.IList)carousel.ItemsSource)[0];
            // The item's ImageSource is read by reflection, since its type isn't referenced here.
            Assert.EndsWith("pk1001-b.png", (string)first.GetType().GetProperty("ImageSource").GetValue(first));

            // The image scroller: one dot a photo, the current one yellow.
            var dots = Shown.FindByName<Label>("burtebiLbl").FormattedText.Spans;
            Assert.Equal(new[] { App.WonderfulYellow, Color.Gray, Color.Gray }, dots.Select(o => o.ForegroundColor));
            // Setting Position to 2 rebuilds the spans, so only the third one is yellow.
            carousel.Position = 2;
            dots = Shown.FindByName<Label>("burtebiLbl").FormattedText.Spans;
            Assert.Equal(new[] { Color.Gray, Color.Gray, App.WonderfulYellow }, dots.Select(o => o.ForegroundColor));
        }

        [Fact]
        public async Task PaidFineHasNoPayButton()
        {
            await SignedIn(null, "Parking", "AA001AA", "PK1003", "AA001AA");
            await Until(() => Shown is CtParkDetailsPg);
            // For a paid fine the pay view is taken out of the layout, leaving its Parent null,
            // rather than just hidden.
            Assert.Null(Shown.FindByName<View>("payTextBg").Parent);
        }
    }
}
