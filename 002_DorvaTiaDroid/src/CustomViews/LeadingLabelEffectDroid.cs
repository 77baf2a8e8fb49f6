/*
 * Android side of a line-spacing effect. On attach it finds the element's LabelleadingEffect,
 * converts its Leading value from density-independent units to pixels, and adds that as extra line
 * spacing on the native TextView. Errors are only logged.
 */
using System;
using System.Linq;
using Android.Util;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using DorvaTia.Droid.CustomViews;
using DorvaTia.Extras.Effects;

[assembly: ExportEffect(typeof(LeadingLabelEffectDroid), "LeadingLabelEffectDroid")]
namespace DorvaTia.Droid.CustomViews
{
    class LeadingLabelEffectDroid : PlatformEffect
    {
        public LeadingLabelEffectDroid()
        {
        }

        protected override void OnAttached()
        {
            try
            {
                // Do something to the label here
                var label = (Control as Android.Widget.TextView);
                // Labels without a LabelleadingEffect are left unchanged.
                var leadingEffect = (LabelleadingEffect)Element.Effects.FirstOrDefault(e => e is LabelleadingEffect);
                if (leadingEffect != null)
                {
                    double leading = leadingEffect.Leading;
                    // convert to pixels                    
                    int lineSpacingPixels = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, (float)leading, Xamarin.Forms.Forms.Context.Resources.DisplayMetrics);
                    // The pixels are added to each line with a multiplier of 1, so the normal line
                    // height is kept.
                    label.SetLineSpacing(lineSpacingPixels, 1);
                }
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
