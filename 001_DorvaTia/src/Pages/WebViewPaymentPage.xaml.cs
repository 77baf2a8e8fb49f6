/*
 * Displays the page at the given URL in a web view, with a loading overlay placed in the root
 * grid. The two handlers show the overlay when navigation starts and hide it when navigation
 * finishes.
 */
using DorvaTia.Extras.CustomViews;
using DorvaTia.Extras.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorvaTia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebViewPaymentPage : ContentPage
    {
        private readonly LoadingView _loading = new LoadingView();

        public WebViewPaymentPage(string url)
        {
            InitializeComponent();

            ViewInjector.InjectView(rootGrid,_loading);

            webView.Source = new UrlWebViewSource {Url = url};
        }

        private void webView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            _loading.IsLoading = false;
        }

        private void webView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // Runs for every navigation, so each later page load shows the overlay again until the
            // next Navigated event.
            _loading.IsLoading = true;
        }
    }
}
