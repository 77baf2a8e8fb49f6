/*
 * Drives the first-run flow: the terms page, its retry after a failed load, and the intro slides
 * that follow. Each test runs against a fresh device folder from AppTest, and a first Launch is
 * expected to show the agreement page, as LaunchTests asserts. The third test seeds an agreed
 * customer and sets the local flag so that a second Launch opens the intro instead.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DorvaTia.Extras.Settings;
using DorvaTia.Pages;
using ParkingApi;
using Xamarin.Forms;
using Xunit;

namespace DorvaTia.Tests
{
    public class AgreementAndIntroTests : AppTest
    {
        [Fact]
        public async Task AgreeingRegistersAcceptsAndOpensTheIntro()
        {
            Launch();
            // The agreement button is tapped straight away, without waiting for the terms to
            // finish loading.
            Shown.FindByName<Button>("button").SendClicked();

            // Agreeing involves a server call, so the test polls until the intro page takes over.
            await Until(() => Shown is InitialPage);
            Assert.True(InstanceHolder.HasAlreadyAgreedWithTerms);
            // The server-side record is looked up under the same registration id that the app
            // stored locally.
            Assert.True(Server.Customers[InstanceHolder.RegId].Agreed);
        }

        [Fact]
        public async Task FailedLoadTurnsTheButtonIntoARetryThatReloads()
        {
            Launch();
            var page = Shown;
            var button = page.FindByName<Button>("button");
            var webView = All<WebView>(page).Single();
            // The terms address is built from DORVATIA_API_URL, which AppTest's static constructor
            // sets to the in-process server's address.
            Assert.Equal(Environment.GetEnvironmentVariable("DORVATIA_API_URL") + "/default/CustomerAggrement", ((UrlWebViewSource)webView.Source).Url);

            // Reports a failed navigation from the web view. The page is expected to raise this
            // alert, which is answered. It then turns the button into a retry and removes the web
            // view.
            webView.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, webView.Source, "", WebNavigationResult.Failure));
            (await Alert("ვერ მოხერხდა ინტერნეტთან დაკავშირება")).SetResult(true);
            Assert.Equal("განახლება", button.Text);
            Assert.Empty(All<WebView>(page));

            // Tapping the retry is expected to put a new WebView in place, which is checked by
            // reference against the old one.
            button.SendClicked();
            Assert.NotSame(webView, All<WebView>(page).Single());
        }

        [Fact]
        public async Task TappedDotSelectsItsSlideAndSkipOpensMyCars()
        {
            Launch();
            // A fresh registration id with an agreed customer on the server, plus the local flag,
            // makes the second Launch skip the terms.
            var regId = InstanceHolder.RegId = "intro-" + System.Guid.NewGuid().ToString("N");
            Server.Customers[regId] = new Customer { Agreed = true };
            InstanceHolder.HasAlreadyAgreedWithTerms = true;
            Launch();
            var intro = (InitialPage)Shown;

            // The current slide carries three BoxView dots, one per slide. Tapping the third one
            // selects child index 2.
            var dots = All<BoxView>(intro.CurrentPage).ToList();
            Assert.Equal(3, dots.Count);
            TapView(dots[2]);
            Assert.Same(intro.Children[2], intro.CurrentPage);

            // Tap finds the view whose recognizer calls ImageBtn_OnTappedCustomly. Tapping it is
            // expected to record the intro as seen and open the car list.
            Tap(intro.CurrentPage, "ImageBtn_OnTappedCustomly");
            Assert.True(InstanceHolder.HasAlreadySeenInitialPages);
            Assert.IsType<MyCarsPage>(Shown);
        }
    }
}
