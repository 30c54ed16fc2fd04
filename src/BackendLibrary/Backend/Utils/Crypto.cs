using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace BackendLibrary.Backend.Utils
{
    /// <summary>
    /// AES-256-CBC (PKCS7) with the key and IV below, for the wire and for what the app stores.
    /// Wire: Encrypt gives base64(AES(gzip(UTF-8 text))); Decrypt takes the reply bytes (gzipped or
    /// not), base64-decodes them, decrypts, and gunzips the result when it is gzipped.
    /// Stored strings and ints: base64(AES(UTF-8 text)), ints written in invariant culture.
    /// </summary>
    public static class Crypto
    {
        private static readonly byte[] Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("briralio-loyalty-wire-key"));
        private static readonly byte[] IV = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("briralio-loyalty-wire-iv"));

        public static string Encrypt(string text)
        {
            return Convert.ToBase64String(Transform(GzipTransform(Encoding.UTF8.GetBytes(text), CompressionMode.Compress), true));
        }

        public static string Decrypt(byte[] data)
        {
            if (IsGzipped(data))
                data = GzipTransform(data, CompressionMode.Decompress);
            var plain = Transform(Convert.FromBase64String(Encoding.ASCII.GetString(data)), false);
            if (IsGzipped(plain))
                plain = GzipTransform(plain, CompressionMode.Decompress);
            return Encoding.UTF8.GetString(plain);
        }

        public static string LpEncryptString(string text)
        {
            return Convert.ToBase64String(Transform(Encoding.UTF8.GetBytes(text), true));
        }

        public static string LpDecryptString(string text)
        {
            return Encoding.UTF8.GetString(Transform(Convert.FromBase64String(text), false));
        }

        public static string LpEncryptInt(int value)
        {
            return LpEncryptString(value.ToString(CultureInfo.InvariantCulture));
        }

        public static int LpDecryptInt(string text)
        {
            return int.Parse(LpDecryptString(text), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Lowercase hex SHA-256 of the arguments joined with "|", a null argument counting as "".
        /// </summary>
        public static string GenerateUdi(string deviceId, string macAddress, string deviceName, string idForVendor,
            string androidId, string osName, string platformNumber, string fingerprint)
        {
            var joined = string.Join("|", deviceId, macAddress, deviceName, idForVendor, androidId, osName, platformNumber, fingerprint);
            var hash = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(joined));
            return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
        }

        /// <summary>
        /// Plain base64 of the encrypted token; the caller appends it to the url as it is.
        /// </summary>
        public static string GetBest2PayEncryptedToken(string token)
        {
            return LpEncryptString(token);
        }

        private static byte[] Transform(byte[] data, bool encrypt)
        {
            using (var aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                using (var transform = encrypt ? aes.CreateEncryptor(Key, IV) : aes.CreateDecryptor(Key, IV))
                {
                    return transform.TransformFinalBlock(data, 0, data.Length);
                }
            }
        }

        private static bool IsGzipped(byte[] bytes)
        {
            return bytes != null && bytes.Length >= 2 && bytes[0] == 0x1f && bytes[1] == 0x8b;
        }

        private static byte[] GzipTransform(byte[] data, CompressionMode mode)
        {
            using (var output = new MemoryStream())
            {
                if (mode == CompressionMode.Compress)
                {
                    using (var gzip = new GZipStream(output, mode))
                        gzip.Write(data, 0, data.Length);
                }
                else
                {
                    using (var gzip = new GZipStream(new MemoryStream(data), mode))
                        gzip.CopyTo(output);
                }
                return output.ToArray();
            }
        }
    }
}
