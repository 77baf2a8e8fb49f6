using System;
using Android.OS;
using Android.Views;
using DorvaTia.Droid.CustomViews;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Image), typeof(TouchImgRenderer))]
namespace DorvaTia.Droid.CustomViews
{
    /// <summary>
    /// Replaces every Image renderer, so all images dim while touched.
    /// </summary>
    class TouchImgRenderer : ImageRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
        {
            base.OnElementChanged(e);
            // NewElement is null when an element is detached; there is nothing to set then.
            if (e.NewElement != null)
                e.NewElement.IsOpaque = true;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // whenever the finger touches return 0.5 opacity and when 
            // it lifts return to 1
            var action = e.Action;
            // Dims to half opacity while pressed or dragged; up, cancel and others restore full
            // opacity.
            if (action == MotionEventActions.Down || action == MotionEventActions.Move)
            {
                Control.Alpha = 0.5f;
            }
            else
            {
                Control.Alpha = 1f;
            }

            // Always consuming the touch keeps later Move and Up events coming, but stops them
            // reaching other handlers.
            return true;
        }
    }
}
