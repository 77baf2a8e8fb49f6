/*
 * Dashboard screen built from compiled XAML, whose police item opens the cars page.
 */
using DorvaTia.Extras.CustomViews;
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorvaTia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardPage : ContentPage
    {
        public DashboardPage()
        {
            InitializeComponent();
        }

        private void PoliceItemClicked(object sender, EventArgs e)
        {
            // Needs a NavigationPage parent; App.NavigationAnimation decides whether the push
            // animates.
            Navigation.PushAsync(new MyCarsPage(), App.NavigationAnimation);
        }
    }
}
