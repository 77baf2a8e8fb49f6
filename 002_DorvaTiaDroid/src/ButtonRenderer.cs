/*
 * Android renderers that replace the default typeface of Xamarin.Forms labels and buttons with
 * fonts bundled as app assets. Each renderer first lets the base class build the native view. It
 * then loads a Typeface from the assets and assigns it to the native TextView. The label variants
 * differ only in which elements they skip and which asset they load. Any exception is written to
 * the console, and the control keeps its default font.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Plugin.CurrentActivity;
using ZXing.Mobile;
using ZXing.Net;
using ZXing.Net.Mobile;
using ZXing.Net.Mobile.Android;
using ZXing.Net.Mobile.Forms;
using ZXing.Net.Mobile.Forms.Android;
using Android.App;
using Android.Graphics;
using DorvaTia.Extras.CustomViews;
using Xamarin.Forms.Internals;

namespace DorvaTia.Droid
{
    public class GeoFontRenderer : LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            Control.SetLineSpacing();

            // A detached label (no new element), LabelMxedruli and LabelMtavruli are left
            // untouched; the last two keep their own fonts.
            if(e.NewElement == null || e.NewElement.GetType() == typeof(LabelMxedruli) || e.NewElement.GetType() == typeof(LabelMtavruli))
                return;

            try
            {
                // Elements whose font family names an icon font are skipped so their glyphs still
                // come from that font. The test is a substring match, so any family name
                // containing either word counts.
                if (e.NewElement.FontFamily != null && (e.NewElement.FontFamily.Contains("FontAwesome") || e.NewElement.FontFamily.Contains("icomoon")))
                    return;

                // A new Typeface is created from the asset on every element change. If the asset
                // cannot be read, the exception goes to the catch below and the label keeps its
                // default font.
                var font = Typeface.CreateFromAsset(Forms.Context.ApplicationContext.Assets, "DS.ttf");
                Control.Typeface = font;
            }
            catch (Exception exception)
            {
                System.Console.Write(exception.Message);
            }
        }
    }

    public class GeoFontRendererNrm : LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            Control.SetLineSpacing();

            try
            {
                // Unlike GeoFontRenderer, no element type or font family is exempt here, so every
                // label this renderer handles gets DS.ttf.
                var font = Typeface.CreateFromAsset(Forms.Context.ApplicationContext.Assets, "DS.ttf");
                Control.Typeface = font;
            }
            catch (Exception exception)
            {
                System.Console.Write(exception.Message);
            }
        }
    }

    public class GeoFontRendererCps : LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            Control.SetLineSpacing();

            try
            {
                // Same steps as the other label renderers, but this one loads the DSC.ttf asset.
                var font = Typeface.CreateFromAsset(Forms.Context.ApplicationContext.Assets, "DSC.ttf");
                Control.Typeface = font;
            }
            catch (Exception exception)
            {
                System.Console.Write(exception.Message);
            }
        }
    }

    public class GeoButtonRenderer : ButtonRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);


            try
            {
                // Only FontAwesome families are exempt on buttons, so a button with an icomoon
                // family still gets DS.ttf.
                if(e.NewElement.FontFamily != null && e.NewElement.FontFamily.Contains("FontAwesome"))
                    return;

                var font = Typeface.CreateFromAsset(Forms.Context.ApplicationContext.Assets, "DS.ttf");
                ((TextView)Control).Typeface = font;
            }
            catch (Exception exception)
            {
                System.Console.Write(exception.Message);
            }
        }
    }

    public static class Exts
    {
        public static void SetLineSpacing(this TextView txt)
        {
        }

    }
}
