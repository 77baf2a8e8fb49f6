/*
 * Builds a bottom bar of five tabs in equal-width grid columns, keeps exactly one tab marked
 * selected after any selection, and raises OnPageItemSelected when a tab is chosen by tap.
 * SetSelectedPageItem marks a tab without raising the event, which lets a newly built bar show the
 * current tab. LetSelfDecideRootNavigation attaches, at most once per instance, a handler that
 * swaps the app's root page for the chosen tab. Main opens MyCarsPage, and the other four tabs
 * open a placeholder image page carrying a fresh bar of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace DorvaTia.Extras.CustomViews
{
    public class customNavigationView : ContentView
    {
        /// <summary>
        /// List order is the column order, so index 0 (Main) is leftmost and index 4 (More)
        /// rightmost.
        /// </summary>
        private List<BottomNavigationItem> _items;
        private Grid _rootGrid;
        /// <summary>
        /// Set on the first call to LetSelfDecideRootNavigation so later calls do not subscribe the
        /// handler again.
        /// </summary>
        private bool _isMxeci;
        public event EventHandler<BottomNavigationPageType> OnPageItemSelected;

        public customNavigationView()
        {
            _rootGrid = new Grid
            {
                HeightRequest = 65,
                BackgroundColor = Color.White
            };

            _items = new List<BottomNavigationItem> {
                new BottomNavigationItem {
                    PageType = BottomNavigationPageType.Main
                },
                new BottomNavigationItem {
                    PageType = BottomNavigationPageType.Services
                },
                new BottomNavigationItem {
                    PageType = BottomNavigationPageType.MyCard
                },
                new BottomNavigationItem {
                    PageType = BottomNavigationPageType.Offers
                },
                new BottomNavigationItem {
                    PageType = BottomNavigationPageType.More
                }
            };

            _rootGrid.ColumnDefinitions.Clear();
            var i = 0;
            foreach (var item in _items)
            {
                // The item itself is the command parameter, so the tap handler receives exactly
                // the tapped item.
                item.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command((o) => onMenuItemTapped(o as BottomNavigationItem)),
                    CommandParameter = item
                });
                // Star width shares the space equally, so each of the five columns gets one fifth
                // of the bar.
                _rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                Grid.SetColumn(item, i);
                _rootGrid.Children.Add(item);
                i++;
            }

            Content = _rootGrid;
        }

        /// <summary>
        /// A tap on the tab that is already selected is ignored unless
        /// ShouldFireClickOnSelectedItemClick is true. Otherwise every item is cleared before the
        /// target is set, so only one stays selected. The event fires only when fireSelectionEvent
        /// is true.
        /// </summary>
        private void onMenuItemTapped(BottomNavigationItem item, bool fireSelectionEvent = true)
        {
            var selectedItem = _items.FirstOrDefault(o => o.IsSelected);
            if (selectedItem != null && selectedItem.PageType == item.PageType && ShouldFireClickOnSelectedItemClick == false)
                return;

            foreach (var p in _items)
                p.IsSelected = false;
            item.IsSelected = true;
            if (fireSelectionEvent)
                OnPageItemSelected?.Invoke(this, item.PageType);
        }

        /// <summary>
        /// When true, tapping the current tab raises OnPageItemSelected again instead of being
        /// ignored.
        /// </summary>
        public bool ShouldFireClickOnSelectedItemClick { get; set; }

        public void SetSelectedPageItem(BottomNavigationPageType page)
        {
            // First throws InvalidOperationException when no item matches, for example for NONE,
            // which has no tab.
            onMenuItemTapped(_items.First(o => o.PageType == page), false);
        }

        public void LetSelfDecideRootNavigation()
        {
            if (_isMxeci)
                return;

            _isMxeci = true;
            // The handler is added to this bar's own event, so it runs together with any other
            // subscribers on each selection.
            OnPageItemSelected += (a, e) =>
            {
                Page root = null;
                switch (e)
                {
                    case BottomNavigationPageType.NONE:
                        break;
                    case BottomNavigationPageType.Main:
                        root = (new Pages.MyCarsPage(PageType.None));
                        break;
                    case BottomNavigationPageType.Services:
                    case BottomNavigationPageType.MyCard:
                    case BottomNavigationPageType.Offers:
                    case BottomNavigationPageType.More:
                        // Placeholder page: an image filling the space, with a new bar docked at
                        // the bottom.
                        var stack = new StackLayout();
                        stack.Children.Add(new Image { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.Fill,
                            Source = ImageSource.FromResource("DorvaTia.Images.BottomNavigation.comingSoon.png", (System.Reflection.Assembly)null)});
                        var newNavigationView = new customNavigationView { VerticalOptions = LayoutOptions.End };
                        // The new bar gets its own navigation handler before preselection, and
                        // preselection does not fire it. Tapping that same tab on the new page is
                        // therefore ignored while the flag is false.
                        newNavigationView.LetSelfDecideRootNavigation();
                        newNavigationView.SetSelectedPageItem(e);
                        stack.Children.Add(newNavigationView);
                        root = new ContentPage { Title = e.GetPageName(), Content = stack, BackgroundColor = App.PageBgColor };
                        break;
                }

                if (root != null)
                {
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        // On iOS the whole main page is replaced by a new navigation page rooted
                        // at the chosen page.
                        Application.Current.MainPage = new Pages.CustomNavigation(root);
                    }
                    else if (Device.RuntimePlatform == Device.Android)
                    {
                        var nav = Application.Current.MainPage as Pages.CustomNavigation;
                        // On Android the chosen page is inserted beneath the current stack, and
                        // popping to root without animation leaves it as the only page.
                        nav.Navigation.InsertPageBefore(root, nav.Navigation.NavigationStack.First());
                        nav.PopToRootAsync(false);
                    }
                    else
                    {
                        // Platforms other than iOS and Android throw on any tab selection that
                        // produces a page.
                        throw new NotImplementedException("Not Yet Implemented probably for windows yet");
                    }
                }
            };
        }

    }
}
