/*
 * Code-behind for the main page; the constructor only loads the page's XAML layout.
 */
using Xamarin.Forms;
using DorvaTia.Extras.CustomViews;
using DorvaTia.WebClient;

namespace DorvaTia
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
        }
    }
}
