/*
 * Serves 24 fixed strings from one byte array. The static constructor transforms the array in
 * place before any getter can run. After that, each getter decodes its own slice as UTF-8 on first
 * use and caches the result. Each getter's offset equals the previous offset plus the previous
 * length, so the slices run back to back with no gaps. The last slice ends at 226 + 5 = 231, which
 * is the length of the array.
 */
using System.Text;

namespace Localization;

internal class StringTable
{
    /// <summary>
    /// Both arrays are internal and writable, and every getter depends on them staying exactly as
    /// the static constructor leaves them.
    /// </summary>
    internal static byte[] EncodedBytes;
    internal static string[] CachedStrings;

    /// <summary>
    /// Decodes length bytes starting at offset and stores the result in the cache slot before
    /// returning it, so later calls for the same index skip decoding.
    /// </summary>
    private static string Decode(int index, int offset, int length)
    {
        string value = Encoding.UTF8.GetString(EncodedBytes, offset, length);
        CachedStrings[index] = value;
        return value;
    }

    /// <summary>
    /// A null slot means the string has not been decoded yet. For example, the first call reads
    /// bytes 0 to 20, and later calls return the cached string.
    /// </summary>
    public static string GetString0() => CachedStrings[0] ?? Decode(0, 0, 21);

    /// <summary>
    /// Starts at byte 21 because the slice before it covers 0 + 21 bytes; it reads 3 bytes, so the
    /// next slice begins at 24.
    /// </summary>
    public static string GetString1() => CachedStrings[1] ?? Decode(1, 21, 3);

    public static string GetString2() => CachedStrings[2] ?? Decode(2, 24, 10);

    public static string GetString3() => CachedStrings[3] ?? Decode(3, 34, 20);

    public static string GetString4() => CachedStrings[4] ?? Decode(4, 54, 33);

    public static string GetString5() => CachedStrings[5] ?? Decode(5, 87, 13);

    public static string GetString6() => CachedStrings[6] ?? Decode(6, 100, 14);

    public static string GetString7() => CachedStrings[7] ?? Decode(7, 114, 10);

    public static string GetString8() => CachedStrings[8] ?? Decode(8, 124, 10);

    public static string GetString9() => CachedStrings[9] ?? Decode(9, 134, 2);

    public static string GetString10() => CachedStrings[10] ?? Decode(10, 136, 9);

    public static string GetString11() => CachedStrings[11] ?? Decode(11, 145, 1);

    public static string GetString12() => CachedStrings[12] ?? Decode(12, 146, 8);

    public static string GetString13() => CachedStrings[13] ?? Decode(13, 154, 7);

    public static string GetString14() => CachedStrings[14] ?? Decode(14, 161, 7);

    public static string GetString15() => CachedStrings[15] ?? Decode(15, 168, 8);

    public static string GetString16() => CachedStrings[16] ?? Decode(16, 176, 6);

    public static string GetString17() => CachedStrings[17] ?? Decode(17, 182, 11);

    public static string GetString18() => CachedStrings[18] ?? Decode(18, 193, 11);

    public static string GetString19() => CachedStrings[19] ?? Decode(19, 204, 5);

    public static string GetString20() => CachedStrings[20] ?? Decode(20, 209, 4);

    public static string GetString21() => CachedStrings[21] ?? Decode(21, 213, 4);

    public static string GetString22() => CachedStrings[22] ?? Decode(22, 217, 9);

    public static string GetString23() => CachedStrings[23] ?? Decode(23, 226, 5);

    /// <summary>
    /// The runtime runs this constructor once, before any static member is first used, so no getter
    /// can read the bytes before they have been transformed.
    /// </summary>
    static StringTable()
    {
        CachedStrings = new string[24];
        EncodedBytes = new byte[]
        {
            225, 206, 209, 232, 218, 219, 201, 222, 214, 194, 212, 200, 201, 201, 231, 202, 212, 207, 221, 215,
            202, 159, 199, 157, 225, 198, 210, 219, 211, 212, 192, 149, 183, 171, 164, 169, 197, 234, 245, 254,
            196, 234, 238, 230, 227, 245, 244, 247, 243, 245, 236, 185, 163, 191, 176, 189, 193, 250, 247, 255,
            243, 229, 215, 240, 152, 159, 129, 143, 135, 140, 141, 153, 135, 165, 137, 143, 129, 130, 150, 149,
            136, 146, 150, 141, 222, 194, 220, 209, 210, 186, 131, 130, 131, 146, 144, 180, 190, 235, 245, 233,
            226, 239, 137, 181, 178, 170, 178, 164, 181, 134, 176, 229, 231, 251, 163, 251, 187, 178, 189, 180,
            190, 241, 234, 243, 244, 251, 246, 160, 95, 66, 76, 11, 20, 13, 14, 80, 0, 70, 77, 64,
            79, 75, 6, 31, 24, 25, 26, 76, 75, 86, 88, 31, 8, 17, 115, 80, 88, 101, 81, 84,
            110, 72, 105, 103, 93, 106, 105, 102, 65, 98, 110, 86, 116, 110, 112, 96, 86, 126, 118, 126,
            106, 119, 123, 120, 102, 67, 127, 98, 127, 99, 125, 122, 4, 24, 13, 29, 62, 0, 31, 4,
            22, 10, 15, 15, 32, 11, 17, 22, 18, 41, 29, 24, 26, 44, 25, 24, 25, 32, 21, 5,
            58, 18, 26, 18, 62, 35, 31, 59, 39, 59, 41
        };
        // Runs over all 231 bytes, and every index is below 256, so the whole index takes part in
        // the byte mask.
        for (int i = 0; i < EncodedBytes.Length; i++)
        {
            // Each byte is XORed with its own index and with 170. For example, byte 3 uses the
            // mask 3 ^ 170 = 169.
            EncodedBytes[i] = (byte)(EncodedBytes[i] ^ i ^ 170);
        }
    }
}
