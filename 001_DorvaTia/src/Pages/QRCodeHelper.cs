/*
 * Splits a scanned QR value on slashes into registration number, tech pass number and car model.
 * Blank input, input with no slash, or any split that is not exactly three parts yields Empty.
 * Callers check IsOk, which needs only the first two parts to be non-blank.
 */
using System;

namespace DorvaTia.Pages
{
    public static class QRCodeHelper
    {
        public static QRCodeResult GetQrCodeComponent(string qrCodeValue)
        {
            if (string.IsNullOrWhiteSpace(qrCodeValue))
                return QRCodeResult.Empty;

            if (qrCodeValue.Contains("/"))
            {
                var strArr = qrCodeValue.Split('/');
                // "A/B" and "A/B/C/D" return Empty here. "A//C" passes this check but then fails
                // IsOk.
                if (strArr.Length != 3)
                    return QRCodeResult.Empty;

                var regNumber = strArr[0];
                var techPassNumber = strArr[1];
                var carModel = strArr[2];

                return new QRCodeResult(regNumber, techPassNumber, carModel);
            }

            return QRCodeResult.Empty;
        }
        public struct QRCodeResult
        {
            /// <summary>
            /// This field is never assigned, so it stays the default struct with null properties
            /// and IsOk false.
            /// </summary>
            public static QRCodeResult Empty;

            public string RegistrationNumber { get; }
            public string TechPassNumber { get; }
            public string CarModel { get; }

            public QRCodeResult(string registrationNumber, string techPassNum, string carModel)
            {
                this.RegistrationNumber = registrationNumber;
                this.TechPassNumber = techPassNum;
                this.CarModel = carModel;
            }

            public bool IsOk => !string.IsNullOrWhiteSpace(RegistrationNumber) && !string.IsNullOrWhiteSpace(TechPassNumber);
        }
    }
}
