/*
 * Same platform switch as the caps label, but Android gets the bundled regular font, named as
 * file, '#', family; platforms other than iOS and Android keep the default.
 */
using Xamarin.Forms;

namespace DorvaTia.Extras.CustomViews
{
    public class LabelMxedruli : Label
    {
        public LabelMxedruli()
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    FontFamily = "";
                    break;
                case Device.Android:
                    FontFamily =  "DS.ttf#!BPG! DejaVu Sans Regular";
                    break;                              
                 default:
                    break;
            }
        }
    }
}
