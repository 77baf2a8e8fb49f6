using Xamarin.Forms;

namespace DorvaTia.Extras.CustomViews
{
    /// <summary>
    /// An image that dims while touched (the platform's image renderer does the dimming).
    /// </summary>
    public class TochImgView : Image
    {
    }
}
