namespace Resources;

/// <summary>
/// Texts of the Nextcloud drive client (paths, headers, form fields, XML names, messages), one cache slot per
/// accessor. The table reached this code base without its texts: it is declared from its callers only, and its
/// cache is never filled, so the first accessor read throws NullReferenceException.
/// </summary>
internal class StringTable
{
    /// <summary>
    /// Every accessor reads this array at a fixed index, 0 to 46 in declaration order, so it must
    /// hold at least 47 entries; a shorter array makes the higher accessors throw
    /// IndexOutOfRangeException. The field is writable from the whole assembly, and editing or
    /// replacing the array changes what every later call returns.
    /// </summary>
    internal static string[] CachedStrings;

    /// <summary>
    /// An accessor's number is its index; the Alt suffix on odd numbers does not change which slot
    /// it reads.
    /// </summary>
    public static string GetString00() => CachedStrings[0];

    public static string GetStringAlt01() => CachedStrings[1];

    public static string GetString02() => CachedStrings[2];

    public static string GetStringAlt03() => CachedStrings[3];

    public static string GetString04() => CachedStrings[4];

    public static string GetStringAlt05() => CachedStrings[5];

    public static string GetString06() => CachedStrings[6];

    public static string GetStringAlt07() => CachedStrings[7];

    public static string GetString08() => CachedStrings[8];

    public static string GetStringAlt09() => CachedStrings[9];

    public static string GetString10() => CachedStrings[10];

    public static string GetStringAlt11() => CachedStrings[11];

    public static string GetString12() => CachedStrings[12];

    public static string GetStringAlt13() => CachedStrings[13];

    public static string GetString14() => CachedStrings[14];

    public static string GetStringAlt15() => CachedStrings[15];

    public static string GetString16() => CachedStrings[16];

    public static string GetStringAlt17() => CachedStrings[17];

    public static string GetString18() => CachedStrings[18];

    public static string GetStringAlt19() => CachedStrings[19];

    public static string GetString20() => CachedStrings[20];

    public static string GetStringAlt21() => CachedStrings[21];

    public static string GetString22() => CachedStrings[22];

    public static string GetStringAlt23() => CachedStrings[23];

    public static string GetString24() => CachedStrings[24];

    public static string GetStringAlt25() => CachedStrings[25];

    public static string GetString26() => CachedStrings[26];

    public static string GetStringAlt27() => CachedStrings[27];

    public static string GetString28() => CachedStrings[28];

    public static string GetStringAlt29() => CachedStrings[29];

    public static string GetString30() => CachedStrings[30];

    public static string GetStringAlt31() => CachedStrings[31];

    public static string GetString32() => CachedStrings[32];

    public static string GetStringAlt33() => CachedStrings[33];

    public static string GetString34() => CachedStrings[34];

    public static string GetStringAlt35() => CachedStrings[35];

    public static string GetString36() => CachedStrings[36];

    public static string GetStringAlt37() => CachedStrings[37];

    public static string GetString38() => CachedStrings[38];

    public static string GetStringAlt39() => CachedStrings[39];

    public static string GetString40() => CachedStrings[40];

    public static string GetStringAlt41() => CachedStrings[41];

    public static string GetString42() => CachedStrings[42];

    public static string GetStringAlt43() => CachedStrings[43];

    public static string GetString44() => CachedStrings[44];

    public static string GetStringAlt45() => CachedStrings[45];

    /// <summary>
    /// Highest slot read; a new accessor needs the array to grow with it.
    /// </summary>
    public static string GetString46() => CachedStrings[46];
}
