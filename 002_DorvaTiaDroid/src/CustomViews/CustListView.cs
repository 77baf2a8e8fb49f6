/*
 * Replaces the Android renderer for every ListView, making row dividers transparent while keeping
 * a 36-pixel gap between rows. The base call runs first to create Control.
 */
using Android.Graphics.Drawables;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using DorvaTia.Droid.CustomViews;

[assembly: ExportRenderer(typeof(ListView), typeof(CustListView))]
namespace DorvaTia.Droid.CustomViews
{
    class CustListView : ListViewRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            base.OnElementChanged(e);
            Control.Divider = new ColorDrawable(Android.Graphics.Color.Transparent);
            Control.DividerHeight = 36;
        }
    }
}
