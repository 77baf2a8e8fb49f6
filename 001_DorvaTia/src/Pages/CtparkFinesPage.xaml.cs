/*
 * Shows the parking fines for one car and lets the user pay one fine or all unpaid fines at once.
 * The page binds to itself, so each property setter raises a change notification that refreshes
 * the XAML bindings. On appearing it loads the fines over HTTP, fills the list and the totals, and
 * can open one fine's detail page straight away when a receipt number was passed in. Each payment
 * handler asks the web client for a payment result and opens it in a web-view payment page, with
 * the loading overlay shown meanwhile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaTia.Extras;
using DorvaTia.Extras.CustomViews;
using DorvaTia.Extras.Helpers;
using DorvaTia.Extras.Model.Interfaces;
using DorvaTia.Extras.Settings;
using DorvaTia.WebClient;
using DorvaTia.WebClient.DTO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorvaTia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CtparkFinesPage : ContentPage
    {
        private readonly LoadingView _loading = new LoadingView();

        /// <summary>
        /// Holds the full list as loaded, paid and unpaid, and the pay-all handler filters it again
        /// at payment time.
        /// </summary>
        private List<ICTParkFee> _ctParkFees;

        public List<ICTParkFee> CTparkFees
        {
            get { return _ctParkFees; }
            set
            {
                _ctParkFees = value;
                OnPropertyChanged();
            }
        }

        private bool _hasAnythingToPay;

        public bool HasAnythingToPay
        {
            get { return _hasAnythingToPay; }
            set
            {
                _hasAnythingToPay = value;
                OnPropertyChanged();
            }
        }

        private double _totalAmountToPay;

        public double TotalAmountToPay
        {
            get { return _totalAmountToPay; }
            set
            {
                _totalAmountToPay = value;
                OnPropertyChanged();
            }
        }

        private int _feeCount;

        public int FeesCount
        {
            get { return _feeCount; }
            set
            {
                _feeCount = value;
                OnPropertyChanged();
            }
        }

        private string _receiptNumber;
        private bool _isInited;
        private IMyCar _myCar;

        /// <summary>
        /// The receipt number is optional; when it is given, the matching fine's detail page opens
        /// after the first successful load.
        /// </summary>
        public CtparkFinesPage(IMyCar myCar, string receiptNumber = null)
        {
            _receiptNumber = receiptNumber;
            HasAnythingToPay = false;
            _myCar = myCar;
            InitializeComponent();

            ViewInjector.InjectView(rootGrid, _loading);

            // Binding to the page itself is what lets the properties below drive the XAML.
            BindingContext = this;
            Title = myCar.ICarNumber;

            setLogoImage();
            bottomNavigationView.SetSelectedPageItem(BottomNavigationPageType.Main);
            bottomNavigationView.LetSelfDecideRootNavigation();
            bottomNavigationView.ShouldFireClickOnSelectedItemClick = true;
        }

        private void setLogoImage()
        {
            string imageUrl;

            // Gori and any city without its own case fall through to the generic parking logo,
            // which is loaded as an embedded resource.
            switch (InstanceHolder.CurrentCity)
            {
                case CityEnum.Tbilisi:
                    imageUrl = "DorvaTia.Images.Parking.rsz_ctpark.jpg";
                    break;
                case CityEnum.Batumi:
                    imageUrl = "DorvaTia.Images.Parking.Batumiparking.png";
                    break;
                case CityEnum.Gori:
                default:
                    imageUrl = "DorvaTia.Images.Parking.rsz_parkinglogo.jpg";
                    break;
            }
            parkingIMageLogo.Source = ImageSource.FromResource(imageUrl);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (_isInited) return;
            try
            {
                var fees = await HttpWebClient.Instance.GetParkPenalties(_myCar.ICarNumber);

                CTparkFees = fees.ToList<ICTParkFee>();

                // Only fines with IsAllOk false are counted and summed, so for unpaid prices 10
                // and 15 plus one settled fine of 20, FeesCount is 2 and the total is 25.
                FeesCount = fees.Where(o => !o.IsAllOk).Count();
                TotalAmountToPay = (double) fees.Where(o => !o.IsAllOk).Sum(o => o.IPrice);
                // This tests all fines, not only unpaid ones, so a car whose fines are all settled
                // shows the list without the empty image.
                noFeesImg.IsVisible = fees.Count == 0;

                // The pay-all bar shows only while some fine is unpaid.
                HasAnythingToPay = FeesCount > 0;
                ctParkFeesList.ItemsSource = fees;

                // ReSharper disable once InvertIf
                if (_receiptNumber.IsNotEmpty())
                {
                    // The comparison lower-cases both sides, so "ab12" matches "AB12".
                    var f = fees.FirstOrDefault(o => o.IFeeNumber.ToLower() == _receiptNumber.ToLower());

                    if (f != null)
                    {
                        // The tap handler reads only e.Item, so a null sender is enough to reuse
                        // it here.
                        ListITemTap(null, new ItemTappedEventArgs(null, f));
                    }
                    // Clearing the number stops a later OnAppearing from opening the same detail
                    // page again.
                    _receiptNumber = null;
                }
            }
            catch (Exception e)
            {
                e.DisplayException(DisplayAlert);
            }

            // This runs after both the success path and the caught failure, because the catch does
            // not rethrow.
            _loading.IsLoading = false;
        }

        private void CtparkFeesList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Resetting the selection keeps no row highlighted; taps are handled separately by
            // ListITemTap.
            ctParkFeesList.SelectedItem = null;
        }

        private void ListITemTap(object sender, ItemTappedEventArgs e)
        {
            Navigation.PushAsync(new CtParkDetailsPg(e.Item as ICTParkFee), App.NavigationAnimation);
        }

        private async void CTParkFineListItem_OnFeePayRequested(object sender, ICTParkFee e)
        {
            try
            {
                _loading.IsLoading = true;

                // The returned value is passed unchanged to WebViewPaymentPage, which performs the
                // actual payment.
                var s = await HttpWebClient.Instance.GenerateParkingFeePayment(e);

                await Navigation.PushAsync(new WebViewPaymentPage(s), App.NavigationAnimation);
            }
            catch (Exception exception)
            {
                exception.DisplayException(DisplayAlert);
            }
            finally
            {
                _loading.IsLoading = false;
            }
        }

        private async void allCtParkFeesPayment(object sender, EventArgs e)
        {
            try
            {
                _loading.IsLoading = true;

                // The unpaid set is rebuilt from the stored list at the moment of the tap.
                var fees = _ctParkFees.Where(o => !o.IsAllOk).ToList();

                // With nothing unpaid it returns early, and the finally block still hides the
                // overlay.
                if (fees.Count == 0)
                    return;

                var s = await HttpWebClient.Instance.GenerateParkingFeePaymentForAll(fees);
                await Navigation.PushAsync(new WebViewPaymentPage(s), App.NavigationAnimation);
            }
            catch (Exception exception)
            {
                exception.DisplayException(DisplayAlert);
            }
            finally
            {
                _loading.IsLoading = false;
            }
        }
    }
}
