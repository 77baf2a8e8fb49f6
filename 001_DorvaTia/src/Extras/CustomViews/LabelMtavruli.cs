/*
 * A Label whose font family depends on the platform: Android loads a bundled caps font, named as
 * file name, then '#', then family name.
 */
using Xamarin.Forms;

namespace DorvaTia.Extras.CustomViews
{
    public class LabelMtavruli : Label
    {
        public LabelMtavruli()
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    FontFamily = "";
                    break;
                case Device.Android:
                    FontFamily = "DSC.ttf#!BPG! DejaVu Sans Caps Regular";
                    break;
                default:
                    break;
            }
        }
    }
}
