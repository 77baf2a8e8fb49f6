/*
 * A full-size overlay holding a running activity indicator in the app's yellow, shown or hidden by
 * setting IsLoading. On iOS the indicator sits on a 120 by 80 translucent rounded box; other
 * platforms show it bare.
 */
using Xamarin.Forms;
namespace DorvaTia.Extras.CustomViews
{
    internal class LoadingView : ContentView
    {
        public LoadingView()
        {
            BackgroundColor = Color.Transparent;

            // Android draws the indicator at scale 1, every other platform at scale 2.
            var indicator = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 100,
                HeightRequest = 100,
                Color = App.WonderfulYellow,

                Scale = Device.RuntimePlatform == Device.Android ? 1 : 2,
                IsRunning = true
            };

            if (Device.RuntimePlatform == Device.iOS)
            {
                var roundedView = new RoundedView
                {
                    BackgroundColor = Color.FromHex("#88000000"),
                    CornerRadius = 15,
                    BorderThickness = 0,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };

                var grid = new Grid
                {
                    WidthRequest = 120,
                    HeightRequest = 80,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };

                // Added before the indicator so that the grid, which stacks both in its single
                // cell, draws it underneath.
                grid.Children.Add(roundedView);
                grid.Children.Add(indicator);

                Content = grid;
            }
            else
                Content = indicator;

        }

        /// <summary>
        /// Write-only: the value reaches IsVisible later, on the main thread, so reading IsVisible
        /// right after setting it may still give the old state.
        /// </summary>
        public bool IsLoading
        {
            set { setIsVisible(value); }
        }

        public void SetBackgroundColor()
        {
            SetBackgroundColor(Color.Transparent);
        }

        public void SetBackgroundColor(Color color)
        {
            BackgroundColor = color;
        }

        void setIsVisible(bool isVisible)
        {
            Device.BeginInvokeOnMainThread(() => { IsVisible = isVisible; });
        }
    }
}
