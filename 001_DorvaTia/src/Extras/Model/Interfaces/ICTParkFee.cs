/*
 * Read-only contract for one parking fee: number, decimal price, date text, days passed, paid and
 * processing flags, service code, label text and display colors.
 */
using Xamarin.Forms;

namespace DorvaTia.Extras.Model.Interfaces
{
    public interface ICTParkFee
    {
        string IFeeNumber { get; }
        decimal IPrice { get; }
        string IDateFine { get; }
        int IDaysPassed { get; }
        bool IsPaid { get; }
        bool IsProcessing { get; }
        Color IPayBgColor { get; }
        string IPaymentServiceCode { get; }
        Color IFeeCriticalityColor { get; }
        string NonNumberedLabelText { get; }
        bool IsAllOk { get; }
    }
}
