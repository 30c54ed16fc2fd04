/*
 * Builds the digit strings that QR payloads are made of, and renders a finished payload as a QR
 * bit matrix. Pending uses map to one-digit card type codes, and multipliers map to one-digit ids.
 * Numbers are left-padded with zeros to fixed widths, or written with a one-digit length prefix
 * when their width varies. Subclasses put these pieces together and pass the finished string to
 * GenerateQrCodeBits.
 */
using System;
using System.Collections.Generic;
using ZXing.Common;
using ZXing.QrCode;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.EngineFolder;
using ZXing.QrCode.Internal;
using BackendLibrary.LogFolder;
using System.Text;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary.Backend.Utils.QRCode
{
	public abstract class QRCodeGenerator
	{
		public const int BONUS_CARD = 1;
		public const int DISCOUNT_CARD = 2;
		public const int PRESENT = 3;
		public const int PAY_WITH_POINTS = 4;

		/// <summary>
		/// Any PendingType other than the four listed throws ArgumentException, so no unknown type
		/// code is written.
		/// </summary>
		public static int GetCardType(Pending use)
		{
			switch(use.PendingType)
			{
			case Backend.ModelFolder.PendingType.BonusCard:
				return BONUS_CARD;
			case Backend.ModelFolder.PendingType.DiscountCard:
				return DISCOUNT_CARD;
			case Backend.ModelFolder.PendingType.Present:
				return PRESENT;
			case Backend.ModelFolder.PendingType.PayWithPointsCard:
				return PAY_WITH_POINTS;
			}
			throw new System.ArgumentException("Invalid card type in use");
		}

		/// <summary>
		/// Only 0, 1 and 100 have their own ids; any other value is logged and encoded as 0, which
		/// is the same id as multiplier 0.
		/// </summary>
		public static int GetMultiplierId(int multiplier)
		{
			switch (multiplier)
			{
			case 0:
				return 0;
			case 1:
				return 1;
			case 100:
				return 2;
			default:
				LpLogger.LOG_E("Unsupported multiplier: " + multiplier, null, null);
				return 0;
			}
		}

		/// <summary>
		/// Zero yields length 0 rather than 1, so AppendDynamicLengthValue writes no digits for it.
		/// </summary>
		public static int GetLength(int value)
		{
			if (value != 0)
				return value.ToString ().Length;
			else
				return 0;
		}

		/// <summary>
		/// Longer input comes back unchanged, not truncated; for example, "42" with length 5 gives
		/// "00042".
		/// </summary>
		public static string ToFixedLengthString(String value, int length)
		{
			while (value.Length < length)
				value = "0" + value;

			return value;
		}

		public static string ToFixedLengthString(int value,int length)
		{
			String valueString = ""+value;
			while (valueString.Length < length)
				valueString = "0" + valueString;

			return valueString;
		}

		public static BitMatrix GenerateQrCodeBits(string qrString)
		{
			// Strings shorter than 60 characters use level M; longer ones drop to L, which leaves
			// more room for data.
			ErrorCorrectionLevel qrErrorLevel = qrString.Length < 60 ? ErrorCorrectionLevel.M : ErrorCorrectionLevel.L;
			var hints = new Dictionary<ZXing.EncodeHintType, object>
			{
				{ZXing.EncodeHintType.CHARACTER_SET, "ISO-8859-1"},
				{ZXing.EncodeHintType.MARGIN, 2},
				{ZXing.EncodeHintType.ERROR_CORRECTION, qrErrorLevel}
			};

			return new QRCodeWriter().encode(qrString, ZXing.BarcodeFormat.QR_CODE, 300, 300, hints);
		}

		public static void AppendDynamicLengthValue (StringBuilder sb, int value)
		{
			// Writes the digit count and then the digits; for example, 345 becomes "3345", and 0
			// becomes just "0".
			int length = QRCodeGenerator.GetLength (value);
			sb.Append (QRCodeGenerator.ToFixedLengthString (length, 1));
			if (length > 0)
				sb.Append (value);
		}

	}
}
