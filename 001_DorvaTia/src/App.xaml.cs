/*
 * Sets up the application by publishing its static Color properties as named resources and then
 * choosing the first page from stored settings. Users who have not accepted the terms get the
 * agreement page, and those who accepted but have not seen the initial pages get those. Everyone
 * else lands on the car list, which receives the optional page type, car number and receipt
 * number, while notification registration starts in the background.
 */
using System;
using Xamarin.Forms;
using DorvaTia.Pages;
using DorvaTia.WebClient;
using System.Threading.Tasks;
using DorvaTia.Extras;
using System.Reflection;
using System.Linq;

namespace DorvaTia
{
    public partial class App : Application
    {
        #region Colors
        public static Color PrimaryColor { get { return Color.FromHex("#0bb342"); } }
        public static Color PageBgColor { get { return Color.FromHex("#d9e2e9"); } }

        public static Color ColWarninYellow { get { return Color.FromHex("#d3ba14"); } }
        public static Color ColOkGreen { get { return Color.FromHex("#0bb342"); } }
        public static Color ColWarningRed { get { return Color.FromHex("#ff0000"); } }
        public static Color ColNormalGray { get { return Color.FromHex("#707070"); } }

        public static Color ErrorPinkBg { get { return Color.FromHex("#edbcbc"); } }

        /// <summary>
        /// Returns the same value as DeepPurpleColor, so both resource keys resolve to one color.
        /// </summary>
        public static Color AchievementBg { get { return DeepPurpleColor; } }

        public static Color DeepPurpleColor { get { return Color.FromHex("#6C14E3"); } }
        public static Color WonderfulYellow { get { return Color.FromHex("#FDDC3C"); } }

        public static bool NavigationAnimation => Device.RuntimePlatform == Device.iOS;
        #endregion Colors

        public string ReceiptNumber { get; set; }

        public App(PageType pageType = PageType.None, string carNumber = null, string receiptNumber = null)
        {
            InitializeComponent();
            // Runs before any page is constructed, so the color keys are already in Resources when
            // pages are created.
            fillUpResources();
            if (Extras.Settings.InstanceHolder.HasAlreadyAgreedWithTerms)
            {
                if (Extras.Settings.InstanceHolder.HasAlreadySeenInitialPages)
                {
                    MainPage = new CustomNavigation(new MyCarsPage(pageType, carNumber, receiptNumber));
                    // Not awaited: the constructor returns at once, and any failure stays inside
                    // the background task.
                    Task.Factory.StartNew(async () => { await HttpWebClient.Instance.RegisterForNotificationAsync(); });
                }
                else
                {
                    MainPage = new InitialPage();
                }
                
                
            }
            else
            {
                MainPage = new AgreementPage();
            }
        }

        private void fillUpResources()
        {
            // Selects every static Color property by reflection, and each property name becomes
            // the resource key, for example "PrimaryColor".
            PropertyInfo[] props = typeof(App).GetRuntimeProperties().Where(o => o.PropertyType == typeof(Color) && o.GetMethod.IsStatic).ToArray();
            foreach (PropertyInfo prop in props)
            {
                Resources.Add(prop.Name, prop.GetValue(null)); 
            }
        }

        public static Color GetCriticalityColorByDaysLeft(int daysLeft)
        {
            // Thresholds are inclusive: 3 or fewer days, negatives included, give red; 4 to 10
            // give yellow; 11 or more give green, so 5 yields yellow.
            if (daysLeft <= 3) return App.ColWarningRed;
            if (daysLeft <= 10) return App.ColWarninYellow;
            return App.ColOkGreen;
        }        
    }
}
