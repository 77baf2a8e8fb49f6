/*
 * Replaces the Android renderer for every Entry, removing the native background and centring the
 * text. The base call runs first because it creates Control.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using DorvaTia.Droid.CustomViews;

[assembly: ExportRenderer(typeof(Entry), typeof(CustEntryRenderer))]
namespace DorvaTia.Droid.CustomViews
{
    class CustEntryRenderer : EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            Control.SetBackgroundColor(Android.Graphics.Color.Transparent);
            Control.Gravity = Android.Views.GravityFlags.Center;
        }
    }
}
