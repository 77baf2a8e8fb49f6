/*
 * Shows a car's parking permit: on its first appearance the page fetches the permit for the car's
 * number, fills the date and duration labels, and turns the share of days left into a colored
 * progress circle drawn by an embedded HTML page in a web view. The HTML template is read once
 * from an assembly resource into a static field shared by every instance. A placeholder in that
 * template is replaced with an initCircle call built from the permit values. If no permit comes
 * back, a "no permit" view is shown instead, and a tap handler opens the purchase page for the
 * same car.
 */
using System;
using System.IO;
using System.Reflection;
using DorvaTia.Extras;
using DorvaTia.Extras.Helpers;
using DorvaTia.Extras.Model.Interfaces;
using DorvaTia.Extras.Settings;
using DorvaTia.WebClient;
using DorvaTia.WebClient.DTO;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorvaTia.Extras.CustomViews;

namespace DorvaTia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PargingSashviPage : ContentPage
    {
        private IMyCar _car;

        /// <summary>
        /// Set on the first OnAppearing so that coming back to this page, for example from the
        /// pushed purchase page, does not fetch and render again.
        /// </summary>
        private bool _isFirstLoaded;

        /// <summary>
        /// Static, so the template chosen and read on first use is reused by later instances for
        /// the rest of the process.
        /// </summary>
        private static string htmlToLoad;

        private LoadingView _loading = new LoadingView();

        protected override async void OnAppearing()
        {
            base.OnAppearing ();

            if (_isFirstLoaded)
                return;
            
            _isFirstLoaded = true;

            // These defaults reach the circle script when the fetch throws, so the page then
            // renders "--" with a zero circle.
            var amountLftStr = "--";
            var stringPath = "";
            var colorCircle = "";
            var circleAmount = "0";
            var displayURL = "დღე";
            
            _loading.IsLoading = true;
            
            try
            {
                {
                    var sashvi = await HttpWebClient.Instance.GetParkPermitAsync(_car.ICarNumber);

                    if (sashvi != null)
                    {
                        amountLftStr = sashvi.DaysLeft.ToString();
                        this.amountLftDaysTxt.Text = amountLftStr;
                        this.dueDateText.Text = sashvi.DueDateValue.ToString("dd'/'MM'/'yyyy");
                        if (sashvi.ActivationDateValue != null)
                        {
                            this.activationDateTxt.Text = ((DateTime)sashvi.ActivationDateValue).ToString("dd'/'MM'/'yyyy");
                        }
                        this.durationText.Text = sashvi.Period;
                        var values =getCircleValues(sashvi);
                        circleAmount = values.Item1;
                        stringPath = values.Item2;
                        colorCircle = values.Item3;
                    }
                    else
                    {
                        // Returning here skips building the web view, so only the "no permit" view
                        // is visible.
                        noSashviView.IsVisible = true;
                        _loading.IsLoading = false;
                        return;
                    }
                }
                
             }
             catch (Exception ex)
             {
                // After the alert, execution falls through and renders the circle with whatever
                // values were set before the failure.
                ex.DisplayException(DisplayAlert);
             }

            if (htmlToLoad == null)
            {
                var assembly = typeof(PargingSashviPage).GetTypeInfo().Assembly;
                var resourceName = InstanceHolder.PlatformSpecifics.HasProblemsWithCircularProgress
                    ? "DorvaTia.Files.index2.html"
                    : "DorvaTia.Files.indexNew.html";
                using (var reader = new StreamReader(assembly.GetManifestResourceStream(resourceName)))
                    htmlToLoad = reader.ReadToEnd();
            }

            // The first four arguments go in as quoted JavaScript strings; circleAmount goes in as
            // a bare number.
            var loadJs = string.Format ("initCircle('{0}', '{1}','{2}','{3}',{4});", amountLftStr, displayURL, stringPath,colorCircle, circleAmount); 

            var js = htmlToLoad.Replace ("JANOJANOJANOJANOJANOJANO", loadJs);
                
            var html = new HtmlWebViewSource ();
            html.Html = js;
                
            _loading.IsLoading = false;
            webView.IsVisible = true;
            webView.Source = html;
            
        }

        /// <summary>
        /// Returns the percent left, the path color and the circle color. As a side effect it also
        /// recolors the days labels. Example: a 30-day span with 15 days left gives 15*100/30 = 50
        /// percent, then 180 degrees, which is yellow; 10 days left gives 33 percent and 118.8
        /// degrees, which stays red.
        /// </summary>
        private Tuple<string, string, string> getCircleValues(ParkPermitDTO permit)
        {
            string stringPath = "#F52F26";
            string colorCircle = "#DB9006";
            string circleAmount = "42";

            var daysLabelColor = App.ColWarningRed;

            try
            {
                // A null ActivationDateValue makes this cast throw. The catch then sets the amount
                // to 0, keeps the red defaults and leaves the label colors unchanged.
                var totalDays = (permit.DueDateValue - ((DateTime) permit.ActivationDateValue)).TotalDays;
                var amountPercent = (int) (permit.DaysLeft*100/totalDays);
                circleAmount = string.Format("{0}", amountPercent);
                var degreeAngle = (double) 360/100*amountPercent;

                       
                // The circle splits into thirds: under 120 degrees keeps the red defaults, 120 up
                // to 240 is yellow, and 240 or more is green.
                if (degreeAngle >= 120 && degreeAngle < 240)
                {
                    colorCircle = "#2D8000";
                    stringPath = "#ffdc17";

                    daysLabelColor = App.ColWarninYellow;
                }
                else if (degreeAngle >= 240)
                {
                    colorCircle = "#1CFF33";
                    stringPath = "#806A00";
                    daysLabelColor = App.ColOkGreen;
                }
                
                amountLftDaysTxt.TextColor = amountLftTitTxt.TextColor = daysLabelColor;
            }
            catch
            {
                circleAmount = "0";
            }
            
            return new Tuple<string, string, string>(circleAmount, stringPath, colorCircle);
        }
        
        private async void onUpdateSashviTapped(object sender, EventArgs e)
        {
            await
                this.Navigation.PushAsync(new BuyPermitPage(_car), App.NavigationAnimation);
        }

        /// <summary>
        /// Picks the embedded logo by the current city, with a generic logo for any other city.
        /// </summary>
        private void setLogoImage ()
        {
            string path;
            
            switch(InstanceHolder.CurrentCity)
            {
                case CityEnum.Tbilisi :
                    path = "DorvaTia.Images.Parking.rsz_ctpark.jpg";
                    break;
                case CityEnum.Batumi :
                    path = "DorvaTia.Images.Parking.Batumiparking.png";
                    break;
                default:
                    path = "DorvaTia.Images.Parking.rsz_parkinglogo.jpg";
                    break;
            }
            
            ctParkIcon.Source = ImageSource.FromResource (path);
        }
        
        public PargingSashviPage (IMyCar car)
        {
            _loading.SetBackgroundColor();

            _car = car;
            // rootGrid exists only after InitializeComponent, so the loading view must be injected
            // after this call.
            InitializeComponent ();
            rootGrid.InjectView(_loading);

            _loading.IsLoading = false;

            Title = car.ICarNumber;
            
            amountLftDaysTxt.Text = "--";
            
            setLogoImage ();

            bottomNavigationView.SetSelectedPageItem(BottomNavigationPageType.Main);
            bottomNavigationView.LetSelfDecideRootNavigation();
            bottomNavigationView.ShouldFireClickOnSelectedItemClick=true;
            
        }

     }
}
