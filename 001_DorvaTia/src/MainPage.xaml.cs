using Xamarin.Forms;
using DorvaTia.Extras.CustomViews;
using DorvaTia.WebClient;
using DorvaTia.Application.Managers;
using DorvaTia.UI.Screens.MainForm;
using DorvaTia.UI.Screens.Manager.ScreenHeaderScreen;
using DorvaTia.UI.Screens.Manager.LaunchScreen;
using DorvaTia.UI.Screens.Authorization.LoginForm;
using DorvaTia.UI.Screens.Authorization.OTPForm;
using DorvaTia.UI.Screens.Manager.StartSreen;

namespace DorvaTia
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// InitializeComponent loads MainPage.xaml and builds the Grid with its RoundedView.
        /// Without this call the page stays empty.
        /// </summary>
        public MainPage()
        {
            InitializeComponent();
        }
    }
}
