#pragma warning disable 1591
// Resource ids, as the Android build generates them from Resources/.

namespace DorvaTia.Droid
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int ic_add_white_24dp = 2130837504;
            public const int ic_close_white = 2130837505;
            public const int ic_settings_white_24dp = 2130837506;
        }

        public partial class Id
        {
            public const int sliding_tabs = 2131165184;
            public const int toolbar = 2131165185;
        }

        public partial class Layout
        {
            public const int Tabbar = 2130903040;
            public const int Toolbar = 2130903041;
        }

        public partial class Mipmap
        {
            public const int ic_launcher = 2130903042;
        }

        public partial class String
        {
            public const int app_name = 2131034112;
            public const int first_app_id = 2131034113;
        }

        public partial class Style
        {
            public const int splashscreen = 2131099648;
        }
    }
}
