using System;
using System.Net.Http;
using DorvaTia.Extras.DataServices;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorvaTia.Extras.Models;

using Status=DorvaTia.Extras.Models.StatusModel;
using ProtectionStatus=DorvaTia.Extras.Models.ProtectionStatusModel;
using Newtonsoft.Json.Linq;

using ZXing.Net.Mobile.Forms;
using ZXing;

using Entry=DorvaTia.Extras.CustomViews.CustomEntry;

namespace DorvaTia.Extras.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DefaultMyCarsListRow : ViewCell
    {
        public DefaultMyCarsListRow()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

			// BindingContext can be null while the cell is recycled; the cast allows it, and the
			// achievement block checks for it.
			var item = (ItemModel)BindingContext;
            
            if (item != null && item.IsAchievementHasData)
            {

                // Picks the icon file: "starpressed.png" once tapped, otherwise "star.png".
                var s = "pressed";
                if (!item.IsAchievementPressed)
                    s = "";
                

                Image myView = new Image{ Source= App.AchievementIconPath + @"\" + "star"+ s + ".png"};
               
                Label myLabel = new LabelMxedruli{ Text = item.GetAchievementText, 
                    TextColor = Color.White, 
                    FontAttributes=FontAttributes.Bold, 
                    LineHeight = item.IsGeo ? 1 : 2 };

                if (item.GetAchievementText.Contains("tap"))
                    myLabel.LineHeight = 1;

                if (item.GetAchievementText.Contains("nd"))
                    myLabel.FontSize = 10;

                          
                // Icon and label share cell (0,1), so the label is drawn over the icon.
                achievementView.Children.Add(myView, 0,1);

                achievementView.Children.Add(myLabel, 0,1);

                achievementView.GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(delegate { achievement_Tapped(); }),
                    });

            }

			// Gesture recognizers are added on every binding change and never removed, so a
			// recycled cell gains another handler each time.
			policeError.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(delegate { policeError_Tapped(); }),
            });

			// Children get their own recognizer as well, so a tap on a child reaches the toggle
			// too.
			foreach (var child in policeError.Children)
			{
				child.GestureRecognizers.Add(new TapGestureRecognizer
				{
					Command = new Command(delegate { policeError_Tapped(); }),
				});
			}

            carNameStack.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(delegate { topGridView_Tapped(); })
                });

            // Row 1 is reset to 10* on every rebind.
            topGridView.RowDefinitions[1].Height = new GridLength(10,GridUnitType.Star); 


        }

        private void topGridView_Tapped()
        {
            var item = (ItemModel)BindingContext;
            ((ListView)ParentView).SelectedItem = item;
        }

        private void policeError_Tapped()
        {
			var item = (ItemModel)BindingContext;

			((ListView)ParentView).SelectedItem = item;
            // An "error" status needs the taller panel, 90 rather than 50.
            if (item.PoliceErrorStatus == "error")
				bgPoliceError.HeightRequest = 90;
            else
				bgPoliceError.HeightRequest = 50;

            policeError.IsVisible = !policeError.IsVisible;

            
            // Relies on this exact tree: ListView, then two parents above it, then a ContentPage;
            // any other nesting throws on the cast.
            var highParentView = ((ContentPage)(((ListView)ParentView).Parent).Parent.Parent);
            if (policeError.IsVisible)
            {
                // Centres the helper under the panel, e.g. X 20, width 100 and helper width 10
                // give 20 + 50 - 5 = 65.
                policeHoverHelperView.TranslationX = policeError.X + ((policeError.Width / 2) - (policeHoverHelperView.Width / 2));
                // Offsets by the height gap between the outer and inner pages plus row 0's height,
                // then lifts 4 units.
                policeHoverHelperView.TranslationY = (highParentView.Height - ((ContentPage)Parent.Parent).Height + topGridView.RowDefinitions[0].Height.Value) - 4;
                policeHoverHelperView.BackgroundColor = Color.FromHex("#ffa200");
				policeHoverHelperView.IsVisible = true;
            }
			else
				policeHoverHelperView.IsVisible = false;

			if (item.IsCTPark)
			{
				// Both properties are unboxed directly, so they must already be set with these
				// types or the casts throw.
				var displayClickedDeviceNotificationCount = ((DateTime)Application.Current.Properties["AfterFailureTimer"]).AddSeconds(App.WaitingTime12Hours);
				// Posts only when online and the wait after the last failure has passed.
				if ((bool)Application.Current.Properties["IsMobileDataOrWiFi"] && DateTime.UtcNow >= displayClickedDeviceNotificationCount)
					App.PostToCloudFunction("cloudCommands", item.Key);
			}

        }

        private void achievement_Tapped()
        {
            var item = (ItemModel)BindingContext;
            ((ListView)ParentView).SelectedItem = item;

            var myImage = item.AchievementIcon;
            // Sets the flag, then refreshes the list so the row rebinds and loads the pressed
            // star.
            item.IsAchievementPressed = true;
            ((ListView)ParentView).Refresh();
        }       

    }



}
