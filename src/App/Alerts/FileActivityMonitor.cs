/*
 * Filters file and rename events from a FileActivityMonitor2 and raises FileOperationDetected with
 * a SignerEventArgs for each one that remains. Raw paths are first turned into drive-letter paths
 * through normalizedPathCache and two device maps. They are then checked against protectionLevel,
 * the config whitelist and ignore sets rebuilt from the config and ExecutableLists. Passing events
 * go to ThreatMonitor.RecordActivity before the short-window duplicate checks, so repeats still
 * count there even when they are not forwarded. ThreatMonitor alerts pass a per-process cooldown
 * and SignatureVerifier2.VerifyAsync before ThreatDetected is raised, and a timer trims the dedup,
 * cooldown and path caches.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.IO;
using System;
using App.Text;

namespace App.Alerts
{
    /// <summary>
    /// Owns its FileActivityMonitor2, ThreatMonitor and cleanup timer. Call Start after
    /// construction to begin receiving events, and call Dispose to release the timer and the file
    /// source.
    /// </summary>
    public class FileActivityMonitor : IDisposable
    {
        /// <summary>
        /// Source of FileEvent and FileRenameEvent. Start, Stop and Dispose pass straight through
        /// to it, and CleanupStaleEntries asks it to prune its own entries.
        /// </summary>
        private readonly FileActivityMonitor2 fileMonitor;
        /// <summary>
        /// Built with the current config and this instance. Its ThreatDetected alerts arrive in
        /// OnThreatDetected, and both handlers feed it, through RecordActivity, every event that
        /// survives their filters.
        /// </summary>
        private readonly ThreatMonitor threatMonitor;
        /// <summary>
        /// Not readonly because ApplyConfiguration swaps it. The whitelist check in the handlers
        /// and the three Rebuild methods read whichever object is current.
        /// </summary>
        private RansomGuard.RansomGuardConfig config;
        /// <summary>
        /// Captured once. Both handlers drop events whose process id matches it, so file activity
        /// caused by this process is neither forwarded nor recorded.
        /// </summary>
        private readonly int ownProcessId = Process.GetCurrentProcess().Id;
        
        /// <summary>
        /// Each handler reads this once into a local, so one event sees one level. Level 0 keeps
        /// only paths starting with GetString28. Level 2 skips the ignore lists, the extension
        /// checks and the 500 ms duplicate check. Any other value, including the default 1, applies
        /// every filter. The config whitelist and the 5 second write check apply at all levels.
        /// </summary>
        private volatile int protectionLevel = 1;

        /// <summary>
        /// Maps a raw event path to its resolved form, including paths that could not be resolved
        /// and were stored unchanged. It is cleared by RefreshDriveMappings, and by
        /// CleanupStaleEntries once it holds more than 1000 entries.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> normalizedPathCache = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Maps the device name that QueryDosDevice reports for each logical drive to that drive's
        /// root without a trailing separator, such as C: for C:\. ResolveDevicePath swaps a matched
        /// prefix for the drive root.
        /// </summary>
        private readonly Dictionary<string, string> dosDeviceMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Maps volume names from GetVolumeInformation that start with GetString34 to the drive
        /// root. ResolveDevicePath tries these before dosDeviceMap.
        /// </summary>
        private readonly Dictionary<string, string> volumeMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Guards both device maps. RefreshDriveMappings clears and refills them under it, and
        /// ResolveDevicePath reads them under it, so a lookup never sees a half-built map.
        /// </summary>
        private readonly object driveMapLock = new object();
        /// <summary>
        /// Limits background refreshes started by ResolveDevicePath to one per five minutes. The
        /// constructor's refresh leaves it at MinValue, so the first unresolved device path after
        /// startup schedules another refresh.
        /// </summary>
        private DateTime lastDriveMapRefresh = DateTime.MinValue;

        /// <summary>
        /// Guards recentEvents and recentWrites, which are plain dictionaries touched both from
        /// event threads and from the cleanup timer.
        /// </summary>
        private readonly object dedupLock = new object();
        /// <summary>
        /// The key is process id, operation and path joined with GetString31, and the value is the
        /// last time that event was let through. IsDuplicateEvent uses it with a 500 ms window.
        /// </summary>
        private readonly Dictionary<string, DateTime> recentEvents = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Maps a path to the last time a write to it was let through, whichever process wrote it.
        /// IsRecentWrite uses it with a 5 second window.
        /// </summary>
        private readonly Dictionary<string, DateTime> recentWrites = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Guards handledThreats across OnThreatDetected, CleanupStaleEntries and ForgetProcess.
        /// </summary>
        private readonly object handledThreatsLock = new object();
        /// <summary>
        /// Shared by OnThreatDetected and CleanupStaleEntries, so both expire cooldown entries at
        /// the same age.
        /// </summary>
        private static readonly TimeSpan ThreatCooldown = TimeSpan.FromMinutes(30);
        /// <summary>
        /// Maps the value from ScanReport.GetProcessId to the time of its first alert. While an entry
        /// is younger than ThreatCooldown, later alerts with the same value are dropped.
        /// </summary>
        private readonly Dictionary<int, DateTime> handledThreats = new Dictionary<int, DateTime>();
        /// <summary>
        /// First fires 30 seconds after construction and then every 5 minutes. Its callbacks run on
        /// thread-pool threads, at the same time as the event handlers.
        /// </summary>
        private System.Threading.Timer cleanupTimer;

        /// <summary>
        /// There is no range check: any value other than 0 or 2 behaves like the default 1. The
        /// field is volatile, so handlers pick up the change on their next event.
        /// </summary>
        public void SetProtectionLevel(int level)
        {
            protectionLevel = level;
        }

        /// <summary>
        /// Holds extensions from config.IgnoredExtensions in the form made by
        /// RebuildIgnoredExtensions. HasIgnoredExtension checks builtInIgnoredExtensions first and
        /// then this set.
        /// </summary>
        private readonly HashSet<string> ignoredExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Same form as ignoredExtensions, but filled from ExecutableLists.LolBinNamesPrimary, so
        /// it refills unchanged on every config change.
        /// </summary>
        private readonly HashSet<string> builtInIgnoredExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Lower-cased config directories, each ending in a backslash. IsInIgnoredDirectory and
        /// IsIgnoredPath match them as prefixes of lower-cased paths.
        /// </summary>
        private readonly HashSet<string> ignoredDirectories = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Built-in directories with one trailing GetString27 removed. IsIgnoredPath compares them
        /// for equality with a file's parent directory, not as prefixes.
        /// </summary>
        private readonly HashSet<string> builtInIgnoredDirectories = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Both process-path sets store entries through NormalizePath, and IsIgnoredProcess needs a
        /// whole-path, case-insensitive match.
        /// </summary>
        private readonly HashSet<string> builtInIgnoredProcessPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> ignoredProcessPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Absolute folders under the user profile and the public profile, filled once by
        /// InitializeUserDataFolders. ApplyConfiguration does not change them.
        /// </summary>
        private readonly HashSet<string> userDataFolders = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Caches the per-directory result of IsInUserDataFolder. It stops growing at 5000 entries;
        /// later directories are still checked, just not stored.
        /// </summary>
        private readonly ConcurrentDictionary<string, bool> userFolderCache = new ConcurrentDictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Raised from within the file and rename handlers, on the thread that delivered the event.
        /// An exception from a subscriber is swallowed by that handler's catch.
        /// </summary>
        public event EventHandler<SignerEventArgs> FileOperationDetected;

        /// <summary>
        /// Raised after SignatureVerifier2.VerifyAsync finishes or fails. It fires at most once per
        /// process id per cooldown, unless ForgetProcess clears that id first.
        /// </summary>
        public event EventHandler<ScanReport> ThreatDetected;
        /// <summary>
        /// A null config is replaced by a default one. The handlers are attached and the drive
        /// maps, ignore sets and user folders are built here, so all of them are filled before
        /// Start is called.
        /// </summary>
        public FileActivityMonitor(RansomGuard.RansomGuardConfig config)
        {
            this.config = config ?? new RansomGuard.RansomGuardConfig();
            fileMonitor = new FileActivityMonitor2(false);
            threatMonitor = new ThreatMonitor(this.config, this);
            threatMonitor.ThreatDetected += OnThreatDetected;
            fileMonitor.FileEvent += OnFileEvent;
            fileMonitor.FileRenameEvent += OnFileRenameEvent;
            this.RefreshDriveMappings();
            this.RebuildIgnoredExtensions();
            this.RebuildIgnoredDirectories();
            this.RebuildIgnoredProcessPaths();
            this.InitializeUserDataFolders();
            cleanupTimer = new System.Threading.Timer(OnCleanupTimer, null, TimeSpan.FromSeconds(30), TimeSpan.FromMinutes(5));
        }
        private void OnCleanupTimer(object state)
        {
            CleanupStaleEntries();
        }

        public void Start()
        {
            fileMonitor.Start();
        }

        /// <summary>
        /// Stops only the event source; the cleanup timer keeps running until Dispose.
        /// </summary>
        public void Stop()
        {
            fileMonitor.Stop();
        }

        /// <summary>
        /// Each disposal has its own try, so a failure in one does not skip the other. Stop is not
        /// called first.
        /// </summary>
        public void Dispose()
        {
            try { this.cleanupTimer?.Dispose(); } catch { }
            try { fileMonitor?.Dispose(); } catch { }
        }

        /// <summary>
        /// Appends one line holding a timestamp, the message and the exception text to a log file
        /// in a folder under CommonApplicationData, creating the folder if needed. Every failure is
        /// caught, so nothing is thrown back to the caller.
        /// </summary>
        private static void LogError(string message, Exception exception)
        {
            try
            {
                string logDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), StringDecoder.GetString3());
                Directory.CreateDirectory(logDirectory);
                string logFile = Path.Combine(logDirectory, StringDecoder.GetString4());
                string logLine = $"{DateTime.Now.ToString(StringDecoder.GetString5())}{StringDecoder.GetString6()}{message}{StringDecoder.GetString7()}{exception}{StringDecoder.GetString8()}";
                File.AppendAllText(logFile, logLine);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Dọn dẹp những món đồ cũ kĩ cáu bẩn.
        /// </summary>
        private void CleanupStaleEntries()
        {
            // All the steps share one catch, so an exception in an early step skips the later ones
            // until the next tick.
            try
            {
                threatMonitor.PruneStaleStates();
                fileMonitor.PruneStaleEntries();
                // Entries older than 60 seconds are far past both the 500 ms and the 5 second
                // windows, so removing them never changes a dedup result; it only bounds memory.
                DateTime cutoff = DateTime.UtcNow.AddSeconds(-60);
                lock (dedupLock)
                {
                    // Keys are gathered first because a Dictionary cannot be changed while it is
                    // being enumerated. The same list is cleared and reused for recentWrites.
                    List<string> staleKeys = new List<string>();
                    foreach (KeyValuePair<string, DateTime> entry in recentEvents)
                    {
                        if (entry.Value < cutoff)
                        {
                            staleKeys.Add(entry.Key);
                        }
                    }
                    foreach (string key in staleKeys)
                    {
                        recentEvents.Remove(key);
                    }
                    staleKeys.Clear();
                    foreach (KeyValuePair<string, DateTime> entry in recentWrites)
                    {
                        if (entry.Value < cutoff)
                        {
                            staleKeys.Add(entry.Key);
                        }
                    }
                    foreach (string key in staleKeys)
                    {
                        recentWrites.Remove(key);
                    }
                }
                lock (handledThreatsLock)
                {
                    DateTime threatCutoff = DateTime.UtcNow - ThreatCooldown;
                    // ToList takes a snapshot of the expired ids before any Remove call, for the
                    // same enumeration reason.
                    foreach (int processId in handledThreats.Where((KeyValuePair<int, DateTime> kv) => kv.Value < threatCutoff).Select((KeyValuePair<int, DateTime> kv) => kv.Key).ToList())
                    {
                        handledThreats.Remove(processId);
                    }
                }
                // The cache is cleared whole rather than trimmed; later events simply resolve
                // their paths again.
                if (normalizedPathCache.Count > 1000)
                {
                    normalizedPathCache.Clear();
                }
                MainForm.PruneProcessCache();
            }
            catch
            {
            }
        }

        #region Initialization
        /// <summary>
        /// Adds fixed subfolders of the user profile, named by GetString9 to GetString17, plus the
        /// first five of those names under the parent of CommonDocuments. Missing special folders
        /// are skipped, and an exception leaves the set partly filled.
        /// </summary>
        private void InitializeUserDataFolders()
        {
            try
            {
                string userProfile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                if (!string.IsNullOrEmpty(userProfile))
                {
                    userDataFolders.Add(Path.Combine(userProfile, StringDecoder.GetString9()));
                    userDataFolders.Add(Path.Combine(userProfile, StringDecoder.GetString10()));
                    userDataFolders.Add(Path.Combine(userProfile, StringDecoder.GetString11()));
                    userDataFolders.Add(Path.Combine(userProfile, StringDecoder.GetString12()));
                    userDataFolders.Add(Path.Combine(userProfile, StringDecoder.GetString13()));
                    userDataFolders.Add(Path.Combine(userProfile, StringDecoder.GetString14()));
                    userDataFolders.Add(Path.Combine(userProfile, StringDecoder.GetString15()));
                    userDataFolders.Add(Path.Combine(userProfile, StringDecoder.GetString16()));
                    userDataFolders.Add(Path.Combine(userProfile, StringDecoder.GetString17()));
                }
                string commonDocuments = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
                if (!string.IsNullOrEmpty(commonDocuments))
                {
                    // The public profile root is taken to be the parent of the common Documents
                    // folder.
                    string publicRoot = Path.GetDirectoryName(commonDocuments);
                    if (!string.IsNullOrEmpty(publicRoot))
                    {
                        userDataFolders.Add(Path.Combine(publicRoot, StringDecoder.GetString9()));
                        userDataFolders.Add(Path.Combine(publicRoot, StringDecoder.GetString10()));
                        userDataFolders.Add(Path.Combine(publicRoot, StringDecoder.GetString11()));
                        userDataFolders.Add(Path.Combine(publicRoot, StringDecoder.GetString12()));
                        userDataFolders.Add(Path.Combine(publicRoot, StringDecoder.GetString13()));
                    }
                }
            }
            catch
            {
            }
        }
        #endregion

        #region FileEvent Handling
        /// <summary>
        /// Hàm này xác định liệu một file event có nên bị bỏ qua (không coi là ransomware).
        /// </summary>
        private bool ShouldIgnoreEvent(string filePath, string operation, string processName, string processPath)
        {
            // The checks run in a fixed order and the first that applies wins. The GetString18 to
            // GetString21 operations are ignored outright. After that, a suspicious extension is
            // never ignored and a benign one always is. A blank path or operation returns false,
            // while any exception returns true.
            try
            {
                if (string.IsNullOrWhiteSpace(filePath) || string.IsNullOrWhiteSpace(operation))
                {
                    return false;
                }
                string extension = GetLowerExtension(filePath);
                string directory = System.IO.Path.GetDirectoryName(filePath);
                if (operation.Equals(StringDecoder.GetString18(), StringComparison.OrdinalIgnoreCase) || operation.Equals(StringDecoder.GetString19(), StringComparison.OrdinalIgnoreCase) || operation.Equals(StringDecoder.GetString20(), StringComparison.OrdinalIgnoreCase) || operation.Equals(StringDecoder.GetString21(), StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
                if (this.HasSuspiciousExtension(filePath))
                {
                    return false;
                }
                if (ExclusionLists.BenignExtensions.Contains(extension))
                {
                    return true;
                }
                // For the GetString22 to GetString25 operations, any one of these is enough to
                // ignore the event: a process name in TrustedProcessNames, a temporary extension,
                // or a user data folder.
                if (operation.Equals(StringDecoder.GetString22(), StringComparison.OrdinalIgnoreCase) || operation.Equals(StringDecoder.GetString23(), StringComparison.OrdinalIgnoreCase) || operation.Equals(StringDecoder.GetString24(), StringComparison.OrdinalIgnoreCase) || operation.Equals(StringDecoder.GetString25(), StringComparison.OrdinalIgnoreCase))
                {
                    if (this.IsTrustedProcess(processName))
                    {
                        return true;
                    }
                    if (ExclusionLists.TemporaryExtensions.Contains(extension))
                    {
                        return true;
                    }
                    if (this.IsInUserDataFolder(filePath))
                    {
                        return true;
                    }
                    return false;
                }
                // GetString26 is stricter. Unless the process name is in TrustedProcessNames, it
                // needs both a user data folder and a temporary extension, so a
                // temporary-extension file outside the user folders is kept.
                if (operation.Equals(StringDecoder.GetString26(), StringComparison.OrdinalIgnoreCase))
                {
                    if (this.IsTrustedProcess(processName))
                    {
                        return true;
                    }
                    if (this.IsInUserDataFolder(filePath) && ExclusionLists.TemporaryExtensions.Contains(extension))
                    {
                        return true;
                    }
                    return false;
                }
                // Any operation not named above is ignored.
                return true;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Works on the file's directory. When GetDirectoryName gives nothing, as for a root path,
        /// the path root is used if the string has a backslash; otherwise the whole string is used.
        /// Trailing backslashes are trimmed and GetString27 is appended before the prefix test.
        /// </summary>
        private bool IsInUserDataFolder(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return false;
            }
            string directory = System.IO.Path.GetDirectoryName(filePath);
            if (string.IsNullOrEmpty(directory))
            {
                if (filePath.Contains('\\'))
                {
                    directory = System.IO.Path.GetPathRoot(filePath);
                }
                else
                {
                    directory = filePath;
                }
            }
            if (string.IsNullOrEmpty(directory))
            {
                return false;
            }
            directory = directory.TrimEnd('\\') + StringDecoder.GetString27();
            bool cached;
            // All files in one directory share one cached answer, so the userDataFolders loop runs
            // about once per directory.
            if (this.userFolderCache.TryGetValue(directory, out cached))
            {
                return cached;
            }
            bool isUserFolder = false;
            foreach (string folder in this.userDataFolders)
            {
                // Any folder that prefixes the directory, ignoring case, gives true, so the order
                // of iteration does not affect the result.
                if (directory.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
                {
                    isUserFolder = true;
                    break;
                }
            }
            if (this.userFolderCache.Count < 5000)
            {
                this.userFolderCache[directory] = isUserFolder;
            }
            return isUserFolder;
        }

        /// <summary>
        /// Compares the lower-cased extension against ExclusionLists.SuspiciousExtensions. The
        /// extension includes its dot and is empty when the path has none.
        /// </summary>
        private bool HasSuspiciousExtension(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return false;
            }
            string extension = GetLowerExtension(filePath);
            return ExclusionLists.SuspiciousExtensions.Contains(extension);
        }

        /// <summary>
        /// Exact name lookup in ExclusionLists.SystemProcessNames; a null or empty name gives
        /// false.
        /// </summary>
        private bool IsSystemProcess(string processName)
        {
            if (string.IsNullOrEmpty(processName))
            {
                return false;
            }
            return ExclusionLists.SystemProcessNames.Contains(processName);
        }

        /// <summary>
        /// Exact name lookup in ExclusionLists.TrustedProcessNames. A null or empty name gives
        /// false, so an unnamed process never matches.
        /// </summary>
        private bool IsTrustedProcess(string processName)
        {
            if (string.IsNullOrEmpty(processName))
            {
                return false;
            }
            return ExclusionLists.TrustedProcessNames.Contains(processName);
        }

        /// <summary>
        /// Hàm này xử lý cảnh báo threat từ ThreatMonitor.
        /// </summary>
        private async void OnThreatDetected(object sender, ScanReport threat)
        {
            if (threat == null)
            {
                return;
            }
            // Expired entries are removed first, so an id whose cooldown has run out is treated as
            // new. Example: an alert at minute 0 is raised and one at minute 20 is dropped. One at
            // minute 31 finds the entry older than 30 minutes, removes it and is raised again.
            lock (handledThreatsLock)
            {
                DateTime now = DateTime.UtcNow;
                List<int> expired = null;
                foreach (KeyValuePair<int, DateTime> entry in handledThreats)
                {
                    if (now - entry.Value > ThreatCooldown)
                    {
                        if (expired == null)
                        {
                            expired = new List<int>();
                        }
                        expired.Add(entry.Key);
                    }
                }
                if (expired != null)
                {
                    foreach (int processId in expired)
                    {
                        handledThreats.Remove(processId);
                    }
                }
                if (handledThreats.ContainsKey(threat.GetProcessId()))
                {
                    return; // Process đã được xử lý gần đây
                }
                // The id is stamped before the await, so alerts for the same id that arrive while
                // verification runs are dropped. The lock is released before awaiting, because C#
                // forbids await inside lock.
                handledThreats[threat.GetProcessId()] = now;
            }

            try
            {
                // A verification failure is swallowed and the alert is still raised.
                // ConfigureAwait(false) means subscribers may run on a thread-pool thread and must
                // marshal to any UI themselves.
                await SignatureVerifier2.VerifyAsync(threat).ConfigureAwait(false);
            }
            catch
            {
                
            }
            ThreatDetected?.Invoke(this, threat);
        }
        private void OnFileEvent(object sender, ProcessActivityEventArgs args)
        {
            // When normalization returns null, the raw file path is used instead.
            string path = NormalizeDevicePath(args.GetFilePath()) ?? args.GetFilePath();
            // If the raw path is itself null, the first use of path below throws and the catch
            // drops the event.
            try
            {
                // Drops process ids 0 through 4, which cover the Windows idle and System
                // processes, and this process's own id.
                if (args.GetProcessId() <= 4 || args.GetProcessId() == this.ownProcessId)
                {
                    return;
                }
                // A colon at index 2 or later, beyond the drive-letter colon, marks a named stream
                // such as file.txt:extra, and such events are dropped. ResolveDevicePath also
                // returns these paths unchanged.
                if (path.IndexOf(':', 2) > 0)
                {
                    return;
                }
                int level = this.protectionLevel;
                // At level 0, only paths starting with GetString28 go further.
                if (level == 0 && !path.StartsWith(StringDecoder.GetString28(), StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
                // When the reported path is missing or has no backslash, such as a bare file name,
                // the image path cached in FileInfoCache for this id replaces it. This happens
                // only if the cached path has a backslash; otherwise the fallback string stays.
                string processPath = args.ProcessPath ?? StringDecoder.GetString29();
                if (string.IsNullOrWhiteSpace(processPath) || !processPath.Contains('\\'))
                {
                    string cachedPath = FileInfoCache.Get(args.GetProcessId())?.GetImagePath();
                    if (cachedPath != null && cachedPath.Contains('\\'))
                    {
                        processPath = cachedPath;
                    }
                }
                // The whitelist applies at every level, including 2, and is checked against the
                // possibly replaced process path.
                if (this.config.IsWhitelisted(processPath))
                {
                    return;
                }
                // Level 2 skips this whole block, so events from ignored processes and
                // directories, and files with ignored extensions, are still forwarded.
                if (level != 2)
                {
                    if (this.IsIgnoredProcess(processPath))
                    {
                        return;
                    }
                    // IsInIgnoredDirectory receives the process path, so this drops events from
                    // executables under a config directory. IsIgnoredPath below tests the file
                    // itself.
                    if (this.IsInIgnoredDirectory(processPath))
                    {
                        return;
                    }
                    if (this.IsIgnoredPath(path))
                    {
                        return;
                    }
                    // Files with no dot after the last separator are dropped. Example:
                    // C:\data\README and C:\a.b\file both fail, while C:\data\notes.txt passes.
                    if (!HasExtension(path.AsSpan()))
                    {
                        return;
                    }
                    if (this.HasIgnoredExtension(path.AsSpan()))
                    {
                        return;
                    }
                }
                // ProcessName is used as the process name. When it is null, the file name of
                // ProcessPath is used, and after that the fallback string.
                string nameCandidate = args.ProcessName;
                // Only a null ProcessName triggers the fallback; an empty or blank name is kept as
                // it is.
                if (nameCandidate == null)
                {
                    if (!string.IsNullOrWhiteSpace(args.ProcessPath))
                    {
                        nameCandidate = System.IO.Path.GetFileName(args.ProcessPath);
                    }
                    else
                    {
                        nameCandidate = StringDecoder.GetString29();
                    }
                    if (nameCandidate == null)
                    {
                        nameCandidate = StringDecoder.GetString29();
                    }
                }
                string processName = nameCandidate;
                // Recorded before the duplicate checks, so ThreatMonitor counts every repeat, even
                // the ones that are not forwarded.
                this.threatMonitor.RecordActivity(args.GetProcessId(), processName, processPath, path, args.GetOperation());
                // Only GetString18 and GetString19 count as writes. They use the per-path 5 second
                // check instead of the 500 ms per-process one.
                bool isWrite = args.GetOperation().Equals(StringDecoder.GetString18(), StringComparison.OrdinalIgnoreCase) || args.GetOperation().Equals(StringDecoder.GetString19(), StringComparison.OrdinalIgnoreCase);
                // Non-write events are deduplicated by process, operation and path, except at
                // level 2. Writes are deduplicated by path alone at every level, so when two
                // processes write the same file 2 seconds apart, only the first is forwarded.
                if (level != 2 && !isWrite && this.IsDuplicateEvent(args.GetProcessId(), args.GetOperation(), path))
                {
                    return;
                }
                if (isWrite && this.IsRecentWrite(path))
                {
                    return;
                }
                // The delegate is copied to a local, so a subscriber removed on another thread
                // cannot turn it null between the check and the call.
                EventHandler<SignerEventArgs> eventHandler = this.FileOperationDetected;
                if (eventHandler == null)
                {
                    return;
                }

                // Operation, process name and process path pass through PathNormalizer.Normalize;
                // the file path is set exactly as resolved above.
                SignerEventArgs eventArgs = new SignerEventArgs();
                eventArgs.SetFilePath(path);
                eventArgs.SetOperation(PathNormalizer.Normalize(args.GetOperation()));
                eventArgs.SetProcessId(args.GetProcessId());
                eventArgs.ProcessName = PathNormalizer.Normalize(processName);
                eventArgs.ProcessPath = PathNormalizer.Normalize(processPath);
                eventArgs.SetCheckedAt(DateTime.Now);
                // The extension is lower-cased and includes its dot, or is empty when the path has
                // none.
                eventArgs.SetExtension(System.IO.Path.GetExtension(path)?.ToLowerInvariant() ?? string.Empty);
                eventHandler(this, eventArgs);
            }
            catch
            {
            }
        }
        private void OnFileRenameEvent(object sender, ProcessEventArgs args)
        {
            // Same process id filter as OnFileEvent; here it runs outside the try, before any path
            // work.
            if (args.GetProcessId() <= 4 || args.GetProcessId() == this.ownProcessId)
            {
                return;
            }
            // GetNewPath carries the new path and GetOldPath the old one. Swapping them
            // would reverse the "old to new" text built below.
            string newPath = NormalizeDevicePath(args.GetNewPath());
            string oldPath = NormalizeDevicePath(args.GetOldPath());
            // A blank old or new path drops the event.
            if (string.IsNullOrWhiteSpace(newPath) || string.IsNullOrWhiteSpace(oldPath))
            {
                return;
            }
            int level = this.protectionLevel;
            // At level 0, both the old and the new path must start with GetString28.
            if (level == 0 && (!newPath.StartsWith(StringDecoder.GetString28(), StringComparison.OrdinalIgnoreCase) || !oldPath.StartsWith(StringDecoder.GetString28(), StringComparison.OrdinalIgnoreCase)))
            {
                return;
            }
            try
            {
                string processPath = args.ProcessPath ?? StringDecoder.GetString29();
                if (string.IsNullOrWhiteSpace(processPath) || !processPath.Contains('\\'))
                {
                    string cachedPath = FileInfoCache.Get(args.GetProcessId())?.GetImagePath();
                    if (cachedPath != null && cachedPath.Contains('\\'))
                    {
                        processPath = cachedPath;
                    }
                }
                if (this.config.IsWhitelisted(processPath))
                {
                    return;
                }
                if (level != 2)
                {
                    if (this.IsIgnoredProcess(processPath))
                    {
                        return;
                    }
                    if (this.IsInIgnoredDirectory(processPath))
                    {
                        return;
                    }
                    // The rename is dropped when either side lies in an ignored location.
                    if (this.IsIgnoredPath(newPath) || this.IsIgnoredPath(oldPath))
                    {
                        return;
                    }
                }
                // Here a null ProcessName goes straight to the fallback string; unlike
                // OnFileEvent, the file name of ProcessPath is not tried.
                string processName = args.ProcessName ?? StringDecoder.GetString29();
                // Outside level 2, a rename whose old and new names both carry a suspicious
                // extension is dropped before RecordActivity sees it. A rename from a normal
                // extension to a suspicious one, or back, goes on.
                if (level != 2 && this.HasSuspiciousExtension(newPath) && this.HasSuspiciousExtension(oldPath))
                {
                    return;
                }
                // Recorded under the GetString20 operation, with the new path only.
                this.threatMonitor.RecordActivity(args.GetProcessId(), processName, processPath, newPath, StringDecoder.GetString20());
                // The dedup key uses only the new path, and renames skip the write check entirely.
                if (level != 2 && this.IsDuplicateEvent(args.GetProcessId(), StringDecoder.GetString20(), newPath))
                {
                    return;
                }
                EventHandler<SignerEventArgs> eventHandler = this.FileOperationDetected;
                if (eventHandler == null)
                {
                    return;
                }

                SignerEventArgs eventArgs = new SignerEventArgs();
                // The single FilePath holds the old path, then GetString30, then the new path; the
                // extension comes from the new path.
                eventArgs.SetFilePath(oldPath + StringDecoder.GetString30() + newPath);
                eventArgs.SetOperation(PathNormalizer.Normalize(StringDecoder.GetString20()));
                eventArgs.SetProcessId(args.GetProcessId());
                eventArgs.ProcessName = PathNormalizer.Normalize(processName);
                eventArgs.ProcessPath = PathNormalizer.Normalize(processPath);
                eventArgs.SetCheckedAt(DateTime.Now);
                eventArgs.SetExtension(Path.GetExtension(newPath)?.ToLowerInvariant() ?? string.Empty);
                eventHandler(this, eventArgs);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns true only when the same key was let through less than 500 ms ago. A dropped
        /// event does not refresh the stamp, so a steady stream is thinned rather than silenced.
        /// Example: with events at 0, 300, 600, 900 and 1200 ms, the ones at 0, 600 and 1200 are
        /// forwarded.
        /// </summary>
        private bool IsDuplicateEvent(int processId, string operation, string path)
        {
            string key = $"{processId}{StringDecoder.GetString31()}{operation}{StringDecoder.GetString31()}{path}";
            DateTime now = DateTime.UtcNow;
            lock (this.dedupLock)
            {
                if (recentEvents.TryGetValue(key, out var lastSeen))
                {
                    if ((now - lastSeen).TotalMilliseconds < 500.0)
                    {
                        return true;
                    }
                    recentEvents[key] = now;
                    return false;
                }
                recentEvents[key] = now;
                return false;
            }
        }

        /// <summary>
        /// Same scheme as IsDuplicateEvent, but keyed on the path alone with a 5 second window.
        /// Example: a write at 0 s is forwarded and one at 3 s is dropped. One at 6 s is forwarded
        /// and restarts the window.
        /// </summary>
        private bool IsRecentWrite(string path)
        {
            DateTime now = DateTime.UtcNow;
            lock (this.dedupLock)
            {
                if (recentWrites.TryGetValue(path, out var lastSeen))
                {
                    if ((now - lastSeen).TotalSeconds < 5.0)
                    {
                        return true;
                    }
                    recentWrites[path] = now;
                    return false;
                }
                recentWrites[path] = now;
                return false;
            }
        }

        /// <summary>
        /// A null config is ignored. Only the three pairs of ignore sets are rebuilt; the user data
        /// folders, the drive maps and the cached path and folder results keep their contents.
        /// </summary>
        public void ApplyConfiguration(RansomGuard.RansomGuardConfig newConfig)
        {
            if (newConfig == null)
            {
                return;
            }
            this.config = newConfig;
            this.RebuildIgnoredExtensions();
            this.RebuildIgnoredDirectories();
            this.RebuildIgnoredProcessPaths();
        }

        /// <summary>
        /// Both sets are cleared and refilled, skipping blank entries. Each entry is trimmed, given
        /// the GetString32 prefix if it lacks it and lower-cased, so an entry written with or
        /// without the prefix, in any case, yields one value.
        /// </summary>
        public void RebuildIgnoredExtensions()
        {
            this.ignoredExtensions.Clear();
            this.builtInIgnoredExtensions.Clear();
            foreach (string entry in this.config.IgnoredExtensions)
            {
                if (!string.IsNullOrWhiteSpace(entry))
                {
                    string extension = entry.Trim();
                    if (!extension.StartsWith(StringDecoder.GetString32()))
                    {
                        extension = StringDecoder.GetString32() + extension;
                    }
                    extension = extension.ToLowerInvariant();
                    this.ignoredExtensions.Add(extension);
                }
            }
            foreach (string entry in ExecutableLists.LolBinNamesPrimary)
            {
                if (!string.IsNullOrWhiteSpace(entry))
                {
                    string extension = entry.Trim();
                    if (!extension.StartsWith(StringDecoder.GetString32()))
                    {
                        extension = StringDecoder.GetString32() + extension;
                    }
                    extension = extension.ToLowerInvariant();
                    this.builtInIgnoredExtensions.Add(extension);
                }
            }
        }

        /// <summary>
        /// Config entries are lower-cased, have GetString33 replaced with GetString27, and get a
        /// trailing GetString27 when the last character is not a backslash. This fits the
        /// lower-cased prefix test in IsIgnoredPath. Built-in entries keep their case and lose one
        /// trailing GetString27, which fits the case-insensitive parent comparison.
        /// </summary>
        public void RebuildIgnoredDirectories()
        {
            this.ignoredDirectories.Clear();
            this.builtInIgnoredDirectories.Clear();
            foreach (string entry in this.config.IgnoredDirectories)
            {
                if (!string.IsNullOrWhiteSpace(entry))
                {
                    string directory = entry.Trim().ToLowerInvariant().Replace(StringDecoder.GetString33(), StringDecoder.GetString27());
                    if (directory.Length > 0 && directory[directory.Length - 1] != '\\')
                    {
                        directory += StringDecoder.GetString27();
                    }
                    this.ignoredDirectories.Add(directory);
                }
            }
            foreach (string entry in ExecutableLists.LolBinNamesSecondary)
            {
                if (!string.IsNullOrWhiteSpace(entry))
                {
                    string directory = entry.Trim().Replace(StringDecoder.GetString33(), StringDecoder.GetString27());
                    if (directory.EndsWith(StringDecoder.GetString27()))
                    {
                        directory = directory.Substring(0, directory.Length - 1);
                    }
                    this.builtInIgnoredDirectories.Add(directory);
                }
            }
        }

        /// <summary>
        /// Entries are stored through NormalizePath, and entries that end up empty are skipped.
        /// Example: ' C:/Tools/app.exe/ ' is stored as C:\Tools\app.exe.
        /// </summary>
        public void RebuildIgnoredProcessPaths()
        {
            this.ignoredProcessPaths.Clear();
            this.builtInIgnoredProcessPaths.Clear();
            foreach (string entry in this.config.IgnoredProcessPaths)
            {
                if (!string.IsNullOrWhiteSpace(entry))
                {
                    string processPath = NormalizePath(entry);
                    if (processPath.Length > 0)
                    {
                        this.ignoredProcessPaths.Add(processPath);
                    }
                }
            }
            foreach (string entry in ExecutableLists.LolBinNamesTertiary)
            {
                if (!string.IsNullOrWhiteSpace(entry))
                {
                    string processPath = NormalizePath(entry);
                    if (processPath.Length > 0)
                    {
                        this.builtInIgnoredProcessPaths.Add(processPath);
                    }
                }
            }
        }

        /// <summary>
        /// Needs a separator with a dot after it, so a bare name with no separator returns false
        /// here even though HasExtension accepts it. Example: C:\logs\run.LOG yields .log, which is
        /// checked against the built-in set first.
        /// </summary>
        private bool HasIgnoredExtension(ReadOnlySpan<char> path)
        {
            int separatorIndex = path.LastIndexOfAny('\\', '/');
            int dotIndex = path.LastIndexOf('.');
            if (separatorIndex < 0)
            {
                return false;
            }
            if (dotIndex <= separatorIndex || dotIndex < 0)
            {
                return false;
            }
            string extension = path.Slice(dotIndex, path.Length - dotIndex).ToString().ToLowerInvariant();
            if (this.builtInIgnoredExtensions.Contains(extension))
            {
                return true;
            }
            return this.ignoredExtensions.Contains(extension);
        }

        /// <summary>
        /// Applies the prefix test to the lower-cased path, with trailing separators removed,
        /// against the config directories only; built-in directories are not consulted here.
        /// </summary>
        private bool IsInIgnoredDirectory(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return false;
            }
            string normalized = TrimTrailingSeparators(path.AsSpan()).ToString().ToLowerInvariant();
            foreach (string directory in this.ignoredDirectories)
            {
                if (normalized.StartsWith(directory, StringComparison.Ordinal))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs the config prefix test first. Then the parent directory, meaning everything before
        /// the last separator, is compared whole with each built-in directory. Example:
        /// C:\X\Y\f.txt has parent c:\x\y, which matches a built-in entry C:\X\Y because that
        /// comparison ignores case.
        /// </summary>
        private bool IsIgnoredPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return false;
            }
            string normalized = TrimTrailingSeparators(path.AsSpan()).ToString().ToLowerInvariant();
            foreach (string directory in this.ignoredDirectories)
            {
                if (normalized.StartsWith(directory, StringComparison.Ordinal))
                {
                    return true;
                }
            }
            int separatorIndex = normalized.LastIndexOfAny(new char[] { '\\', '/' });
            if (separatorIndex >= 0)
            {
                string parent = normalized.Substring(0, separatorIndex);
                foreach (string directory in this.builtInIgnoredDirectories)
                {
                    if (parent.Equals(directory, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The fallback string and blank paths are never ignored. The path goes through
        /// NormalizePath so it matches entries stored the same way, and only the exact executable
        /// matches, not files below it.
        /// </summary>
        private bool IsIgnoredProcess(string processPath)
        {
            if (string.IsNullOrWhiteSpace(processPath) || processPath.Equals(StringDecoder.GetString29(), StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            string normalized = NormalizePath(processPath);
            if (this.ignoredProcessPaths.Contains(normalized))
            {
                return true;
            }
            return this.builtInIgnoredProcessPaths.Contains(normalized);
        }

        /// <summary>
        /// True when a dot follows the last separator. Example: C:\a.b\file gives false, while
        /// file.txt with no separator gives true because the separator index is -1.
        /// </summary>
        private static bool HasExtension(ReadOnlySpan<char> path)
        {
            int separatorIndex = path.LastIndexOfAny('\\', '/');
            int dotIndex = path.LastIndexOf('.');
            return dotIndex > separatorIndex && dotIndex >= 0;
        }

        /// <summary>
        /// Trims, turns forward slashes into backslashes and strips trailing separators. A null
        /// path throws inside the try and yields empty, which the Rebuild callers skip.
        /// </summary>
        private static string NormalizePath(string path)
        {
            try
            {
                return TrimTrailingSeparators(path.Trim().Replace('/', '\\').AsSpan()).ToString();
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Follows the same dot-after-separator rule as HasExtension. Returns the lower-cased
        /// extension with its dot, or empty.
        /// </summary>
        private static string GetLowerExtension(string path)
        {
            ReadOnlySpan<char> span = path.AsSpan();
            int separatorIndex = span.LastIndexOfAny('\\', '/');
            int dotIndex = span.LastIndexOf('.');
            if (dotIndex <= separatorIndex || dotIndex < 0)
            {
                return string.Empty;
            }
            string extension = span.Slice(dotIndex, span.Length - dotIndex).ToString();
            return extension.ToLowerInvariant();
        }

        /// <summary>
        /// Removes every trailing backslash and slash: C:\ becomes C:, and a path made only of
        /// separators becomes empty. The slice refers to the original characters without copying
        /// them.
        /// </summary>
        private static ReadOnlySpan<char> TrimTrailingSeparators(ReadOnlySpan<char> path)
        {
            int length = path.Length;
            while (length > 0 && (path[length - 1] == '\\' || path[length - 1] == '/'))
            {
                length--;
            }
            return path.Slice(0, length);
        }

        /// <summary>
        /// Drops the cooldown entry, so the next alert for this id is raised at once, then lets
        /// ThreatMonitor prune its own state.
        /// </summary>
        public void ForgetProcess(int processId)
        {
            lock (handledThreatsLock)
            {
                handledThreats.Remove(processId);
            }
            threatMonitor.PruneStaleStates();
        }

        /// <summary>
        /// Rebuilds both device maps under driveMapLock, then clears normalizedPathCache. Each
        /// QueryDosDevice call runs on a task that is waited on for 5 seconds. On timeout that
        /// drive is skipped and the task is left running with its own buffer. The lock is held
        /// throughout, so device-path lookups in ResolveDevicePath wait for the whole refresh.
        /// </summary>
        private void RefreshDriveMappings()
        {
            try
            {
                lock (driveMapLock)
                {
                    dosDeviceMap.Clear();
                    volumeMap.Clear();
                    string[] drives = Environment.GetLogicalDrives();
                    foreach (string drive in drives)
                    {
                        string driveRoot = drive.TrimEnd(new char[] { '\\', '/' });
                        StringBuilder deviceBuffer = new StringBuilder(260);
                        // Errors for one drive are swallowed, so the remaining drives are still
                        // mapped.
                        try
                        {
                            int queryResult = 0;
                            Task task = Task.Run(() => { queryResult = (int)NativeMethods.QueryDosDevice(driveRoot, deviceBuffer, deviceBuffer.Capacity); });
                            bool completed = task.Wait(TimeSpan.FromSeconds(5.0));
                            if (!completed)
                            {
                                continue;
                            }
                            if (queryResult != 0)
                            {
                                string deviceName = deviceBuffer.ToString().TrimEnd(new char[] { '\0' });
                                dosDeviceMap[deviceName] = driveRoot;
                            }
                            continue;
                        }
                        catch
                        {
                        }
                    }

                    // The drive list is read again for the volume pass. GetVolumeInformation
                    // receives the root with GetString27 appended, and it runs without a timeout.
                    drives = Environment.GetLogicalDrives();
                    foreach (string drive in drives)
                    {
                        string driveRoot = drive.TrimEnd(new char[] { '\\', '/' });
                        StringBuilder volumeBuffer = new StringBuilder(260);
                        StringBuilder fileSystemBuffer = new StringBuilder(260);
                        uint serialNumber;
                        uint maxComponentLength;
                        uint fileSystemFlags;
                        if (NativeMethods.GetVolumeInformation(driveRoot + StringDecoder.GetString27(), volumeBuffer, volumeBuffer.Capacity, out serialNumber, out maxComponentLength, out fileSystemFlags, fileSystemBuffer, fileSystemBuffer.Capacity))
                        {
                            string volumeName = volumeBuffer.ToString().TrimEnd(new char[] { '\0' });
                            // Only names starting with GetString34 are mapped; all others stay out
                            // of volumeMap.
                            if (volumeName.StartsWith(StringDecoder.GetString34(), StringComparison.OrdinalIgnoreCase))
                            {
                                volumeMap[volumeName] = driveRoot;
                            }
                        }
                    }
                }
                // Paths cached while a device was unknown are resolved again with the new maps.
                normalizedPathCache.Clear();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Blank input returns null, which the callers treat differently: OnFileEvent falls back to
        /// the raw path, while OnFileRenameEvent drops the event. Otherwise the result comes from
        /// the cache. Under a race, ResolveDevicePath may run more than once for a path, but only
        /// one result is kept.
        /// </summary>
        private string NormalizeDevicePath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return null;
            }
            return normalizedPathCache.GetOrAdd(path, ResolveDevicePath);
        }

        /// <summary>
        /// Chooses a case by the shape of the path: a drive-letter path, one starting with
        /// GetString35, one starting with GetString36, or anything else, which is looked up in the
        /// device maps. Any exception returns the input unchanged.
        /// </summary>
        private string ResolveDevicePath(string path)
        {
            try
            {
                ReadOnlySpan<char> span = path.AsSpan();
                bool isDrivePath = span.Length >= 3 && span[1] == ':' && (span[2] == '\\' || span[2] == '/');
                bool isUncPath = span.StartsWith(StringDecoder.GetString35().AsSpan(), StringComparison.OrdinalIgnoreCase);
                if (isDrivePath)
                {
                    // A second colon marks a named stream; such paths are returned untouched
                    // instead of going through GetFullPath.
                    if (path.IndexOf(':', 2) > 0)
                    {
                        return path;
                    }
                    try
                    {
                        // GetFullPath collapses . and .. segments, so C:\a\..\b.txt becomes
                        // C:\b.txt.
                        return System.IO.Path.GetFullPath(path);
                    }
                    catch
                    {
                        return path;
                    }
                }
                else
                {
                    if (isUncPath)
                    {
                        string[] parts = path.Split('\\');
                        // The path is expanded only when its third and fourth backslash-separated
                        // parts are non-blank; otherwise it is returned as given.
                        if (parts.Length >= 4 && !string.IsNullOrWhiteSpace(parts[2]) && !string.IsNullOrWhiteSpace(parts[3]))
                        {
                            try
                            {
                                return System.IO.Path.GetFullPath(path);
                            }
                            catch
                            {
                                return path;
                            }
                        }
                        return path;
                    }
                    else
                    {
                        if (span.StartsWith(StringDecoder.GetString36().AsSpan(), StringComparison.OrdinalIgnoreCase))
                        {
                            // The first four characters are cut off and the rest is returned as it
                            // is.
                            return path.Substring(4);
                        }
                        // volumeMap is tried before dosDeviceMap, and the first key that prefixes
                        // the path, ignoring case, wins. Example: if device name K maps to C:,
                        // then K\Users\f.txt becomes C:\Users\f.txt.
                        lock (driveMapLock)
                        {
                            foreach (KeyValuePair<string, string> kvp in volumeMap)
                            {
                                if (span.StartsWith(kvp.Key.AsSpan(), StringComparison.OrdinalIgnoreCase))
                                {
                                    string remainder = path.Substring(kvp.Key.Length);
                                    return kvp.Value + remainder;
                                }
                            }
                            foreach (KeyValuePair<string, string> kvp in dosDeviceMap)
                            {
                                if (span.StartsWith(kvp.Key.AsSpan(), StringComparison.OrdinalIgnoreCase))
                                {
                                    string remainder = path.Substring(kvp.Key.Length);
                                    return kvp.Value + remainder;
                                }
                            }
                        }
                        // When no map matched, a background refresh starts at most once per five
                        // minutes, and the raw path is returned for now.
                        if (DateTime.UtcNow - lastDriveMapRefresh > TimeSpan.FromMinutes(5.0))
                        {
                            lastDriveMapRefresh = DateTime.UtcNow;
                            Task.Run(new Action(RefreshDriveMappings));
                        }
                        return path;
                    }
                }
            }
            catch
            {
                return path;
            }
        }

        /// <summary>
        /// Tính toán Shannon Entropy của file để phát hiện mã hóa.
        /// Đọc 3 đoạn phân bố đều (Head, Mid, Tail) và dùng Stack allocation.
        /// </summary>
        public double CalculateEntropy(string filePath)
        {
            // Returns Shannon entropy in bits per byte, from 0 when every sampled byte is equal up
            // to 8 when all 256 values appear equally often. A missing or empty file, or any
            // error, gives 0.
            try
            {
                // Kiểm tra file tồn tại
                if (!System.IO.File.Exists(filePath))
                    return 0;

                // Mở file với ReadWrite để tránh lock
                using (var stream = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                {
                    long length = stream.Length;
                    if (length <= 0)
                        return 0;

                    // Nếu file nhỏ hơn 4KB, đọc toàn bộ
                    if (length <= 4096)
                    {
                        byte[] smallData = new byte[length];
                        // Read may return fewer bytes than asked, so only the n bytes actually
                        // read are counted.
                        int n = stream.Read(smallData, 0, smallData.Length);
                        if (n <= 0) return 0;
                        return CalculateShannon(smallData, n);
                    }

                    // Thu thập mẫu đa điểm (Head, Mid, Tail) để tránh bỏ sót mã hóa một phần
                    byte[] buffer = new byte[24576]; // 3 * 8192
                    // offset grows by each read's count, so the three samples sit back to back and
                    // the total is what was really read.
                    int offset = 0;
                    
                    // Đoạn đầu
                    stream.Position = 0;
                    offset += stream.Read(buffer, offset, 8192);

                    // Đoạn giữa
                    long midPos = Math.Max(0, length / 2 - 4096);
                    // The middle sample starts 4096 bytes before the midpoint. Example: a
                    // 10000-byte file is sampled at offsets 0, 904 and 1808, each 8192 bytes long,
                    // so in files under 24 KB some bytes are counted more than once.
                    stream.Position = midPos;
                    offset += stream.Read(buffer, offset, 8192);

                    // Đoạn cuối
                    long tailPos = Math.Max(0, length - 8192);
                    stream.Position = tailPos;
                    offset += stream.Read(buffer, offset, 8192);

                    if (offset <= 0) return 0;

                    return CalculateShannon(buffer, offset);
                }
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// length must be between 1 and data.Length; both callers check that it is positive.
        /// Example: eight equal bytes give 0, data split evenly between two byte values gives 1.0,
        /// and all 256 values equally often give 8.0.
        /// </summary>
        private static double CalculateShannon(byte[] data, int length)
        {
            // Tối ưu hóa bộ nhớ bằng Stack
            Span<int> counts = stackalloc int[256];
            for (int i = 0; i < length; i++)
            {
                // A byte is always 0 to 255, so it indexes counts directly, and stackalloc memory
                // starts zeroed.
                counts[data[i]]++;
            }

            // Tính Shannon Entropy
            double entropy = 0;
            double total = length;

            for (int i = 0; i < 256; i++)
            {
                // Values that never occur are skipped, since log2 of 0 is undefined.
                if (counts[i] == 0) continue;
                
                double p = counts[i] / total;
                // Công thức Shannon Entropy: -sum(p * log2(p))
                entropy -= p * Math.Log(p, 2);
            }

            return entropy;
        }
        #endregion
    }
}
