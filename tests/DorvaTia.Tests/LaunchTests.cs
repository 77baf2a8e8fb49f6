/*
 * Checks which page a launch opens for the stored flags, that LocalDataManager values persist
 * across launches, and that the push token reaches the server after sign-in and again on refresh.
 */
using System.Linq;
using System.Threading.Tasks;
using DorvaTia.Droid.DepSrvcImp;
using DorvaTia.Extras.Settings;
using DorvaTia.Pages;
using Xunit;

namespace DorvaTia.Tests
{
    public class LaunchTests : AppTest
    {
        [Fact]
        public async Task LaunchShowsThePageTheStoredFlagsCallFor()
        {
            Launch();
            Assert.IsType<AgreementPage>(Shown);

            // Agreement alone leads to the intro on the next launch.
            InstanceHolder.HasAlreadyAgreedWithTerms = true;
            Launch();
            Assert.IsType<InitialPage>(Shown);

            var customer = await SignedIn();
            // After sign-in the main page is the app's CustomNavigation.
            Assert.IsType<CustomNavigation>(Xamarin.Forms.Application.Current.MainPage);
            // The token is registered asynchronously after launch, so the test polls for it.
            await Until(() => customer.NativeRegId != null);
            // The server record holds the Firebase token, the platform name and the app version.
            Assert.Equal((Firebase.Iid.FirebaseInstanceId.Instance.Token, "Android", "1.0"), (customer.NativeRegId, customer.Platform, customer.SoftVersion));
        }

        [Fact]
        public async Task StoredValuesSurviveASecondLaunch()
        {
            Launch();
            var storage = new LocalDataManager();
            storage.SetString("name", "ლანრო");
            storage.SetInt("count", 3);
            storage.SetBool("flag", true);

            Launch();
            storage = new LocalDataManager();
            Assert.Equal(("ლანრო", 3, true), (storage.GetString("name"), storage.GetInt("count"), storage.GetBool("flag")));
            // Keys never written read as an empty string, 0 and false.
            Assert.Equal((string.Empty, 0, false), (storage.GetString("other"), storage.GetInt("other"), storage.GetBool("other")));
        }

        [Fact]
        public async Task RefreshedTokenIsRegisteredWithTheServer()
        {
            var customer = await SignedIn();
            await Until(() => customer.NativeRegId != null);
            // Cleared, so that only the refresh below can set it again.
            customer.NativeRegId = null;

            // Calls the service's refresh hook directly.
            new Droid.MyFirebaseIIDService().OnTokenRefresh();

            await Until(() => customer.NativeRegId == Firebase.Iid.FirebaseInstanceId.Instance.Token);
        }
    }
}
