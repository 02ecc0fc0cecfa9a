/*
 * Gives each of the string numbers 1150 through 1440 its own static accessor, so a caller fetches
 * a string by calling a method instead of passing an index. Every accessor first reads
 * CachedStrings at its own number and returns that entry when it is not null. Only a null entry
 * sends control to DecodeAndCache, which gets the same number plus a start position and a length.
 * The start positions are packed end to end: each equals the previous start plus the previous
 * length, so the 291 accessors together cover positions 20177 up to 27194 without gaps or
 * overlaps. The shared state is CachedStrings and whatever data DecodeAndCache reads, and no
 * accessor here needs any other to be called first.
 */
namespace App.Text
{
	internal partial class StringDecoder
	{
		/// <summary>
		/// Sets the pattern every accessor below follows: the number in the method name, the
		/// CachedStrings slot and the first DecodeAndCache argument are the same value, 1150 here.
		/// The second argument gives where the span begins and the third gives how many units it
		/// holds.
		/// </summary>
		public static string LookupString1150()
		{
			// The null-coalescing operator evaluates its right side only when the slot is null, so
			// DecodeAndCache runs only on a miss. A non-null entry is returned with no further
			// work. On a miss, the value DecodeAndCache returns is handed back directly, not read
			// again from CachedStrings.
			return CachedStrings[1150] ?? StringDecoder.DecodeAndCache(1150, 20177, 17);
		}

		public static string LookupString1151()
		{
			// Start 20194 is 20177 plus the 17 units of string 1150. This is the first link in a
			// chain that runs through the whole file, so changing one length would mean shifting
			// every later start by the same amount.
			return CachedStrings[1151] ?? StringDecoder.DecodeAndCache(1151, 20194, 17);
		}

		public static string LookupString1152()
		{
			return CachedStrings[1152] ?? StringDecoder.DecodeAndCache(1152, 20211, 17);
		}

		public static string LookupString1153()
		{
			// The four 17-unit spans for 1151 to 1154 step evenly: 20194, 20211, 20228, 20245, and
			// then 20262 for 1155.
			return CachedStrings[1153] ?? StringDecoder.DecodeAndCache(1153, 20228, 17);
		}

		public static string LookupString1154()
		{
			return CachedStrings[1154] ?? StringDecoder.DecodeAndCache(1154, 20245, 17);
		}

		public static string LookupString1155()
		{
			return CachedStrings[1155] ?? StringDecoder.DecodeAndCache(1155, 20262, 17);
		}

		public static string LookupString1156()
		{
			// The length grows from 17 to 18 here. Start 20279 is 20262 plus 17, so the span of
			// 1155 ends exactly where this one begins, and the next start, 20297, is 20279 plus
			// 18.
			return CachedStrings[1156] ?? StringDecoder.DecodeAndCache(1156, 20279, 18);
		}

		public static string LookupString1157()
		{
			return CachedStrings[1157] ?? StringDecoder.DecodeAndCache(1157, 20297, 18);
		}

		public static string LookupString1158()
		{
			return CachedStrings[1158] ?? StringDecoder.DecodeAndCache(1158, 20315, 13);
		}

		public static string LookupString1159()
		{
			return CachedStrings[1159] ?? StringDecoder.DecodeAndCache(1159, 20328, 13);
		}

		public static string LookupString1160()
		{
			// This 26-unit span at 20341 follows the two 13-unit spans of 1158 and 1159 (20315
			// plus 13 is 20328, plus 13 is 20341). It ends at 20367, the start used by 1161.
			return CachedStrings[1160] ?? StringDecoder.DecodeAndCache(1160, 20341, 26);
		}

		public static string LookupString1161()
		{
			return CachedStrings[1161] ?? StringDecoder.DecodeAndCache(1161, 20367, 6);
		}

		public static string LookupString1162()
		{
			// Five units from 20373 end at 20378. There the run of nine 15-unit spans for 1163 to
			// 1171 begins, with starts stepping by exactly 15 from 20378 to 20498.
			return CachedStrings[1162] ?? StringDecoder.DecodeAndCache(1162, 20373, 5);
		}

		public static string LookupString1163()
		{
			return CachedStrings[1163] ?? StringDecoder.DecodeAndCache(1163, 20378, 15);
		}

		public static string LookupString1164()
		{
			return CachedStrings[1164] ?? StringDecoder.DecodeAndCache(1164, 20393, 15);
		}

		public static string LookupString1165()
		{
			return CachedStrings[1165] ?? StringDecoder.DecodeAndCache(1165, 20408, 15);
		}

		public static string LookupString1166()
		{
			return CachedStrings[1166] ?? StringDecoder.DecodeAndCache(1166, 20423, 15);
		}

		public static string LookupString1167()
		{
			return CachedStrings[1167] ?? StringDecoder.DecodeAndCache(1167, 20438, 15);
		}

		public static string LookupString1168()
		{
			return CachedStrings[1168] ?? StringDecoder.DecodeAndCache(1168, 20453, 15);
		}

		public static string LookupString1169()
		{
			return CachedStrings[1169] ?? StringDecoder.DecodeAndCache(1169, 20468, 15);
		}

		public static string LookupString1170()
		{
			return CachedStrings[1170] ?? StringDecoder.DecodeAndCache(1170, 20483, 15);
		}

		public static string LookupString1171()
		{
			return CachedStrings[1171] ?? StringDecoder.DecodeAndCache(1171, 20498, 15);
		}

		public static string LookupString1172()
		{
			// The step changes from 15 to 16 here: 20498 plus 15 gives this start of 20513, and
			// 20513 plus 16 gives 20529 for 1173.
			return CachedStrings[1172] ?? StringDecoder.DecodeAndCache(1172, 20513, 16);
		}

		public static string LookupString1173()
		{
			return CachedStrings[1173] ?? StringDecoder.DecodeAndCache(1173, 20529, 16);
		}

		public static string LookupString1174()
		{
			return CachedStrings[1174] ?? StringDecoder.DecodeAndCache(1174, 20545, 11);
		}

		public static string LookupString1175()
		{
			return CachedStrings[1175] ?? StringDecoder.DecodeAndCache(1175, 20556, 20);
		}

		public static string LookupString1176()
		{
			// At 35 units from 20576, this is one of the longer spans in the early part of the
			// file, so the next start is 20611. Only this third argument sets a string's length;
			// nothing in the cache lookup affects it.
			return CachedStrings[1176] ?? StringDecoder.DecodeAndCache(1176, 20576, 35);
		}

		public static string LookupString1177()
		{
			return CachedStrings[1177] ?? StringDecoder.DecodeAndCache(1177, 20611, 34);
		}

		public static string LookupString1178()
		{
			return CachedStrings[1178] ?? StringDecoder.DecodeAndCache(1178, 20645, 8);
		}

		public static string LookupString1179()
		{
			return CachedStrings[1179] ?? StringDecoder.DecodeAndCache(1179, 20653, 17);
		}

		public static string LookupString1180()
		{
			return CachedStrings[1180] ?? StringDecoder.DecodeAndCache(1180, 20670, 25);
		}

		public static string LookupString1181()
		{
			return CachedStrings[1181] ?? StringDecoder.DecodeAndCache(1181, 20695, 21);
		}

		public static string LookupString1182()
		{
			return CachedStrings[1182] ?? StringDecoder.DecodeAndCache(1182, 20716, 22);
		}

		public static string LookupString1183()
		{
			return CachedStrings[1183] ?? StringDecoder.DecodeAndCache(1183, 20738, 21);
		}

		public static string LookupString1184()
		{
			return CachedStrings[1184] ?? StringDecoder.DecodeAndCache(1184, 20759, 22);
		}

		public static string LookupString1185()
		{
			// From 1180 through 1202 the lengths mostly alternate between 21 and 22, so starts
			// advance by 43 every two entries. For example, 20738 goes to 20781 and then to 20824.
			return CachedStrings[1185] ?? StringDecoder.DecodeAndCache(1185, 20781, 21);
		}

		public static string LookupString1186()
		{
			return CachedStrings[1186] ?? StringDecoder.DecodeAndCache(1186, 20802, 22);
		}

		public static string LookupString1187()
		{
			return CachedStrings[1187] ?? StringDecoder.DecodeAndCache(1187, 20824, 21);
		}

		public static string LookupString1188()
		{
			return CachedStrings[1188] ?? StringDecoder.DecodeAndCache(1188, 20845, 22);
		}

		public static string LookupString1189()
		{
			return CachedStrings[1189] ?? StringDecoder.DecodeAndCache(1189, 20867, 21);
		}

		public static string LookupString1190()
		{
			return CachedStrings[1190] ?? StringDecoder.DecodeAndCache(1190, 20888, 22);
		}

		public static string LookupString1191()
		{
			// This entry breaks the 21/22 alternation with 27 units, covering 20910 up to 20937.
			// The alternation resumes with 1192 at 20937.
			return CachedStrings[1191] ?? StringDecoder.DecodeAndCache(1191, 20910, 27);
		}

		public static string LookupString1192()
		{
			return CachedStrings[1192] ?? StringDecoder.DecodeAndCache(1192, 20937, 21);
		}

		public static string LookupString1193()
		{
			return CachedStrings[1193] ?? StringDecoder.DecodeAndCache(1193, 20958, 22);
		}

		public static string LookupString1194()
		{
			return CachedStrings[1194] ?? StringDecoder.DecodeAndCache(1194, 20980, 21);
		}

		public static string LookupString1195()
		{
			return CachedStrings[1195] ?? StringDecoder.DecodeAndCache(1195, 21001, 22);
		}

		public static string LookupString1196()
		{
			// An 18-unit span at 21023 interrupts the alternation once more, so 1197 starts at
			// 21041 (21023 plus 18) and the 21/22 pattern picks up from there.
			return CachedStrings[1196] ?? StringDecoder.DecodeAndCache(1196, 21023, 18);
		}

		public static string LookupString1197()
		{
			return CachedStrings[1197] ?? StringDecoder.DecodeAndCache(1197, 21041, 21);
		}

		public static string LookupString1198()
		{
			return CachedStrings[1198] ?? StringDecoder.DecodeAndCache(1198, 21062, 22);
		}

		public static string LookupString1199()
		{
			return CachedStrings[1199] ?? StringDecoder.DecodeAndCache(1199, 21084, 21);
		}

		public static string LookupString1200()
		{
			return CachedStrings[1200] ?? StringDecoder.DecodeAndCache(1200, 21105, 22);
		}

		public static string LookupString1201()
		{
			return CachedStrings[1201] ?? StringDecoder.DecodeAndCache(1201, 21127, 21);
		}

		public static string LookupString1202()
		{
			return CachedStrings[1202] ?? StringDecoder.DecodeAndCache(1202, 21148, 22);
		}

		public static string LookupString1203()
		{
			// Two 22-unit spans in a row (1202 and 1203) break the alternation, and 1204 and 1206
			// then use 23. The starts stay consistent: 21170 plus 22 is 21192, and 21192 plus 23
			// is 21215.
			return CachedStrings[1203] ?? StringDecoder.DecodeAndCache(1203, 21170, 22);
		}

		public static string LookupString1204()
		{
			return CachedStrings[1204] ?? StringDecoder.DecodeAndCache(1204, 21192, 23);
		}

		public static string LookupString1205()
		{
			return CachedStrings[1205] ?? StringDecoder.DecodeAndCache(1205, 21215, 22);
		}

		public static string LookupString1206()
		{
			return CachedStrings[1206] ?? StringDecoder.DecodeAndCache(1206, 21237, 23);
		}

		public static string LookupString1207()
		{
			return CachedStrings[1207] ?? StringDecoder.DecodeAndCache(1207, 21260, 19);
		}

		public static string LookupString1208()
		{
			return CachedStrings[1208] ?? StringDecoder.DecodeAndCache(1208, 21279, 25);
		}

		public static string LookupString1209()
		{
			// A short 10-unit span from 21304 to 21314 sits between longer ones, showing that
			// lengths vary freely. Only the start-plus-length chain has to hold.
			return CachedStrings[1209] ?? StringDecoder.DecodeAndCache(1209, 21304, 10);
		}

		public static string LookupString1210()
		{
			return CachedStrings[1210] ?? StringDecoder.DecodeAndCache(1210, 21314, 14);
		}

		public static string LookupString1211()
		{
			return CachedStrings[1211] ?? StringDecoder.DecodeAndCache(1211, 21328, 16);
		}

		public static string LookupString1212()
		{
			return CachedStrings[1212] ?? StringDecoder.DecodeAndCache(1212, 21344, 28);
		}

		public static string LookupString1213()
		{
			return CachedStrings[1213] ?? StringDecoder.DecodeAndCache(1213, 21372, 20);
		}

		public static string LookupString1214()
		{
			return CachedStrings[1214] ?? StringDecoder.DecodeAndCache(1214, 21392, 25);
		}

		public static string LookupString1215()
		{
			return CachedStrings[1215] ?? StringDecoder.DecodeAndCache(1215, 21417, 17);
		}

		public static string LookupString1216()
		{
			return CachedStrings[1216] ?? StringDecoder.DecodeAndCache(1216, 21434, 14);
		}

		public static string LookupString1217()
		{
			// A 29-unit span starting at 21448 ends at 21477, which is where 1218 begins. Every
			// start in this stretch can be checked the same way, by adding the previous entry's
			// length.
			return CachedStrings[1217] ?? StringDecoder.DecodeAndCache(1217, 21448, 29);
		}

		public static string LookupString1218()
		{
			return CachedStrings[1218] ?? StringDecoder.DecodeAndCache(1218, 21477, 27);
		}

		public static string LookupString1219()
		{
			return CachedStrings[1219] ?? StringDecoder.DecodeAndCache(1219, 21504, 24);
		}

		public static string LookupString1220()
		{
			return CachedStrings[1220] ?? StringDecoder.DecodeAndCache(1220, 21528, 27);
		}

		public static string LookupString1221()
		{
			return CachedStrings[1221] ?? StringDecoder.DecodeAndCache(1221, 21555, 30);
		}

		public static string LookupString1222()
		{
			return CachedStrings[1222] ?? StringDecoder.DecodeAndCache(1222, 21585, 27);
		}

		public static string LookupString1223()
		{
			return CachedStrings[1223] ?? StringDecoder.DecodeAndCache(1223, 21612, 22);
		}

		public static string LookupString1224()
		{
			return CachedStrings[1224] ?? StringDecoder.DecodeAndCache(1224, 21634, 29);
		}

		public static string LookupString1225()
		{
			return CachedStrings[1225] ?? StringDecoder.DecodeAndCache(1225, 21663, 18);
		}

		public static string LookupString1226()
		{
			return CachedStrings[1226] ?? StringDecoder.DecodeAndCache(1226, 21681, 28);
		}

		public static string LookupString1227()
		{
			return CachedStrings[1227] ?? StringDecoder.DecodeAndCache(1227, 21709, 29);
		}

		public static string LookupString1228()
		{
			return CachedStrings[1228] ?? StringDecoder.DecodeAndCache(1228, 21738, 24);
		}

		public static string LookupString1229()
		{
			return CachedStrings[1229] ?? StringDecoder.DecodeAndCache(1229, 21762, 27);
		}

		public static string LookupString1230()
		{
			return CachedStrings[1230] ?? StringDecoder.DecodeAndCache(1230, 21789, 21);
		}

		public static string LookupString1231()
		{
			return CachedStrings[1231] ?? StringDecoder.DecodeAndCache(1231, 21810, 22);
		}

		public static string LookupString1232()
		{
			return CachedStrings[1232] ?? StringDecoder.DecodeAndCache(1232, 21832, 24);
		}

		public static string LookupString1233()
		{
			return CachedStrings[1233] ?? StringDecoder.DecodeAndCache(1233, 21856, 25);
		}

		public static string LookupString1234()
		{
			return CachedStrings[1234] ?? StringDecoder.DecodeAndCache(1234, 21881, 25);
		}

		public static string LookupString1235()
		{
			// A 9-unit span from 21906 is followed by five long spans of 33, 33, 34, 34 and 35
			// units, taking the starts from 21915 through 21948, 21981, 22015 and 22049.
			return CachedStrings[1235] ?? StringDecoder.DecodeAndCache(1235, 21906, 9);
		}

		public static string LookupString1236()
		{
			return CachedStrings[1236] ?? StringDecoder.DecodeAndCache(1236, 21915, 33);
		}

		public static string LookupString1237()
		{
			return CachedStrings[1237] ?? StringDecoder.DecodeAndCache(1237, 21948, 33);
		}

		public static string LookupString1238()
		{
			return CachedStrings[1238] ?? StringDecoder.DecodeAndCache(1238, 21981, 34);
		}

		public static string LookupString1239()
		{
			return CachedStrings[1239] ?? StringDecoder.DecodeAndCache(1239, 22015, 34);
		}

		public static string LookupString1240()
		{
			return CachedStrings[1240] ?? StringDecoder.DecodeAndCache(1240, 22049, 35);
		}

		public static string LookupString1241()
		{
			return CachedStrings[1241] ?? StringDecoder.DecodeAndCache(1241, 22084, 17);
		}

		public static string LookupString1242()
		{
			// Spans of 35 and 17 units alternate for 1240 to 1244, so the starts advance 22049,
			// 22084, 22101, 22136, 22153 and then 22188 for the 8-unit span of 1245.
			return CachedStrings[1242] ?? StringDecoder.DecodeAndCache(1242, 22101, 35);
		}

		public static string LookupString1243()
		{
			return CachedStrings[1243] ?? StringDecoder.DecodeAndCache(1243, 22136, 17);
		}

		public static string LookupString1244()
		{
			return CachedStrings[1244] ?? StringDecoder.DecodeAndCache(1244, 22153, 35);
		}

		public static string LookupString1245()
		{
			return CachedStrings[1245] ?? StringDecoder.DecodeAndCache(1245, 22188, 8);
		}

		public static string LookupString1246()
		{
			return CachedStrings[1246] ?? StringDecoder.DecodeAndCache(1246, 22196, 15);
		}

		public static string LookupString1247()
		{
			return CachedStrings[1247] ?? StringDecoder.DecodeAndCache(1247, 22211, 21);
		}

		public static string LookupString1248()
		{
			return CachedStrings[1248] ?? StringDecoder.DecodeAndCache(1248, 22232, 15);
		}

		public static string LookupString1249()
		{
			return CachedStrings[1249] ?? StringDecoder.DecodeAndCache(1249, 22247, 23);
		}

		public static string LookupString1250()
		{
			return CachedStrings[1250] ?? StringDecoder.DecodeAndCache(1250, 22270, 20);
		}

		public static string LookupString1251()
		{
			return CachedStrings[1251] ?? StringDecoder.DecodeAndCache(1251, 22290, 9);
		}

		public static string LookupString1252()
		{
			return CachedStrings[1252] ?? StringDecoder.DecodeAndCache(1252, 22299, 16);
		}

		public static string LookupString1253()
		{
			return CachedStrings[1253] ?? StringDecoder.DecodeAndCache(1253, 22315, 16);
		}

		public static string LookupString1254()
		{
			return CachedStrings[1254] ?? StringDecoder.DecodeAndCache(1254, 22331, 21);
		}

		public static string LookupString1255()
		{
			return CachedStrings[1255] ?? StringDecoder.DecodeAndCache(1255, 22352, 23);
		}

		public static string LookupString1256()
		{
			return CachedStrings[1256] ?? StringDecoder.DecodeAndCache(1256, 22375, 22);
		}

		public static string LookupString1257()
		{
			return CachedStrings[1257] ?? StringDecoder.DecodeAndCache(1257, 22397, 27);
		}

		public static string LookupString1258()
		{
			return CachedStrings[1258] ?? StringDecoder.DecodeAndCache(1258, 22424, 27);
		}

		public static string LookupString1259()
		{
			return CachedStrings[1259] ?? StringDecoder.DecodeAndCache(1259, 22451, 23);
		}

		public static string LookupString1260()
		{
			return CachedStrings[1260] ?? StringDecoder.DecodeAndCache(1260, 22474, 25);
		}

		public static string LookupString1261()
		{
			return CachedStrings[1261] ?? StringDecoder.DecodeAndCache(1261, 22499, 30);
		}

		public static string LookupString1262()
		{
			return CachedStrings[1262] ?? StringDecoder.DecodeAndCache(1262, 22529, 31);
		}

		public static string LookupString1263()
		{
			// The longest span in this stretch, 39 units from 22560, ends at 22599. It is followed
			// by 34 units, giving 22633 for 1265.
			return CachedStrings[1263] ?? StringDecoder.DecodeAndCache(1263, 22560, 39);
		}

		public static string LookupString1264()
		{
			return CachedStrings[1264] ?? StringDecoder.DecodeAndCache(1264, 22599, 34);
		}

		public static string LookupString1265()
		{
			return CachedStrings[1265] ?? StringDecoder.DecodeAndCache(1265, 22633, 23);
		}

		public static string LookupString1266()
		{
			return CachedStrings[1266] ?? StringDecoder.DecodeAndCache(1266, 22656, 20);
		}

		public static string LookupString1267()
		{
			// Forty units from 22676 end at 22716. The 17-unit span of 1268 then ends at 22733,
			// where the first single-unit span of the file begins.
			return CachedStrings[1267] ?? StringDecoder.DecodeAndCache(1267, 22676, 40);
		}

		public static string LookupString1268()
		{
			return CachedStrings[1268] ?? StringDecoder.DecodeAndCache(1268, 22716, 17);
		}

		public static string LookupString1269()
		{
			// A length of 1 still goes through the same cache check and the same call. This span
			// covers only position 22733, so 1270 starts at 22734.
			return CachedStrings[1269] ?? StringDecoder.DecodeAndCache(1269, 22733, 1);
		}

		public static string LookupString1270()
		{
			return CachedStrings[1270] ?? StringDecoder.DecodeAndCache(1270, 22734, 10);
		}

		public static string LookupString1271()
		{
			// A two-unit span at 22744 ends at 22746. The short spans near here (1, 10, 2, 7, 3)
			// keep the chain exact in the same way as the long ones.
			return CachedStrings[1271] ?? StringDecoder.DecodeAndCache(1271, 22744, 2);
		}

		public static string LookupString1272()
		{
			return CachedStrings[1272] ?? StringDecoder.DecodeAndCache(1272, 22746, 7);
		}

		public static string LookupString1273()
		{
			return CachedStrings[1273] ?? StringDecoder.DecodeAndCache(1273, 22753, 3);
		}

		public static string LookupString1274()
		{
			return CachedStrings[1274] ?? StringDecoder.DecodeAndCache(1274, 22756, 4);
		}

		public static string LookupString1275()
		{
			// Entries 1274, 1275 and 1276 each take 4 units, at 22756, 22760 and 22764, and the
			// 13-unit span of 1277 starts at 22768.
			return CachedStrings[1275] ?? StringDecoder.DecodeAndCache(1275, 22760, 4);
		}

		public static string LookupString1276()
		{
			return CachedStrings[1276] ?? StringDecoder.DecodeAndCache(1276, 22764, 4);
		}

		public static string LookupString1277()
		{
			return CachedStrings[1277] ?? StringDecoder.DecodeAndCache(1277, 22768, 13);
		}

		public static string LookupString1278()
		{
			return CachedStrings[1278] ?? StringDecoder.DecodeAndCache(1278, 22781, 10);
		}

		public static string LookupString1279()
		{
			return CachedStrings[1279] ?? StringDecoder.DecodeAndCache(1279, 22791, 9);
		}

		public static string LookupString1280()
		{
			// A 36-unit span from 22800 ends at 22836, where the 16-unit span of 1281 begins.
			return CachedStrings[1280] ?? StringDecoder.DecodeAndCache(1280, 22800, 36);
		}

		public static string LookupString1281()
		{
			return CachedStrings[1281] ?? StringDecoder.DecodeAndCache(1281, 22836, 16);
		}

		public static string LookupString1282()
		{
			return CachedStrings[1282] ?? StringDecoder.DecodeAndCache(1282, 22852, 7);
		}

		public static string LookupString1283()
		{
			return CachedStrings[1283] ?? StringDecoder.DecodeAndCache(1283, 22859, 17);
		}

		public static string LookupString1284()
		{
			// At 42 units, this is the longest span so far, covering 22876 up to 22918. It is
			// surrounded by short spans of 17 and 7 units.
			return CachedStrings[1284] ?? StringDecoder.DecodeAndCache(1284, 22876, 42);
		}

		public static string LookupString1285()
		{
			return CachedStrings[1285] ?? StringDecoder.DecodeAndCache(1285, 22918, 7);
		}

		public static string LookupString1286()
		{
			return CachedStrings[1286] ?? StringDecoder.DecodeAndCache(1286, 22925, 8);
		}

		public static string LookupString1287()
		{
			return CachedStrings[1287] ?? StringDecoder.DecodeAndCache(1287, 22933, 19);
		}

		public static string LookupString1288()
		{
			return CachedStrings[1288] ?? StringDecoder.DecodeAndCache(1288, 22952, 15);
		}

		public static string LookupString1289()
		{
			return CachedStrings[1289] ?? StringDecoder.DecodeAndCache(1289, 22967, 13);
		}

		public static string LookupString1290()
		{
			return CachedStrings[1290] ?? StringDecoder.DecodeAndCache(1290, 22980, 13);
		}

		public static string LookupString1291()
		{
			return CachedStrings[1291] ?? StringDecoder.DecodeAndCache(1291, 22993, 9);
		}

		public static string LookupString1292()
		{
			// A 5-unit span at 23002 sits between the 9-unit span of 1291 (22993 plus 9 is 23002)
			// and the 14-unit span of 1293 at 23007.
			return CachedStrings[1292] ?? StringDecoder.DecodeAndCache(1292, 23002, 5);
		}

		public static string LookupString1293()
		{
			return CachedStrings[1293] ?? StringDecoder.DecodeAndCache(1293, 23007, 14);
		}

		public static string LookupString1294()
		{
			return CachedStrings[1294] ?? StringDecoder.DecodeAndCache(1294, 23021, 12);
		}

		public static string LookupString1295()
		{
			return CachedStrings[1295] ?? StringDecoder.DecodeAndCache(1295, 23033, 15);
		}

		public static string LookupString1296()
		{
			return CachedStrings[1296] ?? StringDecoder.DecodeAndCache(1296, 23048, 13);
		}

		public static string LookupString1297()
		{
			return CachedStrings[1297] ?? StringDecoder.DecodeAndCache(1297, 23061, 15);
		}

		public static string LookupString1298()
		{
			return CachedStrings[1298] ?? StringDecoder.DecodeAndCache(1298, 23076, 9);
		}

		public static string LookupString1299()
		{
			return CachedStrings[1299] ?? StringDecoder.DecodeAndCache(1299, 23085, 14);
		}

		public static string LookupString1300()
		{
			return CachedStrings[1300] ?? StringDecoder.DecodeAndCache(1300, 23099, 12);
		}

		public static string LookupString1301()
		{
			return CachedStrings[1301] ?? StringDecoder.DecodeAndCache(1301, 23111, 6);
		}

		public static string LookupString1302()
		{
			return CachedStrings[1302] ?? StringDecoder.DecodeAndCache(1302, 23117, 12);
		}

		public static string LookupString1303()
		{
			return CachedStrings[1303] ?? StringDecoder.DecodeAndCache(1303, 23129, 10);
		}

		public static string LookupString1304()
		{
			// A 4-unit span at 23139 ends at 23143, where two long spans of 28 and 29 units start.
			// Those end at 23171 and 23200.
			return CachedStrings[1304] ?? StringDecoder.DecodeAndCache(1304, 23139, 4);
		}

		public static string LookupString1305()
		{
			return CachedStrings[1305] ?? StringDecoder.DecodeAndCache(1305, 23143, 28);
		}

		public static string LookupString1306()
		{
			return CachedStrings[1306] ?? StringDecoder.DecodeAndCache(1306, 23171, 29);
		}

		public static string LookupString1307()
		{
			return CachedStrings[1307] ?? StringDecoder.DecodeAndCache(1307, 23200, 7);
		}

		public static string LookupString1308()
		{
			// The two-unit span at 23207 and the three-unit span at 23209 follow the 7-unit span
			// of 1307, which starts at 23200. The next start is therefore 23212.
			return CachedStrings[1308] ?? StringDecoder.DecodeAndCache(1308, 23207, 2);
		}

		public static string LookupString1309()
		{
			return CachedStrings[1309] ?? StringDecoder.DecodeAndCache(1309, 23209, 3);
		}

		public static string LookupString1310()
		{
			return CachedStrings[1310] ?? StringDecoder.DecodeAndCache(1310, 23212, 17);
		}

		public static string LookupString1311()
		{
			return CachedStrings[1311] ?? StringDecoder.DecodeAndCache(1311, 23229, 13);
		}

		public static string LookupString1312()
		{
			return CachedStrings[1312] ?? StringDecoder.DecodeAndCache(1312, 23242, 8);
		}

		public static string LookupString1313()
		{
			return CachedStrings[1313] ?? StringDecoder.DecodeAndCache(1313, 23250, 9);
		}

		public static string LookupString1314()
		{
			return CachedStrings[1314] ?? StringDecoder.DecodeAndCache(1314, 23259, 18);
		}

		public static string LookupString1315()
		{
			return CachedStrings[1315] ?? StringDecoder.DecodeAndCache(1315, 23277, 39);
		}

		public static string LookupString1316()
		{
			// Forty-seven units from 23316 end at 23363. The span of 1315 before it is 39 units
			// long (23277 plus 39 is 23316).
			return CachedStrings[1316] ?? StringDecoder.DecodeAndCache(1316, 23316, 47);
		}

		public static string LookupString1317()
		{
			return CachedStrings[1317] ?? StringDecoder.DecodeAndCache(1317, 23363, 15);
		}

		public static string LookupString1318()
		{
			return CachedStrings[1318] ?? StringDecoder.DecodeAndCache(1318, 23378, 5);
		}

		public static string LookupString1319()
		{
			return CachedStrings[1319] ?? StringDecoder.DecodeAndCache(1319, 23383, 15);
		}

		public static string LookupString1320()
		{
			return CachedStrings[1320] ?? StringDecoder.DecodeAndCache(1320, 23398, 21);
		}

		public static string LookupString1321()
		{
			return CachedStrings[1321] ?? StringDecoder.DecodeAndCache(1321, 23419, 4);
		}

		public static string LookupString1322()
		{
			return CachedStrings[1322] ?? StringDecoder.DecodeAndCache(1322, 23423, 3);
		}

		public static string LookupString1323()
		{
			// Another 47-unit span, from 23426 to 23473. It follows the 4- and 3-unit spans of
			// 1321 and 1322, at 23419 and 23423.
			return CachedStrings[1323] ?? StringDecoder.DecodeAndCache(1323, 23426, 47);
		}

		public static string LookupString1324()
		{
			return CachedStrings[1324] ?? StringDecoder.DecodeAndCache(1324, 23473, 27);
		}

		public static string LookupString1325()
		{
			// This 66-unit span covers 23500 up to 23566, longer than any span before it in the
			// file. It ends where the 30-unit span of 1326 begins.
			return CachedStrings[1325] ?? StringDecoder.DecodeAndCache(1325, 23500, 66);
		}

		public static string LookupString1326()
		{
			return CachedStrings[1326] ?? StringDecoder.DecodeAndCache(1326, 23566, 30);
		}

		public static string LookupString1327()
		{
			return CachedStrings[1327] ?? StringDecoder.DecodeAndCache(1327, 23596, 42);
		}

		public static string LookupString1328()
		{
			return CachedStrings[1328] ?? StringDecoder.DecodeAndCache(1328, 23638, 13);
		}

		public static string LookupString1329()
		{
			return CachedStrings[1329] ?? StringDecoder.DecodeAndCache(1329, 23651, 3);
		}

		public static string LookupString1330()
		{
			return CachedStrings[1330] ?? StringDecoder.DecodeAndCache(1330, 23654, 2);
		}

		public static string LookupString1331()
		{
			// A 52-unit span at 23656 follows the 3- and 2-unit spans of 1329 and 1330. Their
			// starts are 23651 and 23654, and 23654 plus 2 gives 23656.
			return CachedStrings[1331] ?? StringDecoder.DecodeAndCache(1331, 23656, 52);
		}

		public static string LookupString1332()
		{
			return CachedStrings[1332] ?? StringDecoder.DecodeAndCache(1332, 23708, 7);
		}

		public static string LookupString1333()
		{
			return CachedStrings[1333] ?? StringDecoder.DecodeAndCache(1333, 23715, 10);
		}

		public static string LookupString1334()
		{
			return CachedStrings[1334] ?? StringDecoder.DecodeAndCache(1334, 23725, 3);
		}

		public static string LookupString1335()
		{
			return CachedStrings[1335] ?? StringDecoder.DecodeAndCache(1335, 23728, 11);
		}

		public static string LookupString1336()
		{
			return CachedStrings[1336] ?? StringDecoder.DecodeAndCache(1336, 23739, 19);
		}

		public static string LookupString1337()
		{
			// The second single-unit span of the file covers only position 23758. It is reached
			// from 1336, whose start is 23739 with 19 units, and 1338 begins at 23759.
			return CachedStrings[1337] ?? StringDecoder.DecodeAndCache(1337, 23758, 1);
		}

		public static string LookupString1338()
		{
			return CachedStrings[1338] ?? StringDecoder.DecodeAndCache(1338, 23759, 3);
		}

		public static string LookupString1339()
		{
			return CachedStrings[1339] ?? StringDecoder.DecodeAndCache(1339, 23762, 20);
		}

		public static string LookupString1340()
		{
			return CachedStrings[1340] ?? StringDecoder.DecodeAndCache(1340, 23782, 8);
		}

		public static string LookupString1341()
		{
			return CachedStrings[1341] ?? StringDecoder.DecodeAndCache(1341, 23790, 4);
		}

		public static string LookupString1342()
		{
			return CachedStrings[1342] ?? StringDecoder.DecodeAndCache(1342, 23794, 6);
		}

		public static string LookupString1343()
		{
			return CachedStrings[1343] ?? StringDecoder.DecodeAndCache(1343, 23800, 3);
		}

		public static string LookupString1344()
		{
			return CachedStrings[1344] ?? StringDecoder.DecodeAndCache(1344, 23803, 4);
		}

		public static string LookupString1345()
		{
			// The two-unit span at 23807 closes a run of short spans (8, 4, 6, 3, 4, 2 units) that
			// starts at 23782. The run advances the position by 27 in total.
			return CachedStrings[1345] ?? StringDecoder.DecodeAndCache(1345, 23807, 2);
		}

		public static string LookupString1346()
		{
			return CachedStrings[1346] ?? StringDecoder.DecodeAndCache(1346, 23809, 16);
		}

		public static string LookupString1347()
		{
			return CachedStrings[1347] ?? StringDecoder.DecodeAndCache(1347, 23825, 25);
		}

		public static string LookupString1348()
		{
			// Entries 1347 and 1348 both take 25 units, at 23825 and 23850, so 1349 starts at
			// 23875.
			return CachedStrings[1348] ?? StringDecoder.DecodeAndCache(1348, 23850, 25);
		}

		public static string LookupString1349()
		{
			return CachedStrings[1349] ?? StringDecoder.DecodeAndCache(1349, 23875, 19);
		}

		public static string LookupString1350()
		{
			return CachedStrings[1350] ?? StringDecoder.DecodeAndCache(1350, 23894, 18);
		}

		public static string LookupString1351()
		{
			return CachedStrings[1351] ?? StringDecoder.DecodeAndCache(1351, 23912, 13);
		}

		public static string LookupString1352()
		{
			return CachedStrings[1352] ?? StringDecoder.DecodeAndCache(1352, 23925, 9);
		}

		public static string LookupString1353()
		{
			// A 4-unit span at 23934 ends at 23938. The three longer spans of 26, 31 and 33 units
			// for 1354 to 1356 start there.
			return CachedStrings[1353] ?? StringDecoder.DecodeAndCache(1353, 23934, 4);
		}

		public static string LookupString1354()
		{
			return CachedStrings[1354] ?? StringDecoder.DecodeAndCache(1354, 23938, 26);
		}

		public static string LookupString1355()
		{
			return CachedStrings[1355] ?? StringDecoder.DecodeAndCache(1355, 23964, 31);
		}

		public static string LookupString1356()
		{
			return CachedStrings[1356] ?? StringDecoder.DecodeAndCache(1356, 23995, 33);
		}

		public static string LookupString1357()
		{
			return CachedStrings[1357] ?? StringDecoder.DecodeAndCache(1357, 24028, 13);
		}

		public static string LookupString1358()
		{
			return CachedStrings[1358] ?? StringDecoder.DecodeAndCache(1358, 24041, 4);
		}

		public static string LookupString1359()
		{
			// This 33-unit span at 24045 follows the 4-unit span of 1358 (24041 plus 4 is 24045)
			// and ends at 24078.
			return CachedStrings[1359] ?? StringDecoder.DecodeAndCache(1359, 24045, 33);
		}

		public static string LookupString1360()
		{
			return CachedStrings[1360] ?? StringDecoder.DecodeAndCache(1360, 24078, 12);
		}

		public static string LookupString1361()
		{
			return CachedStrings[1361] ?? StringDecoder.DecodeAndCache(1361, 24090, 13);
		}

		public static string LookupString1362()
		{
			return CachedStrings[1362] ?? StringDecoder.DecodeAndCache(1362, 24103, 12);
		}

		public static string LookupString1363()
		{
			return CachedStrings[1363] ?? StringDecoder.DecodeAndCache(1363, 24115, 34);
		}

		public static string LookupString1364()
		{
			return CachedStrings[1364] ?? StringDecoder.DecodeAndCache(1364, 24149, 5);
		}

		public static string LookupString1365()
		{
			// A 63-unit span from 24154 ends at 24217. It opens a stretch of long spans (40, 60
			// and 54 units) that reaches 24371 at 1369.
			return CachedStrings[1365] ?? StringDecoder.DecodeAndCache(1365, 24154, 63);
		}

		public static string LookupString1366()
		{
			return CachedStrings[1366] ?? StringDecoder.DecodeAndCache(1366, 24217, 40);
		}

		public static string LookupString1367()
		{
			return CachedStrings[1367] ?? StringDecoder.DecodeAndCache(1367, 24257, 60);
		}

		public static string LookupString1368()
		{
			return CachedStrings[1368] ?? StringDecoder.DecodeAndCache(1368, 24317, 54);
		}

		public static string LookupString1369()
		{
			return CachedStrings[1369] ?? StringDecoder.DecodeAndCache(1369, 24371, 8);
		}

		public static string LookupString1370()
		{
			return CachedStrings[1370] ?? StringDecoder.DecodeAndCache(1370, 24379, 4);
		}

		public static string LookupString1371()
		{
			return CachedStrings[1371] ?? StringDecoder.DecodeAndCache(1371, 24383, 29);
		}

		public static string LookupString1372()
		{
			return CachedStrings[1372] ?? StringDecoder.DecodeAndCache(1372, 24412, 26);
		}

		public static string LookupString1373()
		{
			return CachedStrings[1373] ?? StringDecoder.DecodeAndCache(1373, 24438, 4);
		}

		public static string LookupString1374()
		{
			return CachedStrings[1374] ?? StringDecoder.DecodeAndCache(1374, 24442, 32);
		}

		public static string LookupString1375()
		{
			return CachedStrings[1375] ?? StringDecoder.DecodeAndCache(1375, 24474, 14);
		}

		public static string LookupString1376()
		{
			return CachedStrings[1376] ?? StringDecoder.DecodeAndCache(1376, 24488, 21);
		}

		public static string LookupString1377()
		{
			return CachedStrings[1377] ?? StringDecoder.DecodeAndCache(1377, 24509, 14);
		}

		public static string LookupString1378()
		{
			return CachedStrings[1378] ?? StringDecoder.DecodeAndCache(1378, 24523, 52);
		}

		public static string LookupString1379()
		{
			return CachedStrings[1379] ?? StringDecoder.DecodeAndCache(1379, 24575, 13);
		}

		public static string LookupString1380()
		{
			return CachedStrings[1380] ?? StringDecoder.DecodeAndCache(1380, 24588, 23);
		}

		public static string LookupString1381()
		{
			return CachedStrings[1381] ?? StringDecoder.DecodeAndCache(1381, 24611, 21);
		}

		public static string LookupString1382()
		{
			// This 82-unit span covers 24632 up to 24714, longer than any earlier entry in the
			// file.
			return CachedStrings[1382] ?? StringDecoder.DecodeAndCache(1382, 24632, 82);
		}

		public static string LookupString1383()
		{
			return CachedStrings[1383] ?? StringDecoder.DecodeAndCache(1383, 24714, 30);
		}

		public static string LookupString1384()
		{
			// At 567 units, this is by far the largest span in the file, covering 24744 up to
			// 25311. DecodeAndCache handles it through the same call as a one-unit span.
			return CachedStrings[1384] ?? StringDecoder.DecodeAndCache(1384, 24744, 567);
		}

		public static string LookupString1385()
		{
			// Start 25311 is 24744 plus 567, which confirms that the very long span before this
			// one leaves no gap. This entry itself takes 58 units.
			return CachedStrings[1385] ?? StringDecoder.DecodeAndCache(1385, 25311, 58);
		}

		public static string LookupString1386()
		{
			return CachedStrings[1386] ?? StringDecoder.DecodeAndCache(1386, 25369, 28);
		}

		public static string LookupString1387()
		{
			return CachedStrings[1387] ?? StringDecoder.DecodeAndCache(1387, 25397, 33);
		}

		public static string LookupString1388()
		{
			return CachedStrings[1388] ?? StringDecoder.DecodeAndCache(1388, 25430, 25);
		}

		public static string LookupString1389()
		{
			// An 80-unit span from 25455 is followed by the 104-unit span of 1390. Together they
			// take the position from 25455 up to 25639.
			return CachedStrings[1389] ?? StringDecoder.DecodeAndCache(1389, 25455, 80);
		}

		public static string LookupString1390()
		{
			// This 104-unit span covers 25535 up to 25639. It is the second-longest in the file,
			// after the 567-unit span of 1384.
			return CachedStrings[1390] ?? StringDecoder.DecodeAndCache(1390, 25535, 104);
		}

		public static string LookupString1391()
		{
			return CachedStrings[1391] ?? StringDecoder.DecodeAndCache(1391, 25639, 23);
		}

		public static string LookupString1392()
		{
			return CachedStrings[1392] ?? StringDecoder.DecodeAndCache(1392, 25662, 43);
		}

		public static string LookupString1393()
		{
			return CachedStrings[1393] ?? StringDecoder.DecodeAndCache(1393, 25705, 60);
		}

		public static string LookupString1394()
		{
			return CachedStrings[1394] ?? StringDecoder.DecodeAndCache(1394, 25765, 19);
		}

		public static string LookupString1395()
		{
			return CachedStrings[1395] ?? StringDecoder.DecodeAndCache(1395, 25784, 17);
		}

		public static string LookupString1396()
		{
			return CachedStrings[1396] ?? StringDecoder.DecodeAndCache(1396, 25801, 6);
		}

		public static string LookupString1397()
		{
			return CachedStrings[1397] ?? StringDecoder.DecodeAndCache(1397, 25807, 28);
		}

		public static string LookupString1398()
		{
			return CachedStrings[1398] ?? StringDecoder.DecodeAndCache(1398, 25835, 51);
		}

		public static string LookupString1399()
		{
			return CachedStrings[1399] ?? StringDecoder.DecodeAndCache(1399, 25886, 20);
		}

		public static string LookupString1400()
		{
			// A two-unit span at 25906 ends at 25908, where the 15-unit span of 1401 begins.
			return CachedStrings[1400] ?? StringDecoder.DecodeAndCache(1400, 25906, 2);
		}

		public static string LookupString1401()
		{
			return CachedStrings[1401] ?? StringDecoder.DecodeAndCache(1401, 25908, 15);
		}

		public static string LookupString1402()
		{
			// Lengths 55, 56, 33 and 33 for 1402 to 1405 recur as 55, 56, 33 and 33 for 1408 to
			// 1411. Because starts are only ever previous start plus previous length, matching
			// lengths still give distinct positions (25923 here, 26148 for 1408).
			return CachedStrings[1402] ?? StringDecoder.DecodeAndCache(1402, 25923, 55);
		}

		public static string LookupString1403()
		{
			return CachedStrings[1403] ?? StringDecoder.DecodeAndCache(1403, 25978, 56);
		}

		public static string LookupString1404()
		{
			return CachedStrings[1404] ?? StringDecoder.DecodeAndCache(1404, 26034, 33);
		}

		public static string LookupString1405()
		{
			return CachedStrings[1405] ?? StringDecoder.DecodeAndCache(1405, 26067, 33);
		}

		public static string LookupString1406()
		{
			return CachedStrings[1406] ?? StringDecoder.DecodeAndCache(1406, 26100, 28);
		}

		public static string LookupString1407()
		{
			return CachedStrings[1407] ?? StringDecoder.DecodeAndCache(1407, 26128, 20);
		}

		public static string LookupString1408()
		{
			return CachedStrings[1408] ?? StringDecoder.DecodeAndCache(1408, 26148, 55);
		}

		public static string LookupString1409()
		{
			return CachedStrings[1409] ?? StringDecoder.DecodeAndCache(1409, 26203, 56);
		}

		public static string LookupString1410()
		{
			return CachedStrings[1410] ?? StringDecoder.DecodeAndCache(1410, 26259, 33);
		}

		public static string LookupString1411()
		{
			return CachedStrings[1411] ?? StringDecoder.DecodeAndCache(1411, 26292, 33);
		}

		public static string LookupString1412()
		{
			return CachedStrings[1412] ?? StringDecoder.DecodeAndCache(1412, 26325, 20);
		}

		public static string LookupString1413()
		{
			return CachedStrings[1413] ?? StringDecoder.DecodeAndCache(1413, 26345, 28);
		}

		public static string LookupString1414()
		{
			return CachedStrings[1414] ?? StringDecoder.DecodeAndCache(1414, 26373, 24);
		}

		public static string LookupString1415()
		{
			return CachedStrings[1415] ?? StringDecoder.DecodeAndCache(1415, 26397, 30);
		}

		public static string LookupString1416()
		{
			return CachedStrings[1416] ?? StringDecoder.DecodeAndCache(1416, 26427, 42);
		}

		public static string LookupString1417()
		{
			// A 3-unit span at 26469 follows the 42-unit span of 1416 (26427 plus 42 is 26469) and
			// ends at 26472.
			return CachedStrings[1417] ?? StringDecoder.DecodeAndCache(1417, 26469, 3);
		}

		public static string LookupString1418()
		{
			return CachedStrings[1418] ?? StringDecoder.DecodeAndCache(1418, 26472, 40);
		}

		public static string LookupString1419()
		{
			return CachedStrings[1419] ?? StringDecoder.DecodeAndCache(1419, 26512, 33);
		}

		public static string LookupString1420()
		{
			return CachedStrings[1420] ?? StringDecoder.DecodeAndCache(1420, 26545, 35);
		}

		public static string LookupString1421()
		{
			return CachedStrings[1421] ?? StringDecoder.DecodeAndCache(1421, 26580, 56);
		}

		public static string LookupString1422()
		{
			return CachedStrings[1422] ?? StringDecoder.DecodeAndCache(1422, 26636, 40);
		}

		public static string LookupString1423()
		{
			// A 77-unit span from 26676 ends at 26753, where the 29-unit span of 1424 begins.
			return CachedStrings[1423] ?? StringDecoder.DecodeAndCache(1423, 26676, 77);
		}

		public static string LookupString1424()
		{
			return CachedStrings[1424] ?? StringDecoder.DecodeAndCache(1424, 26753, 29);
		}

		public static string LookupString1425()
		{
			return CachedStrings[1425] ?? StringDecoder.DecodeAndCache(1425, 26782, 17);
		}

		public static string LookupString1426()
		{
			return CachedStrings[1426] ?? StringDecoder.DecodeAndCache(1426, 26799, 25);
		}

		public static string LookupString1427()
		{
			return CachedStrings[1427] ?? StringDecoder.DecodeAndCache(1427, 26824, 4);
		}

		public static string LookupString1428()
		{
			return CachedStrings[1428] ?? StringDecoder.DecodeAndCache(1428, 26828, 7);
		}

		public static string LookupString1429()
		{
			return CachedStrings[1429] ?? StringDecoder.DecodeAndCache(1429, 26835, 16);
		}

		public static string LookupString1430()
		{
			return CachedStrings[1430] ?? StringDecoder.DecodeAndCache(1430, 26851, 20);
		}

		public static string LookupString1431()
		{
			return CachedStrings[1431] ?? StringDecoder.DecodeAndCache(1431, 26871, 33);
		}

		public static string LookupString1432()
		{
			return CachedStrings[1432] ?? StringDecoder.DecodeAndCache(1432, 26904, 27);
		}

		public static string LookupString1433()
		{
			return CachedStrings[1433] ?? StringDecoder.DecodeAndCache(1433, 26931, 33);
		}

		public static string LookupString1434()
		{
			return CachedStrings[1434] ?? StringDecoder.DecodeAndCache(1434, 26964, 35);
		}

		public static string LookupString1435()
		{
			return CachedStrings[1435] ?? StringDecoder.DecodeAndCache(1435, 26999, 5);
		}

		public static string LookupString1436()
		{
			return CachedStrings[1436] ?? StringDecoder.DecodeAndCache(1436, 27004, 10);
		}

		public static string LookupString1437()
		{
			// Entries 1437 and 1438 each take 57 units, at 27014 and 27071. That leaves 27128 for
			// the 4-unit span of 1439.
			return CachedStrings[1437] ?? StringDecoder.DecodeAndCache(1437, 27014, 57);
		}

		public static string LookupString1438()
		{
			return CachedStrings[1438] ?? StringDecoder.DecodeAndCache(1438, 27071, 57);
		}

		public static string LookupString1439()
		{
			return CachedStrings[1439] ?? StringDecoder.DecodeAndCache(1439, 27128, 4);
		}

		public static string LookupString1440()
		{
			// This is the last accessor. Its 63 units from 27132 end at 27195, so the spans in
			// this file cover 7018 positions in all, from 20177 through 27194.
			return CachedStrings[1440] ?? StringDecoder.DecodeAndCache(1440, 27132, 63);
		}
	}
}
