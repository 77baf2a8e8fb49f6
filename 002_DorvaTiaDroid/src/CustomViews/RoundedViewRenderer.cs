/*
 * Draws a RoundedView as an Android view whose background is a GradientDrawable holding the
 * element's fill colour, corner radius and border. OnElementChanged installs the drawable and then
 * applies radius and border. OnElementPropertyChanged later updates only the affected setting on
 * that same drawable. Both update helpers find the drawable by casting the view's Background, so
 * they change nothing until it has been installed.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using DorvaTia.Extras.CustomViews;
using DorvaTia.Droid.CustomViews;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;


[assembly: ExportRenderer(typeof(RoundedView), typeof(RoundedViewRenderer))]
namespace DorvaTia.Droid.CustomViews
{
    class RoundedViewRenderer : ViewRenderer<RoundedView, Android.Views.View>
    {
        private static void Init()
        {
        }

        //this is the RoundedView Xamarin.Forms Element
        public RoundedView FormsView
        {
            get { return Element; }
        }

        //this is this Android native render view
        public Android.Views.View DroidView
        {
            // The renderer is itself the Android view, so this is never null.
            get { return this; }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<RoundedView> e)
        {
            base.OnElementChanged(e);

            // Without an element there is nothing to draw, so no drawable is installed.
            if (FormsView == null || DroidView == null) return;

            var gd = new GradientDrawable();
            gd.SetColor(FormsView.BackgroundColor.ToAndroid());

            // API 16 and newer use the Background property; older versions only offer
            // SetBackgroundDrawable.
            if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.JellyBean)
            {
                DroidView.Background = gd;
            }
            else
            {
                DroidView.SetBackgroundDrawable(gd);
            }

            // Runs after the drawable becomes the background, because both helpers read it back
            // from Background.
            updateCornerRadius(FormsView.CornerRadius);
            updateBorder(FormsView.BorderColor, FormsView.BorderThickness);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (FormsView == null || DroidView == null) return;

            // Each change touches only its own setting. A colour change goes straight to the
            // drawable, so radius and border stay as they are.
            if (e.PropertyName == RoundedView.CornerRadiusProperty.PropertyName)
                updateCornerRadius(FormsView.CornerRadius);
            else if (e.PropertyName == RoundedView.BackgroundColorProperty.PropertyName)
                (DroidView.Background as GradientDrawable)?.SetColor(FormsView.BackgroundColor.ToAndroid());
            else if (e.PropertyName == RoundedView.BorderColorProperty.PropertyName || e.PropertyName == RoundedView.BorderThicknessProperty.PropertyName)
            {
                updateBorder(FormsView.BorderColor, FormsView.BorderThickness);
            }
        }

        /// <summary>
        /// The base would replace the rounded drawable with a plain colour; OnElementChanged and
        /// OnElementPropertyChanged set the colour on the drawable instead.
        /// </summary>
        protected override void UpdateBackgroundColor()
        {
        }

        private void updateCornerRadius(double cornerRadius)
        {
            if (DroidView == null) return;
            var gd = DroidView.Background as GradientDrawable;
            if (gd != null)
            {
                // The radius is scaled by 3.7 before reaching the drawable, which takes pixels: a
                // CornerRadius of 10 becomes 37.
                float val = (float)(cornerRadius * 3.7);
                gd.SetCornerRadius(val);
            }
        }

        private void updateBorder(Xamarin.Forms.Color borderColor, int borderThickness)
        {
            if (DroidView == null)
            {
                return;
            }
            var gd = DroidView.Background as GradientDrawable;

            if (gd != null)
            {
                // Thickness is scaled by 3: a BorderThickness of 2 gives a 6-pixel stroke.
                var thickness = borderThickness * 3;
                gd.SetStroke(thickness, borderColor.ToAndroid());
            }
        }
    }
}
