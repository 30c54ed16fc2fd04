/*
 * PurchaseAmount stores a purchase as an integer number of minor units together with the
 * multiplier that converts it to whole currency units. ParseSum turns typed text such as "12.30"
 * into that integer. IncreaseCurrencyRanc turns it back into decimal text, and ToString uses it to
 * display the amount.
 */
using System;
namespace BackendLibrary.Backend.ModelFolder.Cards
{
    /// <summary>
    /// Purchase amount (object of amount of purchase)
    /// </summary>
    [Serializable]
    public class PurchaseAmount
    {
        /// <summary>
        /// With multiplier 100, an Amount of 1230 means 12.30.
        /// </summary>
        public readonly int Amount;
        public readonly int Multiplier;

        public PurchaseAmount (string sumString, int multiplier)
        {
            // ParseSum throws ArgumentException on bad text, so this constructor throws as well.
            Amount = ParseSum (sumString, multiplier);
            Multiplier = multiplier;
        }

        public PurchaseAmount (int amount, int multiplier)
        {
            Amount = amount;
            Multiplier = multiplier;
        }

        /// <summary>
        /// Formatted sum
        /// </summary>
        /// <returns>The string.</returns>
        public override string ToString ()
        {
            return IncreaseCurrencyRanc (Amount, Multiplier);
        }


        /// <summary>
        /// Insert "." after 2 last digits in integer amount
        /// </summary>
        /// <param name="number">Number.</param>
        /// <param name="multiplier">Multiplier.</param>
        /// 
        public static String IncreaseCurrencyRanc (int number, int multiplier)
        {
            // With a multiplier of zero or less, no division is done and the raw number is
            // returned as text.
            if (multiplier <= 0)
                return number.ToString ();

            // With multiplier 100: 1230 gives "12.30", 1205 gives "12.05" through the padding
            // branch, and 1200 gives "12".
            int remainder = number % multiplier;
            int divation = number / multiplier;

            if (remainder == 0)
                return "" + divation;
            if (remainder < 10)
                return divation + ".0" + remainder;

            return divation + "." + remainder;
        }
        /// <summary>
        /// This decimal overload works like the int version. Decimal.Truncate keeps the whole part,
        /// and the zero-remainder and no-multiplier paths format with en-US culture, which uses a
        /// point as the decimal separator.
        /// </summary>
        public static String IncreaseCurrencyRanc (decimal number, int multiplier)
        {
            if (multiplier <= 0)
                return number.ToString (new System.Globalization.CultureInfo ("en-US"));

            decimal remainder = number % multiplier;
            decimal divation = decimal.Truncate (number / multiplier);

            if (remainder == 0)
                return "" + divation.ToString (new System.Globalization.CultureInfo ("en-US"));
            if (remainder < 10)
                return divation + ".0" + remainder;

            return divation + "." + remainder;
        }

        /// <summary>
        /// Parse sum from string notation to int (12.30 -> 1230)
        /// </summary>
        public static int ParseSum (string sum, int multiplier)
        {
            try {
                // With multiplier 1, the text is parsed as a double and cast to int, which
                // truncates: "12.9" becomes 12.
                if (multiplier == 1) {
                    sum = sum.Replace (',', '.');
                    return (int)Double.Parse (sum, System.Globalization.CultureInfo.InvariantCulture);
                }

                // Commas are turned into points first, so both "12,30" and "12.30" are accepted.
                sum = sum.Replace (',', '.');
                
                int pointPosition = sum.IndexOf ('.');

                // Without a point, the whole text is taken as whole units: "5" with multiplier 100
                // becomes 500.
                if (pointPosition == -1) {
                    return Int32.Parse (sum) * multiplier;
                }
                
                // A leading point counts as zero whole units, and a trailing point counts as a
                // zero fraction, so "7." gives 700.
                int rub = Int32.Parse (pointPosition == 0 ? "0" : sum.Substring (0, pointPosition));
                
                String fractionDigits = pointPosition == sum.Length - 1 ? "0" : sum.Substring (pointPosition + 1);
                // Only two fraction digits are kept, so "12.345" becomes 1234.
                if (fractionDigits.Length > 2) {
                    fractionDigits = fractionDigits.Substring (0, 2);
                }
                
                int fraction = Int32.Parse (fractionDigits);
                // A single fraction digit counts as tenths: "12.3" gives fraction 30 and a result
                // of 1230.
                if ((fraction < 10) && (fractionDigits.Length == 1)) {
                    fraction *= 10;
                }
                return rub * multiplier + fraction;
            } catch (Exception e) {
                // Any parse failure, including null text, is rethrown as ArgumentException
                // carrying the text after the comma replacement.
                throw new System.ArgumentException ("Invalid sum format: (" + sum + ") :" + e);
            }
        }
    }
}
