/*
 * Scores processes from a stream of file events and raises ThreatDetected when one crosses the
 * configured limits. RecordActivity works out the file's extension and entropy outside the lock.
 * Under _sync it then creates or updates a per-process FileRecord, feeds close events into a
 * per-process wiper tally, and tracks one-second create bursts that widen entropy sampling. After
 * that it calls Evaluate, which rebuilds the score from the counters and may call RaiseThreat to
 * build a ScanReport. Handlers therefore run while _sync is held. PruneStaleStates drops both
 * per-process tables for any process idle longer than the posture-dependent window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace App.Alerts;
public sealed class ThreatMonitor
{
	private readonly RansomGuard.RansomGuardConfig _config;
	private readonly FileActivityMonitor _fileMonitor;
	/// <summary>
	/// Idle time after which PruneStaleStates forgets a process: 180 s for Conservative, 30 s for
	/// Aggressive and 60 s for any other posture.
	/// </summary>
	private readonly TimeSpan _staleAfter;
	private readonly object _sync = new();
	/// <summary>
	/// Both tables are keyed by process id and read or written only under _sync.
	/// </summary>
	private readonly Dictionary<int, FileRecord> _records = new();
	private readonly Dictionary<int, WiperStats> _wiperStats = new();
	public event EventHandler<ScanReport>? ThreatDetected;
	public ThreatMonitor(RansomGuard.RansomGuardConfig config, FileActivityMonitor fileMonitor)
	{
		_config = config;
		_fileMonitor = fileMonitor;
		_staleAfter = config.DetectionPosture switch
		{
			RansomGuard.DetectionPosture.Conservative => TimeSpan.FromSeconds(180),
			RansomGuard.DetectionPosture.Aggressive => TimeSpan.FromSeconds(30),
			_ => TimeSpan.FromSeconds(60)
		};
	}

	/// <summary>
	/// Entropy is computed before the lock is taken, so the file read happens outside _sync.
	/// </summary>
	public void RecordActivity(int processId, string processName, string imagePath, string filePath, string eventName)
	{
		string extension = string.Empty;
		double entropy = 0;
		if (!string.IsNullOrWhiteSpace(filePath))
		{
			extension = Path.GetExtension(filePath) ?? string.Empty;
			entropy = this.TryCalculateEntropy(filePath);
		}

		lock (_sync)
		{
			if (!_records.TryGetValue(processId, out FileRecord? record))
			{
				record = this.CreateRecord(processId, processName, imagePath);
				// A new process whose image path is still invalid after the cache lookup is not
				// stored, so its next event tries again from scratch.
				if (IsInvalidPath(record.ImagePath))
				{
					return;
				}

				this.CheckLolBin(record);
				_records[processId] = record;
			}

			record.LastEventUtc = DateTime.UtcNow;
			record.EventCount = record.EventCount + 1;
			// Event names match case-insensitively, in either the long form or the one-letter
			// form.
			bool isCreate = eventName.Equals("CreateHandle", StringComparison.OrdinalIgnoreCase) || eventName.Equals("g", StringComparison.OrdinalIgnoreCase);
			bool isClose = eventName.Equals("ObjectClose", StringComparison.OrdinalIgnoreCase) || eventName.Equals("j", StringComparison.OrdinalIgnoreCase);
			if (isCreate)
			{
				record.CreateCount = record.CreateCount + 1;
			}

			if (isClose)
			{
				record.CloseCount = record.CloseCount + 1;
			}

			// The list holds at most 100 paths. Later paths still raise EventCount but are not
			// listed.
			if (!string.IsNullOrWhiteSpace(filePath) && record.ChangedFiles.Count < 100)
			{
				record.ChangedFiles.Add(filePath);
			}

			if (isClose)
			{
				// Cloud-sync paths are skipped only when IsExplorer is true, meaning the process is
				// Explorer.
				if (!record.IsExplorer || !IsCloudSyncPath(filePath))
				{
					// Only close events feed the wiper tally. Explorer's closes under cloud-sync
					// folders are left out.
					this.UpdateWiperStats(record.ProcessId, extension, record.HasUnsafeLolBinParent);
				}
			}

			this.UpdateBurst(record, isCreate);
			// An entropy of 0, from a failed read or a blank path, never reaches the averages.
			if (this.ShouldSampleEntropy(record, extension) && entropy > 0)
			{
				if (!record.IsExplorer || !IsCloudSyncPath(filePath))
				{
					this.UpdateEntropy(record, entropy);
				}
			}

			// A record without a parent id keeps collecting counters but is never evaluated.
			if (IsInvalidPath(record.ImagePath) || !record.ParentId.HasValue)
			{
				return;
			}

			this.Evaluate(record);
		}
	}

	private double TryCalculateEntropy(string path)
	{
		try
		{
			return _fileMonitor.CalculateEntropy(path);
		}
		catch
		{
			return 0;
		}
	}

	/// <summary>
	/// Exponential moving average that gives the new sample a weight of 0.15 and is seeded by the
	/// first sample. Example: an average of 6.0 and a sample of 8.0 give 8.0*0.15 + 6.0*0.85 = 6.3.
	/// </summary>
	private void UpdateEntropy(FileRecord record, double entropy)
	{
		if (record.AverageEntropy <= 0)
		{
			record.AverageEntropy = entropy;
		}
		else
		{
			record.AverageEntropy = entropy * 0.15 + record.AverageEntropy * 0.85;
		}

		if (entropy > record.MaxEntropy)
		{
			record.MaxEntropy = entropy;
		}

		if (entropy >= _config.EntropyThreshold)
		{
			record.HighEntropyWriteCount = record.HighEntropyWriteCount + 1;
		}
	}

	private static bool IsCriticalExtension(string extension)
	{
		return !string.IsNullOrWhiteSpace(extension) && TargetExtensions.Critical.Contains(extension);
	}

	/// <summary>
	/// Case-insensitive substring test for three cloud-sync folder names. A blank path never
	/// matches.
	/// </summary>
	private static bool IsCloudSyncPath(string path)
	{
		if (string.IsNullOrWhiteSpace(path))
		{
			return false;
		}
		return path.Contains("OneDrive", StringComparison.OrdinalIgnoreCase)
			|| path.Contains("iCloudDrive", StringComparison.OrdinalIgnoreCase)
			|| path.Contains("Dropbox", StringComparison.OrdinalIgnoreCase);
	}

	/// <summary>
	/// The first parameter receives the PID stored in FileRecord.ProcessId. WindowCount resets after 1
	/// s, while EventCount and SuspiciousCount keep accumulating. When strict is set, every tier
	/// threshold is halved or lowered.
	/// </summary>
	private void UpdateWiperStats(int processId, string extension, bool strict)
	{
		DateTime now = DateTime.UtcNow;
		if (!_wiperStats.TryGetValue(processId, out WiperStats? stats))
		{
			stats = new WiperStats
			{
				WindowStart = now,
				Tier = WiperTier.None
			};
			_wiperStats[processId] = stats;
		}

		// The window restarts once more than one second has passed since it began. WindowCount
		// therefore counts events in the current window, not over a sliding second.
		if (now - stats.WindowStart > TimeSpan.FromSeconds(1))
		{
			stats.WindowStart = now;
			stats.WindowCount = 0;
		}

		stats.EventCount++;
		stats.WindowCount++;

		if (IsCriticalExtension(extension))
		{
			stats.SuspiciousCount++;
		}

		int tier1Events = strict ? 20 : 40;
		int tier1Suspicious = strict ? 8 : 15;
		int tier2Events = strict ? 60 : 120;
		int tier2Suspicious = strict ? 20 : 40;
		int tier2Burst = strict ? 25 : 40;
		int tier3Events = strict ? 150 : 300;
		int tier3Burst = strict ? 60 : 100;

		// Tiers are checked from lowest to highest so the last match wins, and the stored tier
		// only ever rises. Example, non-strict: 130 events with 45 critical and 10 in the window
		// reach Tier2 (120 and 40) but not Tier3 (300 events or 100 in a window).
		WiperTier tier = stats.Tier;

		if (stats.EventCount >= tier1Events && stats.SuspiciousCount >= tier1Suspicious)
		{
			tier = WiperTier.Tier1;
		}

		if (stats.WindowCount >= tier2Burst || stats.EventCount >= tier2Events && stats.SuspiciousCount >= tier2Suspicious)
		{
			tier = WiperTier.Tier2;
		}

		if (stats.WindowCount >= tier3Burst || stats.EventCount >= tier3Events)
		{
			tier = WiperTier.Tier3;
		}

		if (tier > stats.Tier)
		{
			stats.Tier = tier;
		}
	}

	/// <summary>
	/// Blank names and paths get placeholder values that ResolveParent and IsInvalidPath treat as
	/// missing. Explorer status needs both the process name and a C: path that contains it.
	/// IsSigned is copied from that result and nothing else sets it here.
	/// </summary>
	private FileRecord CreateRecord(int processId, string processName, string imagePath)
	{
		FileRecord created = new()
		{
			ProcessName = string.IsNullOrWhiteSpace(processName) ? "unknown" : string.Intern(processName),
			ImagePath = string.IsNullOrWhiteSpace(imagePath) ? "C:\\invalid\\path" : string.Intern(imagePath)
		};
		created.ProcessId = processId;
		created.FirstSeenUtc = DateTime.UtcNow;
		created.BurstStartUtc = DateTime.UtcNow;

		FileRecord record = created;

		ResolveParent(record);

		try
		{
			bool isExplorer = string.Equals(record.ProcessName, "explorer.exe", StringComparison.OrdinalIgnoreCase);
			bool isExplorerPath = !string.IsNullOrWhiteSpace(record.ImagePath) &&
					   record.ImagePath.IndexOf("explorer.exe", StringComparison.OrdinalIgnoreCase) >= 0 &&
					   record.ImagePath.StartsWith("C:\\", StringComparison.OrdinalIgnoreCase);

			record.IsExplorer = isExplorer & isExplorerPath;
			record.IsSigned = record.IsExplorer;
		}
		catch
		{
		}

		return record;
	}

	/// <summary>
	/// Blank paths and any path containing "invalid" are rejected. After that, C: paths, other
	/// rooted paths and device paths containing HarddiskVolume are accepted. Anything else, such as
	/// a bare file name, is invalid.
	/// </summary>
	private static bool IsInvalidPath(string path)
	{
		if (string.IsNullOrWhiteSpace(path))
		{
			return true;
		}

		path = path.Trim();
		if (path.Equals("C:\\invalid\\path", StringComparison.OrdinalIgnoreCase))
		{
			return true;
		}
		if (path.Equals("invalid\\path", StringComparison.OrdinalIgnoreCase))
		{
			return true;
		}
		if (path.Contains("invalid", StringComparison.OrdinalIgnoreCase))
		{
			return true;
		}

		if (path.StartsWith("C:\\"))
		{
			return false;
		}

		if (Path.IsPathRooted(path))
		{
			return false;
		}

		if (path.Contains("\\Device\\HarddiskVolume"))
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Runs once, when the record is created. A failed lookup leaves ParentId null, which keeps
	/// Evaluate from ever running for this record.
	/// </summary>
	private static void ResolveParent(FileRecord record)
	{
		try
		{
			record.ParentId = GetParentProcessId(record.ProcessId);
		}
		catch
		{
			record.ParentId = null;
		}

		try
		{
			SignerInfo? info = FileInfoCache.Get(record.ProcessId);
			if (info != null)
			{
				// CreateRecord's placeholders count as missing, so the cache fills them.
				if (string.IsNullOrWhiteSpace(record.ImagePath) || record.ImagePath == "C:\\invalid\\path")
				{
					record.ImagePath = info.GetImagePath() ?? "C:\\invalid\\path";
				}
				if (string.IsNullOrWhiteSpace(record.ProcessName) || record.ProcessName == "unknown")
				{
					record.ProcessName = info.GetProcessName() ?? "unknown";
				}
			}
		}
		catch
		{
		}
	}

	/// <summary>
	/// Runs once per new record. It marks LolBin images and, when the parent image is not an
	/// accepted parent, sets the flag and builds the detail text that RaiseThreat reports as the
	/// reason.
	/// </summary>
	private void CheckLolBin(FileRecord record)
	{
		if (!_config.EnableLolBinProtection)
		{
			return;
		}

		record.IsLolBin = LolBinChecker.IsLolBinProcess(record.ImagePath, _config);
		if (!record.IsLolBin || !record.ParentId.HasValue)
		{
			return;
		}

		try
		{
			string? parentPath = FileInfoCache.Get(record.ParentId.Value)?.GetImagePath();
			if (!LolBinChecker.IsSafeLolBinParent(parentPath, _config))
			{
				record.HasUnsafeLolBinParent = true;
				record.LolBinDetail = LolBinChecker.BuildDetailMessage(parentPath == null ? "unknown" : Path.GetFileName(parentPath)!, parentPath, record.ProcessName, record.ImagePath);
				// A LolBin with an unsafe parent gets +35 here, and Evaluate adds another +35
				// through HasUnsafeLolBinParent.
				record.Score = record.Score + 35;
			}
		}
		catch
		{
		}
	}

	/// <summary>
	/// Measures time by the event time RecordActivity has just set. Once 20 creates fall in a
	/// one-second window, entropy sampling is held open for 3 s from the latest event. The hold
	/// grows to 6 s from 50 creates and 10 s from 100.
	/// </summary>
	private void UpdateBurst(FileRecord record, bool isCreate)
	{
		DateTime now = record.LastEventUtc;
		if (now - record.BurstStartUtc > TimeSpan.FromSeconds(1))
		{
			record.BurstStartUtc = now;
			record.BurstCreateCount = 0;
		}

		if (isCreate)
		{
			record.BurstCreateCount = record.BurstCreateCount + 1;
		}

		if (record.BurstCreateCount >= 20)
		{
			int holdSeconds = record.BurstCreateCount switch
			{
				>= 100 => 10,
				>= 50 => 6,
				_ => 3
			};
			record.SampleUntilUtc = now.AddSeconds(holdSeconds);
		}
	}

	/// <summary>
	/// Samples while a burst hold is active, once any file is counted, while CreateCount is 3 or
	/// less (this includes 0), for critical extensions, and on every eighth create.
	/// </summary>
	private bool ShouldSampleEntropy(FileRecord record, string extension)
	{
		return record.LastEventUtc < record.SampleUntilUtc
			|| record.FileCount > 0
			|| record.CreateCount <= 3
			|| IsCriticalExtension(extension)
			|| record.CreateCount % 8 == 0;
	}

	/// <summary>
	/// Builds the score from zero on every call and replaces record.Score. Example: CloseCount 60
	/// adds 4+8 = 12, and a Tier2 tally with 130 operations adds 13+25.
	/// </summary>
	private void Evaluate(FileRecord record)
	{
		int score = 0;

		score += record.FileCount * 3;
		score += record.HighEntropyWriteCount * 2;

		if (record.CreateCount > 20) { score += 2; }
		if (record.CreateCount > 50) { score += 3; }
		if (record.EventCount > 100) { score += 2; }

		if (record.CloseCount >= 10) { score += 4; }
		if (record.CloseCount >= 50) { score += 8; }
		if (record.CloseCount >= 150) { score += 12; }

		WiperStats? wiper = null;
		if (_wiperStats.TryGetValue(record.ProcessId, out WiperStats? stats))
		{
			wiper = stats;
			// Wiper volume adds one point per ten operations, capped at 15.
			score += Math.Min(stats.EventCount / 10, 15);
			score += stats.Tier switch
			{
				WiperTier.Tier1 => 10,
				WiperTier.Tier2 => 25,
				WiperTier.Tier3 => 45,
				_ => 0
			};
		}

		// Lockdown mode more aggressive
		if (_config.LockdownMode)
		{
			score += 3;
		}

		if (record.HasUnsafeLolBinParent)
		{
			score += 35;
		}

		// A default Signer with a C: path counts as a system process. Such a process loses 20
		// points, with the score floored at 0.
		bool isSystemProcess = record.Signer == default && record.ImagePath.StartsWith("C:\\", StringComparison.OrdinalIgnoreCase);
		if (isSystemProcess)
		{
			score -= 20;
			if (score < 0)
			{
				score = 0;
			}
		}

		record.Score = score;

		int minimumScore = _config.MinimumScore;
		int minimumFiles = _config.MinimumFiles;

		// Posture adjustments
		switch (_config.DetectionPosture)
		{
			case RansomGuard.DetectionPosture.Conservative:
				minimumScore += 3;
				minimumFiles += 2;
				break;
			case RansomGuard.DetectionPosture.Aggressive:
				minimumScore = Math.Max(5, minimumScore - 3);
				minimumFiles = Math.Max(3, minimumFiles - 2);
				break;
		}

		// Explorer with too few files is held just below the score minimum, so it cannot pass on
		// score alone.
		if (record.IsExplorer && record.FileCount < minimumFiles && record.Score >= minimumScore)
		{
			record.Score = Math.Max(0, minimumScore - 1);
		}

		bool meetsThreshold = record.FileCount >= minimumFiles && !(record.Score < minimumScore);

		bool wiperTriggered = false;
		if (wiper != null)
		{
			switch (_config.WiperSensitivity)
			{
				case RansomGuard.WiperSensitivity.Aggressive:
					wiperTriggered = wiper.Tier >= WiperTier.Tier1 && !(record.Score < minimumScore);
					break;
				case RansomGuard.WiperSensitivity.Recommended:
					wiperTriggered = wiper.Tier >= WiperTier.Tier2 && !(record.Score < minimumScore);
					break;
				case RansomGuard.WiperSensitivity.Conservative:
					wiperTriggered = wiper.Tier >= WiperTier.Tier3 && !(record.Score < minimumScore);
					break;
			}
		}

		// A system process is reported only when it has no wiper tally or its tally has reached
		// Tier3, and it also has counted files or at least five high-entropy writes.
		if (isSystemProcess)
		{
			if (wiper != null && wiper.Tier < WiperTier.Tier3)
			{
				return;
			}
			if (!(record.FileCount > 0 || record.HighEntropyWriteCount >= 5))
			{
				return;
			}
		}

		if (record.IsExplorer && record.FileCount < minimumFiles)
		{
			wiperTriggered = false;
		}

		if (!meetsThreshold && !wiperTriggered)
		{
			return;
		}

		// A signed record raises at most once per ten minutes, with LastSeenUtc marking the last
		// report. Unsigned records can raise on every qualifying event.
		if (record.IsSigned)
		{
			if (record.LastSeenUtc.HasValue && DateTime.UtcNow - record.LastSeenUtc!.Value < TimeSpan.FromMinutes(10))
			{
				return;
			}
			record.LastSeenUtc = DateTime.UtcNow;
		}

		this.RaiseThreat(record, wiper);
	}

	/// <summary>
	/// Copies the counters and the listed paths into a ScanReport. It adds one error line per
	/// nonzero counter plus one line naming the wiper tier, then invokes the handlers.
	/// </summary>
	private void RaiseThreat(FileRecord record, WiperStats? wiper)
	{
		ScanReport report = new()
		{
			ProcessName = record.ProcessName ?? "unknown",
			ProcessPath = record.ImagePath ?? "C:\\invalid\\path",
			FileCount = record.FileCount,
			HighEntropyWriteCount = record.HighEntropyWriteCount,
			EventCount = record.EventCount,
			Warnings = new List<string>(record.ChangedFiles)
		};
		report.SetProcessId(record.ProcessId);
		report.SetScore(record.Score);
		report.SetCreateCount(record.CreateCount);
		report.SetCloseCount(record.CloseCount);
		report.SetAverageEntropy(record.AverageEntropy);
		report.SetMaxEntropy(record.MaxEntropy);
		report.SetHasUnsafeLolBinParent(record.HasUnsafeLolBinParent);
		report.SetReason(record.LolBinDetail);

		ScanReport threat = report;

		if (record.HasUnsafeLolBinParent)
		{
			threat.Errors.Add("Skull-and-Crossbones Approved payload");
		}

		if (record.FileCount > 0)
		{
			threat.Errors.Add($"File count {record.FileCount}");
		}

		if (record.HighEntropyWriteCount > 0)
		{
			threat.Errors.Add($"High-entropy files {record.HighEntropyWriteCount}");
		}

		if (record.CreateCount > 0)
		{
			threat.Errors.Add($"Suspicious Write Attempts {record.CreateCount}");
		}

		if (record.CloseCount > 0)
		{
			threat.Errors.Add($"Mass close rate {record.CloseCount}");
		}

		if (wiper != null && wiper.Tier != WiperTier.None)
		{
			string tierDescription = wiper.Tier switch
			{
				WiperTier.Tier1 => "Pre-wiping sequence",
				WiperTier.Tier2 => "Wiper command sequence",
				WiperTier.Tier3 => "Extreme clustering/intensity",
				_ => "unknown"
			};
			threat.Errors.Add($"WIPER DETECTED: {tierDescription} (Ops: {wiper.EventCount}, Critical: {wiper.SuspiciousCount}, CPS: {wiper.WindowCount})");
		}

		ThreatDetected?.Invoke(this, threat);
	}

	/// <summary>
	/// Opens the process with query rights and reads InheritedFromProcessId from its basic
	/// information. A failed open, a nonzero status, a parent id of 0 or an exception each give
	/// null. The handle is closed in finally.
	/// </summary>
	private static int? GetParentProcessId(int processId)
	{
		try
		{
			nint processHandle = NativeMethods.OpenProcess(NativeMethods.ProcessAccessFlags.QueryInformation, false, processId);
			if (processHandle == IntPtr.Zero)
			{
				return null;
			}

			try
			{
				NativeMethods.ProcessBasicInformation info = default;
				int returnLength = 0;
				if (NativeMethods.NtQueryInformationProcess(processHandle, 0, ref info, Marshal.SizeOf(typeof(NativeMethods.ProcessBasicInformation)), ref returnLength) == 0 && info.InheritedFromProcessId != 0)
				{
					return info.InheritedFromProcessId;
				}
			}
			finally
			{
				NativeMethods.CloseHandle(processHandle);
			}
		}
		catch
		{
		}

		return null;
	}
	public void PruneStaleStates()
	{
		lock (_sync)
		{
			DateTime now = DateTime.UtcNow;
			// The ids are copied to a list first, because the dictionaries cannot be changed while
			// they are being enumerated.
			foreach (int processId in _records.Where(entry => now - entry.Value.LastEventUtc > _staleAfter).Select(entry => entry.Key).ToList())
			{
				_records.Remove(processId);
				_wiperStats.Remove(processId);
			}
		}
	}

	/// <summary>
	/// Mutable per-process wiper counters, read and written only under _sync.
	/// </summary>
	private sealed class WiperStats
	{
		public int EventCount;
		public DateTime WindowStart;
		public WiperTier Tier = WiperTier.None;
		public int SuspiciousCount;
		public int WindowCount;
	}
	/// <summary>
	/// The declaration order sets the comparisons used elsewhere: None &lt; Tier1 &lt; Tier2 &lt;
	/// Tier3.
	/// </summary>
	private enum WiperTier
	{
		None,
		Tier1,
		Tier2,
		Tier3
	}
}
