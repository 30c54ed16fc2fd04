/*
 * Encodes a digit string as another digit string of the same length, using a substitution table
 * with a running shift, and decodes it back. Encrypt and Decrypt reset the shared static shift to
 * 0, and EncodeSymbol or DecodeSymbol then carry it from each digit to the next. So the output for
 * a digit depends on all the digits before it, and one call must finish before another starts.
 */
using System.Text;
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.Utils
{
    public class QRCodeEncrypterV2
    {
        private static readonly char[] EncodingTable = {'5', '2', '7', '8', '4', '1', '0', '6', '3', '9'};

        private static int _encryptingTableShift;

        private static char EncodeSymbol(char src)
        {
            var intSrc = (src - '0'); //uses in ['0'...'9'], wich is 10 symbols
            // After encoding, the shift equals the table index just used. Example for "12": '1'
            // gives index 1, output '2', shift 1; '2' gives index 3, output '8'; the result is
            // "28".
            var indexInEncodingTableShifted = GetRoundSum(_encryptingTableShift, intSrc);
            var resultSymbol = EncodingTable[indexInEncodingTableShifted];
            _encryptingTableShift = GetRoundSum(_encryptingTableShift, intSrc);
            return resultSymbol;
        }

        private static char DecodeSymbol(char src)
        {
            var currentIndex = 0;
            for (var i = 0; i < EncodingTable.Length; i++)
            {
                if (EncodingTable[i] != src)
                    continue;
                currentIndex = i;
                break;
            }
            // The decoder keeps the encoder's shift negated modulo 10, so adding it recovers the
            // digit. For "28": '2' is at index 1, 1 + 0 gives '1' and the shift becomes 9; '8' is
            // at index 3, 3 + 9 - 10 gives '2' and the shift becomes 7.
            currentIndex = GetRoundSum(currentIndex, _encryptingTableShift);
            _encryptingTableShift = GetRoundSub(_encryptingTableShift, currentIndex);
            return (char) (currentIndex + '0');
        }

        private static int GetRoundSum(int a, int b)
        {
            var sum = a + b;
            // For operands in 0..9 the sum is at most 18, so one subtraction of 10 keeps the
            // result in 0..9.
            return sum <= 9 ? sum : sum - 10;
        }

        private static int GetRoundSub(int a, int b)
        {
            var sub = a - b;
            return sub >= 0 ? sub : sub + 10;
        }

        public static string Encrypt(string srcString)
        {
            var charArray = srcString.ToCharArray();
            var sb = new StringBuilder(charArray.Length);
            _encryptingTableShift = 0;
            for (var i = 0; i < charArray.Length; ++i)
            {
                sb.Append(EncodeSymbol(charArray[i]));
            }
            return sb.ToString();
        }

        public static string Decrypt(string srcString)
        {
            var charArray = srcString.ToCharArray();
            _encryptingTableShift = 0;
            var sb = new StringBuilder(charArray.Length);
            for (var i = 0; i < charArray.Length; ++i)
            {
                sb.Append(DecodeSymbol(charArray[i]));
            }
            return sb.ToString();
        }
    }
}
