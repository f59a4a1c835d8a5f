using System.Runtime.InteropServices;
using System.Text;
namespace App.Localization2
{
/// <summary>
/// Table of 355 texts, slots 0 to 354, each cut from one shared UTF-8 byte block. An accessor reads
/// only its own slot and decodes only when that slot is null, so a text is decoded once for as long
/// as its slot stays set. Both static arrays must be assigned before the first accessor runs;
/// reading either while it is still null throws NullReferenceException.
/// </summary>
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
internal class StringTable
{
/// <summary>
/// Holds every text back to back with no separators or length prefixes, so the boundaries exist
/// only as the offset and length pairs written into the accessors. It must be at least 5414 bytes
/// long, which is where the last slice ends (5403 + 11). Inserting, removing or re-encoding a text
/// shifts every later offset, so all following accessors must change together.
/// </summary>
internal static byte[] EncodedBytes;
/// <summary>
/// One slot per accessor, indexed 0 to 354, so the array needs at least 355 elements. Slots must
/// start out null for lazy decoding to take place; a slot that already holds a string is returned
/// as it is, even if it no longer matches the bytes. Replacing EncodedBytes later does not refresh
/// slots that were already filled.
/// </summary>
internal static string[] CachedStrings;
/// <summary>
/// Decodes length bytes starting at offset and stores the result in slot index. Each caller passes
/// the same index it has just checked, so the slot found null is the one that gets filled. A
/// different index would leave the checked slot null and overwrite another one.
/// </summary>
private static string DecodeAndCache(int index, int offset, int length)
{
// length counts bytes, not characters, so a text with multi-byte characters comes back with fewer
// chars than length. A slice that cuts through a multi-byte sequence, or bytes that are not valid
// UTF-8, decode to U+FFFD replacement characters instead of throwing. An offset or length that
// reaches past the end of EncodedBytes throws ArgumentOutOfRangeException and leaves the slot
// unset.
string text = Encoding.UTF8.GetString(EncodedBytes, offset, length);
// No lock guards the check and the store. If two threads miss on the same slot at the same moment,
// both decode and both write; each caller gets an equal string, and whichever write lands last
// stays in the slot.
CachedStrings[index] = text;
return text;
}
/// <summary>
/// Each accessor returns the cached text if there is one and otherwise decodes its slice. The first
/// slice starts at byte 0, and every later offset is the previous offset plus the previous length.
/// </summary>
public static string CachedText0() => CachedStrings[0] ?? DecodeAndCache(0, 0, 13);
/// <summary>
/// Slot 0 covers bytes 0 to 12, so slot 1 starts at 13. Its 45 bytes end just before byte 58, where
/// slot 2 begins.
/// </summary>
public static string CachedText1() => CachedStrings[1] ?? DecodeAndCache(1, 13, 45);
public static string CachedText2() => CachedStrings[2] ?? DecodeAndCache(2, 58, 3);
public static string CachedText3() => CachedStrings[3] ?? DecodeAndCache(3, 61, 25);
public static string CachedText4() => CachedStrings[4] ?? DecodeAndCache(4, 86, 10);
public static string CachedText5() => CachedStrings[5] ?? DecodeAndCache(5, 96, 14);
public static string CachedText6() => CachedStrings[6] ?? DecodeAndCache(6, 110, 70);
public static string CachedText7() => CachedStrings[7] ?? DecodeAndCache(7, 180, 12);
public static string CachedText8() => CachedStrings[8] ?? DecodeAndCache(8, 192, 21);
public static string CachedText9() => CachedStrings[9] ?? DecodeAndCache(9, 213, 13);
public static string CachedText10() => CachedStrings[10] ?? DecodeAndCache(10, 226, 70);
public static string CachedText11() => CachedStrings[11] ?? DecodeAndCache(11, 296, 9);
public static string CachedText12() => CachedStrings[12] ?? DecodeAndCache(12, 305, 6);
public static string CachedText13() => CachedStrings[13] ?? DecodeAndCache(13, 311, 7);
public static string CachedText14() => CachedStrings[14] ?? DecodeAndCache(14, 318, 9);
public static string CachedText15() => CachedStrings[15] ?? DecodeAndCache(15, 327, 9);
public static string CachedText16() => CachedStrings[16] ?? DecodeAndCache(16, 336, 10);
public static string CachedText17() => CachedStrings[17] ?? DecodeAndCache(17, 346, 49);
public static string CachedText18() => CachedStrings[18] ?? DecodeAndCache(18, 395, 20);
public static string CachedText19() => CachedStrings[19] ?? DecodeAndCache(19, 415, 5);
public static string CachedText20() => CachedStrings[20] ?? DecodeAndCache(20, 420, 5);
public static string CachedText21() => CachedStrings[21] ?? DecodeAndCache(21, 425, 8);
public static string CachedText22() => CachedStrings[22] ?? DecodeAndCache(22, 433, 19);
public static string CachedText23() => CachedStrings[23] ?? DecodeAndCache(23, 452, 21);
public static string CachedText24() => CachedStrings[24] ?? DecodeAndCache(24, 473, 4);
public static string CachedText25() => CachedStrings[25] ?? DecodeAndCache(25, 477, 6);
public static string CachedText26() => CachedStrings[26] ?? DecodeAndCache(26, 483, 10);
public static string CachedText27() => CachedStrings[27] ?? DecodeAndCache(27, 493, 11);
public static string CachedText28() => CachedStrings[28] ?? DecodeAndCache(28, 504, 8);
public static string CachedText29() => CachedStrings[29] ?? DecodeAndCache(29, 512, 33);
public static string CachedText30() => CachedStrings[30] ?? DecodeAndCache(30, 545, 46);
public static string CachedText31() => CachedStrings[31] ?? DecodeAndCache(31, 591, 18);
/// <summary>
/// A one-byte slice can hold only a single ASCII character; any other byte value at that position
/// decodes to a replacement character.
/// </summary>
public static string CachedText32() => CachedStrings[32] ?? DecodeAndCache(32, 609, 1);
public static string CachedText33() => CachedStrings[33] ?? DecodeAndCache(33, 610, 10);
public static string CachedText34() => CachedStrings[34] ?? DecodeAndCache(34, 620, 19);
public static string CachedText35() => CachedStrings[35] ?? DecodeAndCache(35, 639, 25);
public static string CachedText36() => CachedStrings[36] ?? DecodeAndCache(36, 664, 17);
public static string CachedText37() => CachedStrings[37] ?? DecodeAndCache(37, 681, 6);
public static string CachedText38() => CachedStrings[38] ?? DecodeAndCache(38, 687, 6);
public static string CachedText39() => CachedStrings[39] ?? DecodeAndCache(39, 693, 17);
public static string CachedText40() => CachedStrings[40] ?? DecodeAndCache(40, 710, 8);
public static string CachedText41() => CachedStrings[41] ?? DecodeAndCache(41, 718, 11);
public static string CachedText42() => CachedStrings[42] ?? DecodeAndCache(42, 729, 40);
public static string CachedText43() => CachedStrings[43] ?? DecodeAndCache(43, 769, 20);
public static string CachedText44() => CachedStrings[44] ?? DecodeAndCache(44, 789, 14);
public static string CachedText45() => CachedStrings[45] ?? DecodeAndCache(45, 803, 24);
public static string CachedText46() => CachedStrings[46] ?? DecodeAndCache(46, 827, 18);
public static string CachedText47() => CachedStrings[47] ?? DecodeAndCache(47, 845, 12);
public static string CachedText48() => CachedStrings[48] ?? DecodeAndCache(48, 857, 1);
public static string CachedText49() => CachedStrings[49] ?? DecodeAndCache(49, 858, 9);
public static string CachedText50() => CachedStrings[50] ?? DecodeAndCache(50, 867, 53);
public static string CachedText51() => CachedStrings[51] ?? DecodeAndCache(51, 920, 9);
public static string CachedText52() => CachedStrings[52] ?? DecodeAndCache(52, 929, 4);
public static string CachedText53() => CachedStrings[53] ?? DecodeAndCache(53, 933, 11);
public static string CachedText54() => CachedStrings[54] ?? DecodeAndCache(54, 944, 5);
public static string CachedText55() => CachedStrings[55] ?? DecodeAndCache(55, 949, 7);
public static string CachedText56() => CachedStrings[56] ?? DecodeAndCache(56, 956, 2);
public static string CachedText57() => CachedStrings[57] ?? DecodeAndCache(57, 958, 3);
public static string CachedText58() => CachedStrings[58] ?? DecodeAndCache(58, 961, 18);
public static string CachedText59() => CachedStrings[59] ?? DecodeAndCache(59, 979, 21);
public static string CachedText60() => CachedStrings[60] ?? DecodeAndCache(60, 1000, 18);
public static string CachedText61() => CachedStrings[61] ?? DecodeAndCache(61, 1018, 5);
public static string CachedText62() => CachedStrings[62] ?? DecodeAndCache(62, 1023, 10);
public static string CachedText63() => CachedStrings[63] ?? DecodeAndCache(63, 1033, 18);
public static string CachedText64() => CachedStrings[64] ?? DecodeAndCache(64, 1051, 11);
public static string CachedText65() => CachedStrings[65] ?? DecodeAndCache(65, 1062, 10);
public static string CachedText66() => CachedStrings[66] ?? DecodeAndCache(66, 1072, 10);
public static string CachedText67() => CachedStrings[67] ?? DecodeAndCache(67, 1082, 19);
/// <summary>
/// Decoding a zero-length slice gives an empty string. That string is not null, so it is cached
/// after the first call like any other entry. The offset does not move forward, which is why the
/// next slot also starts at 1101 without overlapping this one.
/// </summary>
public static string CachedText68() => CachedStrings[68] ?? DecodeAndCache(68, 1101, 0);
public static string CachedText69() => CachedStrings[69] ?? DecodeAndCache(69, 1101, 14);
public static string CachedText70() => CachedStrings[70] ?? DecodeAndCache(70, 1115, 12);
public static string CachedText71() => CachedStrings[71] ?? DecodeAndCache(71, 1127, 17);
public static string CachedText72() => CachedStrings[72] ?? DecodeAndCache(72, 1144, 8);
public static string CachedText73() => CachedStrings[73] ?? DecodeAndCache(73, 1152, 25);
public static string CachedText74() => CachedStrings[74] ?? DecodeAndCache(74, 1177, 4);
public static string CachedText75() => CachedStrings[75] ?? DecodeAndCache(75, 1181, 22);
public static string CachedText76() => CachedStrings[76] ?? DecodeAndCache(76, 1203, 2);
public static string CachedText77() => CachedStrings[77] ?? DecodeAndCache(77, 1205, 9);
public static string CachedText78() => CachedStrings[78] ?? DecodeAndCache(78, 1214, 53);
public static string CachedText79() => CachedStrings[79] ?? DecodeAndCache(79, 1267, 9);
public static string CachedText80() => CachedStrings[80] ?? DecodeAndCache(80, 1276, 4);
public static string CachedText81() => CachedStrings[81] ?? DecodeAndCache(81, 1280, 12);
public static string CachedText82() => CachedStrings[82] ?? DecodeAndCache(82, 1292, 7);
public static string CachedText83() => CachedStrings[83] ?? DecodeAndCache(83, 1299, 11);
public static string CachedText84() => CachedStrings[84] ?? DecodeAndCache(84, 1310, 4);
public static string CachedText85() => CachedStrings[85] ?? DecodeAndCache(85, 1314, 7);
public static string CachedText86() => CachedStrings[86] ?? DecodeAndCache(86, 1321, 2);
public static string CachedText87() => CachedStrings[87] ?? DecodeAndCache(87, 1323, 20);
public static string CachedText88() => CachedStrings[88] ?? DecodeAndCache(88, 1343, 15);
public static string CachedText89() => CachedStrings[89] ?? DecodeAndCache(89, 1358, 14);
public static string CachedText90() => CachedStrings[90] ?? DecodeAndCache(90, 1372, 21);
public static string CachedText91() => CachedStrings[91] ?? DecodeAndCache(91, 1393, 16);
public static string CachedText92() => CachedStrings[92] ?? DecodeAndCache(92, 1409, 31);
public static string CachedText93() => CachedStrings[93] ?? DecodeAndCache(93, 1440, 12);
public static string CachedText94() => CachedStrings[94] ?? DecodeAndCache(94, 1452, 21);
public static string CachedText95() => CachedStrings[95] ?? DecodeAndCache(95, 1473, 1);
public static string CachedText96() => CachedStrings[96] ?? DecodeAndCache(96, 1474, 19);
public static string CachedText97() => CachedStrings[97] ?? DecodeAndCache(97, 1493, 30);
public static string CachedText98() => CachedStrings[98] ?? DecodeAndCache(98, 1523, 23);
public static string CachedText99() => CachedStrings[99] ?? DecodeAndCache(99, 1546, 4);
public static string CachedText100() => CachedStrings[100] ?? DecodeAndCache(100, 1550, 12);
public static string CachedText101() => CachedStrings[101] ?? DecodeAndCache(101, 1562, 1);
public static string CachedText102() => CachedStrings[102] ?? DecodeAndCache(102, 1563, 27);
public static string CachedText103() => CachedStrings[103] ?? DecodeAndCache(103, 1590, 9);
public static string CachedText104() => CachedStrings[104] ?? DecodeAndCache(104, 1599, 42);
public static string CachedText105() => CachedStrings[105] ?? DecodeAndCache(105, 1641, 12);
public static string CachedText106() => CachedStrings[106] ?? DecodeAndCache(106, 1653, 2);
public static string CachedText107() => CachedStrings[107] ?? DecodeAndCache(107, 1655, 1);
public static string CachedText108() => CachedStrings[108] ?? DecodeAndCache(108, 1656, 10);
public static string CachedText109() => CachedStrings[109] ?? DecodeAndCache(109, 1666, 45);
public static string CachedText110() => CachedStrings[110] ?? DecodeAndCache(110, 1711, 43);
public static string CachedText111() => CachedStrings[111] ?? DecodeAndCache(111, 1754, 1);
public static string CachedText112() => CachedStrings[112] ?? DecodeAndCache(112, 1755, 13);
public static string CachedText113() => CachedStrings[113] ?? DecodeAndCache(113, 1768, 15);
public static string CachedText114() => CachedStrings[114] ?? DecodeAndCache(114, 1783, 18);
public static string CachedText115() => CachedStrings[115] ?? DecodeAndCache(115, 1801, 57);
public static string CachedText116() => CachedStrings[116] ?? DecodeAndCache(116, 1858, 5);
public static string CachedText117() => CachedStrings[117] ?? DecodeAndCache(117, 1863, 7);
public static string CachedText118() => CachedStrings[118] ?? DecodeAndCache(118, 1870, 8);
public static string CachedText119() => CachedStrings[119] ?? DecodeAndCache(119, 1878, 8);
public static string CachedText120() => CachedStrings[120] ?? DecodeAndCache(120, 1886, 14);
public static string CachedText121() => CachedStrings[121] ?? DecodeAndCache(121, 1900, 16);
public static string CachedText122() => CachedStrings[122] ?? DecodeAndCache(122, 1916, 20);
public static string CachedText123() => CachedStrings[123] ?? DecodeAndCache(123, 1936, 8);
public static string CachedText124() => CachedStrings[124] ?? DecodeAndCache(124, 1944, 3);
public static string CachedText125() => CachedStrings[125] ?? DecodeAndCache(125, 1947, 5);
public static string CachedText126() => CachedStrings[126] ?? DecodeAndCache(126, 1952, 1);
public static string CachedText127() => CachedStrings[127] ?? DecodeAndCache(127, 1953, 1);
public static string CachedText128() => CachedStrings[128] ?? DecodeAndCache(128, 1954, 3);
public static string CachedText129() => CachedStrings[129] ?? DecodeAndCache(129, 1957, 12);
public static string CachedText130() => CachedStrings[130] ?? DecodeAndCache(130, 1969, 34);
public static string CachedText131() => CachedStrings[131] ?? DecodeAndCache(131, 2003, 1);
public static string CachedText132() => CachedStrings[132] ?? DecodeAndCache(132, 2004, 19);
public static string CachedText133() => CachedStrings[133] ?? DecodeAndCache(133, 2023, 15);
public static string CachedText134() => CachedStrings[134] ?? DecodeAndCache(134, 2038, 15);
public static string CachedText135() => CachedStrings[135] ?? DecodeAndCache(135, 2053, 15);
public static string CachedText136() => CachedStrings[136] ?? DecodeAndCache(136, 2068, 15);
public static string CachedText137() => CachedStrings[137] ?? DecodeAndCache(137, 2083, 15);
public static string CachedText138() => CachedStrings[138] ?? DecodeAndCache(138, 2098, 6);
public static string CachedText139() => CachedStrings[139] ?? DecodeAndCache(139, 2104, 17);
public static string CachedText140() => CachedStrings[140] ?? DecodeAndCache(140, 2121, 17);
public static string CachedText141() => CachedStrings[141] ?? DecodeAndCache(141, 2138, 35);
public static string CachedText142() => CachedStrings[142] ?? DecodeAndCache(142, 2173, 12);
public static string CachedText143() => CachedStrings[143] ?? DecodeAndCache(143, 2185, 21);
public static string CachedText144() => CachedStrings[144] ?? DecodeAndCache(144, 2206, 24);
public static string CachedText145() => CachedStrings[145] ?? DecodeAndCache(145, 2230, 17);
public static string CachedText146() => CachedStrings[146] ?? DecodeAndCache(146, 2247, 28);
public static string CachedText147() => CachedStrings[147] ?? DecodeAndCache(147, 2275, 26);
public static string CachedText148() => CachedStrings[148] ?? DecodeAndCache(148, 2301, 11);
public static string CachedText149() => CachedStrings[149] ?? DecodeAndCache(149, 2312, 18);
public static string CachedText150() => CachedStrings[150] ?? DecodeAndCache(150, 2330, 14);
public static string CachedText151() => CachedStrings[151] ?? DecodeAndCache(151, 2344, 17);
public static string CachedText152() => CachedStrings[152] ?? DecodeAndCache(152, 2361, 15);
public static string CachedText153() => CachedStrings[153] ?? DecodeAndCache(153, 2376, 16);
public static string CachedText154() => CachedStrings[154] ?? DecodeAndCache(154, 2392, 18);
public static string CachedText155() => CachedStrings[155] ?? DecodeAndCache(155, 2410, 24);
public static string CachedText156() => CachedStrings[156] ?? DecodeAndCache(156, 2434, 6);
public static string CachedText157() => CachedStrings[157] ?? DecodeAndCache(157, 2440, 24);
public static string CachedText158() => CachedStrings[158] ?? DecodeAndCache(158, 2464, 18);
public static string CachedText159() => CachedStrings[159] ?? DecodeAndCache(159, 2482, 22);
public static string CachedText160() => CachedStrings[160] ?? DecodeAndCache(160, 2504, 19);
public static string CachedText161() => CachedStrings[161] ?? DecodeAndCache(161, 2523, 25);
public static string CachedText162() => CachedStrings[162] ?? DecodeAndCache(162, 2548, 25);
public static string CachedText163() => CachedStrings[163] ?? DecodeAndCache(163, 2573, 25);
public static string CachedText164() => CachedStrings[164] ?? DecodeAndCache(164, 2598, 22);
public static string CachedText165() => CachedStrings[165] ?? DecodeAndCache(165, 2620, 27);
public static string CachedText166() => CachedStrings[166] ?? DecodeAndCache(166, 2647, 27);
public static string CachedText167() => CachedStrings[167] ?? DecodeAndCache(167, 2674, 21);
public static string CachedText168() => CachedStrings[168] ?? DecodeAndCache(168, 2695, 26);
public static string CachedText169() => CachedStrings[169] ?? DecodeAndCache(169, 2721, 21);
public static string CachedText170() => CachedStrings[170] ?? DecodeAndCache(170, 2742, 22);
public static string CachedText171() => CachedStrings[171] ?? DecodeAndCache(171, 2764, 21);
public static string CachedText172() => CachedStrings[172] ?? DecodeAndCache(172, 2785, 23);
public static string CachedText173() => CachedStrings[173] ?? DecodeAndCache(173, 2808, 19);
public static string CachedText174() => CachedStrings[174] ?? DecodeAndCache(174, 2827, 12);
public static string CachedText175() => CachedStrings[175] ?? DecodeAndCache(175, 2839, 17);
public static string CachedText176() => CachedStrings[176] ?? DecodeAndCache(176, 2856, 17);
public static string CachedText177() => CachedStrings[177] ?? DecodeAndCache(177, 2873, 10);
public static string CachedText178() => CachedStrings[178] ?? DecodeAndCache(178, 2883, 9);
public static string CachedText179() => CachedStrings[179] ?? DecodeAndCache(179, 2892, 9);
public static string CachedText180() => CachedStrings[180] ?? DecodeAndCache(180, 2901, 13);
public static string CachedText181() => CachedStrings[181] ?? DecodeAndCache(181, 2914, 16);
public static string CachedText182() => CachedStrings[182] ?? DecodeAndCache(182, 2930, 14);
public static string CachedText183() => CachedStrings[183] ?? DecodeAndCache(183, 2944, 12);
public static string CachedText184() => CachedStrings[184] ?? DecodeAndCache(184, 2956, 12);
public static string CachedText185() => CachedStrings[185] ?? DecodeAndCache(185, 2968, 16);
public static string CachedText186() => CachedStrings[186] ?? DecodeAndCache(186, 2984, 13);
public static string CachedText187() => CachedStrings[187] ?? DecodeAndCache(187, 2997, 29);
public static string CachedText188() => CachedStrings[188] ?? DecodeAndCache(188, 3026, 25);
public static string CachedText189() => CachedStrings[189] ?? DecodeAndCache(189, 3051, 15);
public static string CachedText190() => CachedStrings[190] ?? DecodeAndCache(190, 3066, 15);
public static string CachedText191() => CachedStrings[191] ?? DecodeAndCache(191, 3081, 6);
public static string CachedText192() => CachedStrings[192] ?? DecodeAndCache(192, 3087, 7);
public static string CachedText193() => CachedStrings[193] ?? DecodeAndCache(193, 3094, 25);
public static string CachedText194() => CachedStrings[194] ?? DecodeAndCache(194, 3119, 19);
public static string CachedText195() => CachedStrings[195] ?? DecodeAndCache(195, 3138, 17);
public static string CachedText196() => CachedStrings[196] ?? DecodeAndCache(196, 3155, 4);
public static string CachedText197() => CachedStrings[197] ?? DecodeAndCache(197, 3159, 6);
public static string CachedText198() => CachedStrings[198] ?? DecodeAndCache(198, 3165, 13);
public static string CachedText199() => CachedStrings[199] ?? DecodeAndCache(199, 3178, 16);
public static string CachedText200() => CachedStrings[200] ?? DecodeAndCache(200, 3194, 11);
public static string CachedText201() => CachedStrings[201] ?? DecodeAndCache(201, 3205, 11);
public static string CachedText202() => CachedStrings[202] ?? DecodeAndCache(202, 3216, 11);
public static string CachedText203() => CachedStrings[203] ?? DecodeAndCache(203, 3227, 11);
public static string CachedText204() => CachedStrings[204] ?? DecodeAndCache(204, 3238, 11);
public static string CachedText205() => CachedStrings[205] ?? DecodeAndCache(205, 3249, 11);
public static string CachedText206() => CachedStrings[206] ?? DecodeAndCache(206, 3260, 12);
public static string CachedText207() => CachedStrings[207] ?? DecodeAndCache(207, 3272, 8);
public static string CachedText208() => CachedStrings[208] ?? DecodeAndCache(208, 3280, 5);
public static string CachedText209() => CachedStrings[209] ?? DecodeAndCache(209, 3285, 10);
public static string CachedText210() => CachedStrings[210] ?? DecodeAndCache(210, 3295, 7);
public static string CachedText211() => CachedStrings[211] ?? DecodeAndCache(211, 3302, 23);
public static string CachedText212() => CachedStrings[212] ?? DecodeAndCache(212, 3325, 10);
public static string CachedText213() => CachedStrings[213] ?? DecodeAndCache(213, 3335, 13);
public static string CachedText214() => CachedStrings[214] ?? DecodeAndCache(214, 3348, 15);
public static string CachedText215() => CachedStrings[215] ?? DecodeAndCache(215, 3363, 14);
public static string CachedText216() => CachedStrings[216] ?? DecodeAndCache(216, 3377, 9);
public static string CachedText217() => CachedStrings[217] ?? DecodeAndCache(217, 3386, 9);
public static string CachedText218() => CachedStrings[218] ?? DecodeAndCache(218, 3395, 9);
public static string CachedText219() => CachedStrings[219] ?? DecodeAndCache(219, 3404, 14);
public static string CachedText220() => CachedStrings[220] ?? DecodeAndCache(220, 3418, 14);
public static string CachedText221() => CachedStrings[221] ?? DecodeAndCache(221, 3432, 14);
public static string CachedText222() => CachedStrings[222] ?? DecodeAndCache(222, 3446, 10);
public static string CachedText223() => CachedStrings[223] ?? DecodeAndCache(223, 3456, 13);
public static string CachedText224() => CachedStrings[224] ?? DecodeAndCache(224, 3469, 11);
public static string CachedText225() => CachedStrings[225] ?? DecodeAndCache(225, 3480, 17);
public static string CachedText226() => CachedStrings[226] ?? DecodeAndCache(226, 3497, 13);
public static string CachedText227() => CachedStrings[227] ?? DecodeAndCache(227, 3510, 18);
public static string CachedText228() => CachedStrings[228] ?? DecodeAndCache(228, 3528, 8);
public static string CachedText229() => CachedStrings[229] ?? DecodeAndCache(229, 3536, 8);
public static string CachedText230() => CachedStrings[230] ?? DecodeAndCache(230, 3544, 4);
public static string CachedText231() => CachedStrings[231] ?? DecodeAndCache(231, 3548, 3);
public static string CachedText232() => CachedStrings[232] ?? DecodeAndCache(232, 3551, 7);
public static string CachedText233() => CachedStrings[233] ?? DecodeAndCache(233, 3558, 12);
public static string CachedText234() => CachedStrings[234] ?? DecodeAndCache(234, 3570, 16);
public static string CachedText235() => CachedStrings[235] ?? DecodeAndCache(235, 3586, 13);
public static string CachedText236() => CachedStrings[236] ?? DecodeAndCache(236, 3599, 17);
public static string CachedText237() => CachedStrings[237] ?? DecodeAndCache(237, 3616, 18);
public static string CachedText238() => CachedStrings[238] ?? DecodeAndCache(238, 3634, 15);
public static string CachedText239() => CachedStrings[239] ?? DecodeAndCache(239, 3649, 15);
public static string CachedText240() => CachedStrings[240] ?? DecodeAndCache(240, 3664, 10);
public static string CachedText241() => CachedStrings[241] ?? DecodeAndCache(241, 3674, 24);
public static string CachedText242() => CachedStrings[242] ?? DecodeAndCache(242, 3698, 13);
public static string CachedText243() => CachedStrings[243] ?? DecodeAndCache(243, 3711, 8);
public static string CachedText244() => CachedStrings[244] ?? DecodeAndCache(244, 3719, 12);
public static string CachedText245() => CachedStrings[245] ?? DecodeAndCache(245, 3731, 17);
public static string CachedText246() => CachedStrings[246] ?? DecodeAndCache(246, 3748, 16);
public static string CachedText247() => CachedStrings[247] ?? DecodeAndCache(247, 3764, 13);
public static string CachedText248() => CachedStrings[248] ?? DecodeAndCache(248, 3777, 8);
public static string CachedText249() => CachedStrings[249] ?? DecodeAndCache(249, 3785, 15);
public static string CachedText250() => CachedStrings[250] ?? DecodeAndCache(250, 3800, 18);
public static string CachedText251() => CachedStrings[251] ?? DecodeAndCache(251, 3818, 22);
public static string CachedText252() => CachedStrings[252] ?? DecodeAndCache(252, 3840, 22);
public static string CachedText253() => CachedStrings[253] ?? DecodeAndCache(253, 3862, 27);
public static string CachedText254() => CachedStrings[254] ?? DecodeAndCache(254, 3889, 29);
public static string CachedText255() => CachedStrings[255] ?? DecodeAndCache(255, 3918, 9);
public static string CachedText256() => CachedStrings[256] ?? DecodeAndCache(256, 3927, 4);
public static string CachedText257() => CachedStrings[257] ?? DecodeAndCache(257, 3931, 8);
public static string CachedText258() => CachedStrings[258] ?? DecodeAndCache(258, 3939, 12);
public static string CachedText259() => CachedStrings[259] ?? DecodeAndCache(259, 3951, 5);
public static string CachedText260() => CachedStrings[260] ?? DecodeAndCache(260, 3956, 14);
public static string CachedText261() => CachedStrings[261] ?? DecodeAndCache(261, 3970, 14);
public static string CachedText262() => CachedStrings[262] ?? DecodeAndCache(262, 3984, 14);
public static string CachedText263() => CachedStrings[263] ?? DecodeAndCache(263, 3998, 7);
public static string CachedText264() => CachedStrings[264] ?? DecodeAndCache(264, 4005, 9);
public static string CachedText265() => CachedStrings[265] ?? DecodeAndCache(265, 4014, 10);
public static string CachedText266() => CachedStrings[266] ?? DecodeAndCache(266, 4024, 16);
public static string CachedText267() => CachedStrings[267] ?? DecodeAndCache(267, 4040, 18);
public static string CachedText268() => CachedStrings[268] ?? DecodeAndCache(268, 4058, 11);
public static string CachedText269() => CachedStrings[269] ?? DecodeAndCache(269, 4069, 13);
public static string CachedText270() => CachedStrings[270] ?? DecodeAndCache(270, 4082, 15);
public static string CachedText271() => CachedStrings[271] ?? DecodeAndCache(271, 4097, 6);
public static string CachedText272() => CachedStrings[272] ?? DecodeAndCache(272, 4103, 5);
public static string CachedText273() => CachedStrings[273] ?? DecodeAndCache(273, 4108, 11);
public static string CachedText274() => CachedStrings[274] ?? DecodeAndCache(274, 4119, 21);
public static string CachedText275() => CachedStrings[275] ?? DecodeAndCache(275, 4140, 18);
public static string CachedText276() => CachedStrings[276] ?? DecodeAndCache(276, 4158, 22);
public static string CachedText277() => CachedStrings[277] ?? DecodeAndCache(277, 4180, 21);
public static string CachedText278() => CachedStrings[278] ?? DecodeAndCache(278, 4201, 23);
public static string CachedText279() => CachedStrings[279] ?? DecodeAndCache(279, 4224, 11);
public static string CachedText280() => CachedStrings[280] ?? DecodeAndCache(280, 4235, 24);
public static string CachedText281() => CachedStrings[281] ?? DecodeAndCache(281, 4259, 21);
public static string CachedText282() => CachedStrings[282] ?? DecodeAndCache(282, 4280, 21);
public static string CachedText283() => CachedStrings[283] ?? DecodeAndCache(283, 4301, 20);
public static string CachedText284() => CachedStrings[284] ?? DecodeAndCache(284, 4321, 23);
public static string CachedText285() => CachedStrings[285] ?? DecodeAndCache(285, 4344, 21);
public static string CachedText286() => CachedStrings[286] ?? DecodeAndCache(286, 4365, 19);
public static string CachedText287() => CachedStrings[287] ?? DecodeAndCache(287, 4384, 15);
public static string CachedText288() => CachedStrings[288] ?? DecodeAndCache(288, 4399, 20);
public static string CachedText289() => CachedStrings[289] ?? DecodeAndCache(289, 4419, 22);
public static string CachedText290() => CachedStrings[290] ?? DecodeAndCache(290, 4441, 22);
public static string CachedText291() => CachedStrings[291] ?? DecodeAndCache(291, 4463, 18);
public static string CachedText292() => CachedStrings[292] ?? DecodeAndCache(292, 4481, 29);
public static string CachedText293() => CachedStrings[293] ?? DecodeAndCache(293, 4510, 22);
public static string CachedText294() => CachedStrings[294] ?? DecodeAndCache(294, 4532, 23);
public static string CachedText295() => CachedStrings[295] ?? DecodeAndCache(295, 4555, 9);
public static string CachedText296() => CachedStrings[296] ?? DecodeAndCache(296, 4564, 25);
public static string CachedText297() => CachedStrings[297] ?? DecodeAndCache(297, 4589, 15);
public static string CachedText298() => CachedStrings[298] ?? DecodeAndCache(298, 4604, 19);
public static string CachedText299() => CachedStrings[299] ?? DecodeAndCache(299, 4623, 19);
public static string CachedText300() => CachedStrings[300] ?? DecodeAndCache(300, 4642, 24);
public static string CachedText301() => CachedStrings[301] ?? DecodeAndCache(301, 4666, 23);
public static string CachedText302() => CachedStrings[302] ?? DecodeAndCache(302, 4689, 15);
public static string CachedText303() => CachedStrings[303] ?? DecodeAndCache(303, 4704, 13);
public static string CachedText304() => CachedStrings[304] ?? DecodeAndCache(304, 4717, 28);
public static string CachedText305() => CachedStrings[305] ?? DecodeAndCache(305, 4745, 15);
public static string CachedText306() => CachedStrings[306] ?? DecodeAndCache(306, 4760, 12);
public static string CachedText307() => CachedStrings[307] ?? DecodeAndCache(307, 4772, 19);
public static string CachedText308() => CachedStrings[308] ?? DecodeAndCache(308, 4791, 24);
public static string CachedText309() => CachedStrings[309] ?? DecodeAndCache(309, 4815, 27);
public static string CachedText310() => CachedStrings[310] ?? DecodeAndCache(310, 4842, 20);
public static string CachedText311() => CachedStrings[311] ?? DecodeAndCache(311, 4862, 14);
public static string CachedText312() => CachedStrings[312] ?? DecodeAndCache(312, 4876, 24);
public static string CachedText313() => CachedStrings[313] ?? DecodeAndCache(313, 4900, 14);
public static string CachedText314() => CachedStrings[314] ?? DecodeAndCache(314, 4914, 6);
public static string CachedText315() => CachedStrings[315] ?? DecodeAndCache(315, 4920, 15);
public static string CachedText316() => CachedStrings[316] ?? DecodeAndCache(316, 4935, 6);
public static string CachedText317() => CachedStrings[317] ?? DecodeAndCache(317, 4941, 7);
public static string CachedText318() => CachedStrings[318] ?? DecodeAndCache(318, 4948, 5);
public static string CachedText319() => CachedStrings[319] ?? DecodeAndCache(319, 4953, 17);
public static string CachedText320() => CachedStrings[320] ?? DecodeAndCache(320, 4970, 31);
public static string CachedText321() => CachedStrings[321] ?? DecodeAndCache(321, 5001, 9);
public static string CachedText322() => CachedStrings[322] ?? DecodeAndCache(322, 5010, 11);
public static string CachedText323() => CachedStrings[323] ?? DecodeAndCache(323, 5021, 14);
public static string CachedText324() => CachedStrings[324] ?? DecodeAndCache(324, 5035, 6);
public static string CachedText325() => CachedStrings[325] ?? DecodeAndCache(325, 5041, 8);
public static string CachedText326() => CachedStrings[326] ?? DecodeAndCache(326, 5049, 14);
public static string CachedText327() => CachedStrings[327] ?? DecodeAndCache(327, 5063, 6);
public static string CachedText328() => CachedStrings[328] ?? DecodeAndCache(328, 5069, 13);
public static string CachedText329() => CachedStrings[329] ?? DecodeAndCache(329, 5082, 11);
public static string CachedText330() => CachedStrings[330] ?? DecodeAndCache(330, 5093, 19);
public static string CachedText331() => CachedStrings[331] ?? DecodeAndCache(331, 5112, 6);
public static string CachedText332() => CachedStrings[332] ?? DecodeAndCache(332, 5118, 18);
public static string CachedText333() => CachedStrings[333] ?? DecodeAndCache(333, 5136, 15);
public static string CachedText334() => CachedStrings[334] ?? DecodeAndCache(334, 5151, 16);
public static string CachedText335() => CachedStrings[335] ?? DecodeAndCache(335, 5167, 21);
public static string CachedText336() => CachedStrings[336] ?? DecodeAndCache(336, 5188, 21);
public static string CachedText337() => CachedStrings[337] ?? DecodeAndCache(337, 5209, 14);
public static string CachedText338() => CachedStrings[338] ?? DecodeAndCache(338, 5223, 11);
public static string CachedText339() => CachedStrings[339] ?? DecodeAndCache(339, 5234, 16);
public static string CachedText340() => CachedStrings[340] ?? DecodeAndCache(340, 5250, 9);
public static string CachedText341() => CachedStrings[341] ?? DecodeAndCache(341, 5259, 4);
public static string CachedText342() => CachedStrings[342] ?? DecodeAndCache(342, 5263, 8);
public static string CachedText343() => CachedStrings[343] ?? DecodeAndCache(343, 5271, 8);
public static string CachedText344() => CachedStrings[344] ?? DecodeAndCache(344, 5279, 10);
public static string CachedText345() => CachedStrings[345] ?? DecodeAndCache(345, 5289, 13);
public static string CachedText346() => CachedStrings[346] ?? DecodeAndCache(346, 5302, 9);
public static string CachedText347() => CachedStrings[347] ?? DecodeAndCache(347, 5311, 20);
public static string CachedText348() => CachedStrings[348] ?? DecodeAndCache(348, 5331, 24);
public static string CachedText349() => CachedStrings[349] ?? DecodeAndCache(349, 5355, 14);
public static string CachedText350() => CachedStrings[350] ?? DecodeAndCache(350, 5369, 5);
public static string CachedText351() => CachedStrings[351] ?? DecodeAndCache(351, 5374, 13);
public static string CachedText352() => CachedStrings[352] ?? DecodeAndCache(352, 5387, 10);
public static string CachedText353() => CachedStrings[353] ?? DecodeAndCache(353, 5397, 6);
/// <summary>
/// Last entry; it ends at 5403 + 11 = 5414, the minimum length of EncodedBytes. A text added after
/// it would start at offset 5414 and use slot 355, so CachedStrings would need at least 356
/// elements.
/// </summary>
public static string CachedText354() => CachedStrings[354] ?? DecodeAndCache(354, 5403, 11);
}
}
