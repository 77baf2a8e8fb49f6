/*
 * Shows the user's cars fetched through HttpWebClient, opens per-car pages, and pops up a
 * congratulation box when a car's achievement count has risen since it was last shown. Cars are
 * loaded on the first OnAppearing, on a connectivity change until one load succeeds, and through
 * the loadCars delegate handed to pushed pages as CarRefreshAction. Constructor values from a
 * notification pick one car and a target page, are used after a successful load, then cleared. The
 * last level shown per car is kept as a JSON string in InstanceHolder settings.
 */
using DorvaTia.Extras;
using DorvaTia.Extras.CustomViews;
using DorvaTia.Extras.DependencyServices;
using DorvaTia.Extras.Helpers;
using DorvaTia.Extras.Model.Interfaces;
using DorvaTia.Extras.Settings;
using DorvaTia.Services;
using DorvaTia.WebClient;
using DorvaTia.WebClient.DTO;
using Newtonsoft.Json;
using Plugin.Connectivity;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
namespace DorvaTia.Pages {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyCarsPage : ContentPage
    {
        /// <summary>
        /// Car number from a notification. It is matched case-insensitively against the loaded cars
        /// and set to null after the first successful load.
        /// </summary>
        private string _carNumFromNot;
        /// <summary>
        /// Target page for that car. When it is Badge, the automatic level check is skipped on that
        /// load. It is reset to None after use.
        /// </summary>
        private PageType _pageTypeFromNot;
        /// <summary>
        /// Passed on to CtparkFinesPage and cleared along with the other notification values.
        /// </summary>
        private string _receiptNumber;
        /// <summary>
        /// Stays false until a load gets past the fetch. The connectivity handler reloads only
        /// while it is false.
        /// </summary>
        private bool _carsLoadedAtLeastOnce = false;
        private LoadingView _loading = new LoadingView();
        /// <summary>
        /// Set before the first load starts, so OnAppearing loads only once per page instance,
        /// including when the page reappears after a pushed page is popped.
        /// </summary>
        private bool _isDataLoaded = false;
        /// <summary>
        /// Car shown in the congratulation box. Sharing uses it, and it is cleared on close so
        /// sharing then does nothing.
        /// </summary>
        private IMyCar _badgeCarClickedItem;

        /// <summary>
        /// Per-car record of the highest achievement count a popup has been shown for, serialized
        /// with short JSON names.
        /// </summary>
        private class CarLevelHolder
        {
            #region Props
            [JsonProperty("cn")]
            public string CarNumber { get; set; }
            [JsonProperty("lnl")]
            public int LastNotifyLevel { get; set; }
            [JsonProperty("ckl")]
            public int CurrKnwonLevel { get; set; }
            #endregion
            /// <summary>
            /// Returns an empty list when nothing is stored, so on first run every car with a count
            /// above 0 qualifies for a popup.
            /// </summary>
            public static List<CarLevelHolder> GetStoredList()
            {
                var storedInSettings = InstanceHolder.CarFeierverkPopuper;
                if (storedInSettings.IsEmpty())
                    return new List<CarLevelHolder>();
                return JsonConvert.DeserializeObject<List<CarLevelHolder>>(storedInSettings);
            }

            /// <summary>
            /// Replaces the whole stored list, so cars missing from the passed list are forgotten.
            /// </summary>
            public static void StoreList(List<CarLevelHolder> carLevels)
            {
                InstanceHolder.CarFeierverkPopuper = JsonConvert.SerializeObject(carLevels);
            }
        }



        public MyCarsPage(PageType pageTypefromNot = PageType.None, string carNumberFromNot = null, string receiptNumber = null)
        {
            _receiptNumber = receiptNumber;
            _carNumFromNot = carNumberFromNot;
            _pageTypeFromNot = pageTypefromNot;
            InitializeComponent();

            // Only Android gets the gray border.
            if (Xamarin.Forms.DependencyService.Get<IPlatformSpecifics>().IsDroid)
            {
                roundedView.BorderThickness = 1;
                roundedView.BorderColor = Color.Gray;
            }

            addAddBtn();
            // The loading view starts hidden. OnAppearing and loadCars switch it on.
            ViewInjector.InjectView(rootGrid, _loading);
            _loading.IsLoading = false;
            // Uses the count cached by the last load, so the empty-state images are right before
            // this page's own fetch finishes.
            emptyImg2.IsVisible = emptyImg.IsVisible = InstanceHolder.CarsCount == 0;
            bottomNavigationView.SetSelectedPageItem(BottomNavigationPageType.Main);
            bottomNavigationView.LetSelfDecideRootNavigation();
            emptyImg.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(async () => { await openAddNewCarPage(); }) });
            // The handler is removed after the first successful load, so the connectivity plugin
            // holds this page only until then.
            CrossConnectivity.Current.ConnectivityChanged += Current_ConnectivityChanged;
        }

        private async void Current_ConnectivityChanged(object sender, Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs e)
        {
            // Retries only when the connection comes back and no load has succeeded yet, which
            // covers a first load that failed while offline.
            if (!_carsLoadedAtLeastOnce && e.IsConnected)
                await loadCars();
        }

        private async void PoliceClicked(object sender, IMyCar item)
        {
            await Navigation.PushAsync(new PoliceFeesPage(item), App.NavigationAnimation);
        }

        private void myCarsListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection keeps rows from staying highlighted and lets the same row
            // raise ItemSelected again.
            this.myCarsListView.SelectedItem = null;
        }

        private async void Handle_OnCtParkClicked(object sender, IMyCar e)
        {
            await Navigation.PushAsync(new CtparkFinesPage(e, _receiptNumber), App.NavigationAnimation);
        }

        private void fbSHareTapped(object sender, EventArgs e)
        {
            // Does nothing when no popup car is set. Otherwise it shares a link built from the
            // car's achievement count and car number.
            if (_badgeCarClickedItem == null)
                return;
            DependencyService.Get<IShare>().Share(string.Format("http://levels.example/DriverLevel/{0}?stateNumber={1}", _badgeCarClickedItem.IAchievementCount, _badgeCarClickedItem.ICarNumber), null);
        }

        private void outsideMsgBoxTapped(object sender, EventArgs e)
        {
            closeCongratzMsgBox();
        }

        private async void showCongratzMsgBox()
        {
            // Starts from transparent and zero scale so the box grows in from nothing once the
            // holder becomes visible.
            this.msgBoxBg.Opacity = 0;
            this.actualMsgBox.Scale = 0;
            this.msgBoxHolder.IsVisible = true;

            await Task.Delay(0);

            Task faderOn = this.msgBoxBg.FadeTo(0.45, 900, Easing.SinOut);
            Task actualMsgBoxScale = this.actualMsgBox.ScaleTo(1, 750, Easing.SpringOut);

            feierverk1.Rotation = 0;
            feierverk2.Rotation = 0;

            Task f1 = feierverk1.RotateTo(360, 700, Easing.SpringOut);
            Task f2 = feierverk2.RotateTo(-360, 700, Easing.SpringOut);

            // The fade, the scale and both rotations run at the same time.
            await Task.WhenAll(faderOn, actualMsgBoxScale, f1, f2);
        }

        private async void closeCongratzMsgBox()
        {
            // Cleared first, so a share tap during the fade-out does nothing.
            this._badgeCarClickedItem = null;

            await Task.Delay(0);

            Task fadeOut = this.msgBoxBg.FadeTo(0.0, 900, Easing.SinIn);
            Task actualMsgBoxScale = this.actualMsgBox.ScaleTo(0, 750, Easing.SpringIn);

            await Task.WhenAll(fadeOut, actualMsgBoxScale);

            // The holder is hidden only after both animations finish.
            this.msgBoxHolder.IsVisible = false;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (!_isDataLoaded)
            {
                // The flag is set before the await, so another OnAppearing during the fetch does
                // not start a second load.
                _isDataLoaded = true;
                _loading.IsLoading = true;
                await loadCars();
                _loading.IsLoading = false;
            }
        }
        private async Task loadCars()
        {
            _loading.IsLoading = true;
            try
            {
                var data = await HttpWebClient.Instance.GetCarsCoverDataAsync();
                // The cached count feeds the constructor's empty-state check the next time this
                // page is built.
                InstanceHolder.CarsCount = data.Count;
                Device.BeginInvokeOnMainThread(() => { emptyImg2.IsVisible = emptyImg.IsVisible = data.Count == 0; });
                this.myCarsListView.ItemsSource = null;
                this.myCarsListView.ItemsSource = data;
                _carsLoadedAtLeastOnce = true;
                // Unsubscribing after success releases the page from the connectivity plugin.
                CrossConnectivity.Current.ConnectivityChanged -= Current_ConnectivityChanged;

                if (_pageTypeFromNot != PageType.Badge)
                {
                    // Shows at most one car's popup per load. With a Badge notification this check
                    // is skipped, and stored levels stay unchanged on that load.
                    var itemToNot = checkForCarNewlever(data.ToList<IMyCar>());
                    if (itemToNot != null)
                        DefaultMyCarsListRow_OnBadgeClicked(null, itemToNot);
                }

                if (_carNumFromNot.IsNotEmpty())
                {
                    // Comparison is case-insensitive, so "ab123" matches "AB123".
                    var carToOpenAtOnceOnLoad = data.FirstOrDefault(o => o.ICarNumber.ToLower() == _carNumFromNot.ToLower());
                    if (carToOpenAtOnceOnLoad != null)
                    {
                        switch (_pageTypeFromNot)
                        {
                            case PageType.None:
                                break;
                            case PageType.Badge:
                                DefaultMyCarsListRow_OnBadgeClicked(null, carToOpenAtOnceOnLoad);
                                break;
                            case PageType.Police:
                                PoliceClicked(null, carToOpenAtOnceOnLoad);
                                break;
                            case PageType.Parking:
                                Handle_OnCtParkClicked(null, carToOpenAtOnceOnLoad);
                                break;
                            case PageType.Permit:
                                sashviClicked(null, carToOpenAtOnceOnLoad);
                                break;
                        }
                    }
                    // Cleared even when no car matched, so a later refresh never replays the
                    // notification.
                    _carNumFromNot = null;
                    _receiptNumber = null;
                    _pageTypeFromNot = PageType.None;
                }
            }
            catch (Exception ex)
            {
                // If the fetch throws, _carsLoadedAtLeastOnce stays false, so a later connectivity
                // change still retries.
                ex.DisplayException(DisplayAlert);
            }
            _loading.IsLoading = false;
        }

        private void msgBoxHolder_SizeChanged(object sender, EventArgs e)
        {
            // Caps the box at 300 by 250 but shrinks it on smaller holders. For example, a holder
            // 280 wide gives a width of 280.
            this.actualMsgBox.WidthRequest = Math.Min(300, this.msgBoxHolder.Width);
            this.actualMsgBox.HeightRequest = Math.Min(250, this.msgBoxHolder.Height);
        }

        protected override bool OnBackButtonPressed()
        {
            // Back closes an open popup instead of leaving the page.
            if (this.msgBoxHolder.IsVisible)
            {
                closeCongratzMsgBox();
                return true;
            }
            return base.OnBackButtonPressed();
        }
        private void addAddBtn()
        {
            ToolbarItems.Add(new ToolbarItem("დამატება", "ic_add_white_24dp.png", async () =>
            {
                await openAddNewCarPage();
            }, ToolbarItemOrder.Primary));

            ToolbarItems.Add(new ToolbarItem("პარამეტრები", "ic_settings_white_24dp.png", async () =>
            {
                await Navigation.PushAsync(new MyConfigurationPage() { CarRefreshAction = loadCars }, App.NavigationAnimation); 
            }, ToolbarItemOrder.Primary));
        }

        /// <summary>
        /// Static, so the guard is shared by every instance of this page and by both the add and
        /// edit paths. It blocks repeated taps while a push is awaited.
        /// </summary>
        static bool _isWaitingForModalPageToOpen;
        private async Task openAddNewCarPage()
        {
            if (_isWaitingForModalPageToOpen)
                return;
            _isWaitingForModalPageToOpen = true;
            await Navigation.PushAsync(new AddNewCarPage() { CarRefreshAction = loadCars }, App.NavigationAnimation);
            _isWaitingForModalPageToOpen = false;
        }

        private async void sashviClicked(object sender, IMyCar e)
        {
            await Navigation.PushAsync(new PargingSashviPage(e), App.NavigationAnimation);
        }

        private void DefaultMyCarsListRow_OnBadgeClicked(object sender, IMyCar e)
        {
            // Set before the animation so sharing works at once. The texts are filled right after
            // the animation starts.
            _badgeCarClickedItem = e;
            showCongratzMsgBox();
            popupFirstLine.Text = string.Format("{0}", e.IAchievementText);
            popupSecondLine.Text = "ჯარიმის გარეშე";
        }

        private async void DefaultMyCarsListRow_OnEditCarRequest(object sender, IMyCar e)
        {
            if (_isWaitingForModalPageToOpen)
                return;
            _isWaitingForModalPageToOpen = true;
            await Navigation.PushAsync(new AddNewCarPage(e) { CarRefreshAction = loadCars }, App.NavigationAnimation);
            _isWaitingForModalPageToOpen = false;
        }

        /// <summary>
        /// Takes each car's current count (null counts as 0) and last shown level, picks the first
        /// car whose count is higher, records its count as shown, and returns that car. For
        /// example, stored AB at 2 with cars AB at 3 and CD at 1 returns AB. The next load returns
        /// CD, and after that no car is returned until a count rises.
        /// </summary>
        private IMyCar checkForCarNewlever(List<IMyCar> cars)
        {
            var storedInSettings = CarLevelHolder.GetStoredList();

            var currLevelExtractList = cars.Select(o => new CarLevelHolder() { CarNumber = o.ICarNumber, CurrKnwonLevel = o.IAchievementCount ?? 0, LastNotifyLevel = 0 }).ToList();

            foreach (var bnCar in currLevelExtractList)
            {
                var storedItem = storedInSettings.FirstOrDefault(o => o.CarNumber.ToLower() == bnCar.CarNumber.ToLower());
                if(storedItem != null)
                {
                    bnCar.LastNotifyLevel = storedItem.LastNotifyLevel;
                }
            }

            var toNotif = currLevelExtractList.FirstOrDefault(o => o.CurrKnwonLevel > o.LastNotifyLevel);

            if(toNotif != null)
            {
                toNotif.LastNotifyLevel = toNotif.CurrKnwonLevel;
                CarLevelHolder.StoreList(currLevelExtractList.ToList());
                return cars.FirstOrDefault(o => o.ICarNumber.ToLower() == toNotif.CarNumber.ToLower());
            }
            // Saved even when no car qualifies, so new cars are recorded and removed cars are
            // dropped.
            CarLevelHolder.StoreList(currLevelExtractList.ToList());
            return null;
        }

        private async void DefaultMyCarsListRow_OnAddPriNumTapped(object sender, IMyCar e)
        {
            // Opens the settings page with the same refresh delegate as the toolbar settings
            // button.
            await Navigation.PushAsync(new MyConfigurationPage() { CarRefreshAction = loadCars }, App.NavigationAnimation);
        }
    }
}
