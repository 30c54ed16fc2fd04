/*
 * Builds the version-5 QR payload for a list of pending uses. GenerateQrCodeDataFields writes a
 * fixed-width header and then one record per use. GenerateQrCode encrypts that string with
 * QRCodeEncrypterV2 and puts the partner's QR prefix and the version digit in front of it. If
 * encryption throws, the plain data fields are returned behind the version digit only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Utils.QRCode;
using BackendLibrary.LogFolder;
using ZXing.Common;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Utils.i18n;
using System.Text;

namespace BackendLibrary.Backend.Utils
{
	public class QRCodeGeneratorV5 : QRCodeGenerator
	{
		private const int VERSION = 5;

		public static string GenerateQrCode(List<BackendLibrary.Backend.ModelFolder.Pending> uses,
			int multiplier, long timestamp)
		{
			// Generate datafields string
			var dataFields = GenerateQrCodeDataFields (uses, multiplier, timestamp);
			try
			{
				// Encrypt these datafields and return them with prefix
				var encryptedDataFields = QRCodeEncrypterV2.Encrypt(dataFields);
				// The result is the partner prefix, then the digit 5, then the ciphertext.
				return Engine.Instance.Model.PartnerInfo.QrCodePrefix + VERSION + encryptedDataFields;
			}
			catch(Exception ex)
			{
				LpLogger.LOG_E("Can't encrypt QRcode: " + ex, null, null);
				// This fallback leaves out the partner prefix, and the data fields stay
				// unencrypted.
				return VERSION + dataFields;
			}
		}

		private static string GenerateQrCodeDataFields(List<BackendLibrary.Backend.ModelFolder.Pending> uses,
			int multiplier,long timestamp)
		{
			// A null or empty list shows a "function unavailable" message and returns "", which
			// GenerateQrCode still passes on to encryption.
			if (uses == null || uses.Count == 0)
			{
				LpLogger.LOG_E("No uses in uses list", null, null);
				ApplicationMessage.CreateOkMessage(
					BackendLibrary.Backend.Utils.Messages.MessageLogicType.SorryFunctionUnvailable,
					I18N.SORRY_FUNCTION_UNVAILABLE, null);
				return "";
			}

			StringBuilder sb = new StringBuilder();

			// Header widths are 6 digits for the partner id, 1 for the server id, 9 for the public
			// id, 1 for the multiplier id, 13 for the timestamp and 2 for the use count, 32 digits
			// in all.
			sb.Append(ToFixedLengthString(Engine.Instance.PersistenceFields.PartnerId, 6));
			var first = uses [0];
			// Only the first use's server id goes into the header.
			sb.Append(ToFixedLengthString(first.ValidationInfo.ServerId, 1));
			sb.Append(ToFixedLengthString(Engine.Instance.Model.PublicId, 9));
			sb.Append(ToFixedLengthString(GetMultiplierId(multiplier), 1));
			sb.Append(ToFixedLengthString(timestamp.ToString(), 13));

			sb.Append(ToFixedLengthString(uses.Count, 2));

			// Each record is a type digit and a length-prefixed card id, followed by the values
			// for that type; for example, a bonus card with id 42 and amount 5 gives "1" + "242" +
			// "15" = "124215".
			foreach(var item in uses)
			{
				int type = GetCardType(item);
				sb.Append(ToFixedLengthString(type, 1));
				AppendDynamicLengthValue(sb, item.CardId);

				// Presents match no case, so their record ends after the card id.
				switch (type)
				{
				case BONUS_CARD:
					AppendDynamicLengthValue(sb, item.Amount);
					break;
				case DISCOUNT_CARD:
					AppendDynamicLengthValue(sb, item.Amount);
					AppendDynamicLengthValue(sb, item.Discount);
					break;
				case PAY_WITH_POINTS:
					AppendDynamicLengthValue(sb, item.Amount);
					AppendDynamicLengthValue(sb, item.PointsSpent);
					break;
				}
			}

			return sb.ToString();
		}
	}
}
