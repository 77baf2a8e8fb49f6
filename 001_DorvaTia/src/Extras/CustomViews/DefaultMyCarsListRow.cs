/*
 * Shows one car in a list: the bound car comes from BindingContext, and taps on its sub-views
 * become events that carry that car to whoever subscribed. Taps on the police, parking-fine and
 * permit areas raise their events only when the car's matching availability flag is true, while
 * badge and top-area taps always raise. The police error panel can be shown or hidden, and the
 * cell is remeasured afterwards. Width handling differs by platform, with UWP following app
 * resizes.
 */
using System;
using DorvaTia.Extras.DependencyServices;
using DorvaTia.Extras.Effects;
using DorvaTia.Extras.Model.Interfaces;
using DorvaTia.Extras.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorvaTia.Extras.CustomViews
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class DefaultMyCarsListRow : ViewCell
  {
    /// <summary>
    /// Read again on every tap, so handlers see the cell's current BindingContext rather than a car
    /// captured at construction.
    /// </summary>
    private IMyCar _theCar => BindingContext as IMyCar;

    public DefaultMyCarsListRow()
    {
      InitializeComponent();
      // Gestures attach after InitializeComponent because the named views exist only once it has
      // run.
      initClickEvents();
      if(!InstanceHolder.PlatformSpecifics.IsDroid)
        outerGrid.Margin = new Thickness(0, 5, 0, 5);
      View.SizeChanged += View_SizeChanged;

      if(InstanceHolder.PlatformSpecifics.IsUwp)
        InstanceHolder.PlatformSpecifics.OnAppSizeChanged += PlatformSpecifics_OnAppSizeChanged;
      textThatNeedsLeading.Effects.Add(new LabelleadingEffect {Leading = 4});
    }

    public event EventHandler<IMyCar> OnPoliceClicked;
    public event EventHandler<IMyCar> OnCtParkClicked;
    public event EventHandler<IMyCar> OnSashviClicked;
    public event EventHandler<IMyCar> OnBadgeClicked;
    public event EventHandler<IMyCar> OnEditCarRequest;
    public event EventHandler<IMyCar> OnAddPriNumTapped;

    private void initClickEvents()
    {
      policeHoverHelperView.GestureRecognizers.Add(new TapGestureRecognizer
      {
        Command = new Command(() =>
      {
        // With no police data the tap does nothing, so subscribers never get a car without it.
        if (_theCar.IsPoliceDataAvailable)
            OnPoliceClicked?.Invoke(this, _theCar);
      })
});

      ctParkHoverHelperView.GestureRecognizers.Add(new TapGestureRecognizer
      {
        Command = new Command(() =>
      {
        if (_theCar.IsParkingFineAvailable)
            OnCtParkClicked?.Invoke(this, _theCar);
      })
      });

      sashviHoverHelperView.GestureRecognizers.Add(new TapGestureRecognizer
      {
        Command = new Command(() =>
      {
        if (_theCar.IsParkingPermitAvailable)
            OnSashviClicked?.Invoke(this, _theCar);
      })
      });

      achievementView.GestureRecognizers.Add(new TapGestureRecognizer
      {
        Command = new Command(() =>
      {
        OnBadgeClicked?.Invoke(this, BindingContext as IMyCar);
      })
      });

      topGridView.GestureRecognizers.Add(new TapGestureRecognizer
      {
        Command = new Command(() =>
      {
        OnEditCarRequest?.Invoke(this, BindingContext as IMyCar);


      })
      });
    }

    private void PlatformSpecifics_OnAppSizeChanged(object sender, SizeChangedEventArgs e)
    {
      View.WidthRequest = e.NewWidth;
    }

    private void View_SizeChanged(object sender, EventArgs e)
    {
      // Caps the column at 700, so a view 1000 wide gives 700 and one 400 wide gives 400.
      column.Width = Math.Min(View.Width, 700);
    }

    private void DontCheckPolice_Tapped(object sender, EventArgs e)
    {
      policeError.IsVisible = false;
      bgPoliceError.IsVisible = false;
      // The error panel's visibility changes the cell height, so the cell is remeasured; UWP also
      // gets an explicit layout pass.
      ForceUpdateSize();
      if(InstanceHolder.PlatformSpecifics.IsUwp)
        ((StackLayout) View).ForceLayout();
    }

    private void PoliceError_Tapped(object sender, EventArgs e)
    {
      policeError.IsVisible = true;
      bgPoliceError.IsVisible = true;
      ForceUpdateSize();
      if(InstanceHolder.PlatformSpecifics.IsUwp)
        ((StackLayout) View).ForceLayout();
    }

    private void CheckPiliceTappedReq(object sender, EventArgs e)
    {
      // Raises the same edit request as a tap on the top area.
      OnEditCarRequest?.Invoke(this, BindingContext as IMyCar);
    }


    private void AddPrivateNumTapped(object sender, EventArgs e)
    {
      OnAddPriNumTapped?.Invoke(this, BindingContext as IMyCar);
    }
  }
}
