using System;
using Xamarin.Forms;

namespace DorvaTia.Extras.CustomViews
{
    /// <summary>
    /// A row of ItemCount dots; the dot at the 1-based SelectedIndex takes AccentColor, the rest
    /// DefaultColor. A tapped dot raises OnItemClicked with its index.
    /// </summary>
    public class IndicatorView : ContentView
    {
        public class IndicatorItemClicked : EventArgs
        {
            public int IndexClicked { get; set; }
        }

        public static readonly BindableProperty ItemCountProperty = BindableProperty.Create(nameof(ItemCount), typeof(int), typeof(IndicatorView), 0, propertyChanged: (b, o, n) => ((IndicatorView)b).buildDots());
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(IndicatorView), 1, propertyChanged: (b, o, n) => ((IndicatorView)b).paintDots());
        public static readonly BindableProperty AccentColorProperty = BindableProperty.Create(nameof(AccentColor), typeof(Color), typeof(IndicatorView), Color.White, propertyChanged: (b, o, n) => ((IndicatorView)b).paintDots());
        public static readonly BindableProperty DefaultColorProperty = BindableProperty.Create(nameof(DefaultColor), typeof(Color), typeof(IndicatorView), Color.Gray, propertyChanged: (b, o, n) => ((IndicatorView)b).paintDots());

        public int ItemCount { get { return (int)GetValue(ItemCountProperty); } set { SetValue(ItemCountProperty, value); } }
        public int SelectedIndex { get { return (int)GetValue(SelectedIndexProperty); } set { SetValue(SelectedIndexProperty, value); } }
        public Color AccentColor { get { return (Color)GetValue(AccentColorProperty); } set { SetValue(AccentColorProperty, value); } }
        public Color DefaultColor { get { return (Color)GetValue(DefaultColorProperty); } set { SetValue(DefaultColorProperty, value); } }

        public event EventHandler<IndicatorItemClicked> OnItemClicked;

        private readonly StackLayout _dots = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center, Spacing = 10 };

        public IndicatorView()
        {
            Content = _dots;
        }

        private void buildDots()
        {
            _dots.Children.Clear();
            for (var i = 1; i <= ItemCount; i++)
            {
                var index = i;
                var dot = new BoxView { WidthRequest = 12, HeightRequest = 12, CornerRadius = 6 };
                dot.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() => OnItemClicked?.Invoke(this, new IndicatorItemClicked { IndexClicked = index }))
                });
                _dots.Children.Add(dot);
            }
            paintDots();
        }

        private void paintDots()
        {
            for (var i = 0; i < _dots.Children.Count; i++)
                ((BoxView)_dots.Children[i]).Color = i + 1 == SelectedIndex ? AccentColor : DefaultColor;
        }
    }
}
