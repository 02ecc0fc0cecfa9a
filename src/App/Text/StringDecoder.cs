using System.Runtime.InteropServices;
using System.Text;

namespace App.Text
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal partial class StringDecoder
    { 
        /// <summary>
        /// Every getter slices this array, so it must hold at least 5046 bytes: the last slice
        /// starts at 5042 and is 4 bytes long. Nothing in this file assigns it, so it has to be set
        /// before the first getter runs, or that getter throws a NullReferenceException.
        /// </summary>
        internal static byte[] EncodedBytes;
        /// <summary>
        /// One slot per getter, so it needs at least 388 entries (indexes 0 to 387). A null slot
        /// means "not decoded yet". Any non-null value, even an empty string, is returned as it is
        /// and never decoded again.
        /// </summary>
        internal static string[] CachedStrings;

        /// <summary>
        /// Decodes one slice, stores it under the given index, and returns the same instance. The
        /// index and the slice are passed separately, so a getter that pairs them wrongly would
        /// cache the wrong text under that index with no error.
        /// </summary>
        private static string DecodeAndCache(int index, int offset, int length)
        {
            // The offset and length count bytes, not characters. A slice with multi-byte UTF-8
            // sequences gives a string shorter than its byte length. A slice that cuts a sequence
            // in half decodes with replacement characters rather than throwing. An offset or
            // length past the end of the array throws ArgumentOutOfRangeException, and then
            // nothing is cached.
            string value = Encoding.UTF8.GetString(StringDecoder.EncodedBytes, offset, length); CachedStrings[index] = value; return value;
        }
        
        /// <summary>
        /// Slices are packed back to back with no gaps: each offset equals the previous offset plus
        /// the previous length. Here 0 + 35 = 35 is where the next slice starts. Changing one
        /// length means shifting every later offset by the same amount.
        /// </summary>
        public static string GetString0() => StringDecoder.CachedStrings[0] ?? StringDecoder.DecodeAndCache(0, 0, 35);
        /// <summary>
        /// Starts at 35 because slice 0 ends there; 35 + 10 = 45 gives the next start.
        /// </summary>
        public static string GetString1() => StringDecoder.CachedStrings[1] ?? StringDecoder.DecodeAndCache(1, 35, 10);
        public static string GetString2() => StringDecoder.CachedStrings[2] ?? StringDecoder.DecodeAndCache(2, 45, 28);
        public static string GetString3() => StringDecoder.CachedStrings[3] ?? StringDecoder.DecodeAndCache(3, 73, 11);
        public static string GetString4() => StringDecoder.CachedStrings[4] ?? StringDecoder.DecodeAndCache(4, 84, 9);
        public static string GetString5() => StringDecoder.CachedStrings[5] ?? StringDecoder.DecodeAndCache(5, 93, 19);
        /// <summary>
        /// A 1-byte slice can only hold a single ASCII character under UTF-8, since every
        /// multi-byte sequence needs at least 2 bytes.
        /// </summary>
        public static string GetString6() => StringDecoder.CachedStrings[6] ?? StringDecoder.DecodeAndCache(6, 112, 1);
        /// <summary>
        /// Follows the 1-byte slice at 112, so it starts at 113. A 2-byte slice is either two ASCII
        /// characters or one 2-byte UTF-8 character.
        /// </summary>
        public static string GetString7() => StringDecoder.CachedStrings[7] ?? StringDecoder.DecodeAndCache(7, 113, 2);
        public static string GetString8() => StringDecoder.CachedStrings[8] ?? StringDecoder.DecodeAndCache(8, 115, 2);
        public static string GetString9() => StringDecoder.CachedStrings[9] ?? StringDecoder.DecodeAndCache(9, 117, 9);
        public static string GetString10() => StringDecoder.CachedStrings[10] ?? StringDecoder.DecodeAndCache(10, 126, 7);
        public static string GetString11() => StringDecoder.CachedStrings[11] ?? StringDecoder.DecodeAndCache(11, 133, 8);
        public static string GetString12() => StringDecoder.CachedStrings[12] ?? StringDecoder.DecodeAndCache(12, 141, 6);
        public static string GetString13() => StringDecoder.CachedStrings[13] ?? StringDecoder.DecodeAndCache(13, 147, 5);
        public static string GetString14() => StringDecoder.CachedStrings[14] ?? StringDecoder.DecodeAndCache(14, 152, 9);
        public static string GetString15() => StringDecoder.CachedStrings[15] ?? StringDecoder.DecodeAndCache(15, 161, 8);
        public static string GetString16() => StringDecoder.CachedStrings[16] ?? StringDecoder.DecodeAndCache(16, 169, 7);
        public static string GetString17() => StringDecoder.CachedStrings[17] ?? StringDecoder.DecodeAndCache(17, 176, 12);
        public static string GetString18() => StringDecoder.CachedStrings[18] ?? StringDecoder.DecodeAndCache(18, 188, 6);
        public static string GetString19() => StringDecoder.CachedStrings[19] ?? StringDecoder.DecodeAndCache(19, 194, 12);
        public static string GetString20() => StringDecoder.CachedStrings[20] ?? StringDecoder.DecodeAndCache(20, 206, 6);
        public static string GetString21() => StringDecoder.CachedStrings[21] ?? StringDecoder.DecodeAndCache(21, 212, 7);
        public static string GetString22() => StringDecoder.CachedStrings[22] ?? StringDecoder.DecodeAndCache(22, 219, 5);
        public static string GetString23() => StringDecoder.CachedStrings[23] ?? StringDecoder.DecodeAndCache(23, 224, 6);
        public static string GetString24() => StringDecoder.CachedStrings[24] ?? StringDecoder.DecodeAndCache(24, 230, 6);
        public static string GetString25() => StringDecoder.CachedStrings[25] ?? StringDecoder.DecodeAndCache(25, 236, 7);
        public static string GetString26() => StringDecoder.CachedStrings[26] ?? StringDecoder.DecodeAndCache(26, 243, 4);
        /// <summary>
        /// Another 1-byte slice: 247 + 1 = 248 is where the next one begins.
        /// </summary>
        public static string GetString27() => StringDecoder.CachedStrings[27] ?? StringDecoder.DecodeAndCache(27, 247, 1);
        public static string GetString28() => StringDecoder.CachedStrings[28] ?? StringDecoder.DecodeAndCache(28, 248, 9);
        public static string GetString29() => StringDecoder.CachedStrings[29] ?? StringDecoder.DecodeAndCache(29, 257, 11);
        public static string GetString30() => StringDecoder.CachedStrings[30] ?? StringDecoder.DecodeAndCache(30, 268, 5);
        /// <summary>
        /// Slices 31, 32 and 33 are single bytes at 273, 274 and 275, so three consecutive getters
        /// each cover exactly one byte.
        /// </summary>
        public static string GetString31() => StringDecoder.CachedStrings[31] ?? StringDecoder.DecodeAndCache(31, 273, 1);
        public static string GetString32() => StringDecoder.CachedStrings[32] ?? StringDecoder.DecodeAndCache(32, 274, 1);
        public static string GetString33() => StringDecoder.CachedStrings[33] ?? StringDecoder.DecodeAndCache(33, 275, 1);
        public static string GetString34() => StringDecoder.CachedStrings[34] ?? StringDecoder.DecodeAndCache(34, 276, 10);
        public static string GetString35() => StringDecoder.CachedStrings[35] ?? StringDecoder.DecodeAndCache(35, 286, 2);
        public static string GetString36() => StringDecoder.CachedStrings[36] ?? StringDecoder.DecodeAndCache(36, 288, 4);
        public static string GetString37() => StringDecoder.CachedStrings[37] ?? StringDecoder.DecodeAndCache(37, 292, 14);
        public static string GetString38() => StringDecoder.CachedStrings[38] ?? StringDecoder.DecodeAndCache(38, 306, 18);
        public static string GetString39() => StringDecoder.CachedStrings[39] ?? StringDecoder.DecodeAndCache(39, 324, 1);
        /// <summary>
        /// A longer slice of 54 bytes: 325 + 54 = 379, which is the offset used by the next getter.
        /// </summary>
        public static string GetString40() => StringDecoder.CachedStrings[40] ?? StringDecoder.DecodeAndCache(40, 325, 54);
        public static string GetString41() => StringDecoder.CachedStrings[41] ?? StringDecoder.DecodeAndCache(41, 379, 41);
        public static string GetString42() => StringDecoder.CachedStrings[42] ?? StringDecoder.DecodeAndCache(42, 420, 5);
        public static string GetString43() => StringDecoder.CachedStrings[43] ?? StringDecoder.DecodeAndCache(43, 425, 43);
        public static string GetString44() => StringDecoder.CachedStrings[44] ?? StringDecoder.DecodeAndCache(44, 468, 10);
        public static string GetString45() => StringDecoder.CachedStrings[45] ?? StringDecoder.DecodeAndCache(45, 478, 6);
        public static string GetString46() => StringDecoder.CachedStrings[46] ?? StringDecoder.DecodeAndCache(46, 484, 6);
        public static string GetString47() => StringDecoder.CachedStrings[47] ?? StringDecoder.DecodeAndCache(47, 490, 9);
        public static string GetString48() => StringDecoder.CachedStrings[48] ?? StringDecoder.DecodeAndCache(48, 499, 38);
        public static string GetString49() => StringDecoder.CachedStrings[49] ?? StringDecoder.DecodeAndCache(49, 537, 38);
        /// <summary>
        /// From here on many slices are 4 bytes. With this packing each run simply advances by 4:
        /// 575, 579, 583.
        /// </summary>
        public static string GetString50() => StringDecoder.CachedStrings[50] ?? StringDecoder.DecodeAndCache(50, 575, 4);
        public static string GetString51() => StringDecoder.CachedStrings[51] ?? StringDecoder.DecodeAndCache(51, 579, 4);
        public static string GetString52() => StringDecoder.CachedStrings[52] ?? StringDecoder.DecodeAndCache(52, 583, 4);
        public static string GetString53() => StringDecoder.CachedStrings[53] ?? StringDecoder.DecodeAndCache(53, 587, 5);
        public static string GetString54() => StringDecoder.CachedStrings[54] ?? StringDecoder.DecodeAndCache(54, 592, 4);
        public static string GetString55() => StringDecoder.CachedStrings[55] ?? StringDecoder.DecodeAndCache(55, 596, 5);
        public static string GetString56() => StringDecoder.CachedStrings[56] ?? StringDecoder.DecodeAndCache(56, 601, 4);
        public static string GetString57() => StringDecoder.CachedStrings[57] ?? StringDecoder.DecodeAndCache(57, 605, 4);
        public static string GetString58() => StringDecoder.CachedStrings[58] ?? StringDecoder.DecodeAndCache(58, 609, 4);
        public static string GetString59() => StringDecoder.CachedStrings[59] ?? StringDecoder.DecodeAndCache(59, 613, 6);
        public static string GetString60() => StringDecoder.CachedStrings[60] ?? StringDecoder.DecodeAndCache(60, 619, 4);
        public static string GetString61() => StringDecoder.CachedStrings[61] ?? StringDecoder.DecodeAndCache(61, 623, 6);
        public static string GetString62() => StringDecoder.CachedStrings[62] ?? StringDecoder.DecodeAndCache(62, 629, 7);
        public static string GetString63() => StringDecoder.CachedStrings[63] ?? StringDecoder.DecodeAndCache(63, 636, 5);
        public static string GetString64() => StringDecoder.CachedStrings[64] ?? StringDecoder.DecodeAndCache(64, 641, 4);
        public static string GetString65() => StringDecoder.CachedStrings[65] ?? StringDecoder.DecodeAndCache(65, 645, 7);
        public static string GetString66() => StringDecoder.CachedStrings[66] ?? StringDecoder.DecodeAndCache(66, 652, 4);
        public static string GetString67() => StringDecoder.CachedStrings[67] ?? StringDecoder.DecodeAndCache(67, 656, 4);
        public static string GetString68() => StringDecoder.CachedStrings[68] ?? StringDecoder.DecodeAndCache(68, 660, 4);
        public static string GetString69() => StringDecoder.CachedStrings[69] ?? StringDecoder.DecodeAndCache(69, 664, 4);
        public static string GetString70() => StringDecoder.CachedStrings[70] ?? StringDecoder.DecodeAndCache(70, 668, 4);
        public static string GetString71() => StringDecoder.CachedStrings[71] ?? StringDecoder.DecodeAndCache(71, 672, 3);
        public static string GetString72() => StringDecoder.CachedStrings[72] ?? StringDecoder.DecodeAndCache(72, 675, 4);
        public static string GetString73() => StringDecoder.CachedStrings[73] ?? StringDecoder.DecodeAndCache(73, 679, 4);
        public static string GetString74() => StringDecoder.CachedStrings[74] ?? StringDecoder.DecodeAndCache(74, 683, 4);
        public static string GetString75() => StringDecoder.CachedStrings[75] ?? StringDecoder.DecodeAndCache(75, 687, 6);
        public static string GetString76() => StringDecoder.CachedStrings[76] ?? StringDecoder.DecodeAndCache(76, 693, 7);
        public static string GetString77() => StringDecoder.CachedStrings[77] ?? StringDecoder.DecodeAndCache(77, 700, 4);
        public static string GetString78() => StringDecoder.CachedStrings[78] ?? StringDecoder.DecodeAndCache(78, 704, 4);
        public static string GetString79() => StringDecoder.CachedStrings[79] ?? StringDecoder.DecodeAndCache(79, 708, 4);
        public static string GetString80() => StringDecoder.CachedStrings[80] ?? StringDecoder.DecodeAndCache(80, 712, 4);
        public static string GetString81() => StringDecoder.CachedStrings[81] ?? StringDecoder.DecodeAndCache(81, 716, 11);
        public static string GetString82() => StringDecoder.CachedStrings[82] ?? StringDecoder.DecodeAndCache(82, 727, 7);
        public static string GetString83() => StringDecoder.CachedStrings[83] ?? StringDecoder.DecodeAndCache(83, 734, 7);
        public static string GetString84() => StringDecoder.CachedStrings[84] ?? StringDecoder.DecodeAndCache(84, 741, 4);
        public static string GetString85() => StringDecoder.CachedStrings[85] ?? StringDecoder.DecodeAndCache(85, 745, 4);
        public static string GetString86() => StringDecoder.CachedStrings[86] ?? StringDecoder.DecodeAndCache(86, 749, 4);
        public static string GetString87() => StringDecoder.CachedStrings[87] ?? StringDecoder.DecodeAndCache(87, 753, 4);
        public static string GetString88() => StringDecoder.CachedStrings[88] ?? StringDecoder.DecodeAndCache(88, 757, 4);
        public static string GetString89() => StringDecoder.CachedStrings[89] ?? StringDecoder.DecodeAndCache(89, 761, 4);
        public static string GetString90() => StringDecoder.CachedStrings[90] ?? StringDecoder.DecodeAndCache(90, 765, 4);
        public static string GetString91() => StringDecoder.CachedStrings[91] ?? StringDecoder.DecodeAndCache(91, 769, 4);
        public static string GetString92() => StringDecoder.CachedStrings[92] ?? StringDecoder.DecodeAndCache(92, 773, 4);
        public static string GetString93() => StringDecoder.CachedStrings[93] ?? StringDecoder.DecodeAndCache(93, 777, 4);
        public static string GetString94() => StringDecoder.CachedStrings[94] ?? StringDecoder.DecodeAndCache(94, 781, 4);
        public static string GetString95() => StringDecoder.CachedStrings[95] ?? StringDecoder.DecodeAndCache(95, 785, 4);
        /// <summary>
        /// 789 + 8 = 797, where the 16-byte slice for index 97 starts.
        /// </summary>
        public static string GetString96() => StringDecoder.CachedStrings[96] ?? StringDecoder.DecodeAndCache(96, 789, 8);
        public static string GetString97() => StringDecoder.CachedStrings[97] ?? StringDecoder.DecodeAndCache(97, 797, 16);
        public static string GetString98() => StringDecoder.CachedStrings[98] ?? StringDecoder.DecodeAndCache(98, 813, 12);
        public static string GetString99() => StringDecoder.CachedStrings[99] ?? StringDecoder.DecodeAndCache(99, 825, 12);
        public static string GetString100() => StringDecoder.CachedStrings[100] ?? StringDecoder.DecodeAndCache(100, 837, 4);
        public static string GetString101() => StringDecoder.CachedStrings[101] ?? StringDecoder.DecodeAndCache(101, 841, 4);
        public static string GetString102() => StringDecoder.CachedStrings[102] ?? StringDecoder.DecodeAndCache(102, 845, 4);
        public static string GetString103() => StringDecoder.CachedStrings[103] ?? StringDecoder.DecodeAndCache(103, 849, 4);
        public static string GetString104() => StringDecoder.CachedStrings[104] ?? StringDecoder.DecodeAndCache(104, 853, 5);
        public static string GetString105() => StringDecoder.CachedStrings[105] ?? StringDecoder.DecodeAndCache(105, 858, 4);
        public static string GetString106() => StringDecoder.CachedStrings[106] ?? StringDecoder.DecodeAndCache(106, 862, 4);
        public static string GetString107() => StringDecoder.CachedStrings[107] ?? StringDecoder.DecodeAndCache(107, 866, 7);
        public static string GetString108() => StringDecoder.CachedStrings[108] ?? StringDecoder.DecodeAndCache(108, 873, 12);
        public static string GetString109() => StringDecoder.CachedStrings[109] ?? StringDecoder.DecodeAndCache(109, 885, 4);
        public static string GetString110() => StringDecoder.CachedStrings[110] ?? StringDecoder.DecodeAndCache(110, 889, 3);
        public static string GetString111() => StringDecoder.CachedStrings[111] ?? StringDecoder.DecodeAndCache(111, 892, 4);
        public static string GetString112() => StringDecoder.CachedStrings[112] ?? StringDecoder.DecodeAndCache(112, 896, 5);
        public static string GetString113() => StringDecoder.CachedStrings[113] ?? StringDecoder.DecodeAndCache(113, 901, 4);
        public static string GetString114() => StringDecoder.CachedStrings[114] ?? StringDecoder.DecodeAndCache(114, 905, 4);
        public static string GetString115() => StringDecoder.CachedStrings[115] ?? StringDecoder.DecodeAndCache(115, 909, 2);
        public static string GetString116() => StringDecoder.CachedStrings[116] ?? StringDecoder.DecodeAndCache(116, 911, 4);
        public static string GetString117() => StringDecoder.CachedStrings[117] ?? StringDecoder.DecodeAndCache(117, 915, 4);
        public static string GetString118() => StringDecoder.CachedStrings[118] ?? StringDecoder.DecodeAndCache(118, 919, 4);
        public static string GetString119() => StringDecoder.CachedStrings[119] ?? StringDecoder.DecodeAndCache(119, 923, 4);
        public static string GetString120() => StringDecoder.CachedStrings[120] ?? StringDecoder.DecodeAndCache(120, 927, 4);
        public static string GetString121() => StringDecoder.CachedStrings[121] ?? StringDecoder.DecodeAndCache(121, 931, 4);
        public static string GetString122() => StringDecoder.CachedStrings[122] ?? StringDecoder.DecodeAndCache(122, 935, 4);
        public static string GetString123() => StringDecoder.CachedStrings[123] ?? StringDecoder.DecodeAndCache(123, 939, 5);
        public static string GetString124() => StringDecoder.CachedStrings[124] ?? StringDecoder.DecodeAndCache(124, 944, 13);
        public static string GetString125() => StringDecoder.CachedStrings[125] ?? StringDecoder.DecodeAndCache(125, 957, 9);
        public static string GetString126() => StringDecoder.CachedStrings[126] ?? StringDecoder.DecodeAndCache(126, 966, 9);
        public static string GetString127() => StringDecoder.CachedStrings[127] ?? StringDecoder.DecodeAndCache(127, 975, 4);
        public static string GetString128() => StringDecoder.CachedStrings[128] ?? StringDecoder.DecodeAndCache(128, 979, 4);
        public static string GetString129() => StringDecoder.CachedStrings[129] ?? StringDecoder.DecodeAndCache(129, 983, 4);
        public static string GetString130() => StringDecoder.CachedStrings[130] ?? StringDecoder.DecodeAndCache(130, 987, 4);
        public static string GetString131() => StringDecoder.CachedStrings[131] ?? StringDecoder.DecodeAndCache(131, 991, 4);
        public static string GetString132() => StringDecoder.CachedStrings[132] ?? StringDecoder.DecodeAndCache(132, 995, 8);
        public static string GetString133() => StringDecoder.CachedStrings[133] ?? StringDecoder.DecodeAndCache(133, 1003, 4);
        public static string GetString134() => StringDecoder.CachedStrings[134] ?? StringDecoder.DecodeAndCache(134, 1007, 4);
        public static string GetString135() => StringDecoder.CachedStrings[135] ?? StringDecoder.DecodeAndCache(135, 1011, 3);
        public static string GetString136() => StringDecoder.CachedStrings[136] ?? StringDecoder.DecodeAndCache(136, 1014, 7);
        public static string GetString137() => StringDecoder.CachedStrings[137] ?? StringDecoder.DecodeAndCache(137, 1021, 5);
        public static string GetString138() => StringDecoder.CachedStrings[138] ?? StringDecoder.DecodeAndCache(138, 1026, 4);
        public static string GetString139() => StringDecoder.CachedStrings[139] ?? StringDecoder.DecodeAndCache(139, 1030, 8);
        public static string GetString140() => StringDecoder.CachedStrings[140] ?? StringDecoder.DecodeAndCache(140, 1038, 4);
        public static string GetString141() => StringDecoder.CachedStrings[141] ?? StringDecoder.DecodeAndCache(141, 1042, 4);
        public static string GetString142() => StringDecoder.CachedStrings[142] ?? StringDecoder.DecodeAndCache(142, 1046, 6);
        public static string GetString143() => StringDecoder.CachedStrings[143] ?? StringDecoder.DecodeAndCache(143, 1052, 4);
        public static string GetString144() => StringDecoder.CachedStrings[144] ?? StringDecoder.DecodeAndCache(144, 1056, 5);
        public static string GetString145() => StringDecoder.CachedStrings[145] ?? StringDecoder.DecodeAndCache(145, 1061, 5);
        public static string GetString146() => StringDecoder.CachedStrings[146] ?? StringDecoder.DecodeAndCache(146, 1066, 4);
        public static string GetString147() => StringDecoder.CachedStrings[147] ?? StringDecoder.DecodeAndCache(147, 1070, 9);
        public static string GetString148() => StringDecoder.CachedStrings[148] ?? StringDecoder.DecodeAndCache(148, 1079, 5);
        public static string GetString149() => StringDecoder.CachedStrings[149] ?? StringDecoder.DecodeAndCache(149, 1084, 9);
        public static string GetString150() => StringDecoder.CachedStrings[150] ?? StringDecoder.DecodeAndCache(150, 1093, 4);
        public static string GetString151() => StringDecoder.CachedStrings[151] ?? StringDecoder.DecodeAndCache(151, 1097, 5);
        public static string GetString152() => StringDecoder.CachedStrings[152] ?? StringDecoder.DecodeAndCache(152, 1102, 4);
        public static string GetString153() => StringDecoder.CachedStrings[153] ?? StringDecoder.DecodeAndCache(153, 1106, 4);
        public static string GetString154() => StringDecoder.CachedStrings[154] ?? StringDecoder.DecodeAndCache(154, 1110, 4);
        public static string GetString155() => StringDecoder.CachedStrings[155] ?? StringDecoder.DecodeAndCache(155, 1114, 4);
        public static string GetString156() => StringDecoder.CachedStrings[156] ?? StringDecoder.DecodeAndCache(156, 1118, 4);
        public static string GetString157() => StringDecoder.CachedStrings[157] ?? StringDecoder.DecodeAndCache(157, 1122, 4);
        public static string GetString158() => StringDecoder.CachedStrings[158] ?? StringDecoder.DecodeAndCache(158, 1126, 5);
        public static string GetString159() => StringDecoder.CachedStrings[159] ?? StringDecoder.DecodeAndCache(159, 1131, 4);
        public static string GetString160() => StringDecoder.CachedStrings[160] ?? StringDecoder.DecodeAndCache(160, 1135, 6);
        public static string GetString161() => StringDecoder.CachedStrings[161] ?? StringDecoder.DecodeAndCache(161, 1141, 4);
        public static string GetString162() => StringDecoder.CachedStrings[162] ?? StringDecoder.DecodeAndCache(162, 1145, 4);
        public static string GetString163() => StringDecoder.CachedStrings[163] ?? StringDecoder.DecodeAndCache(163, 1149, 4);
        public static string GetString164() => StringDecoder.CachedStrings[164] ?? StringDecoder.DecodeAndCache(164, 1153, 4);
        public static string GetString165() => StringDecoder.CachedStrings[165] ?? StringDecoder.DecodeAndCache(165, 1157, 3);
        public static string GetString166() => StringDecoder.CachedStrings[166] ?? StringDecoder.DecodeAndCache(166, 1160, 8);
        public static string GetString167() => StringDecoder.CachedStrings[167] ?? StringDecoder.DecodeAndCache(167, 1168, 4);
        public static string GetString168() => StringDecoder.CachedStrings[168] ?? StringDecoder.DecodeAndCache(168, 1172, 3);
        public static string GetString169() => StringDecoder.CachedStrings[169] ?? StringDecoder.DecodeAndCache(169, 1175, 4);
        public static string GetString170() => StringDecoder.CachedStrings[170] ?? StringDecoder.DecodeAndCache(170, 1179, 4);
        public static string GetString171() => StringDecoder.CachedStrings[171] ?? StringDecoder.DecodeAndCache(171, 1183, 4);
        public static string GetString172() => StringDecoder.CachedStrings[172] ?? StringDecoder.DecodeAndCache(172, 1187, 5);
        public static string GetString173() => StringDecoder.CachedStrings[173] ?? StringDecoder.DecodeAndCache(173, 1192, 4);
        public static string GetString174() => StringDecoder.CachedStrings[174] ?? StringDecoder.DecodeAndCache(174, 1196, 4);
        public static string GetString175() => StringDecoder.CachedStrings[175] ?? StringDecoder.DecodeAndCache(175, 1200, 5);
        public static string GetString176() => StringDecoder.CachedStrings[176] ?? StringDecoder.DecodeAndCache(176, 1205, 5);
        public static string GetString177() => StringDecoder.CachedStrings[177] ?? StringDecoder.DecodeAndCache(177, 1210, 5);
        public static string GetString178() => StringDecoder.CachedStrings[178] ?? StringDecoder.DecodeAndCache(178, 1215, 3);
        public static string GetString179() => StringDecoder.CachedStrings[179] ?? StringDecoder.DecodeAndCache(179, 1218, 4);
        /// <summary>
        /// An 11-byte slice in a run of short ones: 1222 + 11 = 1233 is the next start.
        /// </summary>
        public static string GetString180() => StringDecoder.CachedStrings[180] ?? StringDecoder.DecodeAndCache(180, 1222, 11);
        public static string GetString181() => StringDecoder.CachedStrings[181] ?? StringDecoder.DecodeAndCache(181, 1233, 4);
        public static string GetString182() => StringDecoder.CachedStrings[182] ?? StringDecoder.DecodeAndCache(182, 1237, 8);
        public static string GetString183() => StringDecoder.CachedStrings[183] ?? StringDecoder.DecodeAndCache(183, 1245, 8);
        public static string GetString184() => StringDecoder.CachedStrings[184] ?? StringDecoder.DecodeAndCache(184, 1253, 4);
        public static string GetString185() => StringDecoder.CachedStrings[185] ?? StringDecoder.DecodeAndCache(185, 1257, 4);
        public static string GetString186() => StringDecoder.CachedStrings[186] ?? StringDecoder.DecodeAndCache(186, 1261, 4);
        public static string GetString187() => StringDecoder.CachedStrings[187] ?? StringDecoder.DecodeAndCache(187, 1265, 4);
        public static string GetString188() => StringDecoder.CachedStrings[188] ?? StringDecoder.DecodeAndCache(188, 1269, 7);
        public static string GetString189() => StringDecoder.CachedStrings[189] ?? StringDecoder.DecodeAndCache(189, 1276, 4);
        public static string GetString190() => StringDecoder.CachedStrings[190] ?? StringDecoder.DecodeAndCache(190, 1280, 4);
        public static string GetString191() => StringDecoder.CachedStrings[191] ?? StringDecoder.DecodeAndCache(191, 1284, 4);
        public static string GetString192() => StringDecoder.CachedStrings[192] ?? StringDecoder.DecodeAndCache(192, 1288, 7);
        public static string GetString193() => StringDecoder.CachedStrings[193] ?? StringDecoder.DecodeAndCache(193, 1295, 7);
        public static string GetString194() => StringDecoder.CachedStrings[194] ?? StringDecoder.DecodeAndCache(194, 1302, 4);
        public static string GetString195() => StringDecoder.CachedStrings[195] ?? StringDecoder.DecodeAndCache(195, 1306, 4);
        public static string GetString196() => StringDecoder.CachedStrings[196] ?? StringDecoder.DecodeAndCache(196, 1310, 12);
        public static string GetString197() => StringDecoder.CachedStrings[197] ?? StringDecoder.DecodeAndCache(197, 1322, 8);
        public static string GetString198() => StringDecoder.CachedStrings[198] ?? StringDecoder.DecodeAndCache(198, 1330, 8);
        public static string GetString199() => StringDecoder.CachedStrings[199] ?? StringDecoder.DecodeAndCache(199, 1338, 6);
        public static string GetString200() => StringDecoder.CachedStrings[200] ?? StringDecoder.DecodeAndCache(200, 1344, 10);
        public static string GetString201() => StringDecoder.CachedStrings[201] ?? StringDecoder.DecodeAndCache(201, 1354, 4);
        public static string GetString202() => StringDecoder.CachedStrings[202] ?? StringDecoder.DecodeAndCache(202, 1358, 7);
        public static string GetString203() => StringDecoder.CachedStrings[203] ?? StringDecoder.DecodeAndCache(203, 1365, 4);
        public static string GetString204() => StringDecoder.CachedStrings[204] ?? StringDecoder.DecodeAndCache(204, 1369, 4);
        public static string GetString205() => StringDecoder.CachedStrings[205] ?? StringDecoder.DecodeAndCache(205, 1373, 6);
        public static string GetString206() => StringDecoder.CachedStrings[206] ?? StringDecoder.DecodeAndCache(206, 1379, 6);
        public static string GetString207() => StringDecoder.CachedStrings[207] ?? StringDecoder.DecodeAndCache(207, 1385, 5);
        public static string GetString208() => StringDecoder.CachedStrings[208] ?? StringDecoder.DecodeAndCache(208, 1390, 4);
        public static string GetString209() => StringDecoder.CachedStrings[209] ?? StringDecoder.DecodeAndCache(209, 1394, 5);
        public static string GetString210() => StringDecoder.CachedStrings[210] ?? StringDecoder.DecodeAndCache(210, 1399, 4);
        public static string GetString211() => StringDecoder.CachedStrings[211] ?? StringDecoder.DecodeAndCache(211, 1403, 4);
        public static string GetString212() => StringDecoder.CachedStrings[212] ?? StringDecoder.DecodeAndCache(212, 1407, 4);
        public static string GetString213() => StringDecoder.CachedStrings[213] ?? StringDecoder.DecodeAndCache(213, 1411, 4);
        public static string GetString214() => StringDecoder.CachedStrings[214] ?? StringDecoder.DecodeAndCache(214, 1415, 4);
        public static string GetString215() => StringDecoder.CachedStrings[215] ?? StringDecoder.DecodeAndCache(215, 1419, 4);
        public static string GetString216() => StringDecoder.CachedStrings[216] ?? StringDecoder.DecodeAndCache(216, 1423, 4);
        public static string GetString217() => StringDecoder.CachedStrings[217] ?? StringDecoder.DecodeAndCache(217, 1427, 5);
        public static string GetString218() => StringDecoder.CachedStrings[218] ?? StringDecoder.DecodeAndCache(218, 1432, 4);
        public static string GetString219() => StringDecoder.CachedStrings[219] ?? StringDecoder.DecodeAndCache(219, 1436, 4);
        public static string GetString220() => StringDecoder.CachedStrings[220] ?? StringDecoder.DecodeAndCache(220, 1440, 7);
        public static string GetString221() => StringDecoder.CachedStrings[221] ?? StringDecoder.DecodeAndCache(221, 1447, 4);
        public static string GetString222() => StringDecoder.CachedStrings[222] ?? StringDecoder.DecodeAndCache(222, 1451, 4);
        public static string GetString223() => StringDecoder.CachedStrings[223] ?? StringDecoder.DecodeAndCache(223, 1455, 3);
        public static string GetString224() => StringDecoder.CachedStrings[224] ?? StringDecoder.DecodeAndCache(224, 1458, 5);
        public static string GetString225() => StringDecoder.CachedStrings[225] ?? StringDecoder.DecodeAndCache(225, 1463, 6);
        public static string GetString226() => StringDecoder.CachedStrings[226] ?? StringDecoder.DecodeAndCache(226, 1469, 6);
        public static string GetString227() => StringDecoder.CachedStrings[227] ?? StringDecoder.DecodeAndCache(227, 1475, 4);
        public static string GetString228() => StringDecoder.CachedStrings[228] ?? StringDecoder.DecodeAndCache(228, 1479, 5);
        public static string GetString229() => StringDecoder.CachedStrings[229] ?? StringDecoder.DecodeAndCache(229, 1484, 4);
        public static string GetString230() => StringDecoder.CachedStrings[230] ?? StringDecoder.DecodeAndCache(230, 1488, 6);
        public static string GetString231() => StringDecoder.CachedStrings[231] ?? StringDecoder.DecodeAndCache(231, 1494, 7);
        public static string GetString232() => StringDecoder.CachedStrings[232] ?? StringDecoder.DecodeAndCache(232, 1501, 5);
        public static string GetString233() => StringDecoder.CachedStrings[233] ?? StringDecoder.DecodeAndCache(233, 1506, 4);
        public static string GetString234() => StringDecoder.CachedStrings[234] ?? StringDecoder.DecodeAndCache(234, 1510, 4);
        public static string GetString235() => StringDecoder.CachedStrings[235] ?? StringDecoder.DecodeAndCache(235, 1514, 7);
        public static string GetString236() => StringDecoder.CachedStrings[236] ?? StringDecoder.DecodeAndCache(236, 1521, 4);
        /// <summary>
        /// Slices grow longer from here. Their byte lengths still set the next offsets: 1525 + 21 =
        /// 1546.
        /// </summary>
        public static string GetString237() => StringDecoder.CachedStrings[237] ?? StringDecoder.DecodeAndCache(237, 1525, 21);
        public static string GetString238() => StringDecoder.CachedStrings[238] ?? StringDecoder.DecodeAndCache(238, 1546, 24);
        public static string GetString239() => StringDecoder.CachedStrings[239] ?? StringDecoder.DecodeAndCache(239, 1570, 25);
        public static string GetString240() => StringDecoder.CachedStrings[240] ?? StringDecoder.DecodeAndCache(240, 1595, 24);
        public static string GetString241() => StringDecoder.CachedStrings[241] ?? StringDecoder.DecodeAndCache(241, 1619, 28);
        public static string GetString242() => StringDecoder.CachedStrings[242] ?? StringDecoder.DecodeAndCache(242, 1647, 42);
        public static string GetString243() => StringDecoder.CachedStrings[243] ?? StringDecoder.DecodeAndCache(243, 1689, 41);
        public static string GetString244() => StringDecoder.CachedStrings[244] ?? StringDecoder.DecodeAndCache(244, 1730, 36);
        public static string GetString245() => StringDecoder.CachedStrings[245] ?? StringDecoder.DecodeAndCache(245, 1766, 28);
        public static string GetString246() => StringDecoder.CachedStrings[246] ?? StringDecoder.DecodeAndCache(246, 1794, 37);
        public static string GetString247() => StringDecoder.CachedStrings[247] ?? StringDecoder.DecodeAndCache(247, 1831, 43);
        public static string GetString248() => StringDecoder.CachedStrings[248] ?? StringDecoder.DecodeAndCache(248, 1874, 56);
        public static string GetString249() => StringDecoder.CachedStrings[249] ?? StringDecoder.DecodeAndCache(249, 1930, 57);
        public static string GetString250() => StringDecoder.CachedStrings[250] ?? StringDecoder.DecodeAndCache(250, 1987, 28);
        public static string GetString251() => StringDecoder.CachedStrings[251] ?? StringDecoder.DecodeAndCache(251, 2015, 14);
        public static string GetString252() => StringDecoder.CachedStrings[252] ?? StringDecoder.DecodeAndCache(252, 2029, 19);
        /// <summary>
        /// This offset is 2048 because the slices before it add up to exactly that many bytes (2029
        /// + 19). It is not aligned by any rule; it moves if an earlier length changes.
        /// </summary>
        public static string GetString253() => StringDecoder.CachedStrings[253] ?? StringDecoder.DecodeAndCache(253, 2048, 24);
        public static string GetString254() => StringDecoder.CachedStrings[254] ?? StringDecoder.DecodeAndCache(254, 2072, 15);
        public static string GetString255() => StringDecoder.CachedStrings[255] ?? StringDecoder.DecodeAndCache(255, 2087, 34);
        public static string GetString256() => StringDecoder.CachedStrings[256] ?? StringDecoder.DecodeAndCache(256, 2121, 36);
        public static string GetString257() => StringDecoder.CachedStrings[257] ?? StringDecoder.DecodeAndCache(257, 2157, 19);
        public static string GetString258() => StringDecoder.CachedStrings[258] ?? StringDecoder.DecodeAndCache(258, 2176, 32);
        public static string GetString259() => StringDecoder.CachedStrings[259] ?? StringDecoder.DecodeAndCache(259, 2208, 31);
        public static string GetString260() => StringDecoder.CachedStrings[260] ?? StringDecoder.DecodeAndCache(260, 2239, 21);
        public static string GetString261() => StringDecoder.CachedStrings[261] ?? StringDecoder.DecodeAndCache(261, 2260, 28);
        public static string GetString262() => StringDecoder.CachedStrings[262] ?? StringDecoder.DecodeAndCache(262, 2288, 28);
        public static string GetString263() => StringDecoder.CachedStrings[263] ?? StringDecoder.DecodeAndCache(263, 2316, 59);
        public static string GetString264() => StringDecoder.CachedStrings[264] ?? StringDecoder.DecodeAndCache(264, 2375, 24);
        public static string GetString265() => StringDecoder.CachedStrings[265] ?? StringDecoder.DecodeAndCache(265, 2399, 15);
        public static string GetString266() => StringDecoder.CachedStrings[266] ?? StringDecoder.DecodeAndCache(266, 2414, 17);
        public static string GetString267() => StringDecoder.CachedStrings[267] ?? StringDecoder.DecodeAndCache(267, 2431, 63);
        public static string GetString268() => StringDecoder.CachedStrings[268] ?? StringDecoder.DecodeAndCache(268, 2494, 58);
        /// <summary>
        /// The longest single slice in the table at 78 bytes: 2552 + 78 = 2630.
        /// </summary>
        public static string GetString269() => StringDecoder.CachedStrings[269] ?? StringDecoder.DecodeAndCache(269, 2552, 78);
        public static string GetString270() => StringDecoder.CachedStrings[270] ?? StringDecoder.DecodeAndCache(270, 2630, 60);
        public static string GetString271() => StringDecoder.CachedStrings[271] ?? StringDecoder.DecodeAndCache(271, 2690, 14);
        public static string GetString272() => StringDecoder.CachedStrings[272] ?? StringDecoder.DecodeAndCache(272, 2704, 19);
        public static string GetString273() => StringDecoder.CachedStrings[273] ?? StringDecoder.DecodeAndCache(273, 2723, 6);
        public static string GetString274() => StringDecoder.CachedStrings[274] ?? StringDecoder.DecodeAndCache(274, 2729, 5);
        public static string GetString275() => StringDecoder.CachedStrings[275] ?? StringDecoder.DecodeAndCache(275, 2734, 39);
        public static string GetString276() => StringDecoder.CachedStrings[276] ?? StringDecoder.DecodeAndCache(276, 2773, 25);
        public static string GetString277() => StringDecoder.CachedStrings[277] ?? StringDecoder.DecodeAndCache(277, 2798, 24);
        public static string GetString278() => StringDecoder.CachedStrings[278] ?? StringDecoder.DecodeAndCache(278, 2822, 24);
        public static string GetString279() => StringDecoder.CachedStrings[279] ?? StringDecoder.DecodeAndCache(279, 2846, 30);
        public static string GetString280() => StringDecoder.CachedStrings[280] ?? StringDecoder.DecodeAndCache(280, 2876, 40);
        public static string GetString281() => StringDecoder.CachedStrings[281] ?? StringDecoder.DecodeAndCache(281, 2916, 42);
        public static string GetString282() => StringDecoder.CachedStrings[282] ?? StringDecoder.DecodeAndCache(282, 2958, 41);
        public static string GetString283() => StringDecoder.CachedStrings[283] ?? StringDecoder.DecodeAndCache(283, 2999, 41);
        public static string GetString284() => StringDecoder.CachedStrings[284] ?? StringDecoder.DecodeAndCache(284, 3040, 23);
        public static string GetString285() => StringDecoder.CachedStrings[285] ?? StringDecoder.DecodeAndCache(285, 3063, 52);
        public static string GetString286() => StringDecoder.CachedStrings[286] ?? StringDecoder.DecodeAndCache(286, 3115, 55);
        public static string GetString287() => StringDecoder.CachedStrings[287] ?? StringDecoder.DecodeAndCache(287, 3170, 53);
        public static string GetString288() => StringDecoder.CachedStrings[288] ?? StringDecoder.DecodeAndCache(288, 3223, 56);
        public static string GetString289() => StringDecoder.CachedStrings[289] ?? StringDecoder.DecodeAndCache(289, 3279, 37);
        public static string GetString290() => StringDecoder.CachedStrings[290] ?? StringDecoder.DecodeAndCache(290, 3316, 31);
        public static string GetString291() => StringDecoder.CachedStrings[291] ?? StringDecoder.DecodeAndCache(291, 3347, 34);
        public static string GetString292() => StringDecoder.CachedStrings[292] ?? StringDecoder.DecodeAndCache(292, 3381, 53);
        public static string GetString293() => StringDecoder.CachedStrings[293] ?? StringDecoder.DecodeAndCache(293, 3434, 42);
        public static string GetString294() => StringDecoder.CachedStrings[294] ?? StringDecoder.DecodeAndCache(294, 3476, 43);
        public static string GetString295() => StringDecoder.CachedStrings[295] ?? StringDecoder.DecodeAndCache(295, 3519, 38);
        public static string GetString296() => StringDecoder.CachedStrings[296] ?? StringDecoder.DecodeAndCache(296, 3557, 42);
        public static string GetString297() => StringDecoder.CachedStrings[297] ?? StringDecoder.DecodeAndCache(297, 3599, 40);
        public static string GetString298() => StringDecoder.CachedStrings[298] ?? StringDecoder.DecodeAndCache(298, 3639, 28);
        public static string GetString299() => StringDecoder.CachedStrings[299] ?? StringDecoder.DecodeAndCache(299, 3667, 34);
        public static string GetString300() => StringDecoder.CachedStrings[300] ?? StringDecoder.DecodeAndCache(300, 3701, 34);
        public static string GetString301() => StringDecoder.CachedStrings[301] ?? StringDecoder.DecodeAndCache(301, 3735, 20);
        public static string GetString302() => StringDecoder.CachedStrings[302] ?? StringDecoder.DecodeAndCache(302, 3755, 29);
        public static string GetString303() => StringDecoder.CachedStrings[303] ?? StringDecoder.DecodeAndCache(303, 3784, 27);
        public static string GetString304() => StringDecoder.CachedStrings[304] ?? StringDecoder.DecodeAndCache(304, 3811, 26);
        public static string GetString305() => StringDecoder.CachedStrings[305] ?? StringDecoder.DecodeAndCache(305, 3837, 27);
        public static string GetString306() => StringDecoder.CachedStrings[306] ?? StringDecoder.DecodeAndCache(306, 3864, 27);
        public static string GetString307() => StringDecoder.CachedStrings[307] ?? StringDecoder.DecodeAndCache(307, 3891, 28);
        public static string GetString308() => StringDecoder.CachedStrings[308] ?? StringDecoder.DecodeAndCache(308, 3919, 26);
        public static string GetString309() => StringDecoder.CachedStrings[309] ?? StringDecoder.DecodeAndCache(309, 3945, 36);
        public static string GetString310() => StringDecoder.CachedStrings[310] ?? StringDecoder.DecodeAndCache(310, 3981, 37);
        public static string GetString311() => StringDecoder.CachedStrings[311] ?? StringDecoder.DecodeAndCache(311, 4018, 37);
        public static string GetString312() => StringDecoder.CachedStrings[312] ?? StringDecoder.DecodeAndCache(312, 4055, 37);
        public static string GetString313() => StringDecoder.CachedStrings[313] ?? StringDecoder.DecodeAndCache(313, 4092, 31);
        public static string GetString314() => StringDecoder.CachedStrings[314] ?? StringDecoder.DecodeAndCache(314, 4123, 33);
        public static string GetString315() => StringDecoder.CachedStrings[315] ?? StringDecoder.DecodeAndCache(315, 4156, 24);
        public static string GetString316() => StringDecoder.CachedStrings[316] ?? StringDecoder.DecodeAndCache(316, 4180, 7);
        public static string GetString317() => StringDecoder.CachedStrings[317] ?? StringDecoder.DecodeAndCache(317, 4187, 7);
        public static string GetString318() => StringDecoder.CachedStrings[318] ?? StringDecoder.DecodeAndCache(318, 4194, 16);
        public static string GetString319() => StringDecoder.CachedStrings[319] ?? StringDecoder.DecodeAndCache(319, 4210, 17);
        public static string GetString320() => StringDecoder.CachedStrings[320] ?? StringDecoder.DecodeAndCache(320, 4227, 17);
        public static string GetString321() => StringDecoder.CachedStrings[321] ?? StringDecoder.DecodeAndCache(321, 4244, 11);
        public static string GetString322() => StringDecoder.CachedStrings[322] ?? StringDecoder.DecodeAndCache(322, 4255, 19);
        public static string GetString323() => StringDecoder.CachedStrings[323] ?? StringDecoder.DecodeAndCache(323, 4274, 8);
        public static string GetString324() => StringDecoder.CachedStrings[324] ?? StringDecoder.DecodeAndCache(324, 4282, 8);
        public static string GetString325() => StringDecoder.CachedStrings[325] ?? StringDecoder.DecodeAndCache(325, 4290, 10);
        public static string GetString326() => StringDecoder.CachedStrings[326] ?? StringDecoder.DecodeAndCache(326, 4300, 7);
        public static string GetString327() => StringDecoder.CachedStrings[327] ?? StringDecoder.DecodeAndCache(327, 4307, 19);
        public static string GetString328() => StringDecoder.CachedStrings[328] ?? StringDecoder.DecodeAndCache(328, 4326, 7);
        public static string GetString329() => StringDecoder.CachedStrings[329] ?? StringDecoder.DecodeAndCache(329, 4333, 7);
        public static string GetString330() => StringDecoder.CachedStrings[330] ?? StringDecoder.DecodeAndCache(330, 4340, 7);
        public static string GetString331() => StringDecoder.CachedStrings[331] ?? StringDecoder.DecodeAndCache(331, 4347, 2);
        public static string GetString332() => StringDecoder.CachedStrings[332] ?? StringDecoder.DecodeAndCache(332, 4349, 6);
        /// <summary>
        /// A 1-byte slice between a 6-byte slice (4349 + 6 = 4355) and a 14-byte slice starting at
        /// 4356.
        /// </summary>
        public static string GetString333() => StringDecoder.CachedStrings[333] ?? StringDecoder.DecodeAndCache(333, 4355, 1);
        public static string GetString334() => StringDecoder.CachedStrings[334] ?? StringDecoder.DecodeAndCache(334, 4356, 14);
        public static string GetString335() => StringDecoder.CachedStrings[335] ?? StringDecoder.DecodeAndCache(335, 4370, 8);
        public static string GetString336() => StringDecoder.CachedStrings[336] ?? StringDecoder.DecodeAndCache(336, 4378, 11);
        public static string GetString337() => StringDecoder.CachedStrings[337] ?? StringDecoder.DecodeAndCache(337, 4389, 11);
        public static string GetString338() => StringDecoder.CachedStrings[338] ?? StringDecoder.DecodeAndCache(338, 4400, 12);
        public static string GetString339() => StringDecoder.CachedStrings[339] ?? StringDecoder.DecodeAndCache(339, 4412, 13);
        public static string GetString340() => StringDecoder.CachedStrings[340] ?? StringDecoder.DecodeAndCache(340, 4425, 12);
        public static string GetString341() => StringDecoder.CachedStrings[341] ?? StringDecoder.DecodeAndCache(341, 4437, 12);
        public static string GetString342() => StringDecoder.CachedStrings[342] ?? StringDecoder.DecodeAndCache(342, 4449, 9);
        public static string GetString343() => StringDecoder.CachedStrings[343] ?? StringDecoder.DecodeAndCache(343, 4458, 8);
        public static string GetString344() => StringDecoder.CachedStrings[344] ?? StringDecoder.DecodeAndCache(344, 4466, 8);
        public static string GetString345() => StringDecoder.CachedStrings[345] ?? StringDecoder.DecodeAndCache(345, 4474, 7);
        public static string GetString346() => StringDecoder.CachedStrings[346] ?? StringDecoder.DecodeAndCache(346, 4481, 7);
        public static string GetString347() => StringDecoder.CachedStrings[347] ?? StringDecoder.DecodeAndCache(347, 4488, 11);
        public static string GetString348() => StringDecoder.CachedStrings[348] ?? StringDecoder.DecodeAndCache(348, 4499, 10);
        public static string GetString349() => StringDecoder.CachedStrings[349] ?? StringDecoder.DecodeAndCache(349, 4509, 4);
        public static string GetString350() => StringDecoder.CachedStrings[350] ?? StringDecoder.DecodeAndCache(350, 4513, 13);
        public static string GetString351() => StringDecoder.CachedStrings[351] ?? StringDecoder.DecodeAndCache(351, 4526, 7);
        public static string GetString352() => StringDecoder.CachedStrings[352] ?? StringDecoder.DecodeAndCache(352, 4533, 4);
        /// <summary>
        /// Another single byte at 4537, directly followed by the slice at 4538.
        /// </summary>
        public static string GetString353() => StringDecoder.CachedStrings[353] ?? StringDecoder.DecodeAndCache(353, 4537, 1);
        public static string GetString354() => StringDecoder.CachedStrings[354] ?? StringDecoder.DecodeAndCache(354, 4538, 15);
        public static string GetString355() => StringDecoder.CachedStrings[355] ?? StringDecoder.DecodeAndCache(355, 4553, 13);
        public static string GetString356() => StringDecoder.CachedStrings[356] ?? StringDecoder.DecodeAndCache(356, 4566, 10);
        public static string GetString357() => StringDecoder.CachedStrings[357] ?? StringDecoder.DecodeAndCache(357, 4576, 16);
        public static string GetString358() => StringDecoder.CachedStrings[358] ?? StringDecoder.DecodeAndCache(358, 4592, 17);
        public static string GetString359() => StringDecoder.CachedStrings[359] ?? StringDecoder.DecodeAndCache(359, 4609, 18);
        public static string GetString360() => StringDecoder.CachedStrings[360] ?? StringDecoder.DecodeAndCache(360, 4627, 19);
        public static string GetString361() => StringDecoder.CachedStrings[361] ?? StringDecoder.DecodeAndCache(361, 4646, 20);
        public static string GetString362() => StringDecoder.CachedStrings[362] ?? StringDecoder.DecodeAndCache(362, 4666, 16);
        public static string GetString363() => StringDecoder.CachedStrings[363] ?? StringDecoder.DecodeAndCache(363, 4682, 16);
        public static string GetString364() => StringDecoder.CachedStrings[364] ?? StringDecoder.DecodeAndCache(364, 4698, 12);
        public static string GetString365() => StringDecoder.CachedStrings[365] ?? StringDecoder.DecodeAndCache(365, 4710, 12);
        public static string GetString366() => StringDecoder.CachedStrings[366] ?? StringDecoder.DecodeAndCache(366, 4722, 12);
        public static string GetString367() => StringDecoder.CachedStrings[367] ?? StringDecoder.DecodeAndCache(367, 4734, 22);
        public static string GetString368() => StringDecoder.CachedStrings[368] ?? StringDecoder.DecodeAndCache(368, 4756, 27);
        public static string GetString369() => StringDecoder.CachedStrings[369] ?? StringDecoder.DecodeAndCache(369, 4783, 27);
        public static string GetString370() => StringDecoder.CachedStrings[370] ?? StringDecoder.DecodeAndCache(370, 4810, 14);
        public static string GetString371() => StringDecoder.CachedStrings[371] ?? StringDecoder.DecodeAndCache(371, 4824, 16);
        /// <summary>
        /// Slices 372 and 373 are one byte each, at 4840 and 4841.
        /// </summary>
        public static string GetString372() => StringDecoder.CachedStrings[372] ?? StringDecoder.DecodeAndCache(372, 4840, 1);
        public static string GetString373() => StringDecoder.CachedStrings[373] ?? StringDecoder.DecodeAndCache(373, 4841, 1);
        public static string GetString374() => StringDecoder.CachedStrings[374] ?? StringDecoder.DecodeAndCache(374, 4842, 5);
        public static string GetString375() => StringDecoder.CachedStrings[375] ?? StringDecoder.DecodeAndCache(375, 4847, 6);
        public static string GetString376() => StringDecoder.CachedStrings[376] ?? StringDecoder.DecodeAndCache(376, 4853, 9);
        public static string GetString377() => StringDecoder.CachedStrings[377] ?? StringDecoder.DecodeAndCache(377, 4862, 6);
        public static string GetString378() => StringDecoder.CachedStrings[378] ?? StringDecoder.DecodeAndCache(378, 4868, 15);
        public static string GetString379() => StringDecoder.CachedStrings[379] ?? StringDecoder.DecodeAndCache(379, 4883, 58);
        /// <summary>
        /// 74 bytes, from 4941 to 5014 inclusive; the next slice starts at 4941 + 74 = 5015.
        /// </summary>
        public static string GetString380() => StringDecoder.CachedStrings[380] ?? StringDecoder.DecodeAndCache(380, 4941, 74);
        public static string GetString381() => StringDecoder.CachedStrings[381] ?? StringDecoder.DecodeAndCache(381, 5015, 4);
        public static string GetString382() => StringDecoder.CachedStrings[382] ?? StringDecoder.DecodeAndCache(382, 5019, 5);
        public static string GetString383() => StringDecoder.CachedStrings[383] ?? StringDecoder.DecodeAndCache(383, 5024, 4);
        public static string GetString384() => StringDecoder.CachedStrings[384] ?? StringDecoder.DecodeAndCache(384, 5028, 5);
        public static string GetString385() => StringDecoder.CachedStrings[385] ?? StringDecoder.DecodeAndCache(385, 5033, 4);
        public static string GetString386() => StringDecoder.CachedStrings[386] ?? StringDecoder.DecodeAndCache(386, 5037, 5);
        /// <summary>
        /// The last slice sets the minimum sizes of both arrays: 5042 + 4 = 5046 bytes in the
        /// encoded array and index 387 in the cache, which needs 388 slots. A new entry would go at
        /// offset 5046 under index 388, and both arrays would have to grow to match.
        /// </summary>
        public static string GetString387() => StringDecoder.CachedStrings[387] ?? StringDecoder.DecodeAndCache(387, 5042, 4);
    }
}
