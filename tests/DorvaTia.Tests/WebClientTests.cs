/*
 * Exercises the HTTP web client against the test server from AppTest after signing in, by adding
 * cars and reading back their cover data, and by creating a parking-fee payment. Each test also
 * checks that the client raises LanroZoException when a request is refused.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaTia.Extras.Model.Interfaces;
using DorvaTia.WebClient;
using Xunit;

namespace DorvaTia.Tests
{
    public class WebClientTests : AppTest
    {
        [Fact]
        public async Task AddedCarsComeBackWithTheComputedFiguresAndADuplicateIsRefused()
        {
            await SignedIn("01001012345");
            await HttpWebClient.Instance.AddNewCarAsync("aa001aa", "TP1", "PRIUS");
            await HttpWebClient.Instance.AddNewCarAsync("DD004DD");

            var cars = await HttpWebClient.Instance.GetCarsCoverDataAsync();
            // The model given when the first car was added is echoed back alongside its computed
            // figures.
            Assert.Equal((2, 2, 20, "0", "PRIUS"), (cars[0].CTParkPenalties, cars[0].PatrolPenalties, cars[0].CTParkPermitDaysLeft, cars[0].Level, cars[0].Model));
            // The second car, added without a model, comes back with zero penalties and a null
            // permit-days count and level.
            Assert.Equal((0, 0, null, null), (cars[1].CTParkPenalties, cars[1].PatrolPenalties, cars[1].CTParkPermitDaysLeft, cars[1].Level));

            // Only the letter case differs from the first plate, so the duplicate is detected
            // regardless of case.
            var refused = await Assert.ThrowsAsync<LanroZoException>(() => HttpWebClient.Instance.AddNewCarAsync("AA001AA"));
            Assert.Equal("ეს ავტომობილი უკვე დამატებულია", refused.Message);
        }

        [Fact]
        public async Task PaymentRequestAnswersARedirectAndAnEmptyOneIsRefused()
        {
            await SignedIn();
            var fees = (await HttpWebClient.Instance.GetParkPenalties("AA001AA")).Cast<ICTParkFee>().ToList();

            var url = await HttpWebClient.Instance.GenerateParkingFeePaymentForAll(fees.Where(o => !o.IsPaid).ToList());
            // The last path segment of the returned URL is the key of the payment the server
            // recorded.
            var payment = Server.Payments[url.Split('/').Last()];
            // Only the unpaid fees were sent, so the payment holds just their abonent codes, in
            // order.
            Assert.Equal(new[] { "PK1001", "PK1002", "PK1004" }, payment.Transactions.Select(o => o.AbonentCode));

            await Assert.ThrowsAsync<LanroZoException>(() => HttpWebClient.Instance.GenerateParkingFeePaymentForAll(new List<ICTParkFee>()));
        }
    }
}
