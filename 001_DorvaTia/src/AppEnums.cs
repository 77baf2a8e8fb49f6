/*
 * Shared enumerations: page kinds, cities numbered from one (Tbilisi 1 through Gori 4), and the
 * bottom-bar tabs plus NONE.
 */
namespace DorvaTia
{
    public enum PageType
    {
        None,
        Badge,
        Police,
        Parking,
        Permit
    }
    public enum CityEnum
    {
        Tbilisi = 1,
        Batumi,
        Qutaisi,
        Gori
    }

    public enum BottomNavigationPageType
    {
        NONE, Main, Services, MyCard, Offers, More
    }

}
