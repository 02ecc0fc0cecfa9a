/*
 * Holds per-process detection state as a mutable record: identity and image path, signing and
 * LolBin flags, event and entropy counters, burst and sampling times, and a list of changed files.
 * Nothing here checks that the fields agree with each other, so callers set and read them
 * directly.
 */
using App.Text;
using RansomGuard;

namespace App.Alerts;

public sealed class FileRecord
{
    public int ProcessId { get; set; }

    public string ProcessName { get; set; } = StringDecoder.GetString330();

    public string ImagePath { get; set; } = StringDecoder.GetString29();

    public int? ParentId { get; set; }

    public bool IsSigned { get; set; }

    public bool IsExplorer { get; set; }

    public bool IsIgnored { get; set; }

    public DateTime? LastSeenUtc { get; set; }

    public DateTime FirstSeenUtc { get; set; }

    public DateTime LastEventUtc { get; set; }

    public int EventCount { get; set; }

    public int CreateCount { get; set; }

    public int CloseCount { get; set; }

    public int FileCount { get; set; }

    public double AverageEntropy { get; set; }

    public double MaxEntropy { get; set; }

    public int HighEntropyWriteCount { get; set; }

    public int BurstCreateCount { get; set; }

    public DateTime BurstStartUtc { get; set; }

    public DateTime SampleUntilUtc { get; set; }

    /// <summary>
    /// The 100 is only an initial capacity, so the list can grow past it. The getter has no setter,
    /// so the record keeps the same list instance for its whole life.
    /// </summary>
    public List<string> ChangedFiles { get; } = new List<string>(100);

    public bool IsLolBin { get; set; }

    public bool HasUnsafeLolBinParent { get; set; }

    public string? LolBinDetail { get; set; }

    public int Score { get; set; }

    /// <summary>
    /// Starts as Unavailable, so a newly built record reports IsUsable as false until a signer
    /// status is assigned.
    /// </summary>
    public SignerStatus Signer { get; set; } = SignerStatus.Unavailable;

    public string? DisplayName { get; set; }

    public string? FileName { get; set; }

    public DateTime? LastCheckedUtc { get; set; }

    public DateTime? CacheExpiryUtc { get; set; }

    public string? Error { get; set; }

    /// <summary>
    /// True only for a signer status that is neither Unavailable nor Unverified. The nested checks
    /// amount to that single combined test.
    /// </summary>
    public bool IsUsable
    {
        get
        {
            if (Signer != SignerStatus.Unavailable)
            {
                return Signer != SignerStatus.Unverified;
            }
            return false;
        }
    }
}
