/*
 * Converts byte arrays to and from the gzip format entirely in memory, and checks whether an array
 * starts with the gzip signature. Decompress and Compress each wrap their input in a MemoryStream
 * and pass it through a GZipStream, and they share no state between calls.
 */
using System.IO;
using System.IO.Compression;

namespace BackendLibrary.Backend.Utils
{
    /// <summary>
    /// Класс, предоставляющий функции архивации данных по gzip
    /// </summary>
    class Gzip
    {
        /// <summary>
        /// Chunk size for each Read in Decompress; it does not limit the size of the result.
        /// </summary>
        private const int BufferSize = 4096;

        /// <summary>
        /// Что данный массив байтов является архивом в формате gzip
        /// </summary>
        /// <param name="bytes">Массив байтов</param>
        /// <returns>true, если в формате gzip, false в противном случае</returns>
        public static bool IsGzipped(byte[] bytes)
        {
            // Fewer than two bytes cannot hold the two-byte gzip signature, so null and short
            // arrays report false instead of failing.
            if (bytes == null || bytes.Length < 2)
            {
                return false;
            }
            return bytes[0] == 0x1f && bytes[1] == 0x8b;
        }

        /// <summary>
        /// Декомпрессия данных
        /// </summary>
        /// <param name="bytes">Массив байтов</param>
        /// <returns>Новый массив байтов</returns>
        public static byte[] Decompress(byte[] bytes)
        {
            using (var src = new MemoryStream(bytes))
            {
                using (var gzip = new GZipStream(src, CompressionMode.Decompress))
                {
                    var buffer = new byte[BufferSize];
                    using (var dest = new MemoryStream())
                    {
                        int nRead = 0;
                        do
                        {
                            // Read returns 0 only at the end of the decompressed data, so the loop
                            // copies chunk by chunk until then, and a partial chunk writes just
                            // nRead bytes.
                            nRead = gzip.Read(buffer, 0, BufferSize);
                            if (nRead > 0)
                            {
                                dest.Write(buffer, 0, nRead);
                            }
                        } while (nRead > 0);
                        return dest.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// Компрессия заданных данных
        /// </summary>
        /// <param name="bytes">Массив байтов</param>
        /// <returns>Архивированный массив</returns>
        public static byte[] Compress(byte[] bytes)
        {
            using (var ms = new MemoryStream())
            {
                // leaveOpen is true so that disposing gzip, which flushes the last compressed
                // block and the gzip trailer into ms, still leaves ms readable for ToArray below.
                using (var gzip = new GZipStream(ms, CompressionMode.Compress, true))
                {
                    gzip.Write(bytes, 0, bytes.Length);
                }
                return ms.ToArray();
            }
        }
    }
}
