/*
 * Lets the user add a new car or edit or delete an existing one; the car passed to the constructor
 * decides which mode the page is in and which buttons stay on screen. Plate and tech-pass numbers
 * can be typed in or filled by scanning a code with ZXing, which also supplies a car model that
 * has no visible field. Each action shows the shared loading overlay, calls HttpWebClient, and on
 * success pops this page and then awaits CarRefreshAction so the caller can reload its list.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;
using DorvaTia.WebClient;
using DorvaTia.Extras.Helpers;
using DorvaTia.Extras.CustomViews;
using DorvaTia.Extras.Effects;
using DorvaTia.Extras.Model.Interfaces;
	
namespace DorvaTia.Pages
{	
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class AddNewCarPage : ContentPage
	{
		/// <summary>
		/// Car being edited; null means the page is in add mode.
		/// </summary>
		IMyCar _myCar;
		/// <summary>
		/// Model name has no text field, so it is kept here, taken from the existing car or the
		/// last scan, and sent with add and update requests.
		/// </summary>
		private string _carModelStr = string.Empty;
		/// <summary>
		/// Stops a second scanner page from being opened while one is already being pushed.
		/// </summary>
		bool _isScanning;

		public AddNewCarPage (): this(null)
		{	
		}

		LoadingView _loading = new LoadingView();
		public AddNewCarPage (IMyCar car)
		{		
			Title = "LanroZo";
			// The in-page close item is the way back, and the navigation bar is shown only on iOS.
			NavigationPage.SetHasBackButton(this, false);
			NavigationPage.SetHasNavigationBar(this, Device.RuntimePlatform == Device.iOS);

			ToolbarItems.Add(new ToolbarItem{ Icon= "ic_close_white.png", Command= new Command(async ()=> await Navigation.PopAsync (App.NavigationAnimation))});

			_myCar = car;

			InitializeComponent ();

			// On iOS the navigation bar already shows the title, so the in-page title label is
			// removed.
			if(Device.RuntimePlatform == Device.iOS)
				((StackLayout)titleLanroZo.Parent).Children.Remove (titleLanroZo);

			// The overlay stays hidden until a request starts.
			ViewInjector.InjectView(rootGrid, _loading);
            _loading.IsLoading = false;

			try
			{
                // Add mode drops the remove and change buttons; edit mode drops the add button and
                // fills the fields from the car.
                if (_myCar == null)
                {
                    ((StackLayout)removeBtn.Parent).Children.Remove(removeBtn);
                    ((StackLayout)changeBtn.Parent).Children.Remove(changeBtn);
                }
                else
                {
                    ((StackLayout)adddBtn.Parent).Children.Remove(adddBtn);

                    _carModelStr = _myCar.ICarName ?? string.Empty;
                    techPassTxt.Text = _myCar.ITechNumber;
                    carNumTxt.Text = _myCar.ICarNumber;
                } 
			}
			catch(Exception)
				{}			
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
		}

		async void ScanTapped(object sender, EventArgs e)
		{
            // The permission check runs only when a checker delegate is set; without one, scanning
            // starts directly.
            if (Extras.Settings.InstanceHolder.CheckIfIHaveCamerapermission != null && !Extras.Settings.InstanceHolder.CheckIfIHaveCamerapermission())
            {
                var alertIdPic = await this.DisplayAlert("ყურადღება", "კამერის გამოყენების უფლება საჭიროა ტექ-პასპორტის დასკანერებისათვის", "გაგრძელება", "დახურვა");
                if (alertIdPic)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // After the request the permission is checked again, and if granted, the
                        // method re-enters itself and takes the scanning branch; if still denied,
                        // nothing more happens.
                        Extras.Settings.InstanceHolder.RequestCameraPermission?.Invoke();
                        if(Extras.Settings.InstanceHolder.CheckIfIHaveCamerapermission())
						{	
							ScanTapped(sender, e);
                        }
                    });
                }
            }
            else
            {
                if (_isScanning) return;
                _isScanning = true;

                var stackLayout = new StackLayout();

                var buttonCancel = new Button { Text = "გაუქმება", TextColor = Color.White, BackgroundColor = App.ColOkGreen };
                stackLayout.VerticalOptions = LayoutOptions.End;

                stackLayout.Children.Add(buttonCancel);

                // The custom overlay puts the cancel button at the bottom of the scanner.
                var scanPage = new ZXingScannerPage(null, stackLayout);

                buttonCancel.Clicked += (s, ex) => Device.BeginInvokeOnMainThread(async () => { scanPage.IsScanning = false; await Navigation.PopModalAsync(); });

                scanPage.OnScanResult += result =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        scanPage.IsScanning = false;

                        if(Navigation.ModalStack.Any())
                            await Navigation.PopModalAsync();

                        // Only non-blank scanned numbers overwrite the fields, but the model is
                        // always replaced, even with a blank value.
                        var qrComponent = QRCodeHelper.GetQrCodeComponent(result.Text);

                        if (!string.IsNullOrWhiteSpace(qrComponent.RegistrationNumber))
                            carNumTxt.Text = qrComponent.RegistrationNumber;
                        
                        if (!string.IsNullOrWhiteSpace(qrComponent.TechPassNumber))
                            techPassTxt.Text = qrComponent.TechPassNumber;
						
                        _carModelStr = qrComponent.CarModel;
                    });
                };

                // PushModalAsync completes once the scanner is shown, so the flag is cleared at
                // that point, not when the scanner closes.
                await Navigation.PushModalAsync(scanPage);

                _isScanning = false;
            }			
		}

		/// <summary>
		/// Set by the opener and awaited after a successful add, delete or update, once this page
		/// has been popped.
		/// </summary>
		public Func<Task> CarRefreshAction { get; set;}

        async void OnAddTapped(object sender, EventArgs e)
        {
            // Only the plate number is required; the tech-pass number and model may be blank.
            if (string.IsNullOrWhiteSpace(carNumTxt.Text))
            {
                await DisplayAlert("ყურადღება", "მანქანის სახელმიფო ნომრის შეყვანა აუცილებელია", "დახურვა");
                return;
            }
            else
                _loading.IsLoading = true;

            try
            {
                var isAdded = await HttpWebClient.Instance.AddNewCarAsync(carNumTxt.Text, techPassTxt.Text, _carModelStr);

                if (isAdded)
                {
                    await Navigation.PopAsync();

                    await CarRefreshAction?.Invoke();
                }
                else
                    await this.DisplayAlert("ყურადღება", "მანქანა ვერ დაემატა, გთხოვთ სცადეთ ახლიდან", "გათიშვა");
            }
            catch (Exception ex)
                {
                // Exceptions are passed to a shared helper, with DisplayAlert as the way to show
                // them.
                Extensions.DisplayException(ex, DisplayAlert);
            }
            finally
            {
                // The finally block hides the overlay on the success, failure and exception paths
                // alike.
                _loading.IsLoading = false;
            }
        }

        async void OnRemoveTapped(object sender, EventArgs e)
        {
            _loading.IsLoading = true;

            try
            {
                // Deletion sends the whole car object rather than only its id.
                var isDeleted = await HttpWebClient.Instance.DeleteCustomerCar(_myCar);

                if (isDeleted)
                {
                    await Navigation.PopAsync();
                    await CarRefreshAction?.Invoke();
                }
                else
                {
                    await this.DisplayAlert("ყურადღება", "მანქანა ვერ წაიშალა, გთხოვთ სცადეთ ახლიდან", "გათიშვა");
                    _loading.IsLoading = false;
                }				
			}
            catch (Exception ex)
                {
				Extensions.DisplayException(ex, DisplayAlert);
            }

			_loading.IsLoading = false;
        }   

        async void OnSaveTapped(object sender, EventArgs e)
        {
            _loading.IsLoading = true;

            try
            {
                // The update is keyed by _myCar.Id, so it relies on the page being in edit mode.
                var isEdited = await HttpWebClient.Instance.UpdateCustomerCar(_myCar.Id, carNumTxt.Text, techPassTxt.Text, _carModelStr);

                if (isEdited)
                {
                    await Navigation.PopAsync();

                    await CarRefreshAction?.Invoke();
                }
                else
                    await this.DisplayAlert("ყურადღება", "მანქანა ვერ განახლდა, გთხოვთ სცადეთ ახლიდან", "გათიშვა");
            }
            catch (Exception ex)
                {
                Extensions.DisplayException(ex, DisplayAlert);
            }

            _loading.IsLoading = false;
        }
    }
}
