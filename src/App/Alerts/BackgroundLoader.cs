using System.Collections.Concurrent;
using System.Threading;
using App.Text;

namespace App.Alerts;

/// <summary>
/// Queues process IDs and resolves their cached details on a background thread
/// before handing them to the callback.
/// </summary>
internal sealed class BackgroundLoader : IDisposable
{
    private readonly Action<SignerInfo> _onCandidate;
    private readonly Thread _worker;
    private readonly ConcurrentQueue<int> _deadlines = new();
    private readonly ConcurrentDictionary<int, byte> _seenPids = new();
    private readonly CancellationTokenSource _cts = new();

    public BackgroundLoader(Action<SignerInfo> onCandidate)
    {
        _onCandidate = onCandidate ?? throw new ArgumentNullException(StringDecoder.GetString1());
        _worker = new Thread(WorkerLoop)
        {
            IsBackground = true,
            Name = StringDecoder.GetString2(),
        };
        _worker.Start();
    }

    /// <summary>
    /// Returns immediately; the lookup happens on the background thread.
    /// </summary>
    public void Enqueue(int pid)
    {
        // Never handle PID 0 (Idle) or 4 (System).
        if (pid <= 4) return;
        // A PID is queued at most once for the loader's lifetime, even if it is later reused by
        // another process.
        if (!_seenPids.TryAdd(pid, 0)) return;
        _deadlines.Enqueue(pid);
    }

    private void WorkerLoop()
    {
        try
        {
            CancellationToken token = _cts.Token;
            while (!token.IsCancellationRequested)
            {
                if (!_deadlines.TryDequeue(out int pid))
                {
                    // Polls an empty queue every 50 ms, so a new PID can wait up to that long
                    // before processing starts.
                    Thread.Sleep(50);
                    continue;
                }

                ProcessDeadline(pid, token);
            }
        }
        catch
        {
            // Absorb anything at the root of the background thread
        }
    }

    private void ProcessDeadline(int pid, CancellationToken token)
    {
        const int maxWait = 2000;
        DateTime t0 = DateTime.UtcNow;
        while (!token.IsCancellationRequested)
        {
            SignerInfo? snapshot = null;
            try
            {
                snapshot = FileInfoCache.Get(pid);
            }
            catch
            {
                // PID may have been recycled — fail silent
            }

            // A missing entry ends processing for this PID without a callback, and since the PID
            // stays marked as seen it is never retried.
            if (snapshot is null)
            {
                // Nothing cached for this PID.
                return;
            }

            // Counts as resolved only when the hash text is non-blank and contains a backslash;
            // anything else keeps the loop polling.
            bool resolved = !string.IsNullOrWhiteSpace(snapshot.GetImagePath()) && snapshot.GetImagePath().Contains('\\');
            bool enabled = snapshot.GetIsEnabled();

            // An entry that is resolved or disabled is dispatched at once; otherwise polling
            // continues until the two-second limit.
            if (resolved || !enabled)
            {
                try
                {
                    FileInfoCache.Refresh(snapshot);
                    if (resolved)
                    {
                        try
                        {
                            FileInfoCache.ComputeHash(snapshot);
                        }
                        catch
                        {
                            // Metadata is a convenience signal—never let it block the callback.
                        }
                    }
                }
                catch
                {
                    // also fail-silent
                }
                Dispatch(snapshot);
                return;
            }

            // Measured from the first poll, so a PID waits at most about 2000 ms plus one 50 ms
            // sleep before dispatch with whatever details it has.
            if ((DateTime.UtcNow - t0).TotalMilliseconds >= maxWait)
            {
                try
                {
                    FileInfoCache.Refresh(snapshot);
                }
                catch
                {
                    // also fail-silent
                }
                Dispatch(snapshot);
                return;
            }

            Thread.Sleep(50);
        }
    }

    private void Dispatch(SignerInfo snapshot)
    {
        // Callback exceptions are dropped so one failure cannot stop later PIDs.
        try { _onCandidate(snapshot); }
        catch { /* the worker thread must not die */ }
    }

    public void Dispose()
    {
        try { _cts.Cancel(); }
        catch { }
        // Waits at most 500 ms; a worker still inside the callback or a cache call may outlive
        // disposal.
        try { _worker.Join(500); }
        catch { }
        _cts.Dispose();
    }
}
