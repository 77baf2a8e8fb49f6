/*
 * Read-only contract for one police fee: number, texts, amount as a double, days-left text, paid
 * and video flags, service code and two colors.
 */
using Xamarin.Forms;

namespace DorvaTia.Extras.Model.Interfaces
{
    public interface IPoliceFee
    {
        string IFeeNumber { get; }
        string IMuxli { get; }
        string ICeateDate { get; }
        double IFeeAmount { get; }
        string IDaysLeft { get; }
        bool IsPaid { get; }
        Color IPayBgColor { get; }
        bool IHaveVideo { get; }
        string IServiceCode { get; }
        Color IFeeCriticalityColor { get; }
    }
}
