/*
 * Shows an introductory carousel of three slides, each built from an InitialPageModel that
 * supplies colours, text and an embedded image chosen by its index. The page binds to itself.
 * Tapping an indicator item selects the slide with the matching index, and page changes update the
 * page background. Skipping records that the intro was seen in InstanceHolder and replaces the
 * application's main page with a navigation page around MyCarsPage.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaTia.Extras.CustomViews;
using DorvaTia.Extras.Settings;
using IndicatorView = DorvaTia.Extras.CustomViews.IndicatorView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorvaTia.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InitialPage : CarouselPage
	{
        private class InitialPageModel
        {
            public Color BgColor { get; private set; }
            public Color AccentColor { get; private set; }

            /// <summary>
            /// Index picks the embedded resource, so index 2 loads initscreen2.png from the
            /// InitPages images folder.
            /// </summary>
            public ImageSource IconImgSrc => ImageSource.FromResource($"DorvaTia.Images.InitPages.initscreen{Index}.png");
            public int Index { get; private set; }
            public string ContentText { get; private set; }

            public InitialPageModel(int index, Color bgColor, Color accentColor, string contentText)
            {
                AccentColor = accentColor;
                BgColor = bgColor;
                Index = index;
                ContentText = contentText;
            }
        }

	    public InitialPage()
        {
            // Set before InitializeComponent so XAML bindings resolve against this page.
            BindingContext = this;
            InitializeComponent();
            CurrentPageChanged += InitialPage_CurrentPageChanged;

            // Indexes start at 1 and must stay unique, since the indicator handler finds the slide
            // by index with First.
            ItemsSource = new List<InitialPageModel>
            {
                new InitialPageModel(1, Color.FromHex("#0b78d9"), Color.FromHex("#06f492"), "შეამოწმე და გადაიხადე ჯარიმები"),
                new InitialPageModel(2, Color.FromHex("#06bb75"), Color.FromHex("#d6e80f"), "ჯარიმების შემახსენებელი"),
                new InitialPageModel(3, Color.FromHex("#6c14e3"), Color.FromHex("#00dfec"), "მარტივი გადახდები")
            };
        }
        

        private void IndicatorView_OnItemClicked(object sender, IndicatorView.IndicatorItemClicked e)
        {
            if (e.IndexClicked != (SelectedItem as InitialPageModel).Index)
            {
                // First throws if no slide has the clicked index.
                SelectedItem = ((IEnumerable<InitialPageModel>)ItemsSource).Cast<InitialPageModel>().First(o => o.Index == e.IndexClicked);
            }
        }

	    private void InitialPage_CurrentPageChanged(object sender, System.EventArgs e)
	    {
	        var itemsSource = ((IEnumerable<InitialPageModel>) ItemsSource).Cast<InitialPageModel>();
	        // Only the first and last slides set the background, so moving to the middle slide
	        // keeps the previous colour.
	        if (SelectedItem == itemsSource.First())
	        {
	            this.BackgroundColor = itemsSource.First().BgColor;
	        }
            else if (SelectedItem == itemsSource.Last())
            {
                this.BackgroundColor = itemsSource.Last().BgColor;
            }
        }

	    private void ImageBtn_OnTappedCustomly(object sender, System.EventArgs e)
	    {
	        skip();
	    }

        void skip()
        {
            // The flag is set before MainPage is swapped, the point at which this page stops being
            // shown.
            InstanceHolder.HasAlreadySeenInitialPages = true;
            //https://forums.xamarin.com/discussion/33891/changing-the-main-page-from-showmodal
            Application.Current.MainPage = new CustomNavigation(new MyCarsPage(PageType.None, null, null));
        }
	}
}
