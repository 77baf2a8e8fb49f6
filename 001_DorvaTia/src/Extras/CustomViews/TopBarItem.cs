using System;
using Xamarin.Forms;

namespace DorvaTia.Extras.CustomViews
{
    /// <summary>
    /// One tab of a top tab bar: its title, underlined while selected; a tap raises OnTapped.
    /// </summary>
    public class TopBarItem : ContentView
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(TopBarItem), string.Empty, propertyChanged: (b, o, n) => ((TopBarItem)b)._titleLbl.Text = n as string);
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(TopBarItem), false, propertyChanged: (b, o, n) => ((TopBarItem)b).paint());

        public string Title { get { return (string)GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
        public bool IsSelected { get { return (bool)GetValue(IsSelectedProperty); } set { SetValue(IsSelectedProperty, value); } }

        public event EventHandler OnTapped;

        private readonly LabelMtavruli _titleLbl = new LabelMtavruli { HorizontalOptions = LayoutOptions.Center };
        private readonly BoxView _underline = new BoxView { HeightRequest = 3, HorizontalOptions = LayoutOptions.Fill };

        public TopBarItem()
        {
            Content = new StackLayout { Spacing = 5, Children = { _titleLbl, _underline } };
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => OnTapped?.Invoke(this, EventArgs.Empty)) });
            paint();
        }

        private void paint()
        {
            _titleLbl.TextColor = IsSelected ? App.PrimaryColor : App.ColNormalGray;
            _underline.Color = IsSelected ? App.PrimaryColor : Color.Transparent;
        }
    }
}
