/*
 * Sorts file paths into categories by extension or name, reads the machine field of a PE header,
 * and picks one integer from rows that SqlDataAccess loads for a table, key and page. The
 * extension checks share one pattern: a blank path gives false, Path.GetExtension takes the text
 * from the last dot, and that text is looked up case-insensitively in a fixed set.
 * IsPortableExecutable joins an extension check to a header read through GetMachineTypeCode. The
 * four row lookups differ only in their selection rule: largest magnitude, first row of a kind (by
 * page or by key alone), or a kind priority gated by UpperThreshold. Most settings are
 * non-readonly static fields, so a change to one applies to every later call.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using App.Text;

namespace App.Alerts
{
    internal static class FileClassifier
    {
        /// <summary>
        /// 500 * 1024 * 1024 is 524,288,000, which still fits in an int.
        /// </summary>
        internal static int MaxFileSizeBytes = 500 * 1024 * 1024; // 500 MB
        internal static int LowPriority = 1;
        internal static int MediumPriority = 1;
        internal static int ElevatedPriority = 1;
        internal static int CriticalPriority = 2;
        internal static int LowestPriority = 0;
        internal static int NormalPriority = 1;
        internal static int HighPriority = 1;
        internal static int UrgentPriority = 1;
        /// <summary>
        /// Keyed by string, each value pairs an int with a double; the concurrent type lets several
        /// threads add and read entries without an outer lock.
        /// </summary>
        internal static ConcurrentDictionary<string, (int, double)> ResultCache = new();
        internal static string SearchTokenA = StringDecoder.GetString753();
        internal static string SearchTokenB = StringDecoder.GetString753();
        internal static string PrefixTokenA = StringDecoder.GetString754();
        internal static string PrefixTokenB = StringDecoder.GetString755();
        internal static bool ValidationEnabled = false;
        internal static string ConnectionString = StringDecoder.GetString756();
        internal static int CommandTimeoutSeconds = 5;
        internal static string TimestampsTable = StringDecoder.GetString757();
        internal static string MatchValuesTable = StringDecoder.GetString758();
        internal static string PageStatsTable = StringDecoder.GetString759();
        internal static string PagesTable = StringDecoder.GetString760();
        internal static string KeyedPagesTable = StringDecoder.GetString761();
        internal static string CachedIdsTable = StringDecoder.GetString762();
        /// <summary>
        /// ResolveBestValue reads this at each call as the absolute value at which a kind 0 or kind
        /// 1 value is returned at once, so a new value here changes later results.
        /// </summary>
        internal static int UpperThreshold = 90;
        internal static int LowerThreshold = -70;
        internal static int NeutralThreshold = 0;
        /// <summary>
        /// Each set compares with OrdinalIgnoreCase, so the text Path.GetExtension returns matches
        /// in any letter case. The same decoder call appears in several sets (GetString106 is in
        /// the assembly, document, data, portable and trailing sets), so one extension can satisfy
        /// more than one category check.
        /// </summary>
        private static readonly HashSet<string> AssemblyExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { StringDecoder.GetString106(), StringDecoder.GetString91(), StringDecoder.GetString153(), StringDecoder.GetString155(), StringDecoder.GetString190(), StringDecoder.GetString210(), StringDecoder.GetString74(), StringDecoder.GetString54() };
        /// <summary>
        /// The trailing set further down holds every call listed here.
        /// </summary>
        private static readonly HashSet<string> ExecutableExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { StringDecoder.GetString411(), StringDecoder.GetString68(), StringDecoder.GetString763(), StringDecoder.GetString73(), StringDecoder.GetString412(), StringDecoder.GetString413(), StringDecoder.GetString764(), StringDecoder.GetString135(), StringDecoder.GetString765(), StringDecoder.GetString174(), StringDecoder.GetString766(), StringDecoder.GetString767(), StringDecoder.GetString768(), StringDecoder.GetString769(), StringDecoder.GetString770(), StringDecoder.GetString184(), StringDecoder.GetString771(), StringDecoder.GetString772(), StringDecoder.GetString409(), StringDecoder.GetString408(), StringDecoder.GetString773(), StringDecoder.GetString410(), StringDecoder.GetString774() };
        private static readonly HashSet<string> ScriptExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { StringDecoder.GetString775(), StringDecoder.GetString776(), StringDecoder.GetString777(), StringDecoder.GetString381(), StringDecoder.GetString778(), StringDecoder.GetString779(), StringDecoder.GetString780(), StringDecoder.GetString781(), StringDecoder.GetString782(), StringDecoder.GetString390(), StringDecoder.GetString783(), StringDecoder.GetString784(), StringDecoder.GetString385(), StringDecoder.GetString785(), StringDecoder.GetString786(), StringDecoder.GetString187(), StringDecoder.GetString787(), StringDecoder.GetString788(), StringDecoder.GetString789(), StringDecoder.GetString383(), StringDecoder.GetString790(), StringDecoder.GetString791(), StringDecoder.GetString792() };
        private static readonly HashSet<string> DocumentExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { StringDecoder.GetString51(), StringDecoder.GetString793(), StringDecoder.GetString794(), StringDecoder.GetString795(), StringDecoder.GetString796(), StringDecoder.GetString797(), StringDecoder.GetString54(), StringDecoder.GetString60(), StringDecoder.GetString64(), StringDecoder.GetString798(), StringDecoder.GetString91(), StringDecoder.GetString778(), StringDecoder.GetString101(), StringDecoder.GetString106(), StringDecoder.GetString413(), StringDecoder.GetString153(), StringDecoder.GetString799(), StringDecoder.GetString800(), StringDecoder.GetString155(), StringDecoder.GetString801(), StringDecoder.GetString783(), StringDecoder.GetString802(), StringDecoder.GetString785(), StringDecoder.GetString174(), StringDecoder.GetString176(), StringDecoder.GetString190(), StringDecoder.GetString803(), StringDecoder.GetString204(), StringDecoder.GetString210(), StringDecoder.GetString772(), StringDecoder.GetString408(), StringDecoder.GetString410(), StringDecoder.GetString804(), StringDecoder.GetString789(), StringDecoder.GetString791(), StringDecoder.GetString805() };
        private static readonly HashSet<string> DataExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { StringDecoder.GetString806(), StringDecoder.GetString51(), StringDecoder.GetString807(), StringDecoder.GetString808(), StringDecoder.GetString809(), StringDecoder.GetString810(), StringDecoder.GetString795(), StringDecoder.GetString796(), StringDecoder.GetString811(), StringDecoder.GetString812(), StringDecoder.GetString797(), StringDecoder.GetString813(), StringDecoder.GetString411(), StringDecoder.GetString54(), StringDecoder.GetString60(), StringDecoder.GetString64(), StringDecoder.GetString66(), StringDecoder.GetString68(), StringDecoder.GetString72(), StringDecoder.GetString73(), StringDecoder.GetString814(), StringDecoder.GetString74(), StringDecoder.GetString815(), StringDecoder.GetString816(), StringDecoder.GetString817(), StringDecoder.GetString818(), StringDecoder.GetString819(), StringDecoder.GetString820(), StringDecoder.GetString821(), StringDecoder.GetString91(), StringDecoder.GetString93(), StringDecoder.GetString822(), StringDecoder.GetString101(), StringDecoder.GetString823(), StringDecoder.GetString106(), StringDecoder.GetString109(), StringDecoder.GetString824(), StringDecoder.GetString118(), StringDecoder.GetString412(), StringDecoder.GetString127(), StringDecoder.GetString130(), StringDecoder.GetString131(), StringDecoder.GetString825(), StringDecoder.GetString826(), StringDecoder.GetString135(), StringDecoder.GetString765(), StringDecoder.GetString141(), StringDecoder.GetString827(), StringDecoder.GetString780(), StringDecoder.GetString781(), StringDecoder.GetString828(), StringDecoder.GetString829(), StringDecoder.GetString830(), StringDecoder.GetString831(), StringDecoder.GetString150(), StringDecoder.GetString147(), StringDecoder.GetString832(), StringDecoder.GetString153(), StringDecoder.GetString799(), StringDecoder.GetString800(), StringDecoder.GetString833(), StringDecoder.GetString834(), StringDecoder.GetString835(), StringDecoder.GetString155(), StringDecoder.GetString154(), StringDecoder.GetString156(), StringDecoder.GetString836(), StringDecoder.GetString160(), StringDecoder.GetString801(), StringDecoder.GetString837(), StringDecoder.GetString163(), StringDecoder.GetString838(), StringDecoder.GetString839(), StringDecoder.GetString840(), StringDecoder.GetString841(), StringDecoder.GetString842(), StringDecoder.GetString843(), StringDecoder.GetString174(), StringDecoder.GetString766(), StringDecoder.GetString769(), StringDecoder.GetString175(), StringDecoder.GetString176(), StringDecoder.GetString387(), StringDecoder.GetString184(), StringDecoder.GetString844(), StringDecoder.GetString845(), StringDecoder.GetString846(), StringDecoder.GetString190(), StringDecoder.GetString771(), StringDecoder.GetString847(), StringDecoder.GetString848(), StringDecoder.GetString849(), StringDecoder.GetString204(), StringDecoder.GetString211(), StringDecoder.GetString850(), StringDecoder.GetString215(), StringDecoder.GetString216(), StringDecoder.GetString851(), StringDecoder.GetString409(), StringDecoder.GetString408(), StringDecoder.GetString852(), StringDecoder.GetString853(), StringDecoder.GetString854(), StringDecoder.GetString855(), StringDecoder.GetString773(), StringDecoder.GetString410(), StringDecoder.GetString774(), StringDecoder.GetString804(), StringDecoder.GetString856(), StringDecoder.GetString857(), StringDecoder.GetString858() };
        /// <summary>
        /// IsKnownFileName tests the whole argument against these entries, not a name taken out of
        /// it.
        /// </summary>
        private static readonly HashSet<string> KnownFileNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { StringDecoder.GetString859(), StringDecoder.GetString860(), StringDecoder.GetString861(), StringDecoder.GetString862(), StringDecoder.GetString863(), StringDecoder.GetString492(), StringDecoder.GetString864(), StringDecoder.GetString865(), StringDecoder.GetString866(), StringDecoder.GetString867(), StringDecoder.GetString868(), StringDecoder.GetString339(), StringDecoder.GetString485(), StringDecoder.GetString338(), StringDecoder.GetString439(), StringDecoder.GetString869(), StringDecoder.GetString870(), StringDecoder.GetString871(), StringDecoder.GetString872(), StringDecoder.GetString337(), StringDecoder.GetString484(), StringDecoder.GetString873(), StringDecoder.GetString874(), StringDecoder.GetString875(), StringDecoder.GetString876(), StringDecoder.GetString877(), StringDecoder.GetString878(), StringDecoder.GetString450(), StringDecoder.GetString879(), StringDecoder.GetString880(), StringDecoder.GetString448(), StringDecoder.GetString478(), StringDecoder.GetString453(), StringDecoder.GetString442(), StringDecoder.GetString881(), StringDecoder.GetString882(), StringDecoder.GetString883(), StringDecoder.GetString884(), StringDecoder.GetString487(), StringDecoder.GetString885(), StringDecoder.GetString886(), StringDecoder.GetString451(), StringDecoder.GetString887(), StringDecoder.GetString347(), StringDecoder.GetString888(), StringDecoder.GetString476(), StringDecoder.GetString342(), StringDecoder.GetString889(), StringDecoder.GetString890(), StringDecoder.GetString891(), StringDecoder.GetString892(), StringDecoder.GetString334(), StringDecoder.GetString444(), StringDecoder.GetString893(), StringDecoder.GetString481(), StringDecoder.GetString335(), StringDecoder.GetString894(), StringDecoder.GetString895(), StringDecoder.GetString440(), StringDecoder.GetString896(), StringDecoder.GetString897(), StringDecoder.GetString898(), StringDecoder.GetString441(), StringDecoder.GetString340(), StringDecoder.GetString899(), StringDecoder.GetString502(), StringDecoder.GetString341(), StringDecoder.GetString900(), StringDecoder.GetString901(), StringDecoder.GetString902(), StringDecoder.GetString449(), StringDecoder.GetString903(), StringDecoder.GetString904(), StringDecoder.GetString905(), StringDecoder.GetString906(), StringDecoder.GetString907(), StringDecoder.GetString908(), StringDecoder.GetString909(), StringDecoder.GetString910(), StringDecoder.GetString911(), StringDecoder.GetString486(), StringDecoder.GetString343(), StringDecoder.GetString336(), StringDecoder.GetString493(), StringDecoder.GetString912(), StringDecoder.GetString913(), StringDecoder.GetString914(), StringDecoder.GetString915() };
        /// <summary>
        /// All four calls here also appear in AssemblyExtensions, so any path that passes
        /// HasPortableExtension also passes HasAssemblyExtension.
        /// </summary>
        private static readonly HashSet<string> PortableExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { StringDecoder.GetString106(), StringDecoder.GetString210(), StringDecoder.GetString91(), StringDecoder.GetString190() };
        /// <summary>
        /// Holds all of the ExecutableExtensions calls plus five of the AssemblyExtensions calls;
        /// IsVersionedAssemblyName tests the last dotted part of a file name against it.
        /// </summary>
        private static readonly HashSet<string> TrailingExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
             StringDecoder.GetString106(),
             StringDecoder.GetString91(),
             StringDecoder.GetString190(),
             StringDecoder.GetString153(),
             StringDecoder.GetString155(),
             StringDecoder.GetString411(),
             StringDecoder.GetString68(),
             StringDecoder.GetString763(),
             StringDecoder.GetString73(),
             StringDecoder.GetString412(),
             StringDecoder.GetString413(),
             StringDecoder.GetString764(),
             StringDecoder.GetString135(),
             StringDecoder.GetString765(),
             StringDecoder.GetString174(),
             StringDecoder.GetString766(),
             StringDecoder.GetString767(),
             StringDecoder.GetString768(),
             StringDecoder.GetString769(),
             StringDecoder.GetString770(),
             StringDecoder.GetString184(),
             StringDecoder.GetString771(),
             StringDecoder.GetString772(),
             StringDecoder.GetString409(),
             StringDecoder.GetString408(),
             StringDecoder.GetString773(),
             StringDecoder.GetString410(),
             StringDecoder.GetString774()
        };
        /// <summary>
        /// IsVersionedAssemblyName tests the second-to-last dotted part of a file name against this
        /// set.
        /// </summary>
        private static readonly HashSet<string> InnerExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
             StringDecoder.GetString401(),
             StringDecoder.GetString916(),
             StringDecoder.GetString917(),
             StringDecoder.GetString918(),
             StringDecoder.GetString919(),
             StringDecoder.GetString920(),
             StringDecoder.GetString921(),
             StringDecoder.GetString922(),
             StringDecoder.GetString414(),
             StringDecoder.GetString54(),
             StringDecoder.GetString57(),
             StringDecoder.GetString60(),
             StringDecoder.GetString923(),
             StringDecoder.GetString815(),
             StringDecoder.GetString77(),
             StringDecoder.GetString392(),
             StringDecoder.GetString78(),
             StringDecoder.GetString80(),
             StringDecoder.GetString404(),
             StringDecoder.GetString86(),
             StringDecoder.GetString924(),
             StringDecoder.GetString925(),
             StringDecoder.GetString926(),
             StringDecoder.GetString92(),
             StringDecoder.GetString381(),
             StringDecoder.GetString382(),
             StringDecoder.GetString927(),
             StringDecoder.GetString928(),
             StringDecoder.GetString929(),
             StringDecoder.GetString930(),
             StringDecoder.GetString109(),
             StringDecoder.GetString396(),
             StringDecoder.GetString403(),
             StringDecoder.GetString120(),
             StringDecoder.GetString931(),
             StringDecoder.GetString932(),
             StringDecoder.GetString128(),
             StringDecoder.GetString133(),
             StringDecoder.GetString933(),
             StringDecoder.GetString934(),
             StringDecoder.GetString394(),
             StringDecoder.GetString393(),
             StringDecoder.GetString135(),
             StringDecoder.GetString935(),
             StringDecoder.GetString936(),
             StringDecoder.GetString141(),
             StringDecoder.GetString143(),
             StringDecoder.GetString937(),
             StringDecoder.GetString938(),
             StringDecoder.GetString780(),
             StringDecoder.GetString406(),
             StringDecoder.GetString939(),
             StringDecoder.GetString940(),
             StringDecoder.GetString941(),
             StringDecoder.GetString942(),
             StringDecoder.GetString943(),
             StringDecoder.GetString944(),
             StringDecoder.GetString152(),
             StringDecoder.GetString782(),
             StringDecoder.GetString163(),
             StringDecoder.GetString945(),
             StringDecoder.GetString946(),
             StringDecoder.GetString947(),
             StringDecoder.GetString167(),
             StringDecoder.GetString390(),
             StringDecoder.GetString948(),
             StringDecoder.GetString949(),
             StringDecoder.GetString395(),
             StringDecoder.GetString950(),
             StringDecoder.GetString385(),
             StringDecoder.GetString386(),
             StringDecoder.GetString951(),
             StringDecoder.GetString952(),
             StringDecoder.GetString953(),
             StringDecoder.GetString400(),
             StringDecoder.GetString954(),
             StringDecoder.GetString955(),
             StringDecoder.GetString187(),
             StringDecoder.GetString956(),
             StringDecoder.GetString203(),
             StringDecoder.GetString957(),
             StringDecoder.GetString402(),
             StringDecoder.GetString958(),
             StringDecoder.GetString959(),
             StringDecoder.GetString397(),
             StringDecoder.GetString398(),
             StringDecoder.GetString210(),
             StringDecoder.GetString960(),
             StringDecoder.GetString215(),
             StringDecoder.GetString391(),
             StringDecoder.GetString961(),
             StringDecoder.GetString227(),
             StringDecoder.GetString962(),
             StringDecoder.GetString963(),
             StringDecoder.GetString964(),
             StringDecoder.GetString965(),
             StringDecoder.GetString966(),
             StringDecoder.GetString967(),
             StringDecoder.GetString383(),
             StringDecoder.GetString384(),
             StringDecoder.GetString234(),
             StringDecoder.GetString399()
        };
        /// <summary>
        /// True only when the text after the last dot is in AssemblyExtensions; for "x.tar.gz" only
        /// ".gz" is tested.
        /// </summary>
        internal static bool HasAssemblyExtension(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return false;
            string extension = Path.GetExtension(path);
            // Path.GetExtension returns an empty string for a name with no dot, and the
            // IsNullOrEmpty test turns that into false before the set lookup.
            return !string.IsNullOrEmpty(extension) && AssemblyExtensions.Contains(extension);
        }
        /// <summary>
        /// Same steps as HasAssemblyExtension, but against ExecutableExtensions.
        /// </summary>
        internal static bool HasExecutableExtension(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return false;
            string extension = Path.GetExtension(path);
            return !string.IsNullOrEmpty(extension) && ExecutableExtensions.Contains(extension);
        }
        /// <summary>
        /// Same steps, against ScriptExtensions.
        /// </summary>
        internal static bool HasScriptExtension(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return false;
            string extension = Path.GetExtension(path);
            return !string.IsNullOrEmpty(extension) && ScriptExtensions.Contains(extension);
        }
        /// <summary>
        /// Same steps, against DocumentExtensions.
        /// </summary>
        internal static bool HasDocumentExtension(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return false;
            string extension = Path.GetExtension(path);
            return !string.IsNullOrEmpty(extension) && DocumentExtensions.Contains(extension);
        }
        /// <summary>
        /// Same steps, against DataExtensions, the largest of the sets.
        /// </summary>
        internal static bool HasDataExtension(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return false;
            string extension = Path.GetExtension(path);
            return !string.IsNullOrEmpty(extension) && DataExtensions.Contains(extension);
        }
        /// <summary>
        /// Compares the whole string, so a full path with a folder part differs from a bare
        /// file-name entry; callers that want a name match must pass the name alone.
        /// </summary>
        internal static bool IsKnownFileName(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return false;
            return KnownFileNames.Contains(path);
        }
        /// <summary>
        /// Two checks must both pass: the extension must be in PortableExtensions, and only then is
        /// the file opened. Among the header codes, only 1 and 2 count; 3, 4, the unknown-machine 0
        /// and the failure code -1 all give false.
        /// </summary>
        internal static bool IsPortableExecutable(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return false;
            string extension = Path.GetExtension(path);
            if (string.IsNullOrEmpty(extension) || !PortableExtensions.Contains(extension)) return false;
            int machineType = GetMachineTypeCode(path);
            return machineType == 1 || machineType == 2;
        }
        /// <summary>
        /// Tests the end of the raw string, case-insensitively, rather than the Path.GetExtension
        /// result. Unlike the Has* methods it has no blank check, so a null path throws
        /// NullReferenceException from EndsWith.
        /// </summary>
        internal static bool EndsWithCommonSuffix(string path)
        {
            if (path.EndsWith(StringDecoder.GetString106(), StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }
        /// <summary>
        /// Returns 1 to 4 for the four machine values listed below, 0 for a missing file, a file
        /// shorter than 64 bytes or any other machine value, and -1 for any exception.
        /// </summary>
        internal static int GetMachineTypeCode(string path)
        {
            if (!File.Exists(path)) return 0;
            try
            {
                using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    if (stream.Length < 64) return 0;
                    // The buffer is 4096 bytes whatever the file length; when Read returns fewer
                    // bytes, the rest of the buffer stays zero.
                    byte[] header = new byte[4096];
                    stream.Read(header, 0, 4096);
                    // Offset 60 (0x3C) of the DOS header holds the file offset of the PE
                    // signature, and the two-byte machine field follows the four signature bytes.
                    // For example, a stored offset of 0x80 makes the read use bytes 0x84 and 0x85.
                    // An offset that lies outside the 4096-byte buffer, or a negative one, makes
                    // BitConverter throw, and the catch below turns that into -1.
                    int peOffset = BitConverter.ToInt32(header, 60);
                    ushort machine = BitConverter.ToUInt16(header, peOffset + 4);
                    switch (machine)
                    {
                        case 0x014c: return 1; // x86
                        case 0x8664: return 2; // x64
                        case 0x01c0: return 3; // ARM
                        case 0xaa64: return 4; // ARM64
                        default: return 0;
                    }
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }
        /// <summary>
        /// Same set as the first step of IsPortableExecutable, but it never opens the file.
        /// </summary>
        internal static bool HasPortableExtension(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return false;
            string extension = Path.GetExtension(path);
            return !string.IsNullOrEmpty(extension) && PortableExtensions.Contains(extension);
        }
        /// <summary>
        /// Accepts a path that ends with the GetString106 text or has an executable extension. The
        /// suffix test runs first, so a null path throws there rather than reaching the blank check
        /// inside HasExecutableExtension.
        /// </summary>
        internal static bool IsSupportedFile(string path)
        {
            if (EndsWithCommonSuffix(path) || HasExecutableExtension(path)) return true;
            return false;
        }
        /// <summary>
        /// Looks only at the file name and asks whether it has at least three dotted parts, with
        /// the last in TrailingExtensions and the one before it in InnerExtensions.
        /// </summary>
        internal static bool IsVersionedAssemblyName(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return false;
            string fileName = Path.GetFileName(path);
            if (string.IsNullOrEmpty(fileName)) return false;
            while (fileName.Contains(StringDecoder.GetString752())) fileName = fileName.Replace(StringDecoder.GetString752(), StringDecoder.GetString32());
            // "lib.core.dll" splits into three parts, giving "dll" as the last part and "core" as
            // the inner one; "a.dll" gives two parts and returns false.
            string[] parts = fileName.Split('.');
            if (parts.Length < 3) return false;

            // Split drops the dots, so the GetString32 text is put back in front of each part
            // before the lookup.
            string lastExtension = StringDecoder.GetString32() + parts[parts.Length - 1];
            string innerExtension = StringDecoder.GetString32() + parts[parts.Length - 2];

            return TrailingExtensions.Contains(lastExtension) && InnerExtensions.Contains(innerExtension);
        }
        /// <summary>
        /// Returns the value with the largest absolute value, with ties going to the lower value.
        /// For the values 40, -70 and 70, -70 wins in either order, because 70 never replaces -70
        /// and -70 replaces 70. With no rows, or only zeros, the result is 0. Item1 holds a kind
        /// and Item2 the value.
        /// </summary>
        internal static int GetLargestMagnitudeValue(string table, string key, long pageId)
        {
            var ranges = SqlDataAccess.LoadPageRanges(table, key, pageId);
            int bestMagnitude = 0;
            int bestValue = 0;
            foreach (var range in ranges)
            {
                // Math.Abs throws OverflowException for int.MinValue, so such a value ends the
                // call with that exception.
                int magnitude = Math.Abs(range.Item2);
                int value = range.Item2;
                if (magnitude > bestMagnitude || (magnitude == bestMagnitude && value < bestValue)) { bestMagnitude = magnitude; bestValue = value; }
            }
            return bestValue;
        }
        /// <summary>
        /// Returns the value of the first row whose kind equals the argument, or 0 when none does,
        /// which cannot be told apart from a stored 0.
        /// </summary>
        internal static int LookupValueForKind(string table, string key, long pageId, int kind)
        {
            var ranges = SqlDataAccess.LoadPageRanges(table, key, pageId);
            foreach (var range in ranges)
            {
                if (range.Item1 == kind)
                    return range.Item2;
            }
            return 0;
        }
        /// <summary>
        /// Picks one value from up to three kinds of rows. A kind 0 value whose absolute value
        /// reaches UpperThreshold is returned at once, then the same test is made for kind 1.
        /// Otherwise, when a kind 2 row exists, the largest magnitude among the kinds present wins,
        /// with ties going to kind 1, then 0, then 2. Without kind 2, kind 1 is used, else kind 0.
        /// Rows of any other kind are ignored. Any exception, including one from loading, gives 0.
        /// </summary>
        internal static int ResolveBestValue(string table, string key, long pageId)
        {
            try
            {
                var ranges = SqlDataAccess.LoadPageRanges(table, key, pageId);
                if (!ranges.Any()) return 0;

                int result = 0;
                int threshold = UpperThreshold;

                // FirstOrDefault returns null when no row has the kind and otherwise takes the
                // first one, so later rows of the same kind are ignored.
                var kindZero = ranges.FirstOrDefault(r => r.Item1 == 0);
                if (kindZero != null)
                {
                    int magnitude = Math.Abs(kindZero.Item2);
                    result = kindZero.Item2;
                    // With the threshold at 90, a kind 0 value of -95 returns -95 here without
                    // kind 1 or 2 being looked at.
                    if (magnitude >= threshold) return result;
                }

                var kindOne = ranges.FirstOrDefault(r => r.Item1 == 1);
                if (kindOne != null)
                {
                    int magnitude = Math.Abs(kindOne.Item2);
                    result = kindOne.Item2;
                    // Values set into result here and above are only provisional, because every
                    // branch below assigns result again.
                    if (magnitude >= threshold) return result;
                }

                var kindTwo = ranges.FirstOrDefault(r => r.Item1 == 2);
                if (kindTwo != null)
                {
                    var candidates = new List<(int Magnitude, int Value, int Kind)>();
                    if (kindZero != null) candidates.Add((Math.Abs(kindZero.Item2), kindZero.Item2, 0));
                    if (kindOne != null) candidates.Add((Math.Abs(kindOne.Item2), kindOne.Item2, 1));
                    candidates.Add((Math.Abs(kindTwo.Item2), kindTwo.Item2, 2));

                    // For kind 0 = 50, kind 1 = -60 and kind 2 = 60, no early return applies, the
                    // largest magnitude is 60, and kind 1 and kind 2 tie. The ordering puts kind 1
                    // first, so -60 is returned.
                    int targetMagnitude = candidates.Max(c => c.Magnitude);
                    var ordered = candidates
                        .Where(c => c.Magnitude == targetMagnitude)
                        .OrderBy(c => c.Kind switch { 1 => 0, 0 => 1, 2 => 2, _ => 3 })
                        .ToList();
                    result = ordered.First().Value;
                }
                else if (kindOne != null)
                {
                    // Without kind 2, kind 1 wins even over a larger kind 0: kind 0 = 80 and kind
                    // 1 = 30 give 30.
                    result = kindOne.Item2;
                }
                else if (kindZero != null)
                {
                    result = kindZero.Item2;
                }
                return result;
            }
            catch (Exception)
            {
                return 0;
            }
        }
        /// <summary>
        /// Loads the rows through LoadRangesByKey and returns the value of the first row of the
        /// given kind.
        /// </summary>
        internal static int LookupValueByKey(string table, string key, int kind)
        {
            var ranges = SqlDataAccess.LoadRangesByKey(table, key);
            foreach (var range in ranges)
            {
                // This is the same first-match rule as LookupValueForKind, but the rows are loaded
                // by table and key only, without a page id.
                if (range.Item1 == kind)
                    return range.Item2;
            }
            // 0 is returned when no row has the kind, including when no rows load at all.
            return 0;
        }
    }
}
