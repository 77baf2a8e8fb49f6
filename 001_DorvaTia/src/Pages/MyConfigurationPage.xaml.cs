/*
 * Edits the customer's settings: city, automatic notifications, SMS alerts with a phone number,
 * and personal number. On appearing it loads the configuration from the server and fills the
 * controls. The save handler checks the phone number, writes the controls back into the shared
 * configuration object and sends it; on success it updates the global state and closes the page.
 * On disappearing it awaits the caller's refresh action, but only if the saved city or personal
 * number changed and neither a load failure nor the back button set the skip flag.
 */
using System;
using System.Threading.Tasks;
using DorvaTia.Extras;
using DorvaTia.Extras.DependencyServices;
using DorvaTia.Extras.Helpers;
using DorvaTia.Extras.Settings;
using DorvaTia.WebClient;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorvaTia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyConfigurationPage : ContentPage
    {
        private readonly Extras.CustomViews.LoadingView _loading = new Extras.CustomViews.LoadingView();

        private WebClient.DTO.CustomerConfiguration _config;
        /// <summary>
        /// Captured when the page is built and compared with the stored number on disappearing.
        /// </summary>
        private readonly string _personalNumBef = InstanceHolder.UserPrivateNumber;

        /// <summary>
        /// City as loaded; a failed save writes it back so the comparison on disappearing stays
        /// correct.
        /// </summary>
        private int _cityIdBefore;
        /// <summary>
        /// Set by a load failure or the back button; either one suppresses the refresh on
        /// disappearing.
        /// </summary>
        private bool _hasCrashed;
        /// <summary>
        /// Kept in a field so the next appearance can unsubscribe this exact delegate.
        /// </summary>
        private EventHandler<ToggledEventArgs> _notificationsToggled;

        public MyConfigurationPage()
        {
            _loading.SetBackgroundColor();
            InitializeComponent();

            // Placed after InitializeComponent because rootGrid exists only once the XAML is
            // loaded.
            ViewInjector.InjectView(rootGrid, _loading);
            _loading.IsLoading = false;

            mobileEntry.TextChanged += MobileEntry_TextChanged;
        }

        private void MobileEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // can be ""
            if (e.NewTextValue.IsEmpty())
            {
                smsSwitch.IsToggled = false;
                return;
            }

            // Any non-empty text turns SMS on, including text set while loading, so the load sets
            // the SMS switch after the phone text to keep the stored value.
            smsSwitch.IsToggled = true;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            _loading.IsLoading = true;

            try
            {
                // A handler left from an earlier appearance is removed first, so the loaded values
                // below request nothing and one toggle asks the platform once.
                notificationsSwitch.Toggled -= _notificationsToggled;
                _config = await HttpWebClient.Instance.GetCustomerConfiguration();
                _cityIdBefore = _config.City;

                // The picker is zero-based and the city id is one-based, so city 3 selects index
                // 2; the save adds the 1 back.
                cityPicker.SelectedIndex = _config.City - 1;
                notificationsSwitch.IsToggled = _config.EnableAutoNotifications;
                mobileEntry.Text = _config.PhoneNumber ?? string.Empty;
                smsSwitch.IsToggled = _config.EnableSMSCriticalNotifications;
                privNumEntry.Text = _personalNumBef;

                InstanceHolder.CurrentCity = (CityEnum) _config.City;

                notificationsSwitch.Toggled += _notificationsToggled = (sender, args) =>
                {
                    if (notificationsSwitch.IsToggled)
                    {
                        var enabled =
                            DependencyService.Get<INotificationRequest>(DependencyFetchTarget.GlobalInstance)
                                ?.RequestNotification();
                        // A missing service gives null and leaves the switch on; only an explicit
                        // refusal turns it off, and the handler then does nothing because the
                        // switch is off.
                        if (enabled.HasValue && !enabled.Value)
                        {
                            notificationsSwitch.IsToggled = false;
                        }
                    }
                };
            }
            catch (Exception ex)
            {
                await ex.DisplayException(DisplayAlert);
                _hasCrashed = true;

                // The page closes after a load failure, so no control is left without loaded data.
                await Navigation.PopAsync(App.NavigationAnimation);
            }
            finally
            {
                _loading.IsLoading = false;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Pressing back counts like a failure, so no refresh runs on disappearing.
            _hasCrashed = true;
            return base.OnBackButtonPressed();
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();

            if (_hasCrashed)
            {
                return;
            }

            // _config.City keeps a new city only after a save, and the stored number changes only
            // after the server accepts it, so the refresh runs only when the saved city or personal
            // number differs from the values at load.
            if (_config.City != _cityIdBefore
                || _personalNumBef != InstanceHolder.UserPrivateNumber)
            {
                await (CarRefreshAction?.Invoke());
            }
        }

        /// <summary>
        /// Supplied by the page that opens this one.
        /// </summary>
        public Func<Task> CarRefreshAction { get; set; }

        private async void onSaveTapped(object sender, EventArgs e)
        {
            // This check runs only when SMS is on. Spaces and dashes are removed, and the result
            // must match the length of the nine-character literal and parse as a number; "555
            // 12-34-56" becomes "555123456" and passes.
            if ((mobileEntry.Text.Replace(" ", "").Replace("-", "").Length != "555000000".Length 
                || !double.TryParse(mobileEntry.Text.Replace(" ", "").Replace("-", ""), out double tempDouble)) && smsSwitch.IsToggled)
            {
                await DisplayAlert("ყურადღება", "ტელეფონის ნომრის ფორმატი არასწორია", "დახურვა");
                return;
            }

            _loading.IsLoading = true;

            // With no selection the index is -1 and the city becomes 0.
            _config.City = cityPicker.SelectedIndex + 1;
            _config.EnableAutoNotifications = notificationsSwitch.IsToggled;
            _config.EnableSMSCriticalNotifications = smsSwitch.IsToggled;
            _config.PhoneNumber = mobileEntry.Text.Replace(" ", "").Replace("-", "");
            _config.PersonalNumber = privNumEntry.Text;
            try
            {
                var updated = await HttpWebClient.Instance.SetCustomerConfiguration(_config);

                if (updated)
                {
                    await DisplayAlert("ყურადღება", "მონაცემები წარმატებით განახლდა", "დახურვა");
                    InstanceHolder.CurrentCity = (CityEnum) _config.City;
                    // The global number changes only here, after the server accepts the save; this
                    // is what triggers the refresh on disappearing.
                    InstanceHolder.UserPrivateNumber = privNumEntry.Text;
                    await Navigation.PopAsync(App.NavigationAnimation);
                }
                else
                {
                    // Only the city is restored; the other fields keep the edited values for the
                    // next save attempt.
                    _config.City = _cityIdBefore;
                }
            }
            catch (Exception ex)
            {
                _config.City = _cityIdBefore;
                await ex.DisplayException(DisplayAlert);
            }
            finally
            {
                _loading.IsLoading = false;
            }
        }

        private void onMiviriaTapped(object sender, EventArgs e)
        {
            // Opens a fixed web address outside the app.
            Device.OpenUri(new Uri("https://developer.example"));
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Explains why the personal number is needed.
            await DisplayAlert("ყურადღება", "თქვენი პირადი ნომერი საჭიროა პატრულის ჯარიმების შესამოწმებლად.", "დახურვა");
        }
    }
}
