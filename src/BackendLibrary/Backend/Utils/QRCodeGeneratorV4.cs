/*
 * Builds the version 4 QR string for a card. Each public method fixes a card type from 1 to 4 and
 * the values that type uses, then calls GenerateQrCode. GenerateQrCode lays out the digit fields
 * with GenerateQrCodeDataFields, encrypts them with QRCodeEncrypterV2 and prepends the partner's
 * QR prefix and the version digit. Partner id and public id come from the Engine singleton, while
 * server id and client coupon id come from ValidationInformation.
 */
using System;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.LogFolder;
using System.Text;
using BackendLibrary.Backend.Utils.QRCode;

namespace BackendLibrary.Backend.Utils
{
    public class QRCodeGeneratorV4:QRCodeGenerator
    {
        private const int VERSION = 4;

        //[QR_version4]{Card_type}{Partner_Id}{Server_ID}{PublicID}{Length_Card_id}{Card_id}{Client_id}{Length_amount}{amount}{Length_discount}{discount}{Multiplier_id}{Expiration_time_part}
        
        public static string GenerateBonusCardQrcodeString(int cardId, int amount, int multiplier, ValidationInformation validationInformation)
        {
            return GenerateQrCode(1, cardId, validationInformation, amount, 0, multiplier);
        }

        public static string GenerateDiscountCardQrcodeString(int cardId, int discount, ValidationInformation validationInformation)
        {
            // The discount travels in the same slot that carries pointsToSpend for type 4; amount
            // and multiplier are sent as 0.
            return GenerateQrCode(2, cardId, validationInformation, 0, discount, 0);
        }

        public static string GeneratePresentCardQrcodeString(int cardId, ValidationInformation validationInformation)
        {
            return GenerateQrCode(3, cardId, validationInformation, 0, 0, 0);
        }

        public static string GeneratePayWithPointsQrcodeString(int cardId, int amount, int pointsToSpend, int multiplier, ValidationInformation validationInformation)
        {
            return GenerateQrCode(4, cardId, validationInformation, amount, pointsToSpend, multiplier);
        }

        private static string GenerateQrCode(int cardType, int cardId, ValidationInformation validationInformation, int amount, int discountOrPts, int multiplier)
        {
            string dataString = GenerateQrCodeDataFields(cardType, cardId, validationInformation, amount, discountOrPts, multiplier);
            // Only encryption and the prefix lookup are guarded. If they throw, the error is
            // logged and the unencrypted data is returned with the version digit but without the
            // partner prefix. Exceptions raised while building the data fields reach the caller.
            try
            {
                string encryptedDataString = QRCodeEncrypterV2.Encrypt(dataString);
                return Engine.Instance.Model.PartnerInfo.QrCodePrefix + VERSION + encryptedDataString;
            }
            catch(Exception ex)
            {
                LpLogger.LOG_E("Can't encrypt QRcode: " + ex, null, null);
                return VERSION + dataString;
            }
        }

        private static string GenerateQrCodeDataFields(int cardType, int cardId, ValidationInformation validationInformation, int amount, int discountOrPts, int multiplier)
        {
            var builder = new StringBuilder();
            builder.Append(ToFixedLengthString(cardType, 1));
            builder.Append(ToFixedLengthString(Engine.Instance.PersistenceFields.PartnerId, 6));
            builder.Append(ToFixedLengthString(validationInformation.ServerId, 1));
            builder.Append(ToFixedLengthString(Engine.Instance.Model.PublicId, 9));
            int cardIdLength = GetLength(cardId);
            // A variable-length value is written as a one-digit length field followed by the value
            // itself; when GetLength returns 0, only the length field is written.
            builder.Append(ToFixedLengthString(cardIdLength, 1));
            if(cardIdLength>0)
                builder.Append(cardId);
            builder.Append(ToFixedLengthString(validationInformation.ClientCouponId, 10));
            int amountLength = GetLength(amount);
            builder.Append(ToFixedLengthString(amountLength, 1));
            if (amountLength > 0)
                builder.Append(amount);
            int discountOrPtsLength = GetLength(discountOrPts);
            builder.Append(ToFixedLengthString(discountOrPtsLength, 1));
            if (discountOrPtsLength > 0)
                builder.Append(discountOrPts);
            builder.Append(ToFixedLengthString(GetMultiplierId(multiplier), 1));
            // The server's UTC time in milliseconds with the last five digits dropped, which is
            // the time in units of 100 000 ms (100 s); for example "123456789012" becomes
            // "1234567".
            string timePart = LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow).ToString();
            builder.Append(timePart.Substring(0, timePart.Length-5));
            return builder.ToString();
        }
    }
}
