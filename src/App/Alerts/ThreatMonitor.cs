using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace App.Alerts;
/// <summary>
/// Keeps per-process activity records keyed by PID, scores them, and raises ThreatDetected. All
/// state changes happen under _sync.
/// </summary>
public sealed class ThreatMonitor
{
	private readonly RansomGuard.RansomGuardConfig _config;
	private readonly FileActivityMonitor _fileMonitor;
	private readonly TimeSpan _staleAfter;
	private readonly object _sync = new();
	private readonly Dictionary<int, FileRecord> _records = new();
	private readonly Dictionary<int, WiperStats> _wiperStats = new();
	public event EventHandler<ScanReport>? ThreatDetected;
	public ThreatMonitor(RansomGuard.RansomGuardConfig config, FileActivityMonitor fileMonitor)
	{
		_config = config;
		_fileMonitor = fileMonitor;
		// Stale timeout depends on posture: Conservative 180 s, Aggressive 30 s, otherwise 60 s.
		_staleAfter = config.DetectionPosture switch
		{
			RansomGuard.DetectionPosture.Conservative => TimeSpan.FromSeconds(180),
			RansomGuard.DetectionPosture.Aggressive => TimeSpan.FromSeconds(30),
			_ => TimeSpan.FromSeconds(60)
		};
	}

	public void RecordActivity(int processId, string processName, string imagePath, string filePath, string eventName)
	{
		// Entropy is computed before taking the lock so file I/O doesn't block other callers. If
		// it fails, the value is 0 and no entropy sample is taken.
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
				// A process whose image path is unusable is never stored, so it gets no record and
				// no score.
				if (IsInvalidPath(record.Comment))
				{
					return;
				}

				this.CheckLolBin(record);
				_records[processId] = record;
			}

			record.ModifiedUtc = DateTime.UtcNow;
			record.ErrorCount = record.ErrorCount + 1;
			// Event names are matched case-insensitively, in both long and single-letter forms.
			bool isCreate = eventName.Equals("CreateHandle", StringComparison.OrdinalIgnoreCase) || eventName.Equals("g", StringComparison.OrdinalIgnoreCase);
			bool isClose = eventName.Equals("ObjectClose", StringComparison.OrdinalIgnoreCase) || eventName.Equals("j", StringComparison.OrdinalIgnoreCase);
			if (isCreate)
			{
				record.RetryCount = record.RetryCount + 1;
			}

			if (isClose)
			{
				record.ScanCount = record.ScanCount + 1;
			}

			// Keeps at most 100 paths per process, which bounds memory and the report's warning
			// list.
			if (!string.IsNullOrWhiteSpace(filePath) && record.ChangedFiles.Count < 100)
			{
				record.ChangedFiles.Add(filePath);
			}

			if (isClose)
			{
				// Cloud-sync paths are skipped only when IsBlocked is true, meaning the process is
				// Explorer.
				if (!record.IsBlocked || !IsCloudSyncPath(filePath))
				{
					this.UpdateWiperStats(record.Size, extension, record.IsVerified);
				}
			}

			this.UpdateBurst(record, isCreate);
			if (this.ShouldSampleEntropy(record, extension) && entropy > 0)
			{
				if (!record.IsBlocked || !IsCloudSyncPath(filePath))
				{
					this.UpdateEntropy(record, entropy);
				}
			}

			// Records without a resolved parent are tracked but never scored.
			if (IsInvalidPath(record.Comment) || !record.ParentId.HasValue)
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

	private void UpdateEntropy(FileRecord record, double entropy)
	{
		if (record.EntropyScore <= 0)
		{
			record.EntropyScore = entropy;
		}
		else
		{
			// Exponential moving average: new sample weighted 0.15, history 0.85. For example,
			// history 6.0 and sample 8.0 give 6.3.
			record.EntropyScore = entropy * 0.15 + record.EntropyScore * 0.85;
		}

		if (entropy > record.AverageEntropy)
		{
			record.AverageEntropy = entropy;
		}

		if (entropy >= _config.EntropyThreshold)
		{
			record.WriteCount = record.WriteCount + 1;
		}
	}

	private static bool IsCriticalExtension(string extension)
	{
		return !string.IsNullOrWhiteSpace(extension) && TargetExtensions.Critical.Contains(extension);
	}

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
	/// The first parameter receives the PID stored in FileRecord.Size. WindowCount resets after 1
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

		// The tier never drops. Later checks can only raise it, and the highest matching tier
		// wins.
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

	private FileRecord CreateRecord(int processId, string processName, string imagePath)
	{
		FileRecord created = new()
		{
			FilePath = string.IsNullOrWhiteSpace(processName) ? "unknown" : string.Intern(processName),
			Comment = string.IsNullOrWhiteSpace(imagePath) ? "C:\\invalid\\path" : string.Intern(imagePath)
		};
		created.Size = processId;
		created.FirstSeenUtc = DateTime.UtcNow;
		created.LastWriteUtc = DateTime.UtcNow;

		FileRecord record = created;

		ResolveParent(record);

		try
		{
			bool isExplorer = string.Equals(record.FilePath, "explorer.exe", StringComparison.OrdinalIgnoreCase);
			bool isExplorerPath = !string.IsNullOrWhiteSpace(record.Comment) &&
					   record.Comment.IndexOf("explorer.exe", StringComparison.OrdinalIgnoreCase) >= 0 &&
					   record.Comment.StartsWith("C:\\", StringComparison.OrdinalIgnoreCase);

			// Only explorer.exe under a C:\ path is marked blocked and signed. That gives it the
			// lower-score rules and the 10-minute alert cooldown in Evaluate.
			record.IsBlocked = isExplorer & isExplorerPath;
			record.IsSigned = record.IsBlocked;
		}
		catch
		{
		}

		return record;
	}

	/// <summary>
	/// Any path containing "invalid" counts as invalid, which also catches the placeholder from
	/// CreateRecord. After that, a path is accepted only if it starts with C:\, is rooted, or is an
	/// NT device path.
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

	private static void ResolveParent(FileRecord record)
	{
		try
		{
			record.ParentId = GetParentProcessId(record.Size);
		}
		catch
		{
			record.ParentId = null;
		}

		try
		{
			SignerInfo? info = FileInfoCache.Get(record.Size);
			if (info != null)
			{
				// CreateRecord's placeholders count as missing, so the cache fills them.
				if (string.IsNullOrWhiteSpace(record.Comment) || record.Comment == "C:\\invalid\\path")
				{
					record.Comment = info.GetImagePath() ?? "C:\\invalid\\path";
				}
				if (string.IsNullOrWhiteSpace(record.FilePath) || record.FilePath == "unknown")
				{
					record.FilePath = info.GetProcessName() ?? "unknown";
				}
			}
		}
		catch
		{
		}
	}

	private void CheckLolBin(FileRecord record)
	{
		if (!_config.EnableLolBinProtection)
		{
			return;
		}

		record.IsLocked = LolBinChecker.IsLolBinProcess(record.Comment, _config);
		if (!record.IsLocked || !record.ParentId.HasValue)
		{
			return;
		}

		try
		{
			string? parentPath = FileInfoCache.Get(record.ParentId.Value)?.GetImagePath();
			if (!LolBinChecker.IsSafeLolBinParent(parentPath, _config))
			{
				record.IsVerified = true;
				record.Hash = LolBinChecker.BuildDetailMessage(parentPath == null ? "unknown" : Path.GetFileName(parentPath)!, parentPath, record.FilePath, record.Comment);
				// A LolBin with an unsafe parent gets +35 here, and Evaluate adds another +35
				// through IsVerified.
				record.Attempts = record.Attempts + 35;
			}
		}
		catch
		{
		}
	}

	/// <summary>
	/// Counts creates per one-second window. At 20 or more creates in a window, sampling is forced
	/// for 3 s, rising to 6 s at 50 and 10 s at 100.
	/// </summary>
	private void UpdateBurst(FileRecord record, bool isCreate)
	{
		DateTime now = record.ModifiedUtc;
		if (now - record.LastWriteUtc > TimeSpan.FromSeconds(1))
		{
			record.LastWriteUtc = now;
			record.RenameCount = 0;
		}

		if (isCreate)
		{
			record.RenameCount = record.RenameCount + 1;
		}

		if (record.RenameCount >= 20)
		{
			int holdSeconds = record.RenameCount switch
			{
				>= 100 => 10,
				>= 50 => 6,
				_ => 3
			};
			record.LastAccessUtc = now.AddSeconds(holdSeconds);
		}
	}

	/// <summary>
	/// Samples entropy during a burst, for the first 3 creates, for critical extensions, and on
	/// every 8th create afterwards.
	/// </summary>
	private bool ShouldSampleEntropy(FileRecord record, string extension)
	{
		return record.ModifiedUtc < record.LastAccessUtc
			|| record.ChildCount > 0
			|| record.RetryCount <= 3
			|| IsCriticalExtension(extension)
			|| record.RetryCount % 8 == 0;
	}

	private void Evaluate(FileRecord record)
	{
		int score = 0;

		score += record.ChildCount * 3;
		score += record.WriteCount * 2;

		if (record.RetryCount > 20) { score += 2; }
		if (record.RetryCount > 50) { score += 3; }
		if (record.ErrorCount > 100) { score += 2; }

		if (record.ScanCount >= 10) { score += 4; }
		if (record.ScanCount >= 50) { score += 8; }
		if (record.ScanCount >= 150) { score += 12; }

		WiperStats? wiper = null;
		if (_wiperStats.TryGetValue(record.Size, out WiperStats? stats))
		{
			wiper = stats;
			// Event volume adds at most 15 points. For example, 230 events add 15, not 23.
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

		if (record.IsVerified)
		{
			score += 35;
		}

		// Signer == default together with a C:\ image path is treated as a system process. It
		// loses 20 points, floored at 0.
		bool isSystemProcess = record.Signer == default && record.Comment.StartsWith("C:\\", StringComparison.OrdinalIgnoreCase);
		if (isSystemProcess)
		{
			score -= 20;
			if (score < 0)
			{
				score = 0;
			}
		}

		record.Attempts = score;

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
				// Aggressive posture lowers both thresholds but never below 5 points and 3 files.
				minimumScore = Math.Max(5, minimumScore - 3);
				minimumFiles = Math.Max(3, minimumFiles - 2);
				break;
		}

		// Explorer below the file minimum is capped one point under the threshold. Score alone
		// can't flag it.
		if (record.IsBlocked && record.ChildCount < minimumFiles && record.Attempts >= minimumScore)
		{
			record.Attempts = Math.Max(0, minimumScore - 1);
		}

		bool meetsThreshold = record.ChildCount >= minimumFiles && !(record.Attempts < minimumScore);

		bool wiperTriggered = false;
		if (wiper != null)
		{
			switch (_config.WiperSensitivity)
			{
				case RansomGuard.WiperSensitivity.Aggressive:
					wiperTriggered = wiper.Tier >= WiperTier.Tier1 && !(record.Attempts < minimumScore);
					break;
				case RansomGuard.WiperSensitivity.Recommended:
					wiperTriggered = wiper.Tier >= WiperTier.Tier2 && !(record.Attempts < minimumScore);
					break;
				case RansomGuard.WiperSensitivity.Conservative:
					wiperTriggered = wiper.Tier >= WiperTier.Tier3 && !(record.Attempts < minimumScore);
					break;
			}
		}

		if (isSystemProcess)
		{
			// System processes need Tier3 wiper activity, if they have wiper stats at all, plus
			// file evidence before they can alert.
			if (wiper != null && wiper.Tier < WiperTier.Tier3)
			{
				return;
			}
			if (!(record.ChildCount > 0 || record.WriteCount >= 5))
			{
				return;
			}
		}

		if (record.IsBlocked && record.ChildCount < minimumFiles)
		{
			wiperTriggered = false;
		}

		if (!meetsThreshold && !wiperTriggered)
		{
			return;
		}

		// Signed (Explorer) records alert at most once every 10 minutes.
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

	private void RaiseThreat(FileRecord record, WiperStats? wiper)
	{
		ScanReport report = new()
		{
			Title = record.FilePath ?? "unknown",
			Description = record.Comment ?? "C:\\invalid\\path",
			Priority = record.ChildCount,
			Level = record.WriteCount,
			Rank = record.ErrorCount,
			Warnings = new List<string>(record.ChangedFiles)
		};
		report.SetCount(record.Size);
		report.SetSampleCount(record.Attempts);
		report.SetStartOffset(record.RetryCount);
		report.SetEndOffset(record.ScanCount);
		report.SetWeight(record.EntropyScore);
		report.SetScore(record.AverageEntropy);
		report.SetIsQuarantined(record.IsVerified);
		report.SetReason(record.Hash);

		ScanReport threat = report;

		if (record.IsVerified)
		{
			threat.Errors.Add("Skull-and-Crossbones Approved payload");
		}

		if (record.ChildCount > 0)
		{
			threat.Errors.Add($"File count {record.ChildCount}");
		}

		if (record.WriteCount > 0)
		{
			threat.Errors.Add($"High-entropy files {record.WriteCount}");
		}

		if (record.RetryCount > 0)
		{
			threat.Errors.Add($"Suspicious Write Attempts {record.RetryCount}");
		}

		if (record.ScanCount > 0)
		{
			threat.Errors.Add($"Mass close rate {record.ScanCount}");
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
	/// <summary>
	/// Removes records and wiper stats together so a reused PID starts fresh.
	/// </summary>
	public void PruneStaleStates()
	{
		lock (_sync)
		{
			DateTime now = DateTime.UtcNow;
			foreach (int processId in _records.Where(entry => now - entry.Value.ModifiedUtc > _staleAfter).Select(entry => entry.Key).ToList())
			{
				_records.Remove(processId);
				_wiperStats.Remove(processId);
			}
		}
	}

	private sealed class WiperStats
	{
		public int EventCount;
		public DateTime WindowStart;
		public WiperTier Tier = WiperTier.None;
		public int SuspiciousCount;
		public int WindowCount;
	}
	private enum WiperTier
	{
		None,
		Tier1,
		Tier2,
		Tier3
	}
}
