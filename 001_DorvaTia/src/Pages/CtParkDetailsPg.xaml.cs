/*
 * Shows the details of one parking penalty and lets the user pay it. On first appearance the page
 * fetches the penalty details once. It fills a two-column key/value grid and a two-column image
 * grid, then puts the total amount on the pay label. Two tab handlers switch between the two
 * scroll views. A single loading overlay covers both the detail fetch and the payment request,
 * which opens a web payment page.
 */
using DorvaTia.Extras;
using DorvaTia.Extras.CustomViews;
using DorvaTia.Extras.Helpers;
using DorvaTia.Extras.Markups;
using DorvaTia.Extras.Model.Interfaces;
using DorvaTia.WebClient;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorvaTia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CtParkDetailsPg : ContentPage
    {
        #region Feilds

        /// <summary>
        /// Supplied by the constructor. Its IFeeNumber keys the detail request, and the whole
        /// object is sent when generating the payment.
        /// </summary>
        ICTParkFee _ctParkFee;
        /// <summary>
        /// Guards OnAppearing so the detail fetch runs only once. Returning from the image or
        /// payment pages therefore does not reload the data or add rows again.
        /// </summary>
        bool isFirstInited = false;
        LoadingView _loading = new LoadingView();

        #endregion Feilds

        #region Life Cycle

        public CtParkDetailsPg(ICTParkFee iCTParkFee)
        {
            this._ctParkFee = iCTParkFee;
            InitializeComponent();

            // The overlay is injected into rootGrid and then hidden. It is shown only while a web
            // request is in progress.
            ViewInjector.InjectView(rootGrid, _loading);
            _loading.IsLoading = false;

            // When the fee needs no payment, the pay banner and its background are removed from
            // the layout entirely rather than hidden.
            if (iCTParkFee.IsAllOk)
            {
                rootGrid.Children.Remove(payTextBg);
                rootGrid.Children.Remove(payTextHolder);
            }

            bottomNavigationView.SetSelectedPageItem(BottomNavigationPageType.Main);
            bottomNavigationView.LetSelfDecideRootNavigation();
            bottomNavigationView.ShouldFireClickOnSelectedItemClick = true;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            if (isFirstInited)
                return;

            // The flag is set before the await, so an appearance that happens while the request is
            // pending also returns early.
            isFirstInited = true;

            _loading.IsLoading = true;
            try
            {
                // If the request fails, the exception is shown in an alert and the grids keep
                // their XAML contents. The overlay is still hidden after the catch.
                var data = await HttpWebClient.Instance.GetParkPenaltyDetail(this._ctParkFee.IFeeNumber);

                this.InflateLeftSideGrid(data.Merged);
                this.inflateRightSideGrid(data.Images);
                payTextLbl.Text = $"გადაიხადე {data.AllAmount}";
                payTextLariLbl.IsVisible = true;
            }
            catch (Exception ex)
            {
                Extensions.DisplayException(ex, DisplayAlert);
            }
            _loading.IsLoading = false;
        }

        #endregion Life Cycle

        #region Events of UI

        /// <summary>
        /// Each tab handler selects its own tab and shows only its own scroll view, so exactly one
        /// of the two is visible.
        /// </summary>
        void leftTabTapped(object sender, EventArgs e)
        {
            this.leftTab.IsSelected = true;
            this.rightTab.IsSelected = false;

            this.leftScrl.IsVisible = true;
            this.rightScrl.IsVisible = false;
        }

        void rightTabTapped(object sender, EventArgs e)
        {
            this.leftTab.IsSelected = false;
            this.rightTab.IsSelected = true;

            this.leftScrl.IsVisible = false;
            this.rightScrl.IsVisible = true;
        }

        #endregion Events of UI

        #region Functions

        void InflateLeftSideGrid(List<KeyValuePair<string, string>> datas)
        {
            var leftStyle = Resources["leftLabel"] as Style;
            var rightStyle = Resources["rightLabel"] as Style;
            Func<string, Label> createLeftLabel = d =>
            {
                return new Label
                {
                    Text = d,
                    Style = leftStyle
                };
            };
            Func<string, Label> createRightLabel = d =>
            {
                return new Label
                {
                    Text = d,
                    Style = rightStyle
                };
            };

            // leftScrl is detached while rows are built and added back at the end, which makes it
            // the last child of containersHolderGrid.
            containersHolderGrid.Children.Remove(this.leftScrl);
            this.leftSideViewGrid.RowDefinitions.Clear();

            int i = 0;
            // Each pair gets its own auto-height row, with the key in column 0 and the value in
            // column 1. For example, three pairs fill rows 0 to 2.
            foreach (var item in datas)
            {
                this.leftSideViewGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                var left = createLeftLabel(item.Key);
                var right = createRightLabel(item.Value);
                Grid.SetRow(left, i);
                Grid.SetRow(right, i);
                Grid.SetColumn(right, 1);

                this.leftSideViewGrid.Children.Add(left);
                this.leftSideViewGrid.Children.Add(right);

                ++i;
            }
            containersHolderGrid.Children.Add(this.leftScrl);
        }

        void inflateRightSideGrid(List<string> urls)
        {
            // A null or empty list returns early, leaving rightScrl and its grid as they were.
            if (urls == null || urls.Count == 0)
                return;

            Func<string, Image> createImage = (url) =>
            {
                var img = new Image()
                {
                    Source = new UriImageSource()
                    {
                        CachingEnabled = true,
                        Uri = new Uri(url)
                    },
                    HorizontalOptions = LayoutOptions.Fill,
                    HeightRequest = 140,
                    Aspect = Aspect.AspectFill
                };
                img.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        // Builds the list for the image viewer with the tapped URL first and the
                        // rest in their original order. Entries equal to the tapped URL are
                        // skipped, so it appears only once. For example, tapping b in [a, b, c]
                        // gives [b, a, c].
                        var tmp = new List<string>();
                        tmp.Add(url);
                        for (int i = 0; i < urls.Count; ++i)
                        {
                            if (urls[i] == url)
                                continue;
                            tmp.Add(urls[i]);
                        }
                        this.Navigation.PushAsync(new ImageScrollerPage(tmp), App.NavigationAnimation);
                    })
                });
                return img;
            };

            containersHolderGrid.Children.Remove(this.rightScrl);
            this.rightSideViewGrid.RowDefinitions.Clear();

            // Lays out two images per row. An even index adds a new row and uses column 0, and an
            // odd index uses column 1; the row is i / 2. For example, five images make three rows,
            // and index 4 sits at row 2, column 0.
            for (int i = 0; i < urls.Count; ++i)
            {
                if (i % 2 == 0)
                {
                    this.rightSideViewGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                }
                var left = createImage(urls[i]);
                Grid.SetRow(left, i / 2);
                if (i % 2 == 1)
                {
                    Grid.SetColumn(left, 1);
                }
                this.rightSideViewGrid.Children.Add(left);
            }
            containersHolderGrid.Children.Add(this.rightScrl);
        }

        #endregion
        

        #region Events
        /// <summary>
        /// Requests the payment content for this fee and opens it in WebViewPaymentPage. The
        /// finally block hides the overlay whether the request succeeds or fails.
        /// </summary>
        async void payFeeTapped(object sender, EventArgs e)
        {
            _loading.IsLoading = true;
            try
            {
                string content = await HttpWebClient.Instance.GenerateParkingFeePayment(_ctParkFee);
                await Navigation.PushAsync(new WebViewPaymentPage(content), App.NavigationAnimation);
            }
            catch (Exception ex)
            {
                Extensions.DisplayException(ex, this.DisplayAlert);
            }
            finally
            {
                _loading.IsLoading = false;
            }
        }

        #endregion Events
    }
}
