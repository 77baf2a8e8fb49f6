/*
 * Read-only contract for a car card: id, image as a URL and a source, number, name and tech
 * number. Each fine category has a count as text paired with a display color. It also carries
 * flags for which data kinds are available, a police warning, achievement data and two text lines.
 */
using Xamarin.Forms;

namespace DorvaTia.Extras.Model.Interfaces
{
    public interface IMyCar
    {
        int Id { get; }
        string IImageUrl { get; }
        string ICarNumber { get; }
        string ICarName { get; }
        string ITechNumber { get; }
        string IParkingFineCount { get; }
        Color IParkingFineColor { get; }
        string IPoliceFineCount { get; }
        Color IPoliceFineColor { get; }
        string IParkingDaysLeft { get; }
        Color IParkingDaysColor { get; }
        string IOtherCount { get; }
        Color IOtherColor { get; }
        /// <summary>
        /// Nullable, so a car can carry no achievement count at all.
        /// </summary>
        int? IAchievementCount { get; }
        bool IIsPoliceWarning { get; }
        ImageSource IImageSource { get; }
        string IAchievementText { get; }
        string LINEONE { get; }
        string LINETWO { get; }
        bool IsPoliceDataAvailable { get; }
        bool IsParkingFineAvailable { get; }
        bool IsParkingPermitAvailable { get; }
    }
}
