using System;
using DorvaTia.Extras.DependencyServices;
using Xamarin.Forms;

namespace DorvaTia.Extras.Settings
{
    /// <summary>
    /// The app's stored settings, kept through the platform's ILocalStorageLM, and the platform
    /// hooks the head sets at start.
    /// </summary>
    public static class InstanceHolder
    {
        private static ILocalStorageLM storage => DependencyService.Get<ILocalStorageLM>();

        public static IPlatformSpecifics PlatformSpecifics => DependencyService.Get<IPlatformSpecifics>();

        public static string RegId
        {
            get { return storage.GetString(nameof(RegId)); }
            set { storage.SetString(nameof(RegId), value); }
        }

        public static bool HasAlreadyAgreedWithTerms
        {
            get { return storage.GetBool(nameof(HasAlreadyAgreedWithTerms)); }
            set { storage.SetBool(nameof(HasAlreadyAgreedWithTerms), value); }
        }

        public static bool HasAlreadySeenInitialPages
        {
            get { return storage.GetBool(nameof(HasAlreadySeenInitialPages)); }
            set { storage.SetBool(nameof(HasAlreadySeenInitialPages), value); }
        }

        public static string UserPrivateNumber
        {
            get { return storage.GetString(nameof(UserPrivateNumber)); }
            set { storage.SetString(nameof(UserPrivateNumber), value); }
        }

        public static CityEnum CurrentCity
        {
            get
            {
                // A city never stored reads as Tbilisi, the first city of the settings picker.
                var city = storage.GetInt(nameof(CurrentCity));
                return city == 0 ? CityEnum.Tbilisi : (CityEnum)city;
            }
            set { storage.SetInt(nameof(CurrentCity), (int)value); }
        }

        public static int CarsCount
        {
            get { return storage.GetInt(nameof(CarsCount)); }
            set { storage.SetInt(nameof(CarsCount), value); }
        }

        public static string CarFeierverkPopuper
        {
            get { return storage.GetString(nameof(CarFeierverkPopuper)); }
            set { storage.SetString(nameof(CarFeierverkPopuper), value); }
        }

        public static Action RequestCameraPermission { get; set; }

        public static Func<bool> CheckIfIHaveCamerapermission { get; set; }
    }
}
