/*
 * Unit checks of display rules on the DTOs and App helpers, with no app launch. They cover car
 * figures and their colour thresholds, criticality colours by days left, the message
 * DisplayException passes for each exception type, and how fine status strings map to paid,
 * processing and background colour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaTia.WebClient;
using DorvaTia.WebClient.DTO;
using Xunit;

namespace DorvaTia.Tests
{
    public class RulesTests
    {
        [Fact]
        public void CarFiguresShowPlaceholdersColoursAndLines()
        {
            var car = new CarDTO { StateNumber = "aa001aa", TechPassportNumber = "tp1" };
            // A new car has no figures yet, so each one shows the placeholder.
            Assert.Equal(("- -", "- -", "- -"), (car.IParkingFineCount, car.IPoliceFineCount, car.IParkingDaysLeft));
            Assert.Equal(App.ColNormalGray, car.IParkingDaysColor);
            // Without model and manufacturer, line one is the tech passport in upper case and line
            // two is a fixed label.
            Assert.Equal(("TP1", "მარკა - მოდელი"), (car.LINEONE, car.LINETWO));

            // Permit days 14 give red, 15 and 34 give yellow, and 35 gives green, so the bounds
            // sit at 15 and 35.
            var colours = new[] { 14, 15, 34, 35 }.Select(d => new CarDTO { CTParkPermitDaysLeft = d }.IParkingDaysColor);
            Assert.Equal(new[] { App.ColWarningRed, App.ColWarninYellow, App.ColWarninYellow, App.ColOkGreen }, colours);

            car.Model = "Prius";
            car.Manufacturer = "Toyota";
            // Once both are set, line one becomes model then manufacturer in upper case, and the
            // tech passport moves to line two.
            Assert.Equal(("PRIUS TOYOTA", "TP1"), (car.LINEONE, car.LINETWO));
        }

        [Fact]
        public void CriticalityColourByDaysLeft()
        {
            // Here the bounds sit at 4 and 11: 3 gives red, 4 to 10 give yellow, and 11 gives
            // green.
            var colours = new[] { 3, 4, 10, 11 }.Select(App.GetCriticalityColorByDaysLeft);
            Assert.Equal(new[] { App.ColWarningRed, App.ColWarninYellow, App.ColWarninYellow, App.ColOkGreen }, colours);
        }

        [Fact]
        public async Task DisplayExceptionShowsTheAppsTextElseTheDefault()
        {
            var shown = new List<string>();
            Func<string, string, string, Task> display = (title, message, button) => { shown.Add(message); return Task.CompletedTask; };

            await new LanroZoException("ეს ავტომობილი უკვე დამატებულია").DisplayException(display);
            await new NoInternetException().DisplayException(display);
            // Only the app's own exception types pass their message through. Any other type gets
            // the fixed fallback text.
            await new InvalidOperationException("boom").DisplayException(display);

            Assert.Equal(new[] { "ეს ავტომობილი უკვე დამატებულია", "არ არის კავშირი ინტერნეტთან", "მოხდა შეცდომა, სცადეთ მოგვიანებით" }, shown);
        }

        [Fact]
        public void FineStatusesDecidePaidProcessingAndColour()
        {
            var paid = new ParkPenaltyDTO { Status = "გადახდილი" };
            var processing = new ParkPenaltyDTO { Status = "მუშავდება" };
            var open = new ParkPenaltyDTO { Status = "გადაუხდელი" };
            // A paid or processing parking fine both count as IsAllOk, each with its own label
            // text.
            Assert.Equal((true, false, true, "გადახდილია"), (paid.IsPaid, paid.IsProcessing, paid.IsAllOk, paid.NonNumberedLabelText));
            Assert.Equal((false, true, true, "მუშავდება"), (processing.IsPaid, processing.IsProcessing, processing.IsAllOk, processing.NonNumberedLabelText));
            Assert.False(open.IsAllOk);
            // A status containing both words is coloured green like a paid one.
            Assert.Equal(new[] { App.ColOkGreen, App.ColWarninYellow, App.DeepPurpleColor, App.ColOkGreen },
                new[] { paid, processing, open, new ParkPenaltyDTO { Status = "გადახდილი, მუშავდება" } }.Select(o => o.IPayBgColor));

            Assert.True(new PatrolPenaltyDTO { Status = "გადახდილია" }.IsPaid);
            // Police fines count as paid under a different status string than parking fines.
            Assert.False(new PatrolPenaltyDTO { Status = "გადახდილი" }.IsPaid);
        }
    }
}
