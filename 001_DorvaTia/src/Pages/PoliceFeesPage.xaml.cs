/*
 * Lists a car's police fines. Each time the page appears it loads the fines from the web client,
 * then totals and counts the unpaid ones into properties that the XAML binds to through
 * BindingContext = this. Paying one fine or all unpaid fines asks the web client for a payment URL
 * and opens it in a pushed web view page. A shared loading overlay is injected once, turned off
 * after each load, and shown around each payment request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaTia.Extras;
using DorvaTia.Extras.CustomViews;
using DorvaTia.Extras.Helpers;
using DorvaTia.Extras.Model.Interfaces;
using DorvaTia.WebClient;
using DorvaTia.WebClient.DTO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorvaTia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PoliceFeesPage : ContentPage
    {
        #region INotifyPropertyChanged

        double _totalAmountToPay;
        /// <summary>
        /// Each setter raises OnPropertyChanged so bound views refresh; OnAppearing is the only
        /// place that sets these from the fetched list.
        /// </summary>
        public double TotalAmountToPay { get { return _totalAmountToPay; } set { _totalAmountToPay = value; OnPropertyChanged(); } }

        bool _hasAnythingToPay;
        public bool HasAnythingToPay { get { return _hasAnythingToPay; } set { _hasAnythingToPay = value; OnPropertyChanged(); } }

        int _feeCount;
        public int FeesCount { get { return _feeCount; } set { _feeCount = value; OnPropertyChanged(); } }

        List<IPoliceFee> _policeFees;
        public List<IPoliceFee> PoliceFees { get { return _policeFees; } set { _policeFees = value; OnPropertyChanged(); } }

        #endregion


        LoadingView _loading = new LoadingView();
        
        IMyCar _car;

        public PoliceFeesPage (IMyCar car)
        {
            HasAnythingToPay = false;
            Title = car.ICarNumber;
            _car = car;
            // Set before InitializeComponent so bindings created from the XAML resolve against
            // this page's properties.
            BindingContext = this;
            
            InitializeComponent ();
            // Must follow InitializeComponent, since rootGrid exists only after the XAML is
            // loaded.
            ViewInjector.InjectView(rootGrid, _loading);
            
            bottomNavigationView.SetSelectedPageItem(BottomNavigationPageType.Main);
            bottomNavigationView.LetSelfDecideRootNavigation();
            bottomNavigationView.ShouldFireClickOnSelectedItemClick = true;
        }

        /// <summary>
        /// Runs on every appearance, including the return from a payment page, so the fines and
        /// totals are fetched again each time.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                var policeFees = await HttpWebClient.Instance.GetPatrolPenalties(_car.ITechNumber, _car.ICarNumber);
                PoliceFees = policeFees.ToList<IPoliceFee>();
                // Fines of 20 and 50 unpaid plus 30 paid give a total of 70, a count of 2, and
                // HasAnythingToPay true.
                TotalAmountToPay = PoliceFees.Where(o => !o.IsPaid).Sum(o => o.IFeeAmount);
                FeesCount = PoliceFees.Where(o => !o.IsPaid).Count();
                HasAnythingToPay = FeesCount > 0;

                // The image depends on all fines, so a car whose fines are all paid shows a list
                // without the image.
                noFeesImg.IsVisible = PoliceFees.Count == 0;
            }
            catch (Exception exp)
            {
                exp.DisplayException(DisplayAlert);
            }
            
            // Reached both after a successful load and after the error alert.
            _loading.IsLoading = false;
        }

        private void policeFeesList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection lets the same row raise ItemSelected again on a later tap.
            policeFeesList.SelectedItem = null;
        }

        async void PoliceFeeListItem_OnFeePayRequested(object sender, IPoliceFee e)
        {
            _loading.IsLoading = true;
            try
            {
                var paymentUrl = await HttpWebClient.Instance.GeneratePoliceFeePayment(e);
                await Navigation.PushAsync(new WebViewPaymentPage(paymentUrl), App.NavigationAnimation);                
            }
            catch (Exception exp)
            {
                exp.DisplayException(DisplayAlert);
            }
            finally
            {
                _loading.IsLoading = false;
            }
        }

        async void AllPoliceFeesPaymentRequest(object sender, EventArgs e)
        {
            _loading.IsLoading = true;
            try
            {
                var fees = PoliceFees.Where(o => !o.IsPaid).ToList();
                // This return still runs the finally block, so the overlay is hidden.
                if (fees.Count == 0)
                    return;

                var paymentUrl = await HttpWebClient.Instance.GeneratePoliceFeePaymentForAll(fees);
                await Navigation.PushAsync(new WebViewPaymentPage(paymentUrl), App.NavigationAnimation);
            }
            catch (Exception exp)
            {
                exp.DisplayException(DisplayAlert);
            }
            finally
            {
                _loading.IsLoading = false;
            }
        }


        async void PoliceFeeListItem_OnVideoImgClicked(object sender, object e)
        {
            // Shows the same fixed alert for whichever item was clicked.
            await DisplayAlert("ყურადღება", "ვიდეო ხელმისაწვდომი არ არის", "დახურვა");
        }
    }
}
