/*
 * Watches process and file activity through a kernel trace session and republishes it as FileEvent
 * and FileRenameEvent notifications. Kernel callbacks run on the session's processing task. Each
 * one maps its record to the issuing process through ResolveProcess and queues an argument object
 * into one of two bounded channels. A separate pump task drains those channels and raises the
 * public events, so subscribers never run on the trace thread. Renames are paired in two steps: a
 * rename record is parked in _pendingRenames and completed by the next read, write or create on
 * the same process and file object. Start opens the session, Stop tears it down and may be
 * followed by another Start, and PruneStaleEntries drops aged cache and rename entries when
 * called.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using App.Text;
using Microsoft.Diagnostics.Tracing.Parsers;
using Microsoft.Diagnostics.Tracing.Parsers.Kernel;
using Microsoft.Diagnostics.Tracing.Session;

namespace App.Alerts
{
    /// <summary>
    /// Each instance owns at most one trace session at a time, guarded by _sync. After Dispose, any
    /// call to Start throws ObjectDisposedException.
    /// </summary>
    public sealed class FileActivityMonitor2 : IDisposable
    {
        private const string SessionPrefix = "RansomGuardSession";

        // FILE_DELETE_ON_CLOSE create option
        private const int DeleteOnCloseFlag = 4096;

        /// <summary>
        /// Process events keep _processes current, and the two FileIO groups supply the file
        /// records handled below. All three are enabled together on the kernel provider in Start,
        /// with no stack keywords.
        /// </summary>
        private static readonly KernelTraceEventParser.Keywords KernelKeywords =
            KernelTraceEventParser.Keywords.Process |
            KernelTraceEventParser.Keywords.FileIO |
            KernelTraceEventParser.Keywords.FileIOInit;

        /// <summary>
        /// Only PruneStaleEntries uses this age. The handlers apply their own 5-second window when
        /// pairing, so an older entry can no longer pair but stays until a prune or a matching
        /// event removes it.
        /// </summary>
        private static readonly TimeSpan PendingRenameMaxAge = TimeSpan.FromMinutes(5);

        /// <summary>
        /// File records wait here for the pump. With capacity 2048 and DropOldest, a burst never
        /// blocks or fails the writer; the oldest queued record is discarded instead.
        /// </summary>
        private readonly Channel<ProcessActivityEventArgs> _fileEvents;
        /// <summary>
        /// Completed renames wait here, with the same policy at capacity 1024.
        /// </summary>
        private readonly Channel<ProcessEventArgs> _renameEvents;
        /// <summary>
        /// Start replaces this after Stop has cancelled it. Each pump task keeps the token of the
        /// source that was current when it started.
        /// </summary>
        private CancellationTokenSource _cts;
        private Task _pumpTask;
        private TraceEventSession _session;
        /// <summary>
        /// Runs ProcessEvents, which blocks in the session's Process call until the session ends or
        /// throws.
        /// </summary>
        private Task _processingTask;
        private bool _disposed;
        private readonly bool _verbose;
        private readonly FileInfoCache _fileInfoCache;

        /// <summary>
        /// Guards Start, Stop and the failure path of ProcessEvents, so that _session, _cts and the
        /// task fields change together.
        /// </summary>
        private readonly object _sync = new object();
        /// <summary>
        /// OnProcessStart fills this and OnProcessStop empties it. Both run on the trace thread
        /// while the file handlers read it.
        /// </summary>
        private readonly ConcurrentDictionary<int, ProcessInfo> _processes = new ConcurrentDictionary<int, ProcessInfo>();

        // (process id, file object) -> (old file name, time the rename was seen)
        private readonly Dictionary<(int ProcessId, long FileObject), (string FileName, DateTime Seen)> _pendingRenames =
            new Dictionary<(int ProcessId, long FileObject), (string FileName, DateTime Seen)>();

        /// <summary>
        /// Raised on the pump task once for each queued file record, one at a time. A slow handler
        /// holds back both channels.
        /// </summary>
        public event EventHandler<ProcessActivityEventArgs> FileEvent;

        /// <summary>
        /// Raised on the pump task with old and new paths, once a rename has been paired with a
        /// later file event.
        /// </summary>
        public event EventHandler<ProcessEventArgs> FileRenameEvent;

        /// <summary>
        /// Creates both channels and starts the pump right away, before any session exists. The
        /// pump just waits until Start produces events.
        /// </summary>
        public FileActivityMonitor2(bool verbose = false)
        {
            _verbose = verbose;
            _fileInfoCache = new FileInfoCache();
            // This is a static slot, so the cache of the most recently constructed monitor is the
            // one published.
            FileInfoCache.Current = _fileInfoCache;

            _fileEvents = Channel.CreateBounded<ProcessActivityEventArgs>(new BoundedChannelOptions(2048)
            {
                SingleReader = true,
                SingleWriter = false,
                FullMode = BoundedChannelFullMode.DropOldest
            });
            _renameEvents = Channel.CreateBounded<ProcessEventArgs>(new BoundedChannelOptions(1024)
            {
                SingleReader = true,
                SingleWriter = false,
                FullMode = BoundedChannelFullMode.DropOldest
            });

            _cts = new CancellationTokenSource();
            _pumpTask = Task.Run(() => PumpEventsAsync(_cts.Token));
        }

        /// <summary>
        /// While a session is live, Start changes nothing except restarting the pump if Stop
        /// cancelled it; it returns early whenever _session is already set.
        /// </summary>
        public void Start()
        {
            lock (_sync)
            {
                if (_disposed)
                {
                    throw new ObjectDisposedException(StringDecoder.GetString37());
                }

                // Stop cancels the pump, so a start after it runs a new one.
                if (_cts.IsCancellationRequested)
                {
                    _cts = new CancellationTokenSource();
                    _pumpTask = Task.Run(() => PumpEventsAsync(_cts.Token));
                }

                if (_session != null)
                {
                    return;
                }

                // When the process is not elevated, this call launches an elevated copy and exits.
                // The code below therefore runs only in an elevated process.
                EnsureElevated();

                // The name joins a fixed prefix, a separator, the machine name and this process
                // id, so instances in different processes on one machine get distinct names.
                string sessionName = StringDecoder.GetString38() + StringDecoder.GetString39() +
                    Environment.MachineName + StringDecoder.GetString39() +
                    Process.GetCurrentProcess().Id;

                // Before a new session is created, this clears leftover sessions that start with
                // the fixed prefix, then any session with exactly this name.
                StopSessions(StringDecoder.GetString38());
                StopSessions(sessionName);

                // StopOnDispose makes disposing the session also stop the trace. Stop and the
                // failure path of ProcessEvents both end the session by disposing it.
                _session = new TraceEventSession(sessionName, null, TraceEventSessionOptions.Create)
                {
                    StopOnDispose = true
                };

                // A second elevation check after creation. If it fails, the exception is thrown
                // before the kernel provider is enabled.
                if (!TraceEventSession.IsElevated().GetValueOrDefault())
                {
                    throw new InvalidOperationException(StringDecoder.GetString40());
                }

                _session.EnableKernelProvider(KernelKeywords, KernelTraceEventParser.Keywords.None);
                // Event dispatch starts on a pool task, and Start does not wait for it. A failure
                // there shows only as _session being cleared.
                _processingTask = Task.Run(() => ProcessEvents(_session));
            }
        }

        /// <summary>
        /// Leaves the monitor restartable. The cancelled token tells the next Start to build a new
        /// pump, and the null _session makes it create a new session.
        /// </summary>
        public void Stop()
        {
            lock (_sync)
            {
                if (_disposed)
                {
                    return;
                }

                _cts.Cancel();

                try
                {
                    // Each wait is capped at two seconds and any error is swallowed, so Stop
                    // always goes on to the session teardown.
                    _pumpTask.Wait(TimeSpan.FromSeconds(2));
                }
                catch
                {
                }

                try
                {
                    _processingTask?.Wait(TimeSpan.FromSeconds(2));
                }
                catch
                {
                }

                try
                {
                    // Stop(false) ends the trace, which lets Source.Process return on the
                    // processing task. Dispose then releases the session object.
                    _session?.Stop(false);
                    _session?.Dispose();
                }
                catch
                {
                }

                _session = null;

                try
                {
                    // A final sweep of any remaining sessions with the fixed prefix; failures are
                    // ignored.
                    StopSessions(StringDecoder.GetString38());
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Returns at once when already elevated. Otherwise it relaunches the current executable
        /// through the shell, using a verb from StringDecoder, and ends this process with exit code
        /// 0, so the relaunch path never returns to the caller.
        /// </summary>
        private void EnsureElevated()
        {
            if (TraceEventSession.IsElevated().GetValueOrDefault())
            {
                return;
            }

            // Without a main module path there is nothing to relaunch, so this throws.
            string exePath = Process.GetCurrentProcess().MainModule?.FileName ?? throw new InvalidOperationException(StringDecoder.GetString41());

            ProcessStartInfo startInfo = new ProcessStartInfo
            {
                FileName = exePath,
                UseShellExecute = true,
                Verb = StringDecoder.GetString42()
            };

            try
            {
                Process.Start(startInfo);
                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                // A failed launch surfaces as InvalidOperationException, with the cause attached
                // as the inner exception.
                throw new InvalidOperationException(StringDecoder.GetString43(), ex);
            }
        }

        /// <summary>
        /// For each active session whose name starts with prefix (case-insensitive), attaches by
        /// name and stops it. It then runs an external program whose arguments embed the session
        /// name. Every failure is swallowed, including failure to list sessions, so a session that
        /// survives both attempts is left running.
        /// </summary>
        private static void StopSessions(string prefix)
        {
            try
            {
                List<string> sessionNames = TraceEventSession.GetActiveSessionNames();
                if (sessionNames == null)
                {
                    return;
                }

                foreach (string name in sessionNames)
                {
                    if (!name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    try
                    {
                        using (TraceEventSession existing = new TraceEventSession(name, null, TraceEventSessionOptions.Create))
                        {
                            existing.Stop(false);
                        }
                    }
                    catch
                    {
                    }

                    try
                    {
                        using (Process process = Process.Start(new ProcessStartInfo
                        {
                            FileName = StringDecoder.GetString44(),
                            Arguments = StringDecoder.GetString45() + name + StringDecoder.GetString46(),
                            UseShellExecute = false,
                            CreateNoWindow = true,
                            RedirectStandardOutput = true,
                            RedirectStandardError = true
                        }))
                        {
                            // The wait result is not checked. A program still running after two
                            // seconds is left running.
                            process?.WaitForExit(2000);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Handlers must be attached before Source.Process, which dispatches events on this thread
        /// until the session stops.
        /// </summary>
        private void ProcessEvents(TraceEventSession session)
        {
            try
            {
                session.Source.Kernel.ProcessStart += OnProcessStart;
                session.Source.Kernel.ProcessStop += OnProcessStop;
                session.Source.Kernel.FileIORead += OnFileReadWrite;
                session.Source.Kernel.FileIOWrite += OnFileReadWrite;
                session.Source.Kernel.FileIOCreate += OnFileCreate;
                session.Source.Kernel.FileIORename += OnFileRename;
                session.Source.Kernel.FileIODelete += OnFileDelete;
                session.Source.Kernel.FileIOFileDelete += OnFileDeleteName;
                session.Source.Kernel.FileIOSetInfo += OnFileDispositionInfo;
                session.Source.Process();
            }
            catch (Exception)
            {
                // A failed session is cleared, so the next Start creates a new one.
                lock (_sync)
                {
                    // Only the current session is cleared and disposed. If Stop or Start has
                    // already swapped it out, that instance is left alone here.
                    if (_session == session)
                    {
                        _session = null;
                        session.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Records the image path and name for each new process with an id above 4 and a non-blank
        /// image. A later start with the same id overwrites the entry.
        /// </summary>
        private void OnProcessStart(ProcessTraceData data)
        {
            try
            {
                if (data.ProcessID <= 4 || string.IsNullOrWhiteSpace(data.ImageFileName))
                {
                    return;
                }

                ProcessInfo info = new ProcessInfo
                {
                    ImagePath = NormalizePath(data.ImageFileName),
                    ProcessName = data.ProcessName
                };
                _processes[data.ProcessID] = info;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Dropping the id from both maps keeps a reused process id from inheriting the previous
        /// process's path.
        /// </summary>
        private void OnProcessStop(ProcessTraceData data)
        {
            try
            {
                if (data.ProcessID <= 4)
                {
                    return;
                }

                _processes.TryRemove(data.ProcessID, out _);
                _fileInfoCache.Remove(data.ProcessID);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns null for null or whitespace input, otherwise the path with surrounding
        /// whitespace removed. Case and separators are not changed.
        /// </summary>
        private static string NormalizePath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return null;
            }

            return path.Trim();
        }

        /// <summary>
        /// Maps the opcode to one of four operation strings. Opcodes 10 and 65 share one string,
        /// and 11, 64 and 68 share another. Opcode 66 gets the same string as the delete handlers,
        /// and every other opcode falls to the default.
        /// </summary>
        private static string GetOperation(FileIOReadWriteTraceData data)
        {
            switch ((int)data.Opcode)
            {
                case 10:
                case 65:
                    return StringDecoder.GetString26();
                case 11:
                case 64:
                case 68:
                    return StringDecoder.GetString22();
                case 66:
                    return StringDecoder.GetString18();
                default:
                    return StringDecoder.GetString24();
            }
        }

        /// <summary>
        /// Drops records with no file name or whose process has no image path, so activity from
        /// unresolved processes never reaches subscribers.
        /// </summary>
        private void OnFileReadWrite(FileIOReadWriteTraceData data)
        {
            if (data.ProcessID <= 4)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(data.FileName))
            {
                return;
            }

            var process = ResolveProcess(data.ProcessID, data.ProcessName);
            if (string.IsNullOrWhiteSpace(process.ImagePath))
            {
                return;
            }

            // A rename parked for this process and file object within the last 5 seconds becomes a
            // rename event. Its old path is the parked name and its new path is this record's
            // name. Example: a rename seen at 10.0 s and a write at 12.5 s give 2.5 < 5 and a
            // rename event; a write at 16 s only deletes the entry.
            string oldName = null;
            long fileObject = (long)data.FileObject;
            // A zero file object cannot key a pending rename, so pairing is skipped.
            if (fileObject != 0L)
            {
                var key = (data.ProcessID, fileObject);
                lock (_pendingRenames)
                {
                    if (_pendingRenames.TryGetValue(key, out var pending))
                    {
                        if ((DateTime.UtcNow - pending.Seen).TotalSeconds < 5)
                        {
                            oldName = pending.FileName;
                        }

                        // The entry is removed whether or not it was fresh, so each parked rename
                        // is used at most once.
                        _pendingRenames.Remove(key);
                    }
                }
            }

            if (!string.IsNullOrEmpty(oldName))
            {
                ProcessEventArgs renameArgs = new ProcessEventArgs();
                renameArgs.SetProcessId(data.ProcessID);
                renameArgs.ProcessName = process.ProcessName;
                renameArgs.ProcessPath = process.ImagePath;
                renameArgs.SetOldPath(oldName);
                renameArgs.SetNewPath(data.FileName);
                _renameEvents.Writer.TryWrite(renameArgs);
            }

            ProcessActivityEventArgs args = new ProcessActivityEventArgs();
            args.SetProcessId(data.ProcessID);
            args.ProcessName = process.ProcessName;
            args.ProcessPath = process.ImagePath;
            args.SetFilePath(data.FileName);
            args.SetOperation(GetOperation(data));
            args.SetTimestamp(DateTime.UtcNow);
            // The plain file record is queued even when a rename was emitted. Its timestamp is the
            // handling time, not the kernel event time.
            _fileEvents.Writer.TryWrite(args);
        }

        /// <summary>
        /// Uses the same process resolution and rename pairing as OnFileReadWrite, then classifies
        /// the open by its create options.
        /// </summary>
        private void OnFileCreate(FileIOCreateTraceData data)
        {
            if (data.ProcessID <= 4)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(data.FileName))
            {
                return;
            }

            var process = ResolveProcess(data.ProcessID, data.ProcessName);
            if (string.IsNullOrWhiteSpace(process.ImagePath))
            {
                return;
            }

            string oldName = null;
            long fileObject = (long)data.FileObject;
            if (fileObject != 0L)
            {
                var key = (data.ProcessID, fileObject);
                lock (_pendingRenames)
                {
                    if (_pendingRenames.TryGetValue(key, out var pending))
                    {
                        if ((DateTime.UtcNow - pending.Seen).TotalSeconds < 5)
                        {
                            oldName = pending.FileName;
                        }

                        _pendingRenames.Remove(key);
                    }
                }
            }

            if (!string.IsNullOrEmpty(oldName))
            {
                ProcessEventArgs renameArgs = new ProcessEventArgs();
                renameArgs.SetProcessId(data.ProcessID);
                renameArgs.ProcessName = process.ProcessName;
                renameArgs.ProcessPath = process.ImagePath;
                renameArgs.SetOldPath(oldName);
                renameArgs.SetNewPath(data.FileName);
                _renameEvents.Writer.TryWrite(renameArgs);
            }

            bool deleteOnClose = false;
            try
            {
                // Example: CreateOptions of 4160 (4096 + 64) gives 4160 & 4096 = 4096, so the
                // create gets the delete-on-close operation string. An option value of 64 alone
                // gives 0 and the plain create string. If reading the options throws, the flag
                // stays false.
                deleteOnClose = ((int)data.CreateOptions & DeleteOnCloseFlag) != 0;
            }
            catch
            {
            }

            string operation = deleteOnClose ? StringDecoder.GetString19() : StringDecoder.GetString23();

            ProcessActivityEventArgs args = new ProcessActivityEventArgs();
            args.SetProcessId(data.ProcessID);
            args.ProcessName = process.ProcessName;
            args.ProcessPath = process.ImagePath;
            args.SetFilePath(data.FileName);
            args.SetOperation(operation);
            args.SetTimestamp(DateTime.UtcNow);
            _fileEvents.Writer.TryWrite(args);
        }

        /// <summary>
        /// Emits nothing itself; it parks this record's file name under (process id, file object)
        /// for a later read, write or create to complete. A second rename on the same key before
        /// then overwrites both name and time.
        /// </summary>
        private void OnFileRename(FileIOInfoTraceData data)
        {
            if (data.ProcessID <= 4)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(data.FileName))
            {
                return;
            }

            long fileObject = (long)data.FileObject;
            if (fileObject == 0L)
            {
                return;
            }

            var key = (data.ProcessID, fileObject);
            lock (_pendingRenames)
            {
                _pendingRenames[key] = (data.FileName, DateTime.UtcNow);
            }
        }

        /// <summary>
        /// Reports a delete record. OnFileDeleteName builds an identical record from the name-based
        /// delete event.
        /// </summary>
        private void OnFileDelete(FileIOInfoTraceData data)
        {
            if (data.ProcessID <= 4)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(data.FileName))
            {
                return;
            }

            var process = ResolveProcess(data.ProcessID, data.ProcessName);
            if (string.IsNullOrWhiteSpace(process.ImagePath))
            {
                return;
            }

            ProcessActivityEventArgs args = new ProcessActivityEventArgs();
            args.SetProcessId(data.ProcessID);
            args.ProcessName = process.ProcessName;
            args.ProcessPath = process.ImagePath;
            args.SetFilePath(data.FileName);
            args.SetOperation(StringDecoder.GetString18());
            args.SetTimestamp(DateTime.UtcNow);
            _fileEvents.Writer.TryWrite(args);
        }

        private void OnFileDeleteName(FileIONameTraceData data)
        {
            if (data.ProcessID <= 4)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(data.FileName))
            {
                return;
            }

            var process = ResolveProcess(data.ProcessID, data.ProcessName);
            if (string.IsNullOrWhiteSpace(process.ImagePath))
            {
                return;
            }

            ProcessActivityEventArgs args = new ProcessActivityEventArgs();
            args.SetProcessId(data.ProcessID);
            args.ProcessName = process.ProcessName;
            args.ProcessPath = process.ImagePath;
            args.SetFilePath(data.FileName);
            args.SetOperation(StringDecoder.GetString18());
            args.SetTimestamp(DateTime.UtcNow);
            _fileEvents.Writer.TryWrite(args);
        }

        /// <summary>
        /// Only set-information records with class 13 and extra info of exactly 1 get through. They
        /// are reported with the same operation string as a delete-on-close create. If reading
        /// either field throws, the record is dropped.
        /// </summary>
        private void OnFileDispositionInfo(FileIOInfoTraceData data)
        {
            if (data.ProcessID <= 4)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(data.FileName))
            {
                return;
            }

            try
            {
                // FileDispositionInformation with the delete flag set
                if (data.InfoClass != 13)
                {
                    return;
                }

                if (data.ExtraInfo != 1ul)
                {
                    return;
                }
            }
            catch
            {
                return;
            }

            var process = ResolveProcess(data.ProcessID, data.ProcessName);
            if (string.IsNullOrWhiteSpace(process.ImagePath))
            {
                return;
            }

            ProcessActivityEventArgs args = new ProcessActivityEventArgs();
            args.SetProcessId(data.ProcessID);
            args.ProcessName = process.ProcessName;
            args.ProcessPath = process.ImagePath;
            args.SetFilePath(data.FileName);
            args.SetOperation(StringDecoder.GetString19());
            args.SetTimestamp(DateTime.UtcNow);
            _fileEvents.Writer.TryWrite(args);
        }

        /// <summary>
        /// Runs until the token is cancelled, raising FileEvent for every queued file record and
        /// FileRenameEvent for every queued rename.
        /// </summary>
        private async Task PumpEventsAsync(CancellationToken token)
        {
            ChannelReader<ProcessActivityEventArgs> fileReader = _fileEvents.Reader;
            ChannelReader<ProcessEventArgs> renameReader = _renameEvents.Reader;
            Task<bool> fileReady = null;
            Task<bool> renameReady = null;

            while (!token.IsCancellationRequested)
            {
                try
                {
                    // A wait is recreated only once it has completed, so an idle channel keeps one
                    // waiter. Both readers are drained after WhenAny because both may be ready.
                    if (fileReady == null || fileReady.IsCompleted) fileReady = fileReader.WaitToReadAsync(token).AsTask();
                    if (renameReady == null || renameReady.IsCompleted) renameReady = renameReader.WaitToReadAsync(token).AsTask();

                    Task<bool> completed = await Task.WhenAny(fileReady, renameReady).ConfigureAwait(false);
                    // When the token is cancelled, a wait completes as cancelled. Continuing lets
                    // the loop condition see the token and exit.
                    if (completed.IsCanceled || completed.IsFaulted)
                    {
                        continue;
                    }

                    // Only a wait that completed and reported true leads to draining that channel.
                    if (fileReady.Status == TaskStatus.RanToCompletion && fileReady.Result)
                    {
                        while (fileReader.TryRead(out ProcessActivityEventArgs fileArgs))
                        {
                            FileEvent?.Invoke(this, fileArgs);
                        }
                    }

                    if (renameReady.Status == TaskStatus.RanToCompletion && renameReady.Result)
                    {
                        while (renameReader.TryRead(out ProcessEventArgs renameArgs))
                        {
                            FileRenameEvent?.Invoke(this, renameArgs);
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception)
                {
                    // Any other error, including one thrown by a subscriber, causes a 100 ms pause
                    // before resuming. The rest of that batch stays queued for the next pass.
                    try
                    {
                        await Task.Delay(100, token).ConfigureAwait(false);
                    }
                    catch (OperationCanceledException)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Prefers the map built from process-start events, then falls back to the signer cache for
        /// processes it lacks. With neither, it returns a null path, which makes every file handler
        /// drop the record.
        /// </summary>
        private (string ImagePath, string ProcessName) ResolveProcess(int processId, string fallbackName)
        {
            if (_processes.TryGetValue(processId, out ProcessInfo info))
            {
                string name = !string.IsNullOrWhiteSpace(info.ProcessName) ? info.ProcessName : fallbackName;
                return (info.ImagePath, name);
            }

            SignerInfo cached = FileInfoCache.Get(processId);
            if (cached != null)
            {
                string name = !string.IsNullOrWhiteSpace(cached.GetProcessName()) ? cached.GetProcessName() : fallbackName;
                // A cached path without a backslash is replaced by null. For example, a bare
                // app.exe yields null, while C:\x\app.exe is kept.
                string imagePath = !string.IsNullOrWhiteSpace(cached.GetImagePath()) && cached.GetImagePath().Contains('\\')
                    ? cached.GetImagePath()
                    : null;
                return (imagePath, name);
            }

            return (null, fallbackName);
        }

        /// <summary>
        /// Purges stale cache entries, then removes parked renames older than five minutes. The
        /// keys are copied to a list first because a Dictionary cannot be changed while it is being
        /// enumerated.
        /// </summary>
        public void PruneStaleEntries()
        {
            _fileInfoCache.PurgeStale();

            lock (_pendingRenames)
            {
                DateTime cutoff = DateTime.UtcNow - PendingRenameMaxAge;
                foreach (var key in _pendingRenames.Where(kv => kv.Value.Seen < cutoff).Select(kv => kv.Key).ToList())
                {
                    _pendingRenames.Remove(key);
                }
            }
        }

        /// <summary>
        /// A second call returns at once. After Stop, it cancels and disposes the current token
        /// source; the pump is not awaited beyond the two-second wait inside Stop.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            try
            {
                Stop();
            }
            catch
            {
            }

            // Set after Stop, because Stop returns early once the monitor is marked disposed.
            _disposed = true;

            try
            {
                _cts.Cancel();
            }
            catch
            {
            }

            try
            {
                _cts.Dispose();
            }
            catch
            {
            }
        }

        /// <summary>
        /// A holder stored per process id. OnProcessStart sets its fields once, and they are only
        /// read afterwards.
        /// </summary>
        private sealed class ProcessInfo
        {
            public string ImagePath;
            public string ProcessName;
        }
    }
}
