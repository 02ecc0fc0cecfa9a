using System.Collections;
using System.Reflection;
using System.Threading.Channels;
using App.Alerts;
using RansomGuard;
using Xunit;

namespace Security.Tests
{
    public class MonitorTests
    {
        /// <summary>
        /// The id differs from this process and is above the low ids that are dropped, so events
        /// sent with it pass those two filters.
        /// </summary>
        private const int OtherProcess = 31337;

        [Fact]
        public void EntropySeparatesAUniformFileFromARandomOne()
        {
            string uniform = Path.GetTempFileName(), random = Path.GetTempFileName();
            File.WriteAllBytes(uniform, Enumerable.Repeat((byte)'A', 50000).ToArray());
            var bytes = new byte[50000];
            // A fixed seed keeps the random content the same on every run, which keeps the entropy
            // range check stable.
            new Random(7).NextBytes(bytes);
            File.WriteAllBytes(random, bytes);
            using var monitor = new FileActivityMonitor(new RansomGuardConfig());
            // With every byte the same, one symbol has probability 1, so the entropy is -1·log2(1)
            // = 0.
            Assert.Equal(0, monitor.CalculateEntropy(uniform));
            // Head, middle and tail are sampled from a large file, and random bytes come close to 8 bits.
            Assert.InRange(monitor.CalculateEntropy(random), 7.9, 8.0);
            // A file that does not exist gives 0 instead of throwing.
            Assert.Equal(0, monitor.CalculateEntropy(uniform + ".missing"));
        }

        [Fact]
        public void IgnoreAndWhitelistRulesReachTheMonitorThroughApplyConfiguration()
        {
            using var monitor = new FileActivityMonitor(new RansomGuardConfig());
            var seen = new List<string>();
            monitor.FileOperationDetected += (_, e) => seen.Add(e.GetFilePath());
            // Path.GetFileName splits on '\\' only on Windows, so the name taken from this mixed
            // path depends on the platform; the rules are matched against the path as written
            // here.
            const string tool = "/opt/my tools\\tool.exe";

            // Before any configuration is applied, both files are reported.
            Raise(monitor, tool, "/data\\ignored\\a.docx");
            Raise(monitor, tool, "/data\\kept\\b.docx");
            Assert.Equal(new[] { "/data\\ignored\\a.docx", "/data\\kept\\b.docx" }, seen);

            var config = new RansomGuardConfig();
            config.IgnoredDirectories.Add("/data\\ignored\\");
            // Only the applied copy counts: after this call the ignored folder is dropped, so the
            // count stays at 3.
            monitor.ApplyConfiguration(config);
            Raise(monitor, tool, "/data\\ignored\\c.docx");
            Raise(monitor, tool, "/data\\kept\\d.docx");
            Assert.Equal("/data\\kept\\d.docx", seen.Last());
            Assert.Equal(3, seen.Count);

            // The same config object is changed and applied again; the test relies on this second
            // call, not on the monitor noticing the change.
            config.WhitelistedProcesses.Add(tool);
            monitor.ApplyConfiguration(config);
            Raise(monitor, tool, "/data\\kept\\e.docx");
            // A whitelisted process is dropped even for a file outside the ignored folder.
            Assert.Equal(3, seen.Count);
        }

        [Fact]
        public void EventsOfThisProcessAndOfLowIdsAreNeverReported()
        {
            using var monitor = new FileActivityMonitor(new RansomGuardConfig());
            int count = 0;
            monitor.FileOperationDetected += (_, _) => count++;
            // The monitor's own process is filtered so its own writes are never reported.
            Raise(monitor, "/opt/x\\y.exe", "/data\\a.docx", System.Diagnostics.Process.GetCurrentProcess().Id);
            Raise(monitor, "/opt/x\\y.exe", "/data\\b.docx", 4);
            // A file without an extension is not reported, even from another process.
            Raise(monitor, "/opt/x\\y.exe", "/data\\no-extension");
            Assert.Equal(0, count);
        }

        [Fact]
        public void AProcessWhoseParentCannotBeResolvedIsTrackedButNeverRaisesAThreat()
        {
            // Both settings are at their strictest, so the lack of a threat cannot come from
            // lenient thresholds.
            var config = new RansomGuardConfig { DetectionPosture = DetectionPosture.Aggressive, WiperSensitivity = WiperSensitivity.Aggressive };
            using var monitor = new FileActivityMonitor(config);
            var threatMonitor = new ThreatMonitor(config, monitor);
            int threats = 0;
            threatMonitor.ThreatDetected += (_, _) => threats++;
            // 400 closes is ten times the 40 that raise the wiper alert once a parent id is set.
            for (int i = 0; i < 400; i++)
            {
                threatMonitor.RecordActivity(OtherProcess, "wiper.exe", "/opt/wiper.exe", $"/data/file{i}.docx", "ObjectClose");
            }
            Assert.Equal(0, threats);
            // A process without a usable image path is not even stored, unless the info cache knows its path.
            threatMonitor.RecordActivity(OtherProcess + 1, "ghost.exe", "", "/data/x.docx", "ObjectClose");
            Assert.Equal(0, threats);
            var records = Private.Get<Dictionary<int, FileRecord>>(threatMonitor, "_records");
            Assert.False(records.ContainsKey(OtherProcess + 1));
            // FileInfoCache.Current is shared by the whole test process, so this entry stays
            // visible to later tests; test parallelization is turned off for that kind of shared
            // state.
            FileInfoCache.Current.Update(OtherProcess + 2, "/opt/known\\tool.exe", "tool.exe");
            // The empty image path is filled in from the cache entry added above.
            threatMonitor.RecordActivity(OtherProcess + 2, "tool.exe", "", "/data/x.docx", "ObjectClose");
            Assert.Equal("/opt/known\\tool.exe", records[OtherProcess + 2].ImagePath);
        }

        [Fact]
        public void ABurstOfClosesOnDocumentsRaisesTheWiperAlert()
        {
            var config = new RansomGuardConfig();
            using var monitor = new FileActivityMonitor(config);
            var threatMonitor = new ThreatMonitor(config, monitor);
            var reports = new List<ScanReport>();
            threatMonitor.ThreatDetected += (_, report) => reports.Add(report);
            // The first close creates the record, so its parent id can be set before the burst.
            threatMonitor.RecordActivity(OtherProcess, "wiper.exe", "/opt/wiper.exe", "/data/file0.docx", "ObjectClose");
            // On Windows ntdll reports the parent; here the code cannot resolve it.
            Private.Get<Dictionary<int, FileRecord>>(threatMonitor, "_records")[OtherProcess].ParentId = 1;
            // With the first close, this makes 40 closes inside the one-second burst window.
            for (int i = 1; i < 40; i++)
            {
                threatMonitor.RecordActivity(OtherProcess, "wiper.exe", "/opt/wiper.exe", $"/data/file{i}.docx", "ObjectClose");
            }
            // One report is expected for the whole burst, not one per close past the threshold.
            ScanReport threat = Assert.Single(reports);
            Assert.Equal(OtherProcess, threat.GetProcessId());
            // Only the start of the line is fixed; details follow it.
            Assert.Contains(threat.Errors, line => line.StartsWith("WIPER DETECTED: Wiper command sequence"));

            // Once the one-second burst window has passed, a further close meets only the tier-1
            // thresholds, and the tier stays where the burst put it.
            Thread.Sleep(1100);
            threatMonitor.RecordActivity(OtherProcess, "wiper.exe", "/opt/wiper.exe", "/data/file40.docx", "ObjectClose");
            // The stats values are read through the non-generic IDictionary and reflection because
            // their type is not visible here.
            object stats = ((IDictionary)Private.Get<object>(threatMonitor, "_wiperStats"))[OtherProcess];
            // The tier is compared by name, so the test does not depend on the enum type.
            Assert.Equal("Tier2", stats.GetType().GetField("Tier").GetValue(stats).ToString());
        }

        [Fact]
        public void AfterStopAStartedMonitorRaisesFileEventsAgain()
        {
            using var monitor = new FileActivityMonitor2();
            var seen = new List<string>();
            monitor.FileEvent += (_, e) => seen.Add(e.GetFilePath());
            // Stopping before starting checks that a stop does not leave the event pump unable to
            // run again.
            monitor.Stop();
            // Kernel tracing is missing here, so Start throws once the pump runs again.
            Record.Exception(() => monitor.Start());
            // The event is written straight into the channel the pump reads from.
            Private.Get<Channel<ProcessActivityEventArgs>>(monitor, "_fileEvents").Writer.TryWrite(FileEvent(OtherProcess, "/opt/x\\y.exe", "/data\\a.docx"));
            // The pump delivers on another thread, so the test waits up to five seconds instead of
            // asserting at once.
            Assert.True(SpinWait.SpinUntil(() => seen.Count == 1, 5000));
        }

        [Fact]
        public void SuspendingATreeEndsWhenParentIdsFormACycle()
        {
            // Each id is the other's child, so a walk that does not remember visited ids would
            // never end.
            var childMap = new Dictionary<int, List<int>> { [900001] = new() { 900002 }, [900002] = new() { 900001 } };
            var suspended = new HashSet<int>();
            MethodInfo walk = typeof(ProcessTreeTools).GetMethod("SuspendDescendants", BindingFlags.NonPublic | BindingFlags.Static);
            // The walk runs on a task with a five-second limit, so an endless loop fails the test
            // instead of hanging it.
            Assert.True(Task.Run(() => walk.Invoke(null, new object[] { 900001, childMap, suspended })).Wait(5000));
            // Both ids are suspended, each exactly once.
            Assert.True(suspended.SetEquals(new[] { 900001, 900002 }));
        }

        private static void Raise(FileActivityMonitor monitor, string processPath, string filePath, int processId = OtherProcess)
        {
            // The private handler is called directly with a null sender, so events are fed in
            // without kernel tracing.
            Private.Call(monitor, "OnFileEvent", null, FileEvent(processId, processPath, filePath));
        }

        /// <summary>A write event as FileActivityMonitor2 builds it from a kernel callback.</summary>
        internal static ProcessActivityEventArgs FileEvent(int processId, string processPath, string filePath)
        {
            var args = new ProcessActivityEventArgs { ProcessPath = processPath, ProcessName = Path.GetFileName(processPath) };
            args.SetProcessId(processId);
            args.SetFilePath(filePath);
            args.SetOperation("Write");
            return args;
        }
    }
}
