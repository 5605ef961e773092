using System.Security.Cryptography;
using System.Text;
using Ionic.Zlib;

namespace FensaRo.Utils
{
    /// <summary>
    /// The zlib packing of downloaded tables, and the SHA1 that checks a file against the server's.
    /// </summary>
    public static class NMCompress
    {
        public static string Decompress(byte[] data)
        {
            return Encoding.UTF8.GetString(ZlibStream.UncompressBuffer(data));
        }

        /// <summary>
        /// Lower-case hex of the SHA1 of data.
        /// </summary>
        public static string ComputeSHA1(byte[] data)
        {
            using (SHA1 sha = SHA1.Create())
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in sha.ComputeHash(data))
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }
}
