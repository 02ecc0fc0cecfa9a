using App.Text;
using RansomGuard;

namespace App.Alerts;

/// <summary>
/// Per-file record for a watched file. Signer starts as Unavailable, so a new record is never
/// usable until a signature status is assigned.
/// </summary>
public sealed class FileRecord
{
    public int Size { get; set; }

    public string FilePath { get; set; } = StringDecoder.GetString330();

    public string Comment { get; set; } = StringDecoder.GetString29();

    public int? ParentId { get; set; }

    public bool IsSigned { get; set; }

    public bool IsBlocked { get; set; }

    public bool IsIgnored { get; set; }

    public DateTime? LastSeenUtc { get; set; }

    public DateTime FirstSeenUtc { get; set; }

    public DateTime ModifiedUtc { get; set; }

    public int ErrorCount { get; set; }

    public int RetryCount { get; set; }

    public int ScanCount { get; set; }

    public int ChildCount { get; set; }

    public double EntropyScore { get; set; }

    public double AverageEntropy { get; set; }

    public int WriteCount { get; set; }

    public int RenameCount { get; set; }

    public DateTime LastWriteUtc { get; set; }

    public DateTime LastAccessUtc { get; set; }

    /// <summary>
    /// Created with room for 100 paths. Only the initial capacity is set, not a limit, so the list
    /// grows past 100 if more are added.
    /// </summary>
    public List<string> ChangedFiles { get; } = new List<string>(100);

    public bool IsLocked { get; set; }

    public bool IsVerified { get; set; }

    public string? Hash { get; set; }

    public int Attempts { get; set; }

    public SignerStatus Signer { get; set; } = SignerStatus.Unavailable;

    public string? DisplayName { get; set; }

    public string? FileName { get; set; }

    public DateTime? LastCheckedUtc { get; set; }

    public DateTime? CacheExpiryUtc { get; set; }

    public string? Error { get; set; }

    /// <summary>
    /// Usable only when the signer status is neither Unavailable nor Unverified. Every other status
    /// counts as usable.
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
