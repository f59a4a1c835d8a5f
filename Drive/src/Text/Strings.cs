/*
 * Holds the texts used by the drive code as one byte array, which the static constructor decodes
 * in place by XORing each byte with its index and with 170. Each getter reads its own fixed offset
 * and length of the decoded array as UTF-8 on first use, then stores the result in its slot of
 * cache so later calls skip decoding.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Text
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal class Strings
    {
        internal static byte[] encodedBytes;
        internal static string[] cache = new string[7];
        /// <summary>
        /// index picks the cache slot, and offset and length select bytes of the already decoded
        /// array.
        /// </summary>
        private static string Decode(int index, int offset, int length)
        {
            string value = Encoding.UTF8.GetString(encodedBytes, offset, length);
            cache[index] = value;
            return value;
        }
        public static string GetExtensionToStrip()
        {
            return cache[0] ?? Decode(0, 0, 1);
        }
        public static string GetExtensionReplacement()
        {
            return cache[1] ?? Decode(1, 1, 0);
        }
        public static string GetProviderName()
        {
            return cache[2] ?? Decode(2, 1, 7);
        }
        public static string GetSearchPattern()
        {
            return cache[3] ?? Decode(3, 8, 1);
        }
        public static string GetLogMessagePrefix()
        {
            return cache[4] ?? Decode(4, 9, 41);
        }
        public static string GetLogMessageSuffix()
        {
            return cache[5] ?? Decode(5, 50, 10);
        }
        public static string GetFileNotFoundMessage()
        {
            return cache[6] ?? Decode(6, 60, 22);
        }
        static Strings()
        {
            encodedBytes = new byte[] { 132, 239, 205, 218, 197, 219, 195, 221, 136, 231, 197, 210, 205, 211, 203, 213, 154, 238, 200, 221, 223, 203, 217, 251, 219, 223, 213, 240, 197, 206, 218, 214, 170, 177, 168, 221, 227, 255, 172, 235, 235, 239, 229, 207, 231, 234, 225, 165, 160, 187, 184, 255, 241, 237, 188, 251, 251, 255, 245, 177, 208, 254, 248, 240, 202, 143, 135, 140, 157, 207, 130, 130, 150, 195, 133, 153, 143, 148, 144, 197, 192, 219 };
            // Runs once before any getter reads the array; each byte is XORed with its own
            // position and then with 170.
            for (int i = 0; i < encodedBytes.Length; i++)
                encodedBytes[i] = (byte)(encodedBytes[i] ^ i ^ 170);
        }
    }
}
