/*
 * Wraps a root page in a navigation stack with the app's primary-colored bar, white bar text and
 * the app's page background.
 */
using Xamarin.Forms;


namespace DorvaTia.Pages
{
    class CustomNavigation : NavigationPage
    {
        public CustomNavigation(Page page) : base(page)
        {
            BarBackgroundColor = App.PrimaryColor;
            BarTextColor = Color.White;

            BackgroundColor = App.PageBgColor;
        }
    }
}
