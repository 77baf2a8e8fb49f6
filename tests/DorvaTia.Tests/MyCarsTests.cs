/*
 * Checks the car list: its placeholder when there are no cars, each row's figures and colours from
 * the server, and the one-time level popup with its share link. What has been announced is kept in
 * InstanceHolder.CarFeierverkPopuper as a JSON array of objects with the keys cn, lnl and ckl.
 * Relaunching shows that an announced level is not shown again.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android;
using DorvaTia.Extras.Settings;
using DorvaTia.Pages;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace DorvaTia.Tests
{
    public class MyCarsTests : AppTest
    {
        [Fact]
        public async Task NoCarsShowsThePlaceholder()
        {
            await SignedIn();
            Assert.True(Shown.FindByName<Image>("emptyImg").IsVisible);
            Assert.True(Shown.FindByName<Image>("emptyImg2").IsVisible);
        }

        [Fact]
        public async Task CarsShowTheServersFiguresAndARisenLevelIsAnnouncedOnce()
        {
            // The personal number lets the police figures load for both cars.
            await SignedIn("01001012345", plates: new[] { "AA001AA", "BB002BB" });
            var rows = Rows(Shown.FindByName<ListView>("myCarsListView"));
            Assert.False(Shown.FindByName<Image>("emptyImg").IsVisible);

            var first = All<Label>(((ViewCell)rows[0]).View).ToList();
            Assert.Contains(first, l => l.Text == "AA001AA");
            // AA001AA's row has two labels reading "2" in the red warning colour and a "20" in
            // yellow.
            Assert.Equal(2, first.Count(l => l.Text == "2" && l.TextColor == App.ColWarningRed));
            Assert.Contains(first, l => l.Text == "20" && l.TextColor == App.ColWarninYellow);
            var second = All<Label>(((ViewCell)rows[1]).View).ToList();
            // BB002BB shows zeros in grey and "- -" for the missing value.
            Assert.Equal(2, second.Count(l => l.Text == "0" && l.TextColor == App.ColNormalGray));
            Assert.Contains(second, l => l.Text == "- -");
            Assert.Contains(second, l => l.Text == "6 თვე");

            // BB002BB's last fine is six months old: announced, and the share hands on its level link.
            await Until(() => Shown.FindByName<Grid>("msgBoxHolder").IsVisible && Shown.FindByName<Label>("popupFirstLine").Text == "6 თვე");
            Tap(Shown, "fbSHareTapped");
            // The share starts a VIEW intent to Facebook's sharer, carrying the level link for
            // BB002BB with level 6.
            Assert.Equal("android.intent.action.VIEW https://www.facebook.com/sharer/sharer.php?u=http://levels.example/DriverLevel/6?stateNumber=BB002BB",
                AndroidHost.StartedIntents.Single().ToString());

            // Announced once; a car that is gone from the load is dropped from the stored levels.
            InstanceHolder.CarFeierverkPopuper = new JArray(JArray.Parse(InstanceHolder.CarFeierverkPopuper).Append(JObject.Parse("{cn:'ZZ999ZZ',lnl:9,ckl:9}"))).ToString();
            Launch();
            await Loaded();
            // The popup stays hidden on relaunch, and the stored array is cut down to the two
            // loaded plates, in order.
            Assert.False(Shown.FindByName<Grid>("msgBoxHolder").IsVisible);
            Assert.Equal(new[] { "AA001AA", "BB002BB" }, JArray.Parse(InstanceHolder.CarFeierverkPopuper).Select(o => (string)o["cn"]));
        }
    }
}
