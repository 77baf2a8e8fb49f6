/*
 * Android side of a label effect: on attach it restyles the native TextView bold, keeping its
 * current typeface family. The effect group name declared here applies to every ExportEffect in
 * the assembly. Any failure, such as a control that is not a TextView, is only logged to the
 * console.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using DorvaTia.Extras.Effects;
using DorvaTia.Droid.CustomViews;

[assembly: ResolutionGroupName(EffectGroup.Name)]
[assembly: ExportEffect(typeof(BoldLabelEffectDroid), "BoldLabelEffectDroid")]
namespace DorvaTia.Droid.CustomViews
{
    class BoldLabelEffectDroid : PlatformEffect
    {
        protected override void OnAttached()
        {
            try
            {
                // Do something to the label here
                var label = (Control as Android.Widget.TextView);

                label.SetTypeface(label.Typeface, Android.Graphics.TypefaceStyle.Bold);
            }
            catch (Exception e)
            {
                Console.WriteLine("Cannot set property on attached control. Error: {0}", e.Message);
            }
        }

        protected override void OnDetached()
        {

        }
    }
}
