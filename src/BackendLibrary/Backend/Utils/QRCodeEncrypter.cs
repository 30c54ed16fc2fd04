/*
 * Turns a QR string that starts with the plain prefix into an encoded form and back again. Encrypt
 * drops the prefix and replaces each digit or '.' with a character from EncryptTable, whose
 * entries 0, 1, 5 and 10 are chosen at random again before every lookup, then inserts one to five
 * noise characters. Decrypt maps each character back through ranges that cover all of those random
 * choices, skips the noise and restores the prefix. Example: "QrCoDe2." becomes "9h3", noise 'g'
 * goes in at position 1 giving "9gh3", and Decrypt turns that back into "QrCoDe2.".
 */
using System.Text;
using System;


using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.Utils
{
    public class QRCodeEncrypter
    {
        private const string Prefix = "QrCoDe"; //Префикс QR-строки, с которым можно работать без шифрования

        private const char EncryptedPrefix = '9'; //Префикс шифрованной строки.

        private const string NoiseSymbols = "gilrt"; //Символы, используемые, для удлинения строки

        /// <summary>
        /// Indexed by digit value 0 to 9, with index 10 used for '.'. This static array is shared
        /// by all calls and rewritten by RegenerateRandomValues, so its blank entries only hold
        /// places.
        /// </summary>
        private static readonly char[] EncryptTable = { //Таблица шифрования символов
                                                          ' ',' ', //заглушки символов которые не нужно шифровать
                                                          'h','j','f',
                                                          ' ',
                                                          'u','8','k','s',' '
                                                      };

        private static void RegenerateRandomValues()
        {
            var random = new Random(
                (int) LpDateTime.DateTimeTotalMillis(LpDateTime.Now));
            // Next(5) yields 0 to 4, so digit 0 becomes one of 'a'..'e', digit 1 one of 'v'..'z'
            // and digit 5 one of 'm'..'q', while Next(8) gives '.' one of '0'..'7'. Decrypt
            // accepts exactly these ranges.
            EncryptTable[0] = (char) (random.Next(5) + 97);
            EncryptTable[1] = (char) (random.Next(5) + 118);
            EncryptTable[5] = (char) (random.Next(5) + 109);
            EncryptTable[10] = (char) (random.Next(8) + 48);
        }

        /// <summary>
        /// Закодировать строку QR кода
        /// </summary>
        /// <param name="srcString"></param>
        /// <returns></returns>
        public static string Encrypt(string srcString)
        {
            // Only strings carrying the plain prefix are accepted; the prefix itself is not
            // encoded but is replaced by the single EncryptedPrefix character.
            if (!srcString.StartsWith(Prefix))
                throw new Exception("Source string is not a QR-code string (no prefix)");
            var charArray = srcString.ToCharArray();
            var stringBuilder = new StringBuilder(charArray.Length + 5);
            stringBuilder.Append(EncryptedPrefix);
            for (int i = Prefix.Length; i < charArray.Length; i++)
            {
                RegenerateRandomValues();
                // '.' selects entry 10 and a digit selects its own value (for example '3' - 48 =
                // 3); any other character gives an index outside the 11-entry table and throws.
                int position = charArray[i] == '.' ? 10 : charArray[i] - 48;
                stringBuilder.Append(EncryptTable[position]);
            }
            var random = new Random((int)LpDateTime.DateTimeTotalMillis(LpDateTime.Now));
            var reps = random.Next(5) + 1;
            for (int i = 0; i < reps; i++)
            {
                // Next(Length - 2) + 1 lies between 1 and Length - 2, so noise never goes before
                // the '9' that Decrypt checks first and never after the final encoded character.
                int pos = random.Next(stringBuilder.Length - 2) + 1;
                var noise = new string(new char[] { NoiseSymbols[random.Next(NoiseSymbols.Length)] });
                stringBuilder.Insert(pos, noise);
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Раскодировать строку QR кода
        /// </summary>
        /// <param name="srcString"></param>
        /// <returns></returns>
        public static string Decrypt(string srcString)
        {
            var charArray = srcString.ToCharArray();
            if (charArray[0] != EncryptedPrefix) 
                throw new Exception("Source string doesn't encoded correctly (no prefix).");
            var stringBuilder = new StringBuilder(charArray.Length);
            stringBuilder.Append(Prefix);
            // Starts after the '9'. The ranges and single characters that Encrypt produces do not
            // overlap each other or NoiseSymbols, so each character maps back to at most one digit
            // or '.'.
            for (int i = 1; i < charArray.Length; i++)
            {
                char c = charArray[i];
                if ('a' <= c && c <= 'e')
                {
                    stringBuilder.Append('0');
                }
                else if ('v' <= c && c <= 'z')
                {
                    stringBuilder.Append('1');
                }
                else if (c == 'h')
                {
                    stringBuilder.Append('2');
                }
                else if (c == 'j')
                {
                    stringBuilder.Append('3');
                }
                else if (c == 'f')
                {
                    stringBuilder.Append('4');
                }
                else if ('m' <= c && c <= 'q') //[109,114),
                {
                    stringBuilder.Append('5');
                }
                else if (c == 'u')
                {
                    stringBuilder.Append('6');
                }
                else if (c == '8')
                {
                    stringBuilder.Append('7');
                }
                else if (c == 'k')
                {
                    stringBuilder.Append('8');
                }
                else if (c == 's')
                {
                    stringBuilder.Append('9');
                }
                else if ('0' <= c && c <= '7') //[48,56) - dot
                {
                    stringBuilder.Append('.');
                }
                else
                {
                    // Noise characters are dropped silently, while any character Encrypt cannot
                    // produce stops decoding and reports its position.
                    if (NoiseSymbols.IndexOf(c) == -1)
                        throw new Exception("Source string doesn't encoded correctly. Unknown symbol " + c + " at position " + i);
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Предполагается, что в строке не встречается символ точки
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public static bool IsEncoded(string src)
        {
            // Encrypt output never contains '.', because the prefix '9', every table entry and
            // every noise symbol is a letter or a digit other than '.'. An empty string throws on
            // src[0].
            return src[0] == '9' && src.IndexOf('.') == -1;
        }
    }
}
