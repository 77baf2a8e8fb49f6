/*
 * Builds this row's view tree in code: a car header and fines grid centred in a white grid, with a
 * police-warning row and a badge shown or hidden by bindings.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorvaTia.Extras.Effects;
using DorvaTia.Extras.Markups;

namespace DorvaTia.Extras.CustomViews {
    public partial class DefaultMyCarsListRow : ViewCell {

        // The views the handlers in DefaultMyCarsListRow.cs reach; built below.
        private Grid outerGrid, topGridView, achievementView;
        /// <summary>
        /// Auto-width middle column between two equal star columns, so the row's content stays
        /// centred.
        /// </summary>
        private ColumnDefinition column;
        private StackLayout carNameStack, policeError;
        private BoxView policeHoverHelperView, ctParkHoverHelperView, sashviHoverHelperView, bgPoliceError;
        private Label textThatNeedsLeading;

        private static ImageSource FromResource(string path) {
            return (ImageSource)((IMarkupExtension)new ImageFromResource { Source = path }).ProvideValue(null);
        }

        private void InitializeComponent() {
            var resources = Application.Current.Resources;
            var reverseBooleanConverter = (IValueConverter)resources["reverseBooleanConverter"];

            var root = new StackLayout {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                BackgroundColor = Color.Transparent
            };

            outerGrid = new Grid {
                RowSpacing = 0,
                ColumnSpacing = 0,
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            column = new ColumnDefinition { Width = GridLength.Auto };
            outerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            outerGrid.ColumnDefinitions.Add(column);
            outerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            outerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            outerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var contentStack = new StackLayout { Spacing = 0 };
            Grid.SetColumn(contentStack, 1);

            // Car header: image, plate and description lines
            topGridView = new Grid { RowSpacing = 0, Padding = new Thickness(10) };
            topGridView.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            topGridView.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            topGridView.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            topGridView.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            topGridView.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });

            var carImage = new Image {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit
            };
            carImage.SetBinding(Image.SourceProperty, "IImageSource");
            Grid.SetRowSpan(carImage, 3);
            topGridView.Children.Add(carImage);

            carNameStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            Grid.SetColumn(carNameStack, 1);

            var carNumberLabel = new LabelMxedruli {
                Style = (Style)resources["CarNumberLabel"],
                FontAttributes = FontAttributes.Bold
            };
            carNumberLabel.SetBinding(Label.TextProperty, "ICarNumber");
            carNameStack.Children.Add(carNumberLabel);

            var editIcon = new Label {
                Text = "\uF044",
                Style = (Style)resources["CarNumberLabel"],
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Silver,
                VerticalOptions = LayoutOptions.Center
            };
            editIcon.FontSize = Device.GetNamedSize(NamedSize.Small, editIcon);
            editIcon.FontFamily = new OnPlatform<string> {
                iOS = "FontAwesome",
                Android = "FontAwesome.otf#FontAwesome",
                WinPhone = "Resources/FontAwesome.ttf#FontAwesome"
            };
            editIcon.Effects.Add(new FontEffect { FontName = "FontAwesome" });
            carNameStack.Children.Add(editIcon);
            topGridView.Children.Add(carNameStack);

            var lineOneLabel = new LabelMxedruli {
                Style = (Style)resources["CarNameLabel"],
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.Silver
            };
            lineOneLabel.SetBinding(Label.TextProperty, "LINEONE");
            lineOneLabel.FontSize = Device.GetNamedSize(NamedSize.Small, lineOneLabel);
            Grid.SetColumn(lineOneLabel, 1);
            Grid.SetRow(lineOneLabel, 1);
            topGridView.Children.Add(lineOneLabel);

            var lineTwoLabel = new LabelMxedruli { Style = (Style)resources["CarTechNumLabel"] };
            lineTwoLabel.SetBinding(Label.TextProperty, "LINETWO");
            Grid.SetColumn(lineTwoLabel, 1);
            Grid.SetRow(lineTwoLabel, 2);
            topGridView.Children.Add(lineTwoLabel);

            contentStack.Children.Add(topGridView);

            contentStack.Children.Add(new BoxView {
                HorizontalOptions = LayoutOptions.Fill,
                HeightRequest = 1,
                Color = new Color(0, 0, 0, 0.06666667),
                Margin = new Thickness(0, 5, 0, 5)
            });

            // Fines, parking days and offers
            var infoGrid = new Grid { Padding = new Thickness(10), RowSpacing = 5 };
            var infoResources = new ResourceDictionary();
            var infoLabelStyle = new Style(typeof(Label));
            infoLabelStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Fill });
            infoLabelStyle.Setters.Add(new Setter { Property = Label.LineBreakModeProperty, Value = LineBreakMode.TailTruncation });
            infoLabelStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
            infoResources.Add(infoLabelStyle);
            infoGrid.Resources = infoResources;
            infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            infoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            infoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            infoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            infoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0) });

            var parkingTitle = new LabelMtavruli {
                Margin = new Thickness(0, 0, 0, 4),
                HorizontalOptions = LayoutOptions.Center,
                Text = "პარკინგი",
                Style = (Style)resources["CardItemTitleLabel"]
            };
            Grid.SetColumn(parkingTitle, 1);
            infoGrid.Children.Add(parkingTitle);

            var policeTitle = new LabelMtavruli {
                Margin = new Thickness(0, 0, 0, 4),
                HorizontalOptions = LayoutOptions.Center,
                Text = "პატრული",
                Style = (Style)resources["CardItemTitleLabel"]
            };
            Grid.SetColumn(policeTitle, 0);
            infoGrid.Children.Add(policeTitle);

            var passTitle = new LabelMtavruli {
                Margin = new Thickness(0, 0, 0, 4),
                HorizontalOptions = LayoutOptions.Center,
                Text = "საშვი",
                Style = (Style)resources["CardItemTitleLabel"]
            };
            Grid.SetColumn(passTitle, 2);
            infoGrid.Children.Add(passTitle);

            var otherTitle = new LabelMtavruli {
                Margin = new Thickness(0, 0, 0, 4),
                HorizontalOptions = LayoutOptions.Center,
                Text = "სხვა",
                Style = (Style)resources["CardItemTitleLabel"]
            };
            Grid.SetColumn(otherTitle, 3);
            infoGrid.Children.Add(otherTitle);

            var parkingFineCount = new Label {
                HorizontalOptions = LayoutOptions.Center,
                Style = (Style)resources["CardItemContntLabel"]
            };
            parkingFineCount.SetBinding(Label.TextProperty, "IParkingFineCount");
            parkingFineCount.SetBinding(Label.TextColorProperty, "IParkingFineColor");
            Grid.SetRow(parkingFineCount, 1);
            Grid.SetColumn(parkingFineCount, 1);
            infoGrid.Children.Add(parkingFineCount);

            var policeFineCount = new Label {
                HorizontalOptions = LayoutOptions.Center,
                Style = (Style)resources["CardItemContntLabel"]
            };
            policeFineCount.SetBinding(Label.TextProperty, "IPoliceFineCount");
            policeFineCount.SetBinding(Label.TextColorProperty, "IPoliceFineColor");
            policeFineCount.SetBinding(VisualElement.IsVisibleProperty, "IIsPoliceWarning", converter: reverseBooleanConverter);
            Grid.SetRow(policeFineCount, 1);
            Grid.SetColumn(policeFineCount, 0);
            infoGrid.Children.Add(policeFineCount);

            var parkingDaysLeft = new Label {
                HorizontalOptions = LayoutOptions.Center,
                Style = (Style)resources["CardItemContntLabel"]
            };
            parkingDaysLeft.SetBinding(Label.TextProperty, "IParkingDaysLeft");
            parkingDaysLeft.SetBinding(Label.TextColorProperty, "IParkingDaysColor");
            Grid.SetRow(parkingDaysLeft, 1);
            Grid.SetColumn(parkingDaysLeft, 2);
            infoGrid.Children.Add(parkingDaysLeft);

            var otherCount = new Label {
                HorizontalOptions = LayoutOptions.Center,
                Style = (Style)resources["CardItemContntLabel"]
            };
            otherCount.SetBinding(Label.TextProperty, "IOtherCount");
            otherCount.SetBinding(Label.TextColorProperty, "IOtherColor");
            Grid.SetRow(otherCount, 1);
            Grid.SetColumn(otherCount, 3);
            infoGrid.Children.Add(otherCount);

            var parkingFineCaption = new Label {
                HorizontalOptions = LayoutOptions.Center,
                Text = "ჯარიმა",
                Style = (Style)resources["CardItemCntBtmLabel"]
            };
            parkingFineCaption.SetBinding(Label.TextColorProperty, "IParkingFineColor");
            Grid.SetRow(parkingFineCaption, 2);
            Grid.SetColumn(parkingFineCaption, 1);
            infoGrid.Children.Add(parkingFineCaption);

            var policeFineCaption = new Label {
                HorizontalOptions = LayoutOptions.Center,
                Text = "ჯარიმა",
                Style = (Style)resources["CardItemCntBtmLabel"]
            };
            policeFineCaption.SetBinding(Label.TextColorProperty, "IPoliceFineColor");
            policeFineCaption.SetBinding(VisualElement.IsVisibleProperty, "IIsPoliceWarning", converter: reverseBooleanConverter);
            Grid.SetRow(policeFineCaption, 2);
            Grid.SetColumn(policeFineCaption, 0);
            infoGrid.Children.Add(policeFineCaption);

            var parkingDaysCaption = new Label {
                HorizontalOptions = LayoutOptions.Center,
                Text = "დღე",
                Style = (Style)resources["CardItemCntBtmLabel"]
            };
            parkingDaysCaption.SetBinding(Label.TextColorProperty, "IParkingDaysColor");
            Grid.SetRow(parkingDaysCaption, 2);
            Grid.SetColumn(parkingDaysCaption, 2);
            infoGrid.Children.Add(parkingDaysCaption);

            var otherCaption = new Label {
                HorizontalOptions = LayoutOptions.Center,
                Text = "შეთავაზება",
                Style = (Style)resources["CardItemCntBtmLabel"]
            };
            otherCaption.SetBinding(Label.TextColorProperty, "IOtherColor");
            Grid.SetRow(otherCaption, 2);
            Grid.SetColumn(otherCaption, 3);
            infoGrid.Children.Add(otherCaption);

            var policeWarningImage = new Image {
                Source = FromResource("DorvaTia.Images.List.errorRedSmall.png"),
                HeightRequest = 30,
                WidthRequest = 30,
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            policeWarningImage.SetBinding(VisualElement.IsVisibleProperty, "IIsPoliceWarning");
            Grid.SetRow(policeWarningImage, 1);
            Grid.SetRowSpan(policeWarningImage, 2);
            Grid.SetColumn(policeWarningImage, 0);
            var policeErrorTap = new TapGestureRecognizer();
            policeErrorTap.Tapped += PoliceError_Tapped;
            policeWarningImage.GestureRecognizers.Add(policeErrorTap);
            infoGrid.Children.Add(policeWarningImage);

            policeHoverHelperView = new BoxView { Color = new Color(1, 0, 0, 0) };
            Grid.SetRowSpan(policeHoverHelperView, 3);
            Grid.SetColumn(policeHoverHelperView, 0);
            policeHoverHelperView.SetBinding(VisualElement.IsVisibleProperty, "IIsPoliceWarning", converter: reverseBooleanConverter);
            infoGrid.Children.Add(policeHoverHelperView);

            ctParkHoverHelperView = new BoxView { Color = new Color(1, 0, 0, 0) };
            Grid.SetRowSpan(ctParkHoverHelperView, 3);
            Grid.SetColumn(ctParkHoverHelperView, 1);
            infoGrid.Children.Add(ctParkHoverHelperView);

            sashviHoverHelperView = new BoxView { Color = new Color(1, 0, 0, 0) };
            Grid.SetRowSpan(sashviHoverHelperView, 3);
            Grid.SetColumn(sashviHoverHelperView, 2);
            infoGrid.Children.Add(sashviHoverHelperView);

            contentStack.Children.Add(infoGrid);
            outerGrid.Children.Add(contentStack);

            // Warning asking for a personal number before police fines can be checked
            bgPoliceError = new BoxView {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Color = (Color)resources["ErrorPinkBg"]
            };
            Grid.SetRow(bgPoliceError, 1);
            Grid.SetColumnSpan(bgPoliceError, 3);
            bgPoliceError.SetBinding(VisualElement.IsVisibleProperty, "IIsPoliceWarning");
            outerGrid.Children.Add(bgPoliceError);

            policeError = new StackLayout {
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(8),
                Spacing = 17,
                HeightRequest = 56
            };
            policeError.SetBinding(VisualElement.IsVisibleProperty, "IIsPoliceWarning");
            Grid.SetRow(policeError, 1);
            Grid.SetColumn(policeError, 1);

            policeError.Children.Add(new Image {
                Source = FromResource("DorvaTia.Images.List.policesmalllogo.png"),
                VerticalOptions = LayoutOptions.Fill,
                Aspect = Aspect.AspectFit,
                WidthRequest = 40,
                HeightRequest = 40
            });

            textThatNeedsLeading = new Label {
                Text = "შესამოწმებლად დაამატეთ პირადი ნომერი",
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            policeError.Children.Add(textThatNeedsLeading);

            var dontCheckImage = new Image {
                Source = FromResource("DorvaTia.Images.List.noImgNormS.png"),
                VerticalOptions = LayoutOptions.Fill,
                Aspect = Aspect.AspectFit,
                WidthRequest = 50,
                HeightRequest = 40,
                IsVisible = false
            };
            var dontCheckTap = new TapGestureRecognizer();
            dontCheckTap.Tapped += DontCheckPolice_Tapped;
            dontCheckImage.GestureRecognizers.Add(dontCheckTap);
            policeError.Children.Add(dontCheckImage);

            var addPrivateNumImage = new Image {
                Source = FromResource("DorvaTia.Images.List.addImgNormS.png"),
                VerticalOptions = LayoutOptions.Fill,
                Aspect = Aspect.AspectFit,
                WidthRequest = 80
            };
            var addPrivateNumTap = new TapGestureRecognizer();
            addPrivateNumTap.Tapped += AddPrivateNumTapped;
            addPrivateNumImage.GestureRecognizers.Add(addPrivateNumTap);
            policeError.Children.Add(addPrivateNumImage);

            outerGrid.Children.Add(policeError);

            // Achievement badge
            achievementView = new Grid {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 90,
                WidthRequest = 90
            };
            achievementView.SetBinding(VisualElement.IsVisibleProperty, "IAchievementText",
                converter: (IValueConverter)resources["isStringNotNullNorEmptyConverter"]);
            Grid.SetColumnSpan(achievementView, 3);

            achievementView.Children.Add(new Image {
                Source = FromResource("DorvaTia.Images.List.badgeBg.png"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit,
                HeightRequest = 90,
                WidthRequest = 90
            });

            var badgeStack = new StackLayout {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 0,
                Rotation = 45,
                TranslationX = 12,
                TranslationY = -12,
                Orientation = StackOrientation.Horizontal
            };

            var trophyIcon = new Label {
                Text = "\uF091 ",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            trophyIcon.FontFamily = new OnPlatform<string> {
                iOS = "FontAwesome",
                Android = "FontAwesome.otf#FontAwesome",
                WinPhone = "Resources/FontAwesome.ttf#FontAwesome"
            };
            trophyIcon.Effects.Add(new FontEffect { FontName = "FontAwesome" });
            badgeStack.Children.Add(trophyIcon);

            var achievementLabel = new LabelMtavruli {
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            achievementLabel.SetBinding(Label.TextProperty, "IAchievementText");
            badgeStack.Children.Add(achievementLabel);

            achievementView.Children.Add(badgeStack);
            outerGrid.Children.Add(achievementView);

            root.Children.Add(outerGrid);
            View = root;
        }
    }
}
