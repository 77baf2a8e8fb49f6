/*
 * Shows the customer agreement in a web view, loaded from the URL that HttpWebClient provides,
 * with a loading overlay injected into the root grid. When navigation finishes, the Navigated
 * handler sets hasError and the button caption. The click handler reads hasError to choose its
 * path. On error it rebuilds the web view to retry. Otherwise it requests a new registration id,
 * accepts the agreement with it, records both in InstanceHolder and replaces the main page with
 * InitialPage.
 */
using DorvaTia.Extras.CustomViews;
using DorvaTia.Extras.Helpers;
using DorvaTia.Extras.Settings;
using DorvaTia.WebClient;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorvaTia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgreementPage : ContentPage
    {
        bool hasError = false;
        private readonly LoadingView _loadingView = new LoadingView();

        public AgreementPage()
        {
            InitializeComponent();

            ViewInjector.InjectView(rootGrid, _loadingView);

            addWebView();

            if (Device.RuntimePlatform == "iOS")
                rootGrid.Padding = new Thickness(0, 20, 0, 0);
        }

        private void addWebView()
        {
            // Only a child whose exact type is WebView matches. Its handler is detached before
            // removal so a discarded view cannot still drive this page's state.
            var oldWebView = rootGrid.Children.ToList().FirstOrDefault(o => o.GetType() == typeof(WebView)) as WebView;
            if (null != oldWebView)
            {
                oldWebView.Navigated -= WebView_Navigated;
                rootGrid.Children.Remove(oldWebView);
            }

            var webView = new WebView();
            // Inserting at index 0 draws the web view beneath children added earlier, such as the
            // injected loading view.
            rootGrid.Children.Insert(0, webView);

            webView.Navigated += WebView_Navigated;
            webView.Source = new UrlWebViewSource
            {
                Url = HttpWebClient.Instance.CustAgreementUrl
            };
        }

        async void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // After a failure the view is removed from the grid, so the next addWebView has
            // nothing to detach.
            if (e.Result != WebNavigationResult.Success)
            {
                // remove webview
                rootGrid.Children.Remove(sender as View);

                // This is the same text as the alert's button, so the page button reads as a
                // retry.
                button.Text = "განახლება";

                await DisplayAlert("ყურადღება", "ვერ მოხერხდა ინტერნეტთან დაკავშირება", "განახლება");

                hasError = true;
            }
            else
            {
                button.Text = "ვეთანხმები";
                hasError = false;
            }

            // The overlay is hidden after both outcomes.
            _loadingView.IsLoading = false;
        }

        async void Button_Clicked(object sender, EventArgs e)
        {
            if (hasError)
            {
                addWebView();
                return;
            }

            try
            {
                _loadingView.IsLoading = true;
                // The id is stored before acceptance is sent. If acceptance throws, InstanceHolder
                // keeps the new id while HasAlreadyAgreedWithTerms stays unset.
                var newRegId = await HttpWebClient.Instance.GetNewRegistrationIdAsync();
                InstanceHolder.RegId = newRegId;

                await HttpWebClient.Instance.AcceptAggrementAsync(newRegId);
                InstanceHolder.HasAlreadyAgreedWithTerms = true;

                // This line is reached only when both requests succeed.
                Application.Current.MainPage = new InitialPage();
            }
            catch (Exception ex)
            {
                ex.DisplayException(this.DisplayAlert);
            }

            _loadingView.IsLoading = false;
        }
    }
}
