/*
 * Loads the city's parking permit types once, on first appearance, groups them by car type into
 * SashviGrouper lists and binds them to the list view. Tapping a permit requests a payment URL for
 * that permit and the page's car, then opens it in a payment web page. Each server call shows the
 * loading overlay, and any exception is reported through an alert.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DorvaTia.Extras;
using DorvaTia.Extras.CustomViews;
using DorvaTia.Extras.Helpers;
using DorvaTia.Extras.Model.Interfaces;
using DorvaTia.Extras.Settings;
using DorvaTia.WebClient;
using DorvaTia.WebClient.DTO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorvaTia.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BuyPermitPage : ContentPage
	{
		/// <summary>
		/// One group per car type; Category holds the grouping key and the collection holds that
		/// type's permits.
		/// </summary>
		public class SashviGrouper : ObservableCollection<PermitDescInfo>
		{
			public string Category { get; set; }
		}

		private IMyCar _car;
		/// <summary>
		/// Set before the fetch and never reset, so the list loads at most once per page instance,
		/// even if the fetch fails.
		/// </summary>
		private bool _isFirstLoaded;
		private LoadingView _loading = new LoadingView() { IsLoading = false };

		public BuyPermitPage(IMyCar _car)
		{
			this._car = _car;

			InitializeComponent();
			ViewInjector.InjectView(rootGrid, _loading);
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			if (_isFirstLoaded)
				return;

			_isFirstLoaded = true;
			_loading.IsLoading = true;

			try
			{
				// GroupBy keeps car types in the order they first appear in the server response.
				var items = (await HttpWebClient.Instance.GetParkingPermitTypes((int)InstanceHolder.CurrentCity))
					.GroupBy(item => item.CarType)
					.Select(gr => new
					{
						Category = gr.Key,
						items = gr.ToList()
					});

				var groups = new ObservableCollection<SashviGrouper>();
				foreach (var group in items)
				{
					var grouper = new SashviGrouper() { Category = group.Category };
					foreach (var item in group.items)
						grouper.Add(item);
					groups.Add(grouper);
				}

				listView.ItemsSource = groups;
			}
			catch (Exception ex)
			{
				ex.DisplayException(DisplayAlert);
			}
			_loading.IsLoading = false;
		}

		private async void listView_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			// Clearing the selection lets the same row be tapped again.
			listView.SelectedItem = null;
			_loading.IsLoading = true;
			try
			{
				string paymentUrl = await HttpWebClient.Instance.GenerateSashviPayment(e.Item as PermitDescInfo, _car);
				await Navigation.PushAsync(new WebViewPaymentPage(paymentUrl), App.NavigationAnimation);
			}
			catch (Exception ex)
			{
				ex.DisplayException(DisplayAlert);
			}
			// Reached after success and after a caught exception, so the overlay is always hidden.
			_loading.IsLoading = false;
		}
	}
}
