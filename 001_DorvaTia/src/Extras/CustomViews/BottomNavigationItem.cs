using Xamarin.Forms;

namespace DorvaTia.Extras.CustomViews
{
    /// <summary>
    /// One tab of the bottom bar: the page's icon (its selected variant while selected) over its
    /// caption.
    /// </summary>
    public class BottomNavigationItem : ContentView
    {
        private BottomNavigationPageType _pageType;
        private bool _isSelected;
        private readonly Image _icon = new Image { HeightRequest = 30, Aspect = Aspect.AspectFit };
        private readonly LabelMxedruli _caption = new LabelMxedruli { FontSize = 11, HorizontalOptions = LayoutOptions.Center };

        public BottomNavigationItem()
        {
            Content = new StackLayout { Spacing = 2, Padding = new Thickness(0, 5), Children = { _icon, _caption } };
        }

        public BottomNavigationPageType PageType
        {
            get { return _pageType; }
            set { _pageType = value; update(); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; update(); }
        }

        private void update()
        {
            _icon.Source = _pageType.GetPageIconSource(_isSelected);
            _caption.Text = _pageType.GetPageName();
            _caption.TextColor = _isSelected ? App.PrimaryColor : App.ColNormalGray;
        }
    }
}
