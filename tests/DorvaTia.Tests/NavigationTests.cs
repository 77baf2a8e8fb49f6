/*
 * Checks the bottom bar, notification launches that open one car's page, and the bar's rule on
 * tapping the tab that is already selected. A notification launch is a SignedIn call with a page
 * type, car number and receipt. The page right above the stack root is expected to carry the car's
 * plate as its title.
 */
using System.Linq;
using System.Threading.Tasks;
using DorvaTia.Extras.CustomViews;
using DorvaTia.Pages;
using Xamarin.Forms;
using Xunit;

namespace DorvaTia.Tests
{
    public class NavigationTests : AppTest
    {
        /// <summary>
        /// Single throws unless the page has exactly one bar item of that type.
        /// </summary>
        static BottomNavigationItem Tab(Page page, BottomNavigationPageType type) =>
            All<BottomNavigationItem>(page).Single(o => o.PageType == type);

        [Fact]
        public async Task BottomBarOpensComingSoonAndTheFinesTabReturnsToMyCars()
        {
            await SignedIn();
            var nav = (NavigationPage)Application.Current.MainPage;

            TapView(Tab(Shown, BottomNavigationPageType.Services));
            // Switching tabs keeps the navigation stack at one page, so the tab's page replaces
            // the root instead of being pushed.
            await Until(() => nav.Navigation.NavigationStack.Count == 1 && Shown.Title == "ქულები");
            Assert.True(Tab(Shown, BottomNavigationPageType.Services).IsSelected);

            TapView(Tab(Shown, BottomNavigationPageType.Main));
            await Until(() => nav.Navigation.NavigationStack.Count == 1 && Shown is MyCarsPage);
        }

        [Theory]
        [InlineData("Police", null, typeof(PoliceFeesPage))]
        [InlineData("Parking", null, typeof(CtparkFinesPage))]
        [InlineData("Parking", "PK1001", typeof(CtParkDetailsPg))]
        [InlineData("Permit", null, typeof(PargingSashviPage))]
        public async Task NotificationOpensThatCarsPage(string pageType, string receipt, System.Type expected)
        {
            // The car number is passed in lower case, while the expected title is the upper-case
            // plate AA001AA.
            await SignedIn("01001012345", pageType, "aa001aa", receipt, "AA001AA", "BB002BB");
            await Until(() => Shown.GetType() == expected);
            Assert.Equal("AA001AA", Application.Current.MainPage.Navigation.NavigationStack[1].Title);
        }

        [Fact]
        public async Task BadgeNotificationOpensThatCarsPopup()
        {
            // The Badge type opens no other page. It shows BB002BB's level popup over the car
            // list.
            await SignedIn(null, "Badge", "BB002BB", null, "AA001AA", "BB002BB");
            await Until(() => Shown.FindByName<Grid>("msgBoxHolder").IsVisible && Shown.FindByName<Label>("popupFirstLine").Text == "6 თვე");
        }

        [Fact]
        public void TapOnTheSelectedTabFiresOnlyWhenAskedTo()
        {
            Launch();
            var bar = new customNavigationView();
            var fired = 0;
            bar.OnPageItemSelected += (s, e) => fired++;
            // Main is selected before the taps, so tapping its item taps the item that is already
            // selected.
            bar.SetSelectedPageItem(BottomNavigationPageType.Main);
            var main = All<BottomNavigationItem>(bar).First();

            // By default that tap raises no event. Setting ShouldFireClickOnSelectedItemClick
            // makes the next tap raise exactly one.
            TapView(main);
            Assert.Equal(0, fired);
            bar.ShouldFireClickOnSelectedItemClick = true;
            TapView(main);
            Assert.Equal(1, fired);
        }
    }
}
