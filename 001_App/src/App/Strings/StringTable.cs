/*
 * Serves a fixed set of text values from one shared UTF-8 byte table, with one parameterless
 * accessor per value and decoding done lazily on first use. Each accessor names a slot in Cache
 * together with a byte offset and byte count into EncodedBytes. If that slot is non-null, the
 * accessor returns it; otherwise it calls DecodeString, which decodes exactly that byte range,
 * stores the result in the slot and returns it. Consecutive accessors use adjacent ranges:
 * GetString1 starts at byte 3, where GetString0's three bytes end, and GetString2 starts at 64 = 3
 * + 61. The two static arrays are the only shared state, and no call order is required, because an
 * accessor touches only its own range and its own slot.
 */
using System.Runtime.InteropServices;

namespace App.Strings
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal partial class StringTable
    {
        // The table's bytes are not part of the source: EncodedBytes is a blank,
        // zero-filled placeholder of the table's length, so every accessor gives blank text.
        internal static byte[] EncodedBytes = new byte[24617];

        /// <summary>
        /// Holds one decoded string per accessor, indexed by the accessor's number. A null slot
        /// means the string has not been decoded yet, and any non-null value, even an empty string,
        /// is returned as is from then on. The array has 1493 slots, and the accessors below use
        /// slots 0 through 445, so they never read or write slots 446 to 1492. The field is a plain
        /// mutable static, so writing a slot directly changes what the matching accessor returns.
        /// Changing EncodedBytes afterwards does not refresh slots that are already filled.
        /// </summary>
        internal static string[] Cache = new string[1493];

        /// <summary>
        /// Turns a byte range of EncodedBytes into text and memoizes it in Cache[index]. The index
        /// must be the same one the calling accessor checks; otherwise that accessor never gets a
        /// cache hit, or it hands back another accessor's text. The count is in bytes, not
        /// characters, so multibyte UTF-8 sequences shorten the result: three bytes forming one
        /// character give a string of Length 1. An offset plus count beyond EncodedBytes.Length
        /// throws, and so does an index of 1493 or more.
        /// </summary>
        private static string DecodeString(int index, int offset, int count)
        {
            // Encoding.UTF8 replaces malformed byte sequences with U+FFFD instead of throwing, so
            // a range that splits a multibyte character still decodes, with a replacement
            // character at the cut. Decoding runs before the cache write, so if GetString throws
            // for an out-of-range offset or count, Cache[index] stays null and the next call tries
            // again.
            var text = System.Text.Encoding.UTF8.GetString(EncodedBytes, offset, count);
            // Storing the result before returning it is what lets later calls to the same accessor
            // skip decoding. Two threads that both see a null slot will each decode and each
            // store. While EncodedBytes is unchanged, both strings come from the same bytes and
            // are equal, but the later store decides which instance future callers get, so compare
            // these values with string equality, not by reference.
            Cache[index] = text;
            // Returns the same instance that was just placed in the cache, so the first caller and
            // later callers share one object unless another thread overwrote the slot in between.
            return text;
        }

        /// <summary>
        /// Reads 3 bytes from offset 0, covering bytes 0, 1 and 2, and GetString1's offset of 3
        /// starts right after them. The ?? operator evaluates DecodeString only when Cache[0] is
        /// null, so after the first call this accessor costs a single array read.
        /// </summary>
        public static string GetString0() => Cache[0] ?? DecodeString(0, 0, 3);

        /// <summary>
        /// Covers bytes 3 through 63: 3 + 61 = 64, exactly where GetString2 begins. Changing this
        /// count without shifting the later offsets would make neighbouring strings overlap or
        /// leave a gap between them.
        /// </summary>
        public static string GetString1() => Cache[1] ?? DecodeString(1, 3, 61);

        /// <summary>
        /// Covers bytes 64 through 91, since 64 + 28 = 92. The next accessor also reads from 92,
        /// because its range is empty.
        /// </summary>
        public static string GetString2() => Cache[2] ?? DecodeString(2, 64, 28);

        /// <summary>
        /// A count of 0 makes UTF8.GetString return an empty string without reading any byte. That
        /// result is non-null, so it is cached and this slot is never decoded again. The offset 92
        /// equals the start of GetString4, so this zero-length range sits between its neighbours
        /// without using a byte.
        /// </summary>
        public static string GetString3() => Cache[3] ?? DecodeString(3, 92, 0);

        /// <summary>
        /// Starts at the same offset, 92, as GetString3 because that range is empty. 92 + 9 = 101
        /// gives the start of GetString5.
        /// </summary>
        public static string GetString4() => Cache[4] ?? DecodeString(4, 92, 9);

        public static string GetString5() => Cache[5] ?? DecodeString(5, 101, 9);

        public static string GetString6() => Cache[6] ?? DecodeString(6, 110, 4);

        public static string GetString7() => Cache[7] ?? DecodeString(7, 114, 16);

        public static string GetString8() => Cache[8] ?? DecodeString(8, 130, 19);

        /// <summary>
        /// Covers bytes 149 through 162, and 149 + 14 = 163 is the offset GetString10 uses. The
        /// name, the Cache index and the DecodeString index all agree at 9; keeping those three in
        /// step is what makes the cache hit.
        /// </summary>
        public static string GetString9() => Cache[9] ?? DecodeString(9, 149, 14);

        public static string GetString10() => Cache[10] ?? DecodeString(10, 163, 16);

        public static string GetString11() => Cache[11] ?? DecodeString(11, 179, 7);

        public static string GetString12() => Cache[12] ?? DecodeString(12, 186, 9);

        public static string GetString13() => Cache[13] ?? DecodeString(13, 195, 14);

        public static string GetString14() => Cache[14] ?? DecodeString(14, 209, 10);

        public static string GetString15() => Cache[15] ?? DecodeString(15, 219, 15);

        public static string GetString16() => Cache[16] ?? DecodeString(16, 234, 6);

        public static string GetString17() => Cache[17] ?? DecodeString(17, 240, 17);

        public static string GetString18() => Cache[18] ?? DecodeString(18, 257, 11);

        /// <summary>
        /// Six bytes at 268 to 273. Lengths are byte counts, so this string has at most six
        /// characters, and fewer if any character takes more than one byte.
        /// </summary>
        public static string GetString19() => Cache[19] ?? DecodeString(19, 268, 6);

        public static string GetString20() => Cache[20] ?? DecodeString(20, 274, 12);

        public static string GetString21() => Cache[21] ?? DecodeString(21, 286, 27);

        public static string GetString22() => Cache[22] ?? DecodeString(22, 313, 11);

        public static string GetString23() => Cache[23] ?? DecodeString(23, 324, 6);

        public static string GetString24() => Cache[24] ?? DecodeString(24, 330, 10);

        public static string GetString25() => Cache[25] ?? DecodeString(25, 340, 12);

        public static string GetString26() => Cache[26] ?? DecodeString(26, 352, 27);

        public static string GetString27() => Cache[27] ?? DecodeString(27, 379, 7);

        public static string GetString28() => Cache[28] ?? DecodeString(28, 386, 4);

        public static string GetString29() => Cache[29] ?? DecodeString(29, 390, 6);

        public static string GetString30() => Cache[30] ?? DecodeString(30, 396, 6);

        public static string GetString31() => Cache[31] ?? DecodeString(31, 402, 11);

        public static string GetString32() => Cache[32] ?? DecodeString(32, 413, 18);

        public static string GetString33() => Cache[33] ?? DecodeString(33, 431, 6);

        public static string GetString34() => Cache[34] ?? DecodeString(34, 437, 5);

        public static string GetString35() => Cache[35] ?? DecodeString(35, 442, 15);

        public static string GetString36() => Cache[36] ?? DecodeString(36, 457, 6);

        /// <summary>
        /// Three bytes at 463, 464 and 465, ending just before GetString38's 33-byte range at 466.
        /// </summary>
        public static string GetString37() => Cache[37] ?? DecodeString(37, 463, 3);

        public static string GetString38() => Cache[38] ?? DecodeString(38, 466, 33);

        public static string GetString39() => Cache[39] ?? DecodeString(39, 499, 6);

        public static string GetString40() => Cache[40] ?? DecodeString(40, 505, 4);

        public static string GetString41() => Cache[41] ?? DecodeString(41, 509, 5);

        public static string GetString42() => Cache[42] ?? DecodeString(42, 514, 17);

        public static string GetString43() => Cache[43] ?? DecodeString(43, 531, 9);

        public static string GetString44() => Cache[44] ?? DecodeString(44, 540, 10);

        public static string GetString45() => Cache[45] ?? DecodeString(45, 550, 8);

        public static string GetString46() => Cache[46] ?? DecodeString(46, 558, 12);

        /// <summary>
        /// A single byte at offset 570. In UTF-8 a lone byte forms a complete character only when
        /// it is below 0x80; any other lone byte decodes to the U+FFFD replacement character.
        /// </summary>
        public static string GetString47() => Cache[47] ?? DecodeString(47, 570, 1);

        public static string GetString48() => Cache[48] ?? DecodeString(48, 571, 7);

        public static string GetString49() => Cache[49] ?? DecodeString(49, 578, 5);

        public static string GetString50() => Cache[50] ?? DecodeString(50, 583, 6);

        public static string GetString51() => Cache[51] ?? DecodeString(51, 589, 5);

        public static string GetString52() => Cache[52] ?? DecodeString(52, 594, 5);

        public static string GetString53() => Cache[53] ?? DecodeString(53, 599, 6);

        public static string GetString54() => Cache[54] ?? DecodeString(54, 605, 7);

        public static string GetString55() => Cache[55] ?? DecodeString(55, 612, 6);

        public static string GetString56() => Cache[56] ?? DecodeString(56, 618, 7);

        public static string GetString57() => Cache[57] ?? DecodeString(57, 625, 6);

        public static string GetString58() => Cache[58] ?? DecodeString(58, 631, 6);

        /// <summary>
        /// GetString59 and GetString60 take one byte each, at 637 and 638, and GetString61 then
        /// starts at 639 = 638 + 1.
        /// </summary>
        public static string GetString59() => Cache[59] ?? DecodeString(59, 637, 1);

        public static string GetString60() => Cache[60] ?? DecodeString(60, 638, 1);

        public static string GetString61() => Cache[61] ?? DecodeString(61, 639, 4);

        public static string GetString62() => Cache[62] ?? DecodeString(62, 643, 3);

        public static string GetString63() => Cache[63] ?? DecodeString(63, 646, 1);

        public static string GetString64() => Cache[64] ?? DecodeString(64, 647, 10);

        public static string GetString65() => Cache[65] ?? DecodeString(65, 657, 1);

        public static string GetString66() => Cache[66] ?? DecodeString(66, 658, 2);

        public static string GetString67() => Cache[67] ?? DecodeString(67, 660, 6);

        /// <summary>
        /// 33 bytes from 666, so the range ends at byte 698 and GetString69 resumes at 699.
        /// </summary>
        public static string GetString68() => Cache[68] ?? DecodeString(68, 666, 33);

        public static string GetString69() => Cache[69] ?? DecodeString(69, 699, 34);

        public static string GetString70() => Cache[70] ?? DecodeString(70, 733, 30);

        public static string GetString71() => Cache[71] ?? DecodeString(71, 763, 29);

        public static string GetString72() => Cache[72] ?? DecodeString(72, 792, 15);

        public static string GetString73() => Cache[73] ?? DecodeString(73, 807, 16);

        public static string GetString74() => Cache[74] ?? DecodeString(74, 823, 24);

        public static string GetString75() => Cache[75] ?? DecodeString(75, 847, 22);

        public static string GetString76() => Cache[76] ?? DecodeString(76, 869, 28);

        /// <summary>
        /// 95 bytes from 897, ending at 991, so 897 + 95 = 992 is where GetString78's single byte
        /// sits.
        /// </summary>
        public static string GetString77() => Cache[77] ?? DecodeString(77, 897, 95);

        /// <summary>
        /// GetString78, 79 and 80 read one byte each, at 992, 993 and 994, and GetString81 reads
        /// two bytes from 995, so these four slots together cover bytes 992 to 996.
        /// </summary>
        public static string GetString78() => Cache[78] ?? DecodeString(78, 992, 1);

        public static string GetString79() => Cache[79] ?? DecodeString(79, 993, 1);

        public static string GetString80() => Cache[80] ?? DecodeString(80, 994, 1);

        public static string GetString81() => Cache[81] ?? DecodeString(81, 995, 2);

        public static string GetString82() => Cache[82] ?? DecodeString(82, 997, 24);

        public static string GetString83() => Cache[83] ?? DecodeString(83, 1021, 36);

        public static string GetString84() => Cache[84] ?? DecodeString(84, 1057, 37);

        public static string GetString85() => Cache[85] ?? DecodeString(85, 1094, 11);

        public static string GetString86() => Cache[86] ?? DecodeString(86, 1105, 23);

        public static string GetString87() => Cache[87] ?? DecodeString(87, 1128, 9);

        public static string GetString88() => Cache[88] ?? DecodeString(88, 1137, 1);

        /// <summary>
        /// 127 bytes from 1138 through 1264. The string for this range is allocated only once;
        /// later calls return the cached instance without touching EncodedBytes.
        /// </summary>
        public static string GetString89() => Cache[89] ?? DecodeString(89, 1138, 127);

        /// <summary>
        /// 255 bytes from 1265 up to 1519, followed directly by GetString91, which also reads 255
        /// bytes, from 1520 to 1774.
        /// </summary>
        public static string GetString90() => Cache[90] ?? DecodeString(90, 1265, 255);

        /// <summary>
        /// 1520 + 255 = 1775, the offset of GetString92's four bytes.
        /// </summary>
        public static string GetString91() => Cache[91] ?? DecodeString(91, 1520, 255);

        public static string GetString92() => Cache[92] ?? DecodeString(92, 1775, 4);

        public static string GetString93() => Cache[93] ?? DecodeString(93, 1779, 5);

        public static string GetString94() => Cache[94] ?? DecodeString(94, 1784, 5);

        public static string GetString95() => Cache[95] ?? DecodeString(95, 1789, 8);

        public static string GetString96() => Cache[96] ?? DecodeString(96, 1797, 16);

        public static string GetString97() => Cache[97] ?? DecodeString(97, 1813, 10);

        public static string GetString98() => Cache[98] ?? DecodeString(98, 1823, 5);

        public static string GetString99() => Cache[99] ?? DecodeString(99, 1828, 18);

        public static string GetString100() => Cache[100] ?? DecodeString(100, 1846, 18);

        public static string GetString101() => Cache[101] ?? DecodeString(101, 1864, 3);

        public static string GetString102() => Cache[102] ?? DecodeString(102, 1867, 7);

        public static string GetString103() => Cache[103] ?? DecodeString(103, 1874, 6);

        public static string GetString104() => Cache[104] ?? DecodeString(104, 1880, 6);

        public static string GetString105() => Cache[105] ?? DecodeString(105, 1886, 7);

        public static string GetString106() => Cache[106] ?? DecodeString(106, 1893, 4);

        public static string GetString107() => Cache[107] ?? DecodeString(107, 1897, 3);

        public static string GetString108() => Cache[108] ?? DecodeString(108, 1900, 28);

        public static string GetString109() => Cache[109] ?? DecodeString(109, 1928, 6);

        public static string GetString110() => Cache[110] ?? DecodeString(110, 1934, 6);

        /// <summary>
        /// 54 bytes from 1940, and 1940 + 54 = 1994 is the start of GetString112.
        /// </summary>
        public static string GetString111() => Cache[111] ?? DecodeString(111, 1940, 54);

        public static string GetString112() => Cache[112] ?? DecodeString(112, 1994, 9);

        public static string GetString113() => Cache[113] ?? DecodeString(113, 2003, 17);

        public static string GetString114() => Cache[114] ?? DecodeString(114, 2020, 14);

        public static string GetString115() => Cache[115] ?? DecodeString(115, 2034, 19);

        /// <summary>
        /// 30 bytes from 2053; GetString117 begins at 2083 = 2053 + 30.
        /// </summary>
        public static string GetString116() => Cache[116] ?? DecodeString(116, 2053, 30);

        public static string GetString117() => Cache[117] ?? DecodeString(117, 2083, 26);

        public static string GetString118() => Cache[118] ?? DecodeString(118, 2109, 36);

        public static string GetString119() => Cache[119] ?? DecodeString(119, 2145, 18);

        public static string GetString120() => Cache[120] ?? DecodeString(120, 2163, 22);

        public static string GetString121() => Cache[121] ?? DecodeString(121, 2185, 20);

        public static string GetString122() => Cache[122] ?? DecodeString(122, 2205, 25);

        public static string GetString123() => Cache[123] ?? DecodeString(123, 2230, 33);

        public static string GetString124() => Cache[124] ?? DecodeString(124, 2263, 32);

        public static string GetString125() => Cache[125] ?? DecodeString(125, 2295, 26);

        public static string GetString126() => Cache[126] ?? DecodeString(126, 2321, 22);

        public static string GetString127() => Cache[127] ?? DecodeString(127, 2343, 29);

        public static string GetString128() => Cache[128] ?? DecodeString(128, 2372, 32);

        public static string GetString129() => Cache[129] ?? DecodeString(129, 2404, 31);

        public static string GetString130() => Cache[130] ?? DecodeString(130, 2435, 20);

        public static string GetString131() => Cache[131] ?? DecodeString(131, 2455, 14);

        public static string GetString132() => Cache[132] ?? DecodeString(132, 2469, 26);

        public static string GetString133() => Cache[133] ?? DecodeString(133, 2495, 14);

        public static string GetString134() => Cache[134] ?? DecodeString(134, 2509, 22);

        /// <summary>
        /// 44 bytes from 2531 through 2574; GetString136 follows at 2575.
        /// </summary>
        public static string GetString135() => Cache[135] ?? DecodeString(135, 2531, 44);

        public static string GetString136() => Cache[136] ?? DecodeString(136, 2575, 10);

        public static string GetString137() => Cache[137] ?? DecodeString(137, 2585, 39);

        public static string GetString138() => Cache[138] ?? DecodeString(138, 2624, 4);

        public static string GetString139() => Cache[139] ?? DecodeString(139, 2628, 28);

        public static string GetString140() => Cache[140] ?? DecodeString(140, 2656, 38);

        public static string GetString141() => Cache[141] ?? DecodeString(141, 2694, 42);

        public static string GetString142() => Cache[142] ?? DecodeString(142, 2736, 48);

        public static string GetString143() => Cache[143] ?? DecodeString(143, 2784, 44);

        public static string GetString144() => Cache[144] ?? DecodeString(144, 2828, 47);

        public static string GetString145() => Cache[145] ?? DecodeString(145, 2875, 44);

        public static string GetString146() => Cache[146] ?? DecodeString(146, 2919, 46);

        public static string GetString147() => Cache[147] ?? DecodeString(147, 2965, 55);

        public static string GetString148() => Cache[148] ?? DecodeString(148, 3020, 42);

        public static string GetString149() => Cache[149] ?? DecodeString(149, 3062, 42);

        public static string GetString150() => Cache[150] ?? DecodeString(150, 3104, 44);

        public static string GetString151() => Cache[151] ?? DecodeString(151, 3148, 40);

        public static string GetString152() => Cache[152] ?? DecodeString(152, 3188, 50);

        public static string GetString153() => Cache[153] ?? DecodeString(153, 3238, 50);

        /// <summary>
        /// 60 bytes spanning 3288 to 3347. It is the longest of GetString140 to GetString158, whose
        /// lengths run from 38 to 60, and GetString155 starts at 3348.
        /// </summary>
        public static string GetString154() => Cache[154] ?? DecodeString(154, 3288, 60);

        public static string GetString155() => Cache[155] ?? DecodeString(155, 3348, 50);

        public static string GetString156() => Cache[156] ?? DecodeString(156, 3398, 44);

        public static string GetString157() => Cache[157] ?? DecodeString(157, 3442, 54);

        public static string GetString158() => Cache[158] ?? DecodeString(158, 3496, 53);

        /// <summary>
        /// After that run of long entries, lengths drop back to single digits: nine bytes at 3549,
        /// with GetString160 at 3558 = 3549 + 9.
        /// </summary>
        public static string GetString159() => Cache[159] ?? DecodeString(159, 3549, 9);

        public static string GetString160() => Cache[160] ?? DecodeString(160, 3558, 8);

        public static string GetString161() => Cache[161] ?? DecodeString(161, 3566, 8);

        public static string GetString162() => Cache[162] ?? DecodeString(162, 3574, 15);

        public static string GetString163() => Cache[163] ?? DecodeString(163, 3589, 9);

        public static string GetString164() => Cache[164] ?? DecodeString(164, 3598, 9);

        public static string GetString165() => Cache[165] ?? DecodeString(165, 3607, 19);

        public static string GetString166() => Cache[166] ?? DecodeString(166, 3626, 8);

        public static string GetString167() => Cache[167] ?? DecodeString(167, 3634, 7);

        public static string GetString168() => Cache[168] ?? DecodeString(168, 3641, 8);

        public static string GetString169() => Cache[169] ?? DecodeString(169, 3649, 40);

        public static string GetString170() => Cache[170] ?? DecodeString(170, 3689, 6);

        public static string GetString171() => Cache[171] ?? DecodeString(171, 3695, 38);

        public static string GetString172() => Cache[172] ?? DecodeString(172, 3733, 4);

        public static string GetString173() => Cache[173] ?? DecodeString(173, 3737, 47);

        /// <summary>
        /// 75 bytes from 3784; adding the count gives 3859, the start of GetString175.
        /// </summary>
        public static string GetString174() => Cache[174] ?? DecodeString(174, 3784, 75);

        public static string GetString175() => Cache[175] ?? DecodeString(175, 3859, 18);

        /// <summary>
        /// Two bytes at 3877 and 3878. The pair may form one two-byte UTF-8 character, in which
        /// case the result has Length 1.
        /// </summary>
        public static string GetString176() => Cache[176] ?? DecodeString(176, 3877, 2);

        public static string GetString177() => Cache[177] ?? DecodeString(177, 3879, 16);

        public static string GetString178() => Cache[178] ?? DecodeString(178, 3895, 16);

        public static string GetString179() => Cache[179] ?? DecodeString(179, 3911, 10);

        public static string GetString180() => Cache[180] ?? DecodeString(180, 3921, 18);

        public static string GetString181() => Cache[181] ?? DecodeString(181, 3939, 12);

        public static string GetString182() => Cache[182] ?? DecodeString(182, 3951, 13);

        public static string GetString183() => Cache[183] ?? DecodeString(183, 3964, 12);

        public static string GetString184() => Cache[184] ?? DecodeString(184, 3976, 16);

        public static string GetString185() => Cache[185] ?? DecodeString(185, 3992, 23);

        public static string GetString186() => Cache[186] ?? DecodeString(186, 4015, 1);

        public static string GetString187() => Cache[187] ?? DecodeString(187, 4016, 14);

        public static string GetString188() => Cache[188] ?? DecodeString(188, 4030, 18);

        public static string GetString189() => Cache[189] ?? DecodeString(189, 4048, 16);

        public static string GetString190() => Cache[190] ?? DecodeString(190, 4064, 11);

        public static string GetString191() => Cache[191] ?? DecodeString(191, 4075, 10);

        public static string GetString192() => Cache[192] ?? DecodeString(192, 4085, 12);

        /// <summary>
        /// Starts at 4097 because GetString192 reads 12 bytes from 4085, and 4085 + 12 = 4097.
        /// </summary>
        public static string GetString193() => Cache[193] ?? DecodeString(193, 4097, 8);

        public static string GetString194() => Cache[194] ?? DecodeString(194, 4105, 7);

        public static string GetString195() => Cache[195] ?? DecodeString(195, 4112, 9);

        public static string GetString196() => Cache[196] ?? DecodeString(196, 4121, 8);

        public static string GetString197() => Cache[197] ?? DecodeString(197, 4129, 19);

        public static string GetString198() => Cache[198] ?? DecodeString(198, 4148, 5);

        public static string GetString199() => Cache[199] ?? DecodeString(199, 4153, 7);

        public static string GetString200() => Cache[200] ?? DecodeString(200, 4160, 5);

        public static string GetString201() => Cache[201] ?? DecodeString(201, 4165, 11);

        public static string GetString202() => Cache[202] ?? DecodeString(202, 4176, 9);

        public static string GetString203() => Cache[203] ?? DecodeString(203, 4185, 13);

        public static string GetString204() => Cache[204] ?? DecodeString(204, 4198, 11);

        public static string GetString205() => Cache[205] ?? DecodeString(205, 4209, 9);

        public static string GetString206() => Cache[206] ?? DecodeString(206, 4218, 7);

        public static string GetString207() => Cache[207] ?? DecodeString(207, 4225, 9);

        public static string GetString208() => Cache[208] ?? DecodeString(208, 4234, 7);

        public static string GetString209() => Cache[209] ?? DecodeString(209, 4241, 11);

        public static string GetString210() => Cache[210] ?? DecodeString(210, 4252, 9);

        public static string GetString211() => Cache[211] ?? DecodeString(211, 4261, 6);

        public static string GetString212() => Cache[212] ?? DecodeString(212, 4267, 9);

        public static string GetString213() => Cache[213] ?? DecodeString(213, 4276, 11);

        /// <summary>
        /// 21 bytes starting at 4287 and ending at 4307, just before GetString215's 15 bytes at
        /// 4308.
        /// </summary>
        public static string GetString214() => Cache[214] ?? DecodeString(214, 4287, 21);

        public static string GetString215() => Cache[215] ?? DecodeString(215, 4308, 15);

        public static string GetString216() => Cache[216] ?? DecodeString(216, 4323, 44);

        public static string GetString217() => Cache[217] ?? DecodeString(217, 4367, 10);

        public static string GetString218() => Cache[218] ?? DecodeString(218, 4377, 43);

        public static string GetString219() => Cache[219] ?? DecodeString(219, 4420, 24);

        public static string GetString220() => Cache[220] ?? DecodeString(220, 4444, 14);

        public static string GetString221() => Cache[221] ?? DecodeString(221, 4458, 5);

        /// <summary>
        /// 90 bytes from 4463 to 4552, followed by GetString223 at 4553.
        /// </summary>
        public static string GetString222() => Cache[222] ?? DecodeString(222, 4463, 90);

        public static string GetString223() => Cache[223] ?? DecodeString(223, 4553, 27);

        /// <summary>
        /// GetString224 through GetString227 read 1, 4, 2 and 4 bytes at 4580, 4581, 4585 and 4587;
        /// each offset is the previous offset plus its count.
        /// </summary>
        public static string GetString224() => Cache[224] ?? DecodeString(224, 4580, 1);

        public static string GetString225() => Cache[225] ?? DecodeString(225, 4581, 4);

        public static string GetString226() => Cache[226] ?? DecodeString(226, 4585, 2);

        public static string GetString227() => Cache[227] ?? DecodeString(227, 4587, 4);

        public static string GetString228() => Cache[228] ?? DecodeString(228, 4591, 30);

        public static string GetString229() => Cache[229] ?? DecodeString(229, 4621, 7);

        public static string GetString230() => Cache[230] ?? DecodeString(230, 4628, 23);

        public static string GetString231() => Cache[231] ?? DecodeString(231, 4651, 13);

        public static string GetString232() => Cache[232] ?? DecodeString(232, 4664, 11);

        public static string GetString233() => Cache[233] ?? DecodeString(233, 4675, 28);

        public static string GetString234() => Cache[234] ?? DecodeString(234, 4703, 15);

        public static string GetString235() => Cache[235] ?? DecodeString(235, 4718, 13);

        public static string GetString236() => Cache[236] ?? DecodeString(236, 4731, 15);

        public static string GetString237() => Cache[237] ?? DecodeString(237, 4746, 17);

        public static string GetString238() => Cache[238] ?? DecodeString(238, 4763, 30);

        public static string GetString239() => Cache[239] ?? DecodeString(239, 4793, 15);

        /// <summary>
        /// 40 bytes from 4808 to 4847; GetString241 starts at 4848.
        /// </summary>
        public static string GetString240() => Cache[240] ?? DecodeString(240, 4808, 40);

        public static string GetString241() => Cache[241] ?? DecodeString(241, 4848, 20);

        public static string GetString242() => Cache[242] ?? DecodeString(242, 4868, 13);

        public static string GetString243() => Cache[243] ?? DecodeString(243, 4881, 8);

        public static string GetString244() => Cache[244] ?? DecodeString(244, 4889, 2);

        public static string GetString245() => Cache[245] ?? DecodeString(245, 4891, 15);

        public static string GetString246() => Cache[246] ?? DecodeString(246, 4906, 37);

        public static string GetString247() => Cache[247] ?? DecodeString(247, 4943, 15);

        public static string GetString248() => Cache[248] ?? DecodeString(248, 4958, 18);

        public static string GetString249() => Cache[249] ?? DecodeString(249, 4976, 11);

        public static string GetString250() => Cache[250] ?? DecodeString(250, 4987, 15);

        public static string GetString251() => Cache[251] ?? DecodeString(251, 5002, 15);

        public static string GetString252() => Cache[252] ?? DecodeString(252, 5017, 5);

        public static string GetString253() => Cache[253] ?? DecodeString(253, 5022, 17);

        public static string GetString254() => Cache[254] ?? DecodeString(254, 5039, 10);

        public static string GetString255() => Cache[255] ?? DecodeString(255, 5049, 20);

        public static string GetString256() => Cache[256] ?? DecodeString(256, 5069, 8);

        public static string GetString257() => Cache[257] ?? DecodeString(257, 5077, 5);

        public static string GetString258() => Cache[258] ?? DecodeString(258, 5082, 22);

        public static string GetString259() => Cache[259] ?? DecodeString(259, 5104, 16);

        /// <summary>
        /// Begins at 5120 = 5104 + 16, right after GetString259, and runs 23 bytes to 5142.
        /// </summary>
        public static string GetString260() => Cache[260] ?? DecodeString(260, 5120, 23);

        public static string GetString261() => Cache[261] ?? DecodeString(261, 5143, 12);

        public static string GetString262() => Cache[262] ?? DecodeString(262, 5155, 21);

        public static string GetString263() => Cache[263] ?? DecodeString(263, 5176, 13);

        public static string GetString264() => Cache[264] ?? DecodeString(264, 5189, 13);

        public static string GetString265() => Cache[265] ?? DecodeString(265, 5202, 9);

        public static string GetString266() => Cache[266] ?? DecodeString(266, 5211, 13);

        public static string GetString267() => Cache[267] ?? DecodeString(267, 5224, 5);

        public static string GetString268() => Cache[268] ?? DecodeString(268, 5229, 12);

        public static string GetString269() => Cache[269] ?? DecodeString(269, 5241, 17);

        public static string GetString270() => Cache[270] ?? DecodeString(270, 5258, 10);

        public static string GetString271() => Cache[271] ?? DecodeString(271, 5268, 16);

        public static string GetString272() => Cache[272] ?? DecodeString(272, 5284, 12);

        public static string GetString273() => Cache[273] ?? DecodeString(273, 5296, 11);

        public static string GetString274() => Cache[274] ?? DecodeString(274, 5307, 9);

        public static string GetString275() => Cache[275] ?? DecodeString(275, 5316, 13);

        public static string GetString276() => Cache[276] ?? DecodeString(276, 5329, 7);

        public static string GetString277() => Cache[277] ?? DecodeString(277, 5336, 2);

        /// <summary>
        /// 80 bytes from 5338 through 5417, directly after GetString277's two bytes at 5336 and
        /// 5337.
        /// </summary>
        public static string GetString278() => Cache[278] ?? DecodeString(278, 5338, 80);

        public static string GetString279() => Cache[279] ?? DecodeString(279, 5418, 16);

        /// <summary>
        /// 65 bytes, 5434 to 5498; GetString281 picks up at 5499.
        /// </summary>
        public static string GetString280() => Cache[280] ?? DecodeString(280, 5434, 65);

        public static string GetString281() => Cache[281] ?? DecodeString(281, 5499, 31);

        /// <summary>
        /// GetString282 and GetString283 are adjacent long ranges, 68 bytes from 5530 and 67 bytes
        /// from 5598, since 5530 + 68 = 5598 and 5598 + 67 = 5665.
        /// </summary>
        public static string GetString282() => Cache[282] ?? DecodeString(282, 5530, 68);

        public static string GetString283() => Cache[283] ?? DecodeString(283, 5598, 67);

        public static string GetString284() => Cache[284] ?? DecodeString(284, 5665, 18);

        public static string GetString285() => Cache[285] ?? DecodeString(285, 5683, 12);

        public static string GetString286() => Cache[286] ?? DecodeString(286, 5695, 8);

        public static string GetString287() => Cache[287] ?? DecodeString(287, 5703, 10);

        public static string GetString288() => Cache[288] ?? DecodeString(288, 5713, 6);

        public static string GetString289() => Cache[289] ?? DecodeString(289, 5719, 9);

        public static string GetString290() => Cache[290] ?? DecodeString(290, 5728, 10);

        public static string GetString291() => Cache[291] ?? DecodeString(291, 5738, 14);

        public static string GetString292() => Cache[292] ?? DecodeString(292, 5752, 12);

        public static string GetString293() => Cache[293] ?? DecodeString(293, 5764, 12);

        public static string GetString294() => Cache[294] ?? DecodeString(294, 5776, 7);

        public static string GetString295() => Cache[295] ?? DecodeString(295, 5783, 12);

        public static string GetString296() => Cache[296] ?? DecodeString(296, 5795, 11);

        public static string GetString297() => Cache[297] ?? DecodeString(297, 5806, 8);

        public static string GetString298() => Cache[298] ?? DecodeString(298, 5814, 6);

        public static string GetString299() => Cache[299] ?? DecodeString(299, 5820, 3);

        public static string GetString300() => Cache[300] ?? DecodeString(300, 5823, 18);

        public static string GetString301() => Cache[301] ?? DecodeString(301, 5841, 19);

        /// <summary>
        /// The largest range of any accessor here: 2319 bytes from 5860 through 8178. The first
        /// call decodes the whole range in one pass, so the cost is paid once; after that the
        /// cached string is returned directly.
        /// </summary>
        public static string GetString302() => Cache[302] ?? DecodeString(302, 5860, 2319);

        /// <summary>
        /// Continues at 8179 = 5860 + 2319 and reads 1319 bytes, up to 9497.
        /// </summary>
        public static string GetString303() => Cache[303] ?? DecodeString(303, 8179, 1319);

        /// <summary>
        /// 1066 bytes from 9498, and 9498 + 1066 = 10564, where the short entries resume with
        /// GetString305. Together GetString302 to GetString304 take 4704 bytes, since 2319 + 1319 +
        /// 1066 = 4704, which matches 10564 − 5860.
        /// </summary>
        public static string GetString304() => Cache[304] ?? DecodeString(304, 9498, 1066);

        public static string GetString305() => Cache[305] ?? DecodeString(305, 10564, 10);

        public static string GetString306() => Cache[306] ?? DecodeString(306, 10574, 13);

        public static string GetString307() => Cache[307] ?? DecodeString(307, 10587, 21);

        public static string GetString308() => Cache[308] ?? DecodeString(308, 10608, 14);

        public static string GetString309() => Cache[309] ?? DecodeString(309, 10622, 2);

        public static string GetString310() => Cache[310] ?? DecodeString(310, 10624, 6);

        public static string GetString311() => Cache[311] ?? DecodeString(311, 10630, 17);

        public static string GetString312() => Cache[312] ?? DecodeString(312, 10647, 10);

        public static string GetString313() => Cache[313] ?? DecodeString(313, 10657, 18);

        public static string GetString314() => Cache[314] ?? DecodeString(314, 10675, 22);

        public static string GetString315() => Cache[315] ?? DecodeString(315, 10697, 24);

        public static string GetString316() => Cache[316] ?? DecodeString(316, 10721, 19);

        public static string GetString317() => Cache[317] ?? DecodeString(317, 10740, 17);

        public static string GetString318() => Cache[318] ?? DecodeString(318, 10757, 12);

        public static string GetString319() => Cache[319] ?? DecodeString(319, 10769, 8);

        public static string GetString320() => Cache[320] ?? DecodeString(320, 10777, 16);

        public static string GetString321() => Cache[321] ?? DecodeString(321, 10793, 7);

        public static string GetString322() => Cache[322] ?? DecodeString(322, 10800, 18);

        public static string GetString323() => Cache[323] ?? DecodeString(323, 10818, 9);

        public static string GetString324() => Cache[324] ?? DecodeString(324, 10827, 13);

        public static string GetString325() => Cache[325] ?? DecodeString(325, 10840, 4);

        public static string GetString326() => Cache[326] ?? DecodeString(326, 10844, 11);

        public static string GetString327() => Cache[327] ?? DecodeString(327, 10855, 2);

        public static string GetString328() => Cache[328] ?? DecodeString(328, 10857, 15);

        public static string GetString329() => Cache[329] ?? DecodeString(329, 10872, 10);

        public static string GetString330() => Cache[330] ?? DecodeString(330, 10882, 12);

        public static string GetString331() => Cache[331] ?? DecodeString(331, 10894, 12);

        public static string GetString332() => Cache[332] ?? DecodeString(332, 10906, 18);

        public static string GetString333() => Cache[333] ?? DecodeString(333, 10924, 24);

        public static string GetString334() => Cache[334] ?? DecodeString(334, 10948, 25);

        public static string GetString335() => Cache[335] ?? DecodeString(335, 10973, 16);

        public static string GetString336() => Cache[336] ?? DecodeString(336, 10989, 15);

        public static string GetString337() => Cache[337] ?? DecodeString(337, 11004, 23);

        public static string GetString338() => Cache[338] ?? DecodeString(338, 11027, 13);

        public static string GetString339() => Cache[339] ?? DecodeString(339, 11040, 11);

        public static string GetString340() => Cache[340] ?? DecodeString(340, 11051, 8);

        public static string GetString341() => Cache[341] ?? DecodeString(341, 11059, 9);

        public static string GetString342() => Cache[342] ?? DecodeString(342, 11068, 5);

        public static string GetString343() => Cache[343] ?? DecodeString(343, 11073, 5);

        public static string GetString344() => Cache[344] ?? DecodeString(344, 11078, 21);

        /// <summary>
        /// GetString345 to GetString349 read three bytes each, at 11099, 11102, 11105, 11108 and
        /// 11111, ending at 11113; GetString350 then starts at 11114.
        /// </summary>
        public static string GetString345() => Cache[345] ?? DecodeString(345, 11099, 3);

        public static string GetString346() => Cache[346] ?? DecodeString(346, 11102, 3);

        public static string GetString347() => Cache[347] ?? DecodeString(347, 11105, 3);

        public static string GetString348() => Cache[348] ?? DecodeString(348, 11108, 3);

        public static string GetString349() => Cache[349] ?? DecodeString(349, 11111, 3);

        public static string GetString350() => Cache[350] ?? DecodeString(350, 11114, 7);

        /// <summary>
        /// GetString351 and GetString352 read two bytes each, at 11121 and 11123, so GetString353
        /// begins at 11125.
        /// </summary>
        public static string GetString351() => Cache[351] ?? DecodeString(351, 11121, 2);

        public static string GetString352() => Cache[352] ?? DecodeString(352, 11123, 2);

        public static string GetString353() => Cache[353] ?? DecodeString(353, 11125, 6);

        public static string GetString354() => Cache[354] ?? DecodeString(354, 11131, 10);

        public static string GetString355() => Cache[355] ?? DecodeString(355, 11141, 10);

        public static string GetString356() => Cache[356] ?? DecodeString(356, 11151, 7);

        public static string GetString357() => Cache[357] ?? DecodeString(357, 11158, 13);

        public static string GetString358() => Cache[358] ?? DecodeString(358, 11171, 5);

        public static string GetString359() => Cache[359] ?? DecodeString(359, 11176, 7);

        /// <summary>
        /// Six one-byte entries follow, GetString360 to GetString365, at offsets 11183 through
        /// 11188. Each has its own cache slot, so even these tiny strings are decoded once and then
        /// reused.
        /// </summary>
        public static string GetString360() => Cache[360] ?? DecodeString(360, 11183, 1);

        public static string GetString361() => Cache[361] ?? DecodeString(361, 11184, 1);

        public static string GetString362() => Cache[362] ?? DecodeString(362, 11185, 1);

        public static string GetString363() => Cache[363] ?? DecodeString(363, 11186, 1);

        public static string GetString364() => Cache[364] ?? DecodeString(364, 11187, 1);

        public static string GetString365() => Cache[365] ?? DecodeString(365, 11188, 1);

        /// <summary>
        /// Resumes at 11189 = 11188 + 1, just after the last one-byte entry, and reads 12 bytes.
        /// </summary>
        public static string GetString366() => Cache[366] ?? DecodeString(366, 11189, 12);

        public static string GetString367() => Cache[367] ?? DecodeString(367, 11201, 9);

        public static string GetString368() => Cache[368] ?? DecodeString(368, 11210, 20);

        public static string GetString369() => Cache[369] ?? DecodeString(369, 11230, 14);

        public static string GetString370() => Cache[370] ?? DecodeString(370, 11244, 3);

        public static string GetString371() => Cache[371] ?? DecodeString(371, 11247, 6);

        public static string GetString372() => Cache[372] ?? DecodeString(372, 11253, 3);

        public static string GetString373() => Cache[373] ?? DecodeString(373, 11256, 14);

        public static string GetString374() => Cache[374] ?? DecodeString(374, 11270, 18);

        public static string GetString375() => Cache[375] ?? DecodeString(375, 11288, 12);

        public static string GetString376() => Cache[376] ?? DecodeString(376, 11300, 17);

        public static string GetString377() => Cache[377] ?? DecodeString(377, 11317, 11);

        public static string GetString378() => Cache[378] ?? DecodeString(378, 11328, 14);

        public static string GetString379() => Cache[379] ?? DecodeString(379, 11342, 8);

        public static string GetString380() => Cache[380] ?? DecodeString(380, 11350, 13);

        public static string GetString381() => Cache[381] ?? DecodeString(381, 11363, 20);

        public static string GetString382() => Cache[382] ?? DecodeString(382, 11383, 18);

        public static string GetString383() => Cache[383] ?? DecodeString(383, 11401, 13);

        public static string GetString384() => Cache[384] ?? DecodeString(384, 11414, 18);

        public static string GetString385() => Cache[385] ?? DecodeString(385, 11432, 13);

        public static string GetString386() => Cache[386] ?? DecodeString(386, 11445, 12);

        public static string GetString387() => Cache[387] ?? DecodeString(387, 11457, 16);

        public static string GetString388() => Cache[388] ?? DecodeString(388, 11473, 27);

        /// <summary>
        /// 38 bytes from 11500, and 11500 + 38 = 11538 is GetString390's offset.
        /// </summary>
        public static string GetString389() => Cache[389] ?? DecodeString(389, 11500, 38);

        public static string GetString390() => Cache[390] ?? DecodeString(390, 11538, 15);

        public static string GetString391() => Cache[391] ?? DecodeString(391, 11553, 6);

        public static string GetString392() => Cache[392] ?? DecodeString(392, 11559, 1);

        public static string GetString393() => Cache[393] ?? DecodeString(393, 11560, 9);

        public static string GetString394() => Cache[394] ?? DecodeString(394, 11569, 6);

        public static string GetString395() => Cache[395] ?? DecodeString(395, 11575, 6);

        public static string GetString396() => Cache[396] ?? DecodeString(396, 11581, 38);

        public static string GetString397() => Cache[397] ?? DecodeString(397, 11619, 6);

        public static string GetString398() => Cache[398] ?? DecodeString(398, 11625, 24);

        public static string GetString399() => Cache[399] ?? DecodeString(399, 11649, 6);

        public static string GetString400() => Cache[400] ?? DecodeString(400, 11655, 22);

        public static string GetString401() => Cache[401] ?? DecodeString(401, 11677, 6);

        /// <summary>
        /// 34 bytes, 11683 through 11716, with GetString403 at 11717.
        /// </summary>
        public static string GetString402() => Cache[402] ?? DecodeString(402, 11683, 34);

        public static string GetString403() => Cache[403] ?? DecodeString(403, 11717, 11);

        public static string GetString404() => Cache[404] ?? DecodeString(404, 11728, 12);

        public static string GetString405() => Cache[405] ?? DecodeString(405, 11740, 6);

        public static string GetString406() => Cache[406] ?? DecodeString(406, 11746, 7);

        public static string GetString407() => Cache[407] ?? DecodeString(407, 11753, 7);

        public static string GetString408() => Cache[408] ?? DecodeString(408, 11760, 8);

        public static string GetString409() => Cache[409] ?? DecodeString(409, 11768, 13);

        public static string GetString410() => Cache[410] ?? DecodeString(410, 11781, 9);

        public static string GetString411() => Cache[411] ?? DecodeString(411, 11790, 6);

        /// <summary>
        /// 40 bytes from 11796; GetString413 then reads 53 bytes from 11836 = 11796 + 40.
        /// </summary>
        public static string GetString412() => Cache[412] ?? DecodeString(412, 11796, 40);

        public static string GetString413() => Cache[413] ?? DecodeString(413, 11836, 53);

        public static string GetString414() => Cache[414] ?? DecodeString(414, 11889, 11);

        public static string GetString415() => Cache[415] ?? DecodeString(415, 11900, 7);

        public static string GetString416() => Cache[416] ?? DecodeString(416, 11907, 16);

        public static string GetString417() => Cache[417] ?? DecodeString(417, 11923, 11);

        public static string GetString418() => Cache[418] ?? DecodeString(418, 11934, 16);

        public static string GetString419() => Cache[419] ?? DecodeString(419, 11950, 12);

        public static string GetString420() => Cache[420] ?? DecodeString(420, 11962, 16);

        public static string GetString421() => Cache[421] ?? DecodeString(421, 11978, 6);

        /// <summary>
        /// 141 bytes from 11984 to 12124, the longest range among the accessors after GetString304;
        /// GetString423 starts at 12125.
        /// </summary>
        public static string GetString422() => Cache[422] ?? DecodeString(422, 11984, 141);

        public static string GetString423() => Cache[423] ?? DecodeString(423, 12125, 14);

        public static string GetString424() => Cache[424] ?? DecodeString(424, 12139, 10);

        public static string GetString425() => Cache[425] ?? DecodeString(425, 12149, 14);

        public static string GetString426() => Cache[426] ?? DecodeString(426, 12163, 18);

        public static string GetString427() => Cache[427] ?? DecodeString(427, 12181, 16);

        public static string GetString428() => Cache[428] ?? DecodeString(428, 12197, 11);

        public static string GetString429() => Cache[429] ?? DecodeString(429, 12208, 7);

        public static string GetString430() => Cache[430] ?? DecodeString(430, 12215, 11);

        public static string GetString431() => Cache[431] ?? DecodeString(431, 12226, 42);

        public static string GetString432() => Cache[432] ?? DecodeString(432, 12268, 13);

        public static string GetString433() => Cache[433] ?? DecodeString(433, 12281, 11);

        public static string GetString434() => Cache[434] ?? DecodeString(434, 12292, 31);

        public static string GetString435() => Cache[435] ?? DecodeString(435, 12323, 9);

        /// <summary>
        /// GetString436, 437 and 438 read 56, 41 and 52 bytes back to back: 12332 + 56 = 12388,
        /// 12388 + 41 = 12429, and the third range ends at 12480.
        /// </summary>
        public static string GetString436() => Cache[436] ?? DecodeString(436, 12332, 56);

        public static string GetString437() => Cache[437] ?? DecodeString(437, 12388, 41);

        public static string GetString438() => Cache[438] ?? DecodeString(438, 12429, 52);

        public static string GetString439() => Cache[439] ?? DecodeString(439, 12481, 11);

        public static string GetString440() => Cache[440] ?? DecodeString(440, 12492, 5);

        public static string GetString441() => Cache[441] ?? DecodeString(441, 12497, 15);

        public static string GetString442() => Cache[442] ?? DecodeString(442, 12512, 8);

        /// <summary>
        /// One byte at 12520, then GetString444 reads two bytes at 12521 and 12522.
        /// </summary>
        public static string GetString443() => Cache[443] ?? DecodeString(443, 12520, 1);

        public static string GetString444() => Cache[444] ?? DecodeString(444, 12521, 2);

        /// <summary>
        /// The last accessor reads 15 bytes from 12523 to 12537, so the final range ends at 12538,
        /// inside the 24617-byte EncodedBytes. Its slot, 445, is likewise well under Cache's 1493
        /// entries, so neither array index can go out of range here.
        /// </summary>
        public static string GetString445() => Cache[445] ?? DecodeString(445, 12523, 15);
    }
}
