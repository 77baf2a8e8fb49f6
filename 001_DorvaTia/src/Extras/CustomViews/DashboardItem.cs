/*
 * Dashboard tile built on a Grid whose label, icon image and rounded view come from its XAML.
 * Setting Title copies the text into the label, and setting IconSrc loads an embedded-resource
 * image into the icon. A tap on the rounded view raises OnItemClicked with the tile as sender.
 * InitializeComponent has to run before the tap recognizer is added, because roundedView is
 * created by it.
 */
using System;
using DorvaTia.Extras.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorvaTia.Extras.CustomViews
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DashboardItem : Grid
	{
		/// <summary>
		/// The change callback writes into titleLbl, which is how the label follows the property.
		/// </summary>
		public static BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(DashboardItem),
																				string.Empty, BindingMode.TwoWay,
																				propertyChanged: titleChanged);

		public static BindableProperty IconSrcProperty = BindableProperty.Create(nameof(IconSrc), typeof(string), typeof(DashboardItem), string.Empty, BindingMode.TwoWay,
																				propertyChanged: srcChanged);
		public string Title
		{
			get { return (string)base.GetValue(TitleProperty); }
			set { base.SetValue(TitleProperty, value); }
		}

		public string IconSrc
		{
			get { return (string)base.GetValue(IconSrcProperty); }
			set { base.SetValue(IconSrcProperty, value); }
		}

		public event EventHandler OnItemClicked;

		public Label TitleView
		{
			get { return this.titleLbl; }
		}

		public Image ImageControl
		{
			get { return this.iconImage; }
		}

		public DashboardItem()
		{
			InitializeComponent();

			this.roundedView.GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command(() =>
				{
					// When nothing has subscribed, a tap does nothing.
					if (OnItemClicked != null)
						OnItemClicked(this, new EventArgs());
				})
			});

			if (InstanceHolder.PlatformSpecifics.IsUwp)
			{
				this.iconImage.HorizontalOptions = LayoutOptions.Center;
			}
			else
			{
				this.iconImage.HorizontalOptions = LayoutOptions.Fill;
			}
		}

		static void titleChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var myControl = bindable as DashboardItem;

			myControl.titleLbl.Text = newValue as string;
		}

		static void srcChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var myControl = bindable as DashboardItem;

			// IconSrc is taken as an assembly resource name, not a file path or a URL.
			myControl.ImageControl.Source = ImageSource.FromResource(newValue as string);
		}
	}
}
