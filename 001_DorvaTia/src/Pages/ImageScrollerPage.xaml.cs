/*
 * Shows a list of image URLs in a carousel and, under it, a row of dots in which the current
 * image's dot is yellow and the rest are gray. The constructor wraps each URL, fills the carousel
 * and hooks its item and position change events, which store the new index and redraw the dots.
 * The dots go back to the first image whenever the page appears. The bottom navigation bar is set
 * to its main item.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaTia.Extras.CustomViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorvaTia.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ImageScrollerPage : ContentPage
	{
		private int _imageCount;
		private int _selectedImgIndex;

		public ImageScrollerPage(List<string> urls)
		{
			InitializeComponent();
			_imageCount = urls.Count;

			initCarouselView(urls.Select(o => new CarouselImageUrl(o)).ToList());
			initBtns(0);

            bottomNavigationView.SetSelectedPageItem(BottomNavigationPageType.Main);
            bottomNavigationView.LetSelfDecideRootNavigation();
            bottomNavigationView.ShouldFireClickOnSelectedItemClick = true;
            initBtns(0);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            initBtns(0);
        }

        void initCarouselView(IList<CarouselImageUrl> urls)
		{
			_imageCount = urls.Count();

			if (_imageCount > 0)
			{
				carouselImages.CurrentItemChanged += (o, e) =>
				{
					// IndexOf returns -1 when the item is not found, and then initBtns draws every
					// dot gray.
					_selectedImgIndex = urls.IndexOf(e.CurrentItem as CarouselImageUrl);

					initBtns(_selectedImgIndex);
				};

				carouselImages.PositionChanged += (o, e) =>
				{
					_selectedImgIndex = e.CurrentPosition;
					initBtns(_selectedImgIndex);
				};
			}

			carouselImages.ItemsSource = urls;
		}

		void initBtns(int index)
		{
			var spans = new FormattedString();

			// There is one dot per image, so zero images give empty text. For example, 3 images
			// with index 1 give gray, yellow, gray.
			for (var i = 0; i < _imageCount; i++)
			{
				var span = new Span();

				if (i != index)
				{
					span.ForegroundColor = Color.Gray;
				}
				else
				{
					span.ForegroundColor = App.WonderfulYellow;
				}

				span.Text = "•";

				spans.Spans.Add(span);
			}

			burtebiLbl.FontSize = 40;
			burtebiLbl.FormattedText = spans;
		}

		/// <summary>
		/// Each URL becomes a separate object. It has no Equals override, so IndexOf matches by
		/// reference.
		/// </summary>
		class CarouselImageUrl
		{
			public string ImageSource { get; set; }

			public CarouselImageUrl(string urlImg)
			{
				ImageSource = urlImg;
			}
		}

	}
}
