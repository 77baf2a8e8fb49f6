/*
 * Checks that GetQrCodeComponent splits a code of exactly three slash-separated parts into plate,
 * tech passport and model, and sets IsOk. Two or four parts, no slash, an empty string and null
 * all give QRCodeResult.Empty.
 */
using DorvaTia.Pages;
using Xunit;

namespace DorvaTia.Tests
{
    public class QRCodeHelperTests
    {
        [Fact]
        public void ThreePartCodeSplitsAndAnyOtherShapeIsEmpty()
        {
            var parts = QRCodeHelper.GetQrCodeComponent("AB123CD/TP456789/PRIUS");
            Assert.Equal(("AB123CD", "TP456789", "PRIUS"), (parts.RegistrationNumber, parts.TechPassNumber, parts.CarModel));
            Assert.True(parts.IsOk);

            foreach (var code in new[] { "AB123CD/TP456789", "A/B/C/D", "AB123CD", "", null })
                Assert.Equal(QRCodeHelper.QRCodeResult.Empty, QRCodeHelper.GetQrCodeComponent(code));
        }
    }
}
