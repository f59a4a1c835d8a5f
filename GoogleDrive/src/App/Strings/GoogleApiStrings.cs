/*
 * Holds a table of bytes that the static constructor rewrites in place, once, before any member is
 * used. Each of the 83 public getters then returns one UTF-8 string cut from a fixed slice of that
 * table. The getters first check StringCache, so each slice is decoded at most once per slot and
 * later calls return the stored string. The slices sit back to back: each offset equals the
 * previous offset plus its length. GetString0 covers bytes 0–8, and GetString82 ends at byte 1642.
 * GoogleDriveClient and GoogleUserAuth read their drive name, scopes, query keys and URL through
 * these getters.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace App.Strings;

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
internal class GoogleApiStrings
{
    /// <summary>
    /// The values written here are only the stored form. After the static constructor runs, this
    /// same array holds the transformed bytes, and every reader sees those. DecodeString reads only
    /// the transformed bytes.
    /// </summary>
    internal static byte[] EncodedBytes =
    {
        201, 199, 193, 204, 192, 219, 243, 196, 198, 192, 204, 200, 195, 201, 208, 250, 201, 222, 219, 203,
        219, 203, 223, 210, 214, 214, 194, 212, 210, 222, 198, 208, 233, 255, 215, 252, 252, 230, 235, 255,
        227, 237, 244, 222, 242, 254, 244, 224, 251, 238, 236, 241, 241, 237, 245, 231, 243, 231, 249, 254,
        248, 200, 247, 250, 142, 142, 128, 157, 154, 159, 159, 215, 205, 204, 143, 128, 147, 147, 140, 215,
        212, 156, 151, 150, 153, 147, 153, 156, 130, 154, 131, 223, 149, 152, 153, 218, 190, 164, 163, 172,
        160, 189, 169, 171, 176, 166, 179, 169, 153, 179, 171, 174, 191, 181, 159, 182, 177, 184, 176, 184,
        150, 161, 185, 167, 179, 191, 160, 161, 90, 88, 18, 6, 1, 88, 91, 90, 12, 68, 79, 78, 65, 75, 65,
        68, 74, 82, 75, 23, 93, 80, 81, 18, 93, 82, 69, 69, 94, 5, 27, 67, 59, 36, 125, 122, 107, 125, 101,
        99, 100, 108, 63, 96, 106, 115, 57, 111, 105, 116, 118, 110, 108, 118, 104, 120, 96, 97, 117, 112,
        114, 114, 102, 125, 30, 31, 24, 26, 84, 64, 67, 26, 21, 20, 78, 6, 9, 8, 3, 9, 31, 26, 8, 16, 13, 81,
        31, 18, 31, 92, 20, 3, 31, 1, 17, 90, 60, 121, 103, 47, 39, 35, 41, 62, 109, 124, 49, 124, 97, 96,
        111, 44, 52, 112, 40, 56, 44, 58, 50, 41, 33, 59, 36, 37, 38, 36, 110, 122, 133, 220, 223, 222, 128,
        200, 195, 194, 197, 207, 197, 192, 214, 206, 215, 139, 217, 212, 213, 150, 218, 205, 213, 203, 215,
        156, 198, 131, 153, 209, 221, 217, 239, 248, 167, 182, 239, 227, 248, 176, 239, 230, 228, 232, 231,
        161, 247, 234, 239, 233, 251, 252, 163, 251, 243, 234, 252, 255, 255, 240, 242, 194, 230, 249, 145,
        201, 156, 155, 143, 156, 132, 136, 134, 193, 218, 193, 146, 149, 145, 128, 135, 154, 136, 137, 146,
        150, 159, 156, 134, 154, 159, 159, 217, 157, 135, 154, 164, 163, 188, 189, 190, 188, 246, 226, 237,
        180, 183, 182, 232, 160, 171, 170, 189, 183, 189, 184, 174, 182, 175, 243, 177, 188, 189, 254, 178,
        165, 189, 163, 79, 4, 94, 26, 1, 73, 69, 65, 71, 80, 15, 79, 71, 74, 65, 85, 91, 73, 93, 87, 74, 76,
        90, 82, 64, 94, 29, 85, 87, 67, 85, 14, 42, 101, 105, 100, 107, 50, 46, 96, 103, 119, 97, 101, 103,
        115, 101, 39, 123, 107, 104, 117, 119, 124, 125, 105, 123, 124, 126, 62, 121, 116, 96, 112, 30, 70,
        27, 29, 28, 10, 13, 0, 4, 12, 18, 12, 75, 3, 5, 17, 27, 64, 88, 23, 31, 18, 25, 64, 80, 21, 25, 29,
        19, 85, 28, 1, 62, 59, 59, 115, 97, 96, 59, 58, 53, 109, 39, 46, 41, 32, 40, 32, 59, 43, 49, 42, 112,
        60, 51, 48, 125, 38, 32, 61, 57, 54, 48, 122, 206, 217, 193, 223, 203, 128, 218, 158, 141, 197, 201,
        205, 195, 212, 139, 154, 207, 203, 212, 214, 223, 219, 232, 196, 194, 214, 141, 220, 195, 219, 192,
        220, 250, 234, 250, 253, 245, 173, 226, 236, 239, 230, 162, 187, 166, 165, 166, 169, 186, 185, 232,
        248, 236, 250, 242, 233, 225, 177, 170, 177, 205, 181, 182, 200, 198, 203, 202, 132, 135, 130, 137,
        185, 155, 147, 133, 195, 220, 199, 198, 132, 138, 139, 148, 144, 157, 158, 136, 148, 157, 157, 223,
        135, 152, 147, 218, 146, 165, 164, 175, 165, 171, 226, 173, 189, 178, 176, 238, 167, 169, 171, 160,
        160, 168, 249, 248, 164, 182, 171, 168, 173, 161, 233, 255, 254, 161, 160, 163, 251, 77, 68, 71, 78,
        66, 74, 77, 93, 75, 80, 14, 66, 73, 74, 11, 80, 74, 87, 87, 88, 90, 16, 88, 79, 91, 69, 85, 30, 64,
        5, 27, 83, 99, 103, 109, 122, 33, 116, 1, 7, 11, 33, 110, 96, 107, 98, 38, 63, 56, 57, 52, 20, 20,
        22, 62, 112, 123, 126, 117, 69, 111, 103, 113, 55, 80, 73, 9, 25, 30, 3, 5, 14, 3, 23, 9, 14, 8, 72,
        14, 22, 21, 21, 90, 116, 116, 2, 20, 9, 6, 3, 3, 75, 89, 88, 3, 2, 61, 101, 47, 38, 33, 40, 32, 40,
        35, 51, 41, 50, 104, 36, 43, 40, 117, 63, 42, 48, 40, 58, 115, 43, 97, 124, 49, 51, 57, 34, 32, 106,
        204, 194, 205, 197, 202, 220, 145, 216, 209, 198, 210, 142, 195, 202, 197, 204, 214, 250, 220, 221,
        204, 218, 207, 206, 218, 199, 196, 193, 197, 141, 155, 154, 235, 232, 235, 230, 251, 225, 248, 254,
        172, 228, 239, 238, 225, 235, 225, 171, 249, 244, 245, 182, 241, 176, 243, 252, 231, 231, 248, 163,
        185, 229, 241, 227, 133, 128, 141, 214, 154, 128, 135, 136, 140, 222, 155, 198, 148, 136, 136, 128,
        221, 219, 194, 217, 217, 216, 208, 221, 213, 135, 137, 129, 147, 208, 212, 207, 234, 236, 189, 186,
        171, 189, 235, 225, 226, 228, 165, 172, 167, 174, 168, 132, 190, 191, 170, 188, 173, 172, 251, 253,
        232, 243, 247, 246, 250, 247, 243, 166, 79, 69, 76, 103, 65, 91, 69, 75, 75, 64, 65, 85, 79, 72,
        74, 96, 87, 90, 81, 85, 25, 31, 6, 29, 21, 71, 66, 68, 83, 16, 73, 23, 37, 123, 109, 123, 99, 102,
        127, 126, 107, 108, 110, 114, 41, 119, 97, 119, 119, 114, 107, 106, 119, 112, 114, 110, 45, 117, 121,
        116, 122, 115, 103, 40, 26, 14, 26, 4, 7, 28, 31, 4, 13, 13, 19, 78, 22, 2, 22, 8, 19, 8, 11, 16, 17,
        17, 15, 82, 77, 21, 25, 20, 26, 19, 7, 72, 47, 38, 41, 32, 34, 14, 40, 41, 48, 38, 51, 50, 22, 6,
        16, 6, 18, 100, 57, 61, 58, 15, 61, 47, 55, 61, 36, 34, 107, 113, 38, 48, 199, 196, 222, 204, 254,
        206, 222, 200, 204, 215, 211, 156, 129, 218, 209, 214, 223, 201, 221, 212, 223, 214, 208, 252, 214,
        215, 194, 212, 197, 196, 221, 193, 239, 230, 251, 229, 239, 237, 233, 225, 241, 247, 242, 224, 245,
        239, 225, 225, 243, 255, 236, 240, 234, 243, 249, 251, 251, 255, 245, 194, 255, 237, 241, 248, 131,
        134, 141, 189, 151, 159, 137, 139, 141, 143, 132, 132, 148, 139, 133, 150, 142, 182, 151, 157, 151,
        153, 133, 148, 156, 148, 165, 130, 147, 133, 186, 148, 167, 174, 165, 166, 170, 166, 170, 164, 167,
        167, 132, 160, 178, 162, 162, 172, 182, 190, 157, 161, 170, 186, 178, 174, 187, 188, 190, 178, 164,
        178, 181, 161, 79, 79, 108, 72, 90, 74, 95, 69, 67, 81, 69, 69, 83, 84, 65, 87, 106, 94, 74, 84, 87,
        76, 79, 84, 93, 93, 66, 94, 90, 82, 91, 66, 100, 110, 122, 102, 121, 97, 105, 127, 113, 108, 114,
        104, 97, 110, 106, 100, 118, 93, 113, 117, 123, 113, 125, 112, 119, 112, 98, 116, 119, 99, 113, 113,
        40, 18, 13, 4, 15, 6, 0, 29, 7, 17, 13, 8, 21, 20, 13, 10, 20, 8, 12, 0, 14, 26, 23, 20, 28, 23, 55,
        30, 25, 16, 24, 16, 12, 34, 36, 44, 30, 42, 62, 32, 43, 48, 51, 40, 41, 41, 1, 43, 46, 50, 44, 32,
        19, 62, 44, 45, 55, 33, 112, 124, 104, 119, 25, 52, 218, 230, 221, 197, 218, 198, 220, 193, 199, 131,
        154, 129, 225, 200, 203, 194, 214, 222, 208, 205, 202, 207, 207, 135, 157, 156, 199, 198, 193, 153,
        211, 218, 229, 236, 228, 236, 239, 255, 229, 254, 172, 224, 239, 236, 169, 230, 241, 241, 242, 180,
        252, 235, 247, 233, 249, 245, 230, 231, 224, 226, 172, 184, 187, 226, 157, 156, 198, 142, 129, 128,
        139, 129, 135, 130, 144, 136, 149, 201, 135, 138, 151, 212, 153, 140, 138, 151, 211, 153, 128, 154,
        134, 148, 216, 150, 132, 133, 174, 170, 188, 168, 166, 187, 184, 189, 177, 249, 239, 238, 177, 176,
        179, 235, 189, 180, 183, 190, 178, 186, 189, 173, 187, 160, 254, 178, 185, 186, 251, 180, 95, 95, 64,
        6, 91, 92, 73, 95, 75, 77, 70, 78, 8, 87, 86, 74, 92, 82, 84, 92, 76, 90, 79, 77, 93, 93, 67, 84,
        105, 67, 77, 69, 111, 120, 107, 102, 126, 106, 127, 121, 99, 119, 101, 113, 116, 104, 105, 117, 110,
        104, 125, 117, 123, 124, 104, 66, 115, 112, 115, 126, 99, 121, 96, 125, 30, 31, 24, 26, 84, 64, 67,
        12, 1, 0, 15, 20, 8, 19, 23, 75, 29, 20, 23, 30, 18, 26, 82, 30, 29, 30, 95, 30, 89, 24, 21, 0, 62,
        35, 122, 102, 56, 125, 99, 44, 55, 55, 40, 41, 50, 51, 52, 54, 96, 116, 119, 46, 41, 40, 114, 58, 61,
        60, 55, 61, 51, 54, 36, 60, 217, 133, 203, 198, 195, 128, 200, 223, 203, 213, 197, 142, 208, 149,
        139, 195, 211, 215, 221, 202, 129, 206, 129, 149, 149, 193, 223, 222, 194, 144, 145, 135, 186, 226,
        230, 172, 188, 191, 252, 236, 240, 230, 238, 245, 245, 162, 182, 181, 251, 245, 252, 188, 172, 175,
        232, 239, 243, 224, 248, 244, 242, 178, 167, 209, 140, 138, 132, 154, 139, 198, 201, 223, 210, 140,
        146, 196, 212, 215, 204, 150, 146, 154, 138, 156, 154, 168, 149, 137, 154, 190, 149, 204, 130, 133,
        129, 144, 227, 237, 174, 160, 171, 163, 168, 190, 255, 233
    };

    /// <summary>
    /// There is one slot per getter, indexed 0–82, and each slot is written only by its own getter
    /// through DecodeString. Two threads making a first call together may both decode the same
    /// slice. Both store an equal string, so the result does not change.
    /// </summary>
    internal static string[] StringCache = new string[83];

    /// <summary>
    /// The runtime runs this once, before the first access to EncodedBytes or any getter, so no
    /// getter can read untransformed bytes. XOR undoes itself, so running the loop a second time
    /// would restore the stored values.
    /// </summary>
    static GoogleApiStrings() {
        for (int i = 0; i < EncodedBytes.Length; i++) {
            // Each byte is XORed with its own index and with 170. The int result is cut to a byte,
            // so only the low 8 bits of the index count. For example, index 256 is treated like
            // index 0, and index 300 like index 44.
            EncodedBytes[i] = (byte)(EncodedBytes[i] ^ i ^ 170);
        }
    }

    /// <summary>
    /// Slice of bytes 0–8 (9 bytes). GoogleUserAuth uses it as the key paired with its client ID.
    /// </summary>
    public static string GetString0() {
        if (StringCache[0] is not null) {
            return StringCache[0];
        } else {
            return DecodeString(0, 0, 9);
        }
    }

    /// <summary>
    /// Bytes 9–21 (13 bytes), which begin exactly where GetString0's nine bytes end.
    /// </summary>
    public static string GetString1() {
        if (StringCache[1] is not null) {
            return StringCache[1];
        } else {
            return DecodeString(1, 9, 13);
        }
    }

    /// <summary>
    /// Bytes 22–25. GoogleUserAuth uses this as the value paired with GetString76's key.
    /// </summary>
    public static string GetString2() {
        if (StringCache[2] is not null) {
            return StringCache[2];
        } else {
            return DecodeString(2, 22, 4);
        }
    }

    /// <summary>
    /// Bytes 26–37. GoogleUserAuth uses it as the key for the redirect URI it is given.
    /// </summary>
    public static string GetString3() {
        if (StringCache[3] is not null) {
            return StringCache[3];
        } else {
            return DecodeString(3, 26, 12);
        }
    }

    /// <summary>
    /// Bytes 38–47. The result is decoded once, then served from slot 4.
    /// </summary>
    public static string GetString4() {
        if (StringCache[4] is not null) {
            return StringCache[4];
        } else {
            return DecodeString(4, 38, 10);
        }
    }

    /// <summary>
    /// Bytes 48–65 (18 bytes).
    /// </summary>
    public static string GetString5() {
        if (StringCache[5] is not null) {
            return StringCache[5];
        } else {
            return DecodeString(5, 48, 18);
        }
    }

    /// <summary>
    /// Bytes 66–100. The 35 bytes are a UTF-8 byte count, so a character that takes several bytes
    /// leaves fewer than 35 characters.
    /// </summary>
    public static string GetString6() {
        if (StringCache[6] is not null) {
            return StringCache[6];
        } else {
            return DecodeString(6, 66, 35);
        }
    }

    /// <summary>
    /// Bytes 101–113.
    /// </summary>
    public static string GetString7() {
        if (StringCache[7] is not null) {
            return StringCache[7];
        } else {
            return DecodeString(7, 101, 13);
        }
    }

    /// <summary>
    /// Bytes 114–124. GoogleDriveClient returns this string each time DriveTypeName is read.
    /// </summary>
    public static string GetString8() {
        if (StringCache[8] is not null) {
            return StringCache[8];
        } else {
            return DecodeString(8, 114, 11);
        }
    }

    /// <summary>
    /// Bytes 125–178 (54 bytes).
    /// </summary>
    public static string GetString9() {
        if (StringCache[9] is not null) {
            return StringCache[9];
        } else {
            return DecodeString(9, 125, 54);
        }
    }

    /// <summary>
    /// Bytes 179–184. It has the same six-byte length as GetString11 but covers the range just
    /// before it.
    /// </summary>
    public static string GetString10() {

        if (StringCache[10] is not null) {
            return StringCache[10];
        } else {
            return DecodeString(10, 179, 6);
        }
    }

    /// <summary>
    /// Bytes 185–190.
    /// </summary>
    public static string GetString11() {
        if (StringCache[11] is not null) {
            return StringCache[11];
        } else {
            return DecodeString(11, 185, 6);
        }
    }

    /// <summary>
    /// Bytes 191–236 (46 bytes).
    /// </summary>
    public static string GetString12() {
        if (StringCache[12] is not null) {
            return StringCache[12];
        } else {
            return DecodeString(12, 191, 46);
        }
    }

    /// <summary>
    /// Bytes 237–248.
    /// </summary>
    public static string GetString13() {
        if (StringCache[13] is not null) {
            return StringCache[13];
        } else {
            return DecodeString(13, 237, 12);
        }
    }

    /// <summary>
    /// Bytes 249–290. This slice crosses index 256, so the constructor used i − 256 as the index
    /// term for its last bytes.
    /// </summary>
    public static string GetString14() {
        if (StringCache[14] is not null) {
            return StringCache[14];
        } else {
            return DecodeString(14, 249, 42);
        }
    }

    /// <summary>
    /// Bytes 291–319. The index term used for these bytes was the index minus 256, for example 35
    /// for byte 291.
    /// </summary>
    public static string GetString15() {
        if (StringCache[15] is not null) {
            return StringCache[15];
        } else {
            return DecodeString(15, 291, 29);
        }
    }

    /// <summary>
    /// Bytes 320–336.
    /// </summary>
    public static string GetString16() {
        if (StringCache[16] is not null) {
            return StringCache[16];
        } else {
            return DecodeString(16, 320, 17);
        }
    }

    /// <summary>
    /// Bytes 337–352.
    /// </summary>
    public static string GetString17() {
        if (StringCache[17] is not null) {
            return StringCache[17];
        } else {
            return DecodeString(17, 337, 16);
        }
    }

    /// <summary>
    /// Bytes 353–394 (42 bytes).
    /// </summary>
    public static string GetString18() {
        if (StringCache[18] is not null) {
            return StringCache[18];
        } else {
            return DecodeString(18, 353, 42);
        }
    }

    /// <summary>
    /// Bytes 395–398.
    /// </summary>
    public static string GetString19() {
        if (StringCache[19] is not null) {
            return StringCache[19];
        } else {
            return DecodeString(19, 395, 4);
        }
    }

    /// <summary>
    /// Bytes 399–405.
    /// </summary>
    public static string GetString20() {
        if (StringCache[20] is not null) {
            return StringCache[20];
        } else {
            return DecodeString(20, 399, 7);
        }
    }

    /// <summary>
    /// Bytes 406–431.
    /// </summary>
    public static string GetString21() {
        if (StringCache[21] is not null) {
            return StringCache[21];
        } else {
            return DecodeString(21, 406, 26);
        }
    }

    /// <summary>
    /// Bytes 432–455.
    /// </summary>
    public static string GetString22() {
        if (StringCache[22] is not null) {
            return StringCache[22];
        } else {
            return DecodeString(22, 432, 24);
        }
    }

    /// <summary>
    /// Bytes 456–477.
    /// </summary>
    public static string GetString23() {
        if (StringCache[23] is not null) {
            return StringCache[23];
        } else {
            return DecodeString(23, 456, 22);
        }
    }

    /// <summary>
    /// Bytes 478–547. At 70 bytes, this is the second-longest slice after GetString82's 127.
    /// </summary>
    public static string GetString24() {
        if (StringCache[24] is not null) {
            return StringCache[24];
        } else {
            return DecodeString(24, 478, 70);
        }
    }

    /// <summary>
    /// Bytes 548–557.
    /// </summary>
    public static string GetString25() {
        if (StringCache[25] is not null) {
            return StringCache[25];
        } else {
            return DecodeString(25, 548, 10);
        }
    }

    /// <summary>
    /// Bytes 558–573.
    /// </summary>
    public static string GetString26() {
        if (StringCache[26] is not null) {
            return StringCache[26];
        } else {
            return DecodeString(26, 558, 16);
        }
    }

    /// <summary>
    /// Bytes 574–627 (54 bytes).
    /// </summary>
    public static string GetString27() {
        if (StringCache[27] is not null) {
            return StringCache[27];
        } else {
            return DecodeString(27, 574, 54);
        }
    }

    /// <summary>
    /// Bytes 628–676 (49 bytes).
    /// </summary>
    public static string GetString28() {
        if (StringCache[28] is not null) {
            return StringCache[28];
        } else {
            return DecodeString(28, 628, 49);
        }
    }

    /// <summary>
    /// Bytes 677–688.
    /// </summary>
    public static string GetString29() {
        if (StringCache[29] is not null) {
            return StringCache[29];
        } else {
            return DecodeString(29, 677, 12);
        }
    }

    /// <summary>
    /// Bytes 689–725.
    /// </summary>
    public static string GetString30() {
        if (StringCache[30] is not null) {
            return StringCache[30];
        } else {
            return DecodeString(30, 689, 37);
        }
    }

    /// <summary>
    /// Bytes 726–791 (66 bytes).
    /// </summary>
    public static string GetString31() {
        if (StringCache[31] is not null) {
            return StringCache[31];
        } else {
            return DecodeString(31, 726, 66);
        }
    }

    /// <summary>
    /// Bytes 792–841 (50 bytes).
    /// </summary>
    public static string GetString32() {
        if (StringCache[32] is not null) {
            return StringCache[32];
        } else {
            return DecodeString(32, 792, 50);
        }
    }

    /// <summary>
    /// Bytes 842–852.
    /// </summary>
    public static string GetString33() {
        if (StringCache[33] is not null) {
            return StringCache[33];
        } else {
            return DecodeString(33, 842, 11);
        }
    }

    /// <summary>
    /// Bytes 853–890.
    /// </summary>
    public static string GetString34() {
        if (StringCache[34] is not null) {
            return StringCache[34];
        } else {
            return DecodeString(34, 853, 38);
        }
    }

    /// <summary>
    /// Only byte 891. A one-byte slice decodes to a string of one character.
    /// </summary>
    public static string GetString35() {
        if (StringCache[35] is not null) {
            return StringCache[35];
        } else {
            return DecodeString(35, 891, 1);
        }
    }

    /// <summary>
    /// Bytes 892–926.
    /// </summary>
    public static string GetString36() {
        if (StringCache[36] is not null) {
            return StringCache[36];
        } else {
            return DecodeString(36, 892, 35);
        }
    }

    /// <summary>
    /// Only byte 927, another one-byte slice.
    /// </summary>
    public static string GetString37() {
        if (StringCache[37] is not null) {
            return StringCache[37];
        } else {
            return DecodeString(37, 927, 1);
        }
    }

    /// <summary>
    /// Bytes 928–939.
    /// </summary>
    public static string GetString38() {
        if (StringCache[38] is not null) {
            return StringCache[38];
        } else {
            return DecodeString(38, 928, 12);
        }
    }

    /// <summary>
    /// Bytes 940–970.
    /// </summary>
    public static string GetString39() {
        if (StringCache[39] is not null) {
            return StringCache[39];
        } else {
            return DecodeString(39, 940, 31);
        }
    }

    /// <summary>
    /// Bytes 971–983.
    /// </summary>
    public static string GetString40() {
        if (StringCache[40] is not null) {
            return StringCache[40];
        } else {
            return DecodeString(40, 971, 13);
        }
    }

    /// <summary>
    /// Bytes 984–1003.
    /// </summary>
    public static string GetString41() {
        if (StringCache[41] is not null) {
            return StringCache[41];
        } else {
            return DecodeString(41, 984, 20);
        }
    }

    /// <summary>
    /// Bytes 1004–1008.
    /// </summary>
    public static string GetString42() {
        if (StringCache[42] is not null) {
            return StringCache[42];
        } else {
            return DecodeString(42, 1004, 5);
        }
    }

    /// <summary>
    /// Bytes 1009–1020.
    /// </summary>
    public static string GetString43() {
        if (StringCache[43] is not null) {
            return StringCache[43];
        } else {
            return DecodeString(43, 1009, 12);
        }
    }

    /// <summary>
    /// Bytes 1021–1035.
    /// </summary>
    public static string GetString44() {
        if (StringCache[44] is not null) {
            return StringCache[44];
        } else {
            return DecodeString(44, 1021, 15);
        }
    }

    /// <summary>
    /// Bytes 1036–1037 (two bytes).
    /// </summary>
    public static string GetString45() {
        if (StringCache[45] is not null) {
            return StringCache[45];
        } else {
            return DecodeString(45, 1036, 2);
        }
    }

    /// <summary>
    /// Bytes 1038–1041.
    /// </summary>
    public static string GetString46() {
        if (StringCache[46] is not null) {
            return StringCache[46];
        } else {
            return DecodeString(46, 1038, 4);
        }
    }

    /// <summary>
    /// Bytes 1042–1053.
    /// </summary>
    public static string GetString47() {
        if (StringCache[47] is not null) {
            return StringCache[47];
        } else {
            return DecodeString(47, 1042, 12);
        }
    }

    /// <summary>
    /// Bytes 1054–1058.
    /// </summary>
    public static string GetString48() {
        if (StringCache[48] is not null) {
            return StringCache[48];
        } else {
            return DecodeString(48, 1054, 5);
        }
    }

    /// <summary>
    /// Bytes 1059–1064.
    /// </summary>
    public static string GetString49() {
        if (StringCache[49] is not null) {
            return StringCache[49];
        } else {
            return DecodeString(49, 1059, 6);
        }
    }

    /// <summary>
    /// Bytes 1065–1071.
    /// </summary>
    public static string GetString50() {
        if (StringCache[50] is not null) {
            return StringCache[50];
        } else {
            return DecodeString(50, 1065, 7);
        }
    }

    /// <summary>
    /// Bytes 1072–1073.
    /// </summary>
    public static string GetString51() {
        if (StringCache[51] is not null) {
            return StringCache[51];
        } else {
            return DecodeString(51, 1072, 2);
        }
    }

    /// <summary>
    /// Bytes 1074–1078.
    /// </summary>
    public static string GetString52() {
        if (StringCache[52] is not null) {
            return StringCache[52];
        } else {
            return DecodeString(52, 1074, 5);
        }
    }

    /// <summary>
    /// Bytes 1079–1086.
    /// </summary>
    public static string GetString53() {
        if (StringCache[53] is not null) {
            return StringCache[53];
        } else {
            return DecodeString(53, 1079, 8);
        }
    }

    /// <summary>
    /// Bytes 1087–1094.
    /// </summary>
    public static string GetString54() {
        if (StringCache[54] is not null) {
            return StringCache[54];
        } else {
            return DecodeString(54, 1087, 8);
        }
    }

    /// <summary>
    /// Bytes 1095–1100.
    /// </summary>
    public static string GetString55() {
        if (StringCache[55] is not null) {
            return StringCache[55];
        } else {
            return DecodeString(55, 1095, 6);
        }
    }

    /// <summary>
    /// Bytes 1101–1121.
    /// </summary>
    public static string GetString56() {
        if (StringCache[56] is not null) {
            return StringCache[56];
        } else {
            return DecodeString(56, 1101, 21);
        }
    }

    /// <summary>
    /// Bytes 1122–1133.
    /// </summary>
    public static string GetString57() {
        if (StringCache[57] is not null) {
            return StringCache[57];
        } else {
            return DecodeString(57, 1122, 12);
        }
    }

    /// <summary>
    /// Bytes 1134–1146.
    /// </summary>
    public static string GetString58() {
        if (StringCache[58] is not null) {
            return StringCache[58];
        } else {
            return DecodeString(58, 1134, 13);
        }
    }

    /// <summary>
    /// Bytes 1147–1157.
    /// </summary>
    public static string GetString59() {
        if (StringCache[59] is not null) {
            return StringCache[59];
        } else {
            return DecodeString(59, 1147, 11);
        }
    }

    /// <summary>
    /// Bytes 1158–1163.
    /// </summary>
    public static string GetString60() {
        
        if (StringCache[60] is not null) {
            return StringCache[60];
        } else {
            return DecodeString(60, 1158, 6);
        }
    }

    /// <summary>
    /// Bytes 1164–1177.
    /// </summary>
    public static string GetString61() {
        if (StringCache[61] is not null) {
            return StringCache[61];
        } else {
            return DecodeString(61, 1164, 14);
        }
    }

    /// <summary>
    /// Bytes 1178–1181.
    /// </summary>
    public static string GetString62() {
        
        if (StringCache[62] is not null) {
            return StringCache[62];
        } else {
            return DecodeString(62, 1178, 4);
        }
    }

    /// <summary>
    /// Bytes 1182–1186.
    /// </summary>
    public static string GetString63() {
        if (StringCache[63] is not null) {
            return StringCache[63];
        } else {
            return DecodeString(63, 1182, 5);
        }
    }

    /// <summary>
    /// Bytes 1187–1192.
    /// </summary>
    public static string GetString64() {
        if (StringCache[64] is not null) {
            return StringCache[64];
        } else {
            return DecodeString(64, 1187, 6);
        }
    }

    /// <summary>
    /// Bytes 1193–1208.
    /// </summary>
    public static string GetString65() {
        if (StringCache[65] is not null) {
            return StringCache[65];
        } else {
            return DecodeString(65, 1193, 16);
        }
    }

    /// <summary>
    /// Bytes 1209–1217.
    /// </summary>
    public static string GetString66() {
        if (StringCache[66] is not null) {
            return StringCache[66];
        } else {
            return DecodeString(66, 1209, 9);
        }
    }

    /// <summary>
    /// Bytes 1218–1222.
    /// </summary>
    public static string GetString67() {
        if (StringCache[67] is not null) {
            return StringCache[67];
        } else {
            return DecodeString(67, 1218, 5);
        }
    }

    /// <summary>
    /// Bytes 1223–1233.
    /// </summary>
    public static string GetString68() {
        if (StringCache[68] is not null) {
            return StringCache[68];
        } else {
            return DecodeString(68, 1223, 11);
        }
    }

    /// <summary>
    /// Bytes 1234–1237.
    /// </summary>
    public static string GetString69() {
        if (StringCache[69] is not null) {
            return StringCache[69];
        } else {
            return DecodeString(69, 1234, 4);
        }
    }

    /// <summary>
    /// Bytes 1238–1241.
    /// </summary>
    public static string GetString70() {
        if (StringCache[70] is not null) {
            return StringCache[70];
        } else {
            return DecodeString(70, 1238, 4);
        }
    }

    /// <summary>
    /// Bytes 1242–1291 (50 bytes).
    /// </summary>
    public static string GetString71() {
        if (StringCache[71] is not null) {
            return StringCache[71];
        } else {
            return DecodeString(71, 1242, 50);
        }
    }

    /// <summary>
    /// Bytes 1292–1297.
    /// </summary>
    public static string GetString72() {
        if (StringCache[72] is not null) {
            return StringCache[72];
        } else {
            return DecodeString(72, 1292, 6);
        }
    }

    /// <summary>
    /// Bytes 1298–1334. This is the first of GoogleUserAuth's three default scopes, used when no
    /// scopes argument is given.
    /// </summary>
    public static string GetString73() {
        if (StringCache[73] is not null) {
            return StringCache[73];
        } else {
            return DecodeString(73, 1298, 37);
        }
    }

    /// <summary>
    /// Bytes 1335–1379, the second default scope in GoogleUserAuth.
    /// </summary>
    public static string GetString74() {
        if (StringCache[74] is not null) {
            return StringCache[74];
        } else {
            return DecodeString(74, 1335, 45);
        }
    }

    /// <summary>
    /// Bytes 1380–1427, the third default scope in GoogleUserAuth.
    /// </summary>
    public static string GetString75() {
        if (StringCache[75] is not null) {
            return StringCache[75];
        } else {
            return DecodeString(75, 1380, 48);
        }
    }

    /// <summary>
    /// Bytes 1428–1440. This is the login-query key whose value comes from GetString2.
    /// </summary>
    public static string GetString76() {
        if (StringCache[76] is not null) {
            return StringCache[76];
        } else {
            return DecodeString(76, 1428, 13);
        }
    }

    /// <summary>
    /// Bytes 1441–1445. This is the login-query key for the space-joined scope list.
    /// </summary>
    public static string GetString77() {
        if (StringCache[77] is not null) {
            return StringCache[77];
        } else {
            return DecodeString(77, 1441, 5);
        }
    }

    /// <summary>
    /// Bytes 1446–1450. This is the login-query key for the state number.
    /// </summary>
    public static string GetString78() {
        if (StringCache[78] is not null) {
            return StringCache[78];
        } else {
            return DecodeString(78, 1446, 5);
        }
    }

    /// <summary>
    /// Bytes 1451–1456. This is the login-query key whose value comes from GetString80.
    /// </summary>
    public static string GetString79() {
        if (StringCache[79] is not null) {
            return StringCache[79];
        } else {
            return DecodeString(79, 1451, 6);
        }
    }

    /// <summary>
    /// Bytes 1457–1470, the value paired with GetString79's key.
    /// </summary>
    public static string GetString80() {
        if (StringCache[80] is not null) {
            return StringCache[80];
        } else {
            return DecodeString(80, 1457, 14);
        }
    }

    /// <summary>
    /// Bytes 1471–1514. GoogleUserAuth passes this as the URL to OpenBrowserOnUrl.
    /// </summary>
    public static string GetString81() {
        if (StringCache[81] is not null) {
            return StringCache[81];
        } else {
            return DecodeString(81, 1471, 44);
        }
    }

    /// <summary>
    /// Bytes 1515–1641. At 127 bytes this is the last and longest slice, and it ends where the
    /// tiled range ends, at 1642.
    /// </summary>
    public static string GetString82() {
        if (StringCache[82] is not null) {
            return StringCache[82];
        } else {
            return DecodeString(82, 1515, 127);
        }
    }

    /// <summary>
    /// Decodes only on a cache miss. It stores the result in the slot before returning it, so the
    /// getter for that index takes its cached branch from then on. The offset and length come fixed
    /// from each getter. A range past the array's end would make Encoding.GetString throw before
    /// anything is cached.
    /// </summary>
    private static string DecodeString(int index, int offset, int length) {
        // Length counts bytes, not characters, and it is decoded with the UTF-8 rules from the
        // table already transformed by the static constructor.
        string value = Encoding.UTF8.GetString(EncodedBytes, offset, length);
        StringCache[index] = value;
        return value;
    }
}
