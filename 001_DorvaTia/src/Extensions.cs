/*
 * Extension helpers for the UI layer. DisplayException shows an exception's text through a dialog
 * delegate supplied by the caller. The string helpers treat null, empty and whitespace-only
 * strings alike. Three switches on BottomNavigationPageType give each tab a caption, a glyph and
 * an embedded PNG. Those three switches must be kept in step for every enum value, or a tab ends
 * up with an empty caption, an empty glyph or a resource name with no base name.
 */
using System;
using System.Threading.Tasks;
using DorvaTia.WebClient;
using Xamarin.Forms;


namespace DorvaTia
{
    internal static class Extensions
    {
        /// <summary>
        /// The cast fails for any exception that isn't a LanroZoException. That failure, or one
        /// thrown by displayAction, falls back to the generic DriverDefaultException message.
        /// </summary>
        public static async Task DisplayException(this Exception ex, Func<string, string, string, Task> displayAction)
        {
            try
            {
                // The delegate takes title, message and button text in that order; the title is a
                // fixed Georgian string and the button is always "OK".
                await displayAction.Invoke("ყურადღება", ((LanroZoException)ex).Message, "OK");
            }
            catch
            {
                // The fallback is awaited, so the returned task finishes only after the generic
                // message has been shown.
                await new DriverDefaultException().DisplayException(displayAction);
            }
        }

        public static string TryGetUpperCaseOrGetEmpty(this string str)
        {
            // Whitespace-only input such as "  " returns string.Empty instead of being
            // upper-cased; ToUpper follows the current culture.
            return string.IsNullOrWhiteSpace(str) ? string.Empty : str.ToUpper();
        }

        public static bool IsEmpty(this string str)
        {
            // Null is accepted here, so IsEmpty and IsNotEmpty can be called on a null string
            // without throwing.
            return string.IsNullOrWhiteSpace(str);
        }

        public static bool IsNotEmpty(this string str)
        {
            return !str.IsEmpty();
        }

        public static string GetPageName(this BottomNavigationPageType pg)
        {
            // Any value without a case, including an integer cast to the enum, gets an empty
            // caption.
            switch (pg)
            {
                case BottomNavigationPageType.Main:
                    return "ჯარიმები";
                case BottomNavigationPageType.More:
                    return "მეტი";
                case BottomNavigationPageType.MyCard:
                    return "დაზღვევა";
                case BottomNavigationPageType.Offers:
                    return "სერვისი";
                case BottomNavigationPageType.Services:
                    return "ქულები";
                default:
                    return string.Empty;
            }
        }

        public static string GetIconName(this BottomNavigationPageType pg)
        {
            // Each tab maps to a single private-use Unicode character; unmatched values give an
            // empty string.
            switch (pg)
            {
                case BottomNavigationPageType.Main:
                    return "\uE903";
                case BottomNavigationPageType.More:
                    return "\uE902";
                case BottomNavigationPageType.MyCard:
                    return "\uE900";
                case BottomNavigationPageType.Offers:
                    return "\uE904";
                case BottomNavigationPageType.Services:
                    return "\uE901";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// For example, Services while selected gives
        /// "DorvaTia.Images.BottomNavigation.cardS.png", which must match the embedded
        /// resource name exactly.
        /// </summary>
        public static ImageSource GetPageIconSource(this BottomNavigationPageType pg, bool isSelected)
        {
            var imgName = "DorvaTia.Images.BottomNavigation.";
            switch (pg)
            {
                case BottomNavigationPageType.Main:
                    imgName += "police";
                    break;
                case BottomNavigationPageType.More:
                    imgName += "more";
                    break;
                case BottomNavigationPageType.MyCard:
                    imgName += "car";
                    break;
                case BottomNavigationPageType.Offers:
                    imgName += "kluchi";
                    break;
                case BottomNavigationPageType.Services:
                    imgName += "card";
                    break;
                default:
                    // An unmatched value appends nothing, which gives
                    // "DorvaTia.Images.BottomNavigation..png", or "..S.png" when the tab is
                    // selected.
                    break;
            }

            // The selected image differs only by an "S" before the extension, so "police" becomes
            // "policeS".
            if (isSelected)
                imgName += "S";

            imgName += ".png";

            return ImageSource.FromResource(imgName);
        }
    }
}
