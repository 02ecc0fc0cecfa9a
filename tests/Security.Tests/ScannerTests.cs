using System.Reflection.PortableExecutable;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using App.Alerts;
using Xunit;

namespace Security.Tests
{
    public class ScannerTests
    {
        /// <summary>
        /// The application's main assembly serves as the executable image; the next line uses a
        /// library assembly as the DLL.
        /// </summary>
        private static readonly string Exe = typeof(MainForm).Assembly.Location;
        private static readonly string Dll = typeof(Features.PeFile).Assembly.Location;

        [Fact]
        public void DllCheckerAcceptsAnExecutableAndRejectsADllAndANonPeFile()
        {
            string text = Path.GetTempFileName();
            File.WriteAllText(text, new string('x', 500));
            // Despite the checker's name, the executable is accepted and the DLL is rejected.
            Assert.True(DllChecker.IsSupportedDllFile(Exe));
            Assert.False(DllChecker.IsSupportedDllFile(Dll));
            Assert.False(DllChecker.IsSupportedDllFile(text));
            // A missing file returns false instead of throwing.
            Assert.False(DllChecker.IsSupportedDllFile(text + ".missing"));
            // A DOS header whose PE header offset is negative.
            byte[] header = new byte[64];
            header[0] = (byte)'M';
            header[1] = (byte)'Z';
            // Offset 0x3C is the DOS header field that holds the offset of the PE header.
            BitConverter.GetBytes(-8).CopyTo(header, 0x3C);
            File.WriteAllBytes(text, header);
            Assert.False(DllChecker.IsSupportedDllFile(text));
        }

        /// <summary>
        /// Declared only so this assembly's metadata holds a P/Invoke to that entry point; it is
        /// never called.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "CreateRemoteThread")]
        private static extern IntPtr Harmless();

        [Fact]
        public void APInvokeIsListedByItsLibraryAndEntryPointWhateverItsManagedName()
        {
            // The name is built from the library and the entry point, not from the managed method
            // name.
            Assert.Contains(AssemblyScanner.CollectReferencedNames(typeof(ScannerTests).Assembly.Location), name => name.EndsWith("kernel32.dll!CreateRemoteThread"));
        }

        [Fact]
        public void FeatureExtractorFillsHeaderSectionAndImportFeatures()
        {
            // The headers read here by PEReader are the reference values for the extractor's
            // fields.
            using var reader = new PEReader(File.OpenRead(Exe));
            PEHeaders headers = reader.PEHeaders;
            var extractor = new PeFeatureExtractor(Exe, "key", new FileInfo(Exe).Length, 1, 1, 1);

            // A PE32 optional header is expected for this image.
            Assert.True(Private.Get<bool>(extractor, "Is32Bit"));
            Assert.Equal((ushort)headers.CoffHeader.NumberOfSections, Private.Get<ushort>(extractor, "S_Header_NumberOfSections"));
            Assert.Equal((uint)headers.PEHeader.AddressOfEntryPoint, Private.Get<uint>(extractor, "S_OH_ep"));
            Assert.Equal((uint)headers.SectionHeaders[0].SizeOfRawData, Private.Get<uint>(extractor, "Sec1_SizeOfRawData"));
            // 72 bytes is the size of the CLI header that a managed image's data directory points
            // to.
            Assert.Equal(72u, Private.Get<uint>(extractor, "S_OH_CLRRuntimeHeader_Size"));
            Assert.InRange(Private.Get<float>(extractor, "Sec1_Entropy"), 3f, 8f);
            // A managed executable imports only mscoree's _CorExeMain. The weighted API table after
            // the import hash is keyed by hidden names, whose blank lengths repeat every 40
            // accessors, so its keys collide, the analysis stops there and the report is not built.
            string impHash = string.Concat(MD5.Create().ComputeHash(Encoding.ASCII.GetBytes("mscoree._corexemain")).Select(b => b.ToString("x2")));
            Assert.Equal(impHash, Private.Get<string>(extractor, "ImpHash"));
            Assert.Contains("mscoree.dll", Private.Get<List<string>>(extractor, "AllImportPaths"));
            extractor.Dispose();

            // A copy cut short inside its last section still has its strings read.
            string truncated = Path.GetTempFileName();
            byte[] bytes = File.ReadAllBytes(Exe);
            // The copy ends 16 bytes into the raw data of the last section.
            File.WriteAllBytes(truncated, bytes.Take(headers.SectionHeaders.Last().PointerToRawData + 16).ToArray());
            // The full original length is passed, not the length of the shortened file.
            var cut = new PeFeatureExtractor(truncated, "key", bytes.Length, 1, 1, 1);
            Assert.Contains("mscoree.dll", Private.Get<List<string>>(cut, "AllImportPaths"));
        }

        [Fact]
        public void FeatureExtractorLeavesNoFeaturesForANonPeFile()
        {
            string text = Path.GetTempFileName();
            File.WriteAllText(text, new string('x', 500));
            // A line is added to another extractor's report, so the check below shows a new
            // extractor does not start with it.
            new PeFeatureExtractor(Exe, "key", 1, 1, 1, 1).GetReport().Add("report of an earlier file");
            var extractor = new PeFeatureExtractor(text, "key", 500, 1, 1, 1);
            Assert.Empty(extractor.GetReport());
            // A non-PE file leaves the header fields at zero and the import hash empty.
            Assert.Equal(0, Private.Get<ushort>(extractor, "S_Header_NumberOfSections"));
            Assert.Equal(string.Empty, Private.Get<string>(extractor, "ImpHash"));
        }

        [Fact]
        public void TokenEstimateAndDelayFollowTheirRules()
        {
            // 100 characters give 26, and null gives -1 instead of throwing.
            Assert.Equal(26, Scanner.EstimateTokens(new string('a', 100)));
            Assert.Equal(-1, Scanner.EstimateTokens(null));
            // These cases fix the delays returned for each set of arguments; (9, 1, 1) gives no
            // delay at all.
            Assert.Equal(750, Scanner.GetDelayMs(0, 1, 0));
            Assert.Equal(2400, Scanner.GetDelayMs(0, 1, 2));
            Assert.Equal(1900, Scanner.GetDelayMs(0, 5, 0));
            Assert.Equal(750, Scanner.GetDelayMs(1, 2, 2));
            Assert.Equal(670, Scanner.GetDelayMs(2, 3, 2));
            Assert.Equal(0, Scanner.GetDelayMs(9, 1, 1));
        }

        [Fact]
        public void EngineOutputWithoutAVerdictScoresZero()
        {
            // Without a verdict, the score is 0 and the other fields are DBNull.Value, so they can
            // be stored as database nulls.
            var (_, score, threat, signature) = Scanner.ParseEngineOutput("nothing-to-see");
            Assert.Equal(0, score);
            Assert.Equal(DBNull.Value, threat);
            Assert.Equal(DBNull.Value, signature);
        }

        [Fact]
        public async Task AScanBelowTheNeutralThresholdRunsNoEngine()
        {
            var messages = new List<string>();
            // A score of 0 against a threshold of 70 ends before any engine runs: method -1, stage
            // -2500, and one message.
            var (result, method) = await Scanner.ScanAsync(0, Exe, "key", "lookup", "details", new FileInfo(Exe).Length, "label", 70, messages.Add);
            Assert.Equal(-1, method);
            Assert.Equal(-2500, result.Stage);
            Assert.False(result.IsDetected);
            Assert.Single(messages);
        }

        [Fact]
        public void SectionStringsAreCollectedOnceInBothEncodings()
        {
            // "hello world" appears twice, "abc" is short, and "wide text" is encoded only as
            // UTF-16.
            byte[] data = Encoding.ASCII.GetBytes("\0\0hello world\0abc\0hello world\0").Concat(Encoding.Unicode.GetBytes("\0wide text\0")).ToArray();
            var found = new List<string>();
            var seen = new HashSet<string>();
            AssemblyNameFilter.CollectAsciiStrings(data, found, seen);
            AssemblyNameFilter.CollectUnicodeStrings(data, found, seen);
            // Strings are kept in the order they were found.
            Assert.Equal("hello world", found[0]);
            Assert.Single(found, "hello world");
            // The three-character string is below the minimum length that is collected.
            Assert.DoesNotContain("abc", found);
            Assert.Contains(found, s => s.Contains("wide text"));
        }
    }
}
