/*
 * Drives the add-and-edit car pages through the UI and checks both the entry fields and the
 * signed-in customer's Cars. Each test signs in, taps page handlers by name, answers alerts and
 * waits with Until for the shown page or list to settle before asserting. Scanning is tested by
 * rendering a QR code and handing its pixels to the shown scanner page.
 */
using System.Linq;
using System.Threading.Tasks;
using DorvaTia.Pages;
using Xamarin.Forms;
using Xunit;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace DorvaTia.Tests
{
    public class AddAndEditCarTests : AppTest
    {
        /// <summary>
        /// Activating the first toolbar item is expected to open AddNewCarPage; the cast fails the
        /// test if any other page is shown.
        /// </summary>
        static AddNewCarPage OpenAddPage()
        {
            ((IMenuItemController)Shown.ToolbarItems.First()).Activate();
            return (AddNewCarPage)Shown;
        }

        static void Scan(ZXingScannerPage scanner, string code)
        {
            var pixels = new BarcodeWriterPixelData { Format = BarcodeFormat.QR_CODE, Options = { Width = 120, Height = 120 } }.Write(code);
            // Each 4-byte pixel is read at offsets 2, 1 and 0 and the fourth byte is dropped,
            // giving the RGB24 layout OnFrame decodes. For example, 120 by 120 pixels give 43,200
            // bytes.
            var rgb = Enumerable.Range(0, pixels.Width * pixels.Height).SelectMany(i => new[] { pixels.Pixels[i * 4 + 2], pixels.Pixels[i * 4 + 1], pixels.Pixels[i * 4] }).ToArray();
            scanner.OnFrame(rgb, pixels.Width, pixels.Height);
        }

        [Fact]
        public async Task PlateIsRequiredAndAnAddedCarIsListed()
        {
            var customer = await SignedIn();
            var page = OpenAddPage();

            // An empty plate must raise the required-plate alert, and no car may be added.
            Tap(page, "OnAddTapped");
            (await Alert("მანქანის სახელმიფო ნომრის შეყვანა აუცილებელია")).SetResult(true);
            Assert.Empty(customer.Cars);

            page.FindByName<Entry>("carNumTxt").Text = "AA001AA";
            page.FindByName<Entry>("techPassTxt").Text = "TP100";
            Tap(page, "OnAddTapped");
            // The list count is checked only after navigation back, so the server-side assertion
            // runs after the add has finished.
            await Until(() => Shown is MyCarsPage && Shown.FindByName<ListView>("myCarsListView").ItemsSource is System.Collections.IList { Count: 1 });
            Assert.Equal(("AA001AA", "TP100"), (customer.Cars.Single().StateNumber, customer.Cars.Single().TechPassportNumber));
        }

        [Fact]
        public async Task ScanAsksForTheCameraAndAThreePartCodeFillsTheFields()
        {
            var customer = await SignedIn();
            var page = OpenAddPage();

            // Scanning first asks for camera use; answering true lets the scanner page open.
            Tap(page, "ScanTapped");
            (await Alert("კამერის გამოყენების უფლება საჭიროა ტექ-პასპორტის დასკანერებისათვის")).SetResult(true);
            await Until(() => Shown is ZXingScannerPage);
            // A code without three slash-separated parts closes the scanner but must leave the
            // plate empty.
            Scan((ZXingScannerPage)Shown, "HELLO");
            await Until(() => Shown == page);
            Assert.True(string.IsNullOrEmpty(page.FindByName<Entry>("carNumTxt").Text));

            Tap(page, "ScanTapped");
            await Until(() => Shown is ZXingScannerPage);
            Scan((ZXingScannerPage)Shown, "AB123CD/TP456789/PRIUS");
            await Until(() => Shown == page);
            Assert.Equal(("AB123CD", "TP456789"), (page.FindByName<Entry>("carNumTxt").Text, page.FindByName<Entry>("techPassTxt").Text));

            Tap(page, "OnAddTapped");
            await Until(() => customer.Cars.Count == 1);
            // No model entry was set, so this confirms the third part of the scanned code reached
            // the saved car.
            Assert.Equal("PRIUS", customer.Cars.Single().Model);
        }

        [Fact]
        public async Task TappedRowEditsSavesAndRemovesTheCar()
        {
            var customer = await SignedIn(plates: "AA001AA");
            var list = Shown.FindByName<ListView>("myCarsListView");
            TapView(Field<Grid>(Rows(list)[0], "topGridView"));
            var page = (AddNewCarPage)Shown;
            Assert.Equal(("AA001AA", "TPAA001AA"), (page.FindByName<Entry>("carNumTxt").Text, page.FindByName<Entry>("techPassTxt").Text));

            page.FindByName<Entry>("carNumTxt").Text = "BB002BB";
            Tap(page, "OnSaveTapped");
            // Rows(list).Any() is checked before index 0 is read, so the wait doesn't throw while
            // the list reloads.
            await Until(() => Shown is MyCarsPage && Rows(list).Any() && All<Label>(((ViewCell)Rows(list)[0]).View).Any(l => l.Text == "BB002BB"));
            Assert.Equal("BB002BB", customer.Cars.Single().StateNumber);

            TapView(Field<Grid>(Rows(list)[0], "topGridView"));
            Tap(Shown, "OnRemoveTapped");
            await Until(() => Shown is MyCarsPage && !Rows(list).Any());
            Assert.Empty(customer.Cars);
        }
    }
}
